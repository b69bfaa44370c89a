/*
 * Keeps the column layout of three column sets in one settings object that lives in an XML file
 * beside the program and is loaded once through a lazily created singleton. On first access the
 * file is created with a default layout if it does not exist, then read back into _postavke. The
 * public save methods take a column name, a width or position and a grid type, route to a per-grid
 * helper and overwrite a single Width or Index string in memory. For the titles grid, the current
 * display style picks between the classic and web column sets. Nothing reaches disk until
 * SaveSettings writes the whole object back.
 */
#region using directives
using System;
using System.IO;
using System.Xml.Serialization;

using TitloviDownloader.XmlSerialize;
using TitloviDownloader.Interfaces;
using System.Reflection;
#endregion

namespace TitloviDownloader
{
    /// <summary>
    /// The constructor is private, so Instanca is the only way to get an object, and every caller
    /// shares the same _postavke.
    /// </summary>
    internal class clsGridSettings
    {
        /// <summary>
        /// Full path of the settings file under the Data folder of the program directory;
        /// StreamWriter does not create folders, so Data must already exist for the first write to
        /// succeed.
        /// </summary>
        private String configFile = AppDomain.CurrentDomain.BaseDirectory + @"\Data\TitloviSettings.xml";

        /// <summary>
        /// Source of the current display style; it is read again on every titles-grid save rather
        /// than cached at start-up, so a style change made while running sends later saves to the
        /// matching column set.
        /// </summary>
        IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;

        /// <summary>
        /// In-memory copy of the file, filled by the constructor and changed in place by every save
        /// method; the Postavke getter hands out this same object, so edits made through it are
        /// also written by SaveSettings.
        /// </summary>
        clsPostavke _postavke;
        /// <summary>
        /// Style seen at the last titles-grid call; the titles helpers compare it to "Classic" and
        /// "WebBased" but never set it, so they depend on the public dispatchers assigning it
        /// first.
        /// </summary>
        String _style;

        public clsPostavke Postavke
        {
            get { return _postavke; }
        }

        public String ConfigFile
        {
            get { return configFile; }
        }

        /// <summary>
        /// Writes the whole in-memory object over the file; width and position changes made through
        /// the other public methods stay in memory until this runs.
        /// </summary>
        public void SaveSettings()
        {
            // Stamps the version of the running assembly, so the saved file records the build that
            // last wrote it.
            _postavke.AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            SerializeToXML(_postavke);
        }

        /// <summary>
        /// The file is read here, on first access to Instanca, after the default layout is written
        /// when there is no file yet; if it is malformed the exception escapes the static
        /// initializer and surfaces as a TypeInitializationException on every later access.
        /// </summary>
        private clsGridSettings()
        {            
            if (!File.Exists(configFile))
            {
                CreateConfigFile();
            }
            _postavke = DeserializeFromXML(configFile);
        }

        /// <summary>
        /// Returns the single shared instance; the first read triggers the constructor, which may
        /// create the file and then load it.
        /// </summary>
        public static clsGridSettings Instanca
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Holding the instance in a nested class defers construction until Instanca is first read;
        /// the runtime runs the static initializer once and makes concurrent first readers wait for
        /// it.
        /// </summary>
        private class Nested
        {
            internal static readonly clsGridSettings instance = new clsGridSettings();
            
        }

