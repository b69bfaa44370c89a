/*
 * Tests clsGridSettings, the singleton that keeps the column widths and order of the Titlovi and
 * Podnapisi grids in Data\TitloviSettings.xml. The static field deletes that file before the first
 * access to Instanca, so the tests start from a newly created default layout. All tests share one
 * instance and its Postavke object, so a change made in one test stays for the others. Every value
 * is compared as the string the serializer writes.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using TitloviDownloader.XmlSerialize;
using Xunit;

namespace TitloviDownloader.Tests
{
    public class clsGridSettingsTests
    {
        private static readonly string Datoteka = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "TitloviSettings.xml");

        /// <summary>
        /// The layout file is removed before the first Instanca, as on a new installation.
        /// </summary>
        private static readonly clsGridSettings GridSettings = Pripremi();

        private static clsGridSettings Pripremi()
        {
            // File.Delete does not throw when the file is absent, so this also works on a first
            // run.
            File.Delete(Datoteka);
            return clsGridSettings.Instanca;
        }

        /// <summary>
        /// This reads the file afresh, separately from the instance's copy in memory.
        /// </summary>
        private static clsPostavke ProcitajDatoteku()
        {
            using (StreamReader reader = new StreamReader(Datoteka))
            {
                return (clsPostavke)new XmlSerializer(typeof(clsPostavke)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The whole layout is turned into one string, so two states can be compared in a single
        /// assertion.
        /// </summary>
        private static string Zapis(clsPostavke postavke)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(clsPostavke)).Serialize(writer, postavke);
            return writer.ToString();
        }

        [Fact]
        public void MissingFileIsMadeWithTheDefaultLayout()
        {
            clsPostavke datoteka = ProcitajDatoteku();

            // One default is checked from each of the three groups: Classic, WebBased and
            // Podnapisi.
            Assert.Equal("9", datoteka.ColumnsWindowClassic.ColumnDownloadCount.Index);
            Assert.Equal("150", datoteka.ColumnsWindowWeb.ColumnUploadDate.Width);
            Assert.Equal("2", datoteka.ColumnsPodnapisi.ColumnLanguage.Index);
            // The copy in memory holds the same defaults as the file.
            Assert.Equal("100", GridSettings.Postavke.ColumnsPodnapisi.ColumnLanguage.Width);
        }

        [Fact]
        public void SavedColumnLandsInTheGroupOfItsGridAndStyle()
        {
            clsPostavke postavke = GridSettings.Postavke;
            // The Titlovi grid writes to the group of the current style, which lives in the other
            // singleton. The style is therefore restored in finally so that later tests are not
            // affected; it is changed only in memory and never saved.
            string stil = clsXmlPostavke.Instanca.Style;
            try
            {
                // For the Podnapisi grid the style does not matter. The WebBased ColumnTitle keeps
                // its default width of 300.
                GridSettings.SpremiSirinuStupaca("ColumnTitle", 250, GridType.PodnapisiGrid);
                GridSettings.SpremiRasporedStupaca("ColumnUploader", 1, GridType.PodnapisiGrid);
                Assert.Equal("250", postavke.ColumnsPodnapisi.ColumnTitle.Width);
                Assert.Equal("1", postavke.ColumnsPodnapisi.ColumnUploader.Index);
                Assert.Equal("300", postavke.ColumnsWindowWeb.ColumnTitle.Width);

                // Under Classic the width and index go to ColumnsWindowClassic. The WebBased FPS
                // index keeps its default of 3.
                clsXmlPostavke.Instanca.Style = "Classic";
                GridSettings.SpremiSirinuStupaca("ColumnYear", 120, GridType.TitloviGrid);
                GridSettings.SpremiRasporedStupaca("ColumnFPS", 0, GridType.TitloviGrid);
                Assert.Equal("120", postavke.ColumnsWindowClassic.ColumnYear.Width);
                Assert.Equal("0", postavke.ColumnsWindowClassic.ColumnFPS.Index);
                Assert.Equal("3", postavke.ColumnsWindowWeb.ColumnFPS.Index);

                // Back under WebBased the changes go to ColumnsWindowWeb. The Classic language
                // index keeps its default of 1.
                clsXmlPostavke.Instanca.Style = "WebBased";
                GridSettings.SpremiSirinuStupaca("ColumnRating", 80, GridType.TitloviGrid);
                GridSettings.SpremiRasporedStupaca("ColumnLanguage", 6, GridType.TitloviGrid);
                Assert.Equal("80", postavke.ColumnsWindowWeb.ColumnRating.Width);
                Assert.Equal("6", postavke.ColumnsWindowWeb.ColumnLanguage.Index);
                Assert.Equal("1", postavke.ColumnsWindowClassic.ColumnLanguage.Index);
            }
            finally
            {
                clsXmlPostavke.Instanca.Style = stil;
            }
        }

        [Fact]
        public void UnknownColumnChangesNothing()
        {
            string prije = Zapis(GridSettings.Postavke);

            // ColumnYear is a Classic column only; the web grid and Podnapisi don't have it.
            GridSettings.SpremiSirinuStupaca("ColumnYear", 99, GridType.PodnapisiGrid);
            // DownloadBrowser is not a column of the Titlovi grid. Both calls must leave the whole
            // layout as it was.
            GridSettings.SpremiRasporedStupaca("DownloadBrowser", 9, GridType.TitloviGrid);

            Assert.Equal(prije, Zapis(GridSettings.Postavke));
        }

        [Fact]
        public void SaveSettingsWritesTheLayoutWithTheVersion()
        {
            GridSettings.SpremiSirinuStupaca("ColumnFPS", 60, GridType.PodnapisiGrid);
            // SaveSettings writes the whole layout from memory and stamps AppVersion with this
            // assembly's version. Reading the file back shows the width set just before.
            GridSettings.SaveSettings();

            clsPostavke datoteka = ProcitajDatoteku();
            Assert.Equal(typeof(clsGridSettings).Assembly.GetName().Version.ToString(), datoteka.AppVersion);
            Assert.Equal("60", datoteka.ColumnsPodnapisi.ColumnFPS.Width);
        }
    }
}