        /// <summary>
        /// Builds the default layout and writes it as the file's first content; the constructor
        /// then reads this file straight back rather than keeping these objects.
        /// </summary>
        private void CreateConfigFile()
        {
            clsPostavke postavke = new clsPostavke();
            postavke.AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Classic set: ten columns numbered 0 to 9 from Title to DownloadCount, all stored as
            // strings, with Title at 300 and the rest at 100 or 150.
            postavke.ColumnsWindowClassic.ColumnTitle.Index = "0";
            postavke.ColumnsWindowClassic.ColumnTitle.Width = "300";

            postavke.ColumnsWindowClassic.ColumnLanguage.Index = "1";
            postavke.ColumnsWindowClassic.ColumnLanguage.Width = "100";

            postavke.ColumnsWindowClassic.ColumnYear.Index = "2";
            postavke.ColumnsWindowClassic.ColumnYear.Width = "100";

            postavke.ColumnsWindowClassic.ColumnUploader.Index = "3";
            postavke.ColumnsWindowClassic.ColumnUploader.Width = "100";

            postavke.ColumnsWindowClassic.ColumnRelease.Index = "4";
            postavke.ColumnsWindowClassic.ColumnRelease.Width = "100";

            postavke.ColumnsWindowClassic.ColumnBrojCD.Index = "5";
            postavke.ColumnsWindowClassic.ColumnBrojCD.Width = "150";

            postavke.ColumnsWindowClassic.ColumnFPS.Index = "6";
            postavke.ColumnsWindowClassic.ColumnFPS.Width = "100";

            postavke.ColumnsWindowClassic.ColumnRating.Index = "7";
            postavke.ColumnsWindowClassic.ColumnRating.Width = "150";

            postavke.ColumnsWindowClassic.ColumnUploadDate.Index = "8";
            postavke.ColumnsWindowClassic.ColumnUploadDate.Width = "150";

            postavke.ColumnsWindowClassic.ColumnDownloadCount.Index = "9";
            postavke.ColumnsWindowClassic.ColumnDownloadCount.Width = "150";
            #region ColumnsWindowWeb
            // Web set: seven columns numbered 0 to 6, without the Year, Release and BrojCD columns
            // of the classic set, so Uploader moves up to position 2.
            postavke.ColumnsWindowWeb.ColumnTitle.Index = "0";
            postavke.ColumnsWindowWeb.ColumnTitle.Width = "300";

            postavke.ColumnsWindowWeb.ColumnLanguage.Index = "1";
            postavke.ColumnsWindowWeb.ColumnLanguage.Width = "100";
            
            postavke.ColumnsWindowWeb.ColumnUploader.Index = "2";
            postavke.ColumnsWindowWeb.ColumnUploader.Width = "100";

            postavke.ColumnsWindowWeb.ColumnFPS.Index = "3";
            postavke.ColumnsWindowWeb.ColumnFPS.Width = "100";
            
            postavke.ColumnsWindowWeb.ColumnRating.Index = "4";
            postavke.ColumnsWindowWeb.ColumnRating.Width = "150";

            postavke.ColumnsWindowWeb.ColumnUploadDate.Index = "5";
            postavke.ColumnsWindowWeb.ColumnUploadDate.Width = "150";

            postavke.ColumnsWindowWeb.ColumnDownloadCount.Index = "6";
            postavke.ColumnsWindowWeb.ColumnDownloadCount.Width = "150";
            #endregion
            #region ColumnsPodnapisi
            // This third set also has seven columns numbered 0 to 6, but in its own order: FPS
            // comes second and DownloadCount fourth.
            postavke.ColumnsPodnapisi.ColumnTitle.Index = "0";
            postavke.ColumnsPodnapisi.ColumnTitle.Width = "300";

            postavke.ColumnsPodnapisi.ColumnFPS.Index = "1";
            postavke.ColumnsPodnapisi.ColumnFPS.Width = "100";

            postavke.ColumnsPodnapisi.ColumnLanguage.Index = "2";
            postavke.ColumnsPodnapisi.ColumnLanguage.Width = "100";

            postavke.ColumnsPodnapisi.ColumnDownloadCount.Index = "3";
            postavke.ColumnsPodnapisi.ColumnDownloadCount.Width = "150";

            postavke.ColumnsPodnapisi.ColumnUploader.Index = "4";
            postavke.ColumnsPodnapisi.ColumnUploader.Width = "100";

            postavke.ColumnsPodnapisi.ColumnUploadDate.Index = "5";
            postavke.ColumnsPodnapisi.ColumnUploadDate.Width = "150";

            postavke.ColumnsPodnapisi.ColumnRating.Index = "6";
            postavke.ColumnsPodnapisi.ColumnRating.Width = "150";
            #endregion

            // The defaults go through the same writer as SaveSettings, so a freshly created file
            // has the same shape as one produced by a later save.
            SerializeToXML(postavke);
        }

        /// <summary>
        /// Serializes the given object with XmlSerializer into configFile; the StreamWriter opens
        /// the file for overwrite, not append, so any earlier content is replaced.
        /// </summary>
        private void SerializeToXML(clsPostavke postavke)
        {
            try
            {
                XmlSerializer serializer =
                    new XmlSerializer(typeof(clsPostavke));
                TextWriter writer = new StreamWriter(configFile);
                serializer.Serialize(writer, postavke);
                writer.Close();
            }
            catch (Exception)
            {				
                // The bare throw rethrows the original exception with its stack trace intact, so
                // callers see the serializer or I/O error itself.
                throw;
            }
        }

        /// <summary>
        /// Reads the file at path back into a settings object; XmlSerializer throws
        /// InvalidOperationException if the XML is malformed or its root does not match
        /// clsPostavke.
        /// </summary>
        private clsPostavke DeserializeFromXML(String path)
        {            
            XmlSerializer deserializer=new XmlSerializer(typeof(clsPostavke));
            // Closed also when the XML is malformed, so the file is not left locked.
            using (TextReader tr=new StreamReader(path))
            {
                clsPostavke post=(clsPostavke)deserializer.Deserialize(tr);
                return post;
            }
        }

        /// <summary>
        /// Routes a width change to the helper for the given grid; any GridType other than the two
        /// listed falls to default and changes nothing.
        /// </summary>
        public void SpremiSirinuStupaca(String imeStupca, double sirina, GridType type)
        {
            switch (type)
            {
                case GridType.PodnapisiGrid:
                    SpremiSirinuStupacaPodnapisi(imeStupca, sirina);
                    break;
                case GridType.TitloviGrid:
                    // Refreshed here because the titles helper picks the classic or web column set
                    // from _style.
                    _style = xmlPostavke.Style;
                    SpremiSirinuStupacaTitlovi(imeStupca, sirina);
                    break;               
                default:
                    break;
            }
        }

        /// <summary>
        /// Same routing as the width method, but for a column's position; the position is stored as
        /// text, so 3 becomes "3".
        /// </summary>
        public void SpremiRasporedStupaca(String imeStupca, int pozicijaStupca, GridType type)
        {
            switch (type)
            {
                case GridType.PodnapisiGrid:
                    SpremiRasporedStupacaPodnapisi(imeStupca, pozicijaStupca);
                    break;
                case GridType.TitloviGrid:
                    _style = xmlPostavke.Style;
                    SpremiRasporedStupacaTitlovi(imeStupca, pozicijaStupca);
                    break;               
                default:
                    break;
            }
        }


        /// <summary>
        /// Updates one width in the third column set, matching imeStupca against the column names
        /// exactly; Year, Release, BrojCD and any unknown name are ignored.
        /// </summary>
        private void SpremiSirinuStupacaPodnapisi(String imeStupca, double sirina)
        {
            // Math.Round with two digits uses banker's rounding, so 87.349 becomes 87.35 and 2.125
            // becomes 2.12; ToString then formats with the current culture, which may write a
            // comma as the decimal separator.
            double value = Math.Round(sirina, 2);
            switch (imeStupca)
            {
                case "ColumnTitle":
                    _postavke.ColumnsPodnapisi.ColumnTitle.Width = value.ToString();
                    break;
                case "ColumnLanguage":
                    _postavke.ColumnsPodnapisi.ColumnLanguage.Width = value.ToString();
                    break;
                case "ColumnUploader":
                    _postavke.ColumnsPodnapisi.ColumnUploader.Width = value.ToString();
                    break;                
                case "ColumnFPS":
                    _postavke.ColumnsPodnapisi.ColumnFPS.Width = value.ToString();
                    break;
                case "ColumnRating":
                    _postavke.ColumnsPodnapisi.ColumnRating.Width = value.ToString();
                    break;
                case "ColumnUploadDate":
                    _postavke.ColumnsPodnapisi.ColumnUploadDate.Width = value.ToString();
                    break;
                case "ColumnDownloadCount":
                    _postavke.ColumnsPodnapisi.ColumnDownloadCount.Width = value.ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores a column position in the third set with the same name matching as the width
        /// helper; positions are not checked for range or duplicates, so two columns can end up
        /// with the same index.
        /// </summary>
        private void SpremiRasporedStupacaPodnapisi(String imeStupca, int pozicijaStupca)
        {
            switch (imeStupca)
            {
                case "ColumnTitle":
                    _postavke.ColumnsPodnapisi.ColumnTitle.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnLanguage":
                    _postavke.ColumnsPodnapisi.ColumnLanguage.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnUploader":
                    _postavke.ColumnsPodnapisi.ColumnUploader.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnFPS":
                    _postavke.ColumnsPodnapisi.ColumnFPS.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnRating":
                    _postavke.ColumnsPodnapisi.ColumnRating.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnUploadDate":
                    _postavke.ColumnsPodnapisi.ColumnUploadDate.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnDownloadCount":
                    _postavke.ColumnsPodnapisi.ColumnDownloadCount.Index = pozicijaStupca.ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates one width in the titles grid: in the classic set when _style is "Classic", in
        /// the web set when it is "WebBased", and nowhere for any other style.
        /// </summary>
        private void SpremiSirinuStupacaTitlovi(String imeStupca, double sirina)
        { 
            double value = Math.Round(sirina, 2);
            
            // String.Equals here is ordinal and case-sensitive, so "classic" matches neither
            // branch and the change is dropped.
            if (_style.Equals("Classic"))
            {
            switch (imeStupca)
            {
                case "ColumnTitle":
                    _postavke.ColumnsWindowClassic.ColumnTitle.Width = value.ToString();
                    break;
                case "ColumnLanguage":
                    _postavke.ColumnsWindowClassic.ColumnLanguage.Width = value.ToString();
                    break;
                case "ColumnYear":
                    _postavke.ColumnsWindowClassic.ColumnYear.Width = value.ToString();
                    break;
                case "ColumnUploader":
                    _postavke.ColumnsWindowClassic.ColumnUploader.Width = value.ToString();
                    break;
                case "ColumnRelease":
                    _postavke.ColumnsWindowClassic.ColumnRelease.Width = value.ToString();
                    break;
                case "ColumnBrojCD":
                    _postavke.ColumnsWindowClassic.ColumnBrojCD.Width = value.ToString();
                    break;
                case "ColumnFPS":
                    _postavke.ColumnsWindowClassic.ColumnFPS.Width = value.ToString();
                    break;
                case "ColumnRating":
                    _postavke.ColumnsWindowClassic.ColumnRating.Width = value.ToString();
                    break;
                case "ColumnUploadDate":
                    _postavke.ColumnsWindowClassic.ColumnUploadDate.Width = value.ToString();
                    break;
                case "ColumnDownloadCount":
                    _postavke.ColumnsWindowClassic.ColumnDownloadCount.Width = value.ToString();
                    break;
                default:
                    break;
            }
            }
            else if (_style.Equals("WebBased"))
            {
            // The web set has no Year, Release or BrojCD, so those names fall through to default
            // here even though the classic switch accepts them.
            switch (imeStupca)
            {
                case "ColumnUploader":
                    _postavke.ColumnsWindowWeb.ColumnUploader.Width = value.ToString();
                    break;
                case "ColumnTitle":
                    _postavke.ColumnsWindowWeb.ColumnTitle.Width = value.ToString();
                    break;
                case "ColumnLanguage":
                    _postavke.ColumnsWindowWeb.ColumnLanguage.Width = value.ToString();
                    break;
                case "ColumnRating":
                    _postavke.ColumnsWindowWeb.ColumnRating.Width = value.ToString();
                    break;
                case "ColumnFPS":
                    _postavke.ColumnsWindowWeb.ColumnFPS.Width = value.ToString();
                    break;
                case "ColumnUploadDate":
                    _postavke.ColumnsWindowWeb.ColumnUploadDate.Width = value.ToString();
                    break;
                case "ColumnDownloadCount":
                    _postavke.ColumnsWindowWeb.ColumnDownloadCount.Width = value.ToString();
                    break;
                default:
                    break;
            }
            }
        }

        /// <summary>
        /// Position counterpart of the titles width helper; it chooses the column set by _style the
        /// same way and ignores unknown names.
        /// </summary>
        private void SpremiRasporedStupacaTitlovi(String imeStupca, int pozicijaStupca)
        {
            if (_style.Equals("Classic"))
            {
            switch (imeStupca)
            {
                case "ColumnTitle":
                    _postavke.ColumnsWindowClassic.ColumnTitle.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnLanguage":
                    _postavke.ColumnsWindowClassic.ColumnLanguage.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnYear":
                    _postavke.ColumnsWindowClassic.ColumnYear.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnUploader":
                    _postavke.ColumnsWindowClassic.ColumnUploader.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnRelease":
                    _postavke.ColumnsWindowClassic.ColumnRelease.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnBrojCD":
                    _postavke.ColumnsWindowClassic.ColumnBrojCD.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnFPS":
                    _postavke.ColumnsWindowClassic.ColumnFPS.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnRating":
                    _postavke.ColumnsWindowClassic.ColumnRating.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnUploadDate":
                    _postavke.ColumnsWindowClassic.ColumnUploadDate.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnDownloadCount":
                    _postavke.ColumnsWindowClassic.ColumnDownloadCount.Index = pozicijaStupca.ToString();
                    break;
                default:
                    break;
            }
            }
            else if(_style.Equals("WebBased"))
            {
            // As in the width helper, only the seven web column names are accepted here.
            switch (imeStupca)
            {
                case "ColumnUploader":
                    _postavke.ColumnsWindowWeb.ColumnUploader.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnTitle":
                    _postavke.ColumnsWindowWeb.ColumnTitle.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnLanguage":
                    _postavke.ColumnsWindowWeb.ColumnLanguage.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnRating":
                    _postavke.ColumnsWindowWeb.ColumnRating.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnFPS":
                    _postavke.ColumnsWindowWeb.ColumnFPS.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnUploadDate":
                    _postavke.ColumnsWindowWeb.ColumnUploadDate.Index = pozicijaStupca.ToString();
                    break;
                case "ColumnDownloadCount":
                    _postavke.ColumnsWindowWeb.ColumnDownloadCount.Index = pozicijaStupca.ToString();
                    break;
                default:
                    break;
            }
            }
        }
    }
}
