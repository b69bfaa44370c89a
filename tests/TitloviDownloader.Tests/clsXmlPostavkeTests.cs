/*
 * Checks that settings read from Data\Settings.xml beside the test binaries survive a save and
 * reload, and that each save method writes only its own group of values. Each test builds an
 * instance, changes properties, calls one save method, then builds a second instance that reads
 * the file back. xUnit creates this class for every test, so the constructor snapshots the file's
 * text and Dispose writes it back, and each test starts from the shipped values.
 */
using System;
using System.IO;
using TitloviDownloader.Interfaces;
using Xunit;

// The singletons and the files beside the exe are shared by the whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TitloviDownloader.Tests
{
    public class clsXmlPostavkeTests : IDisposable
    {
        /// <summary>
        /// Built from the base directory, so this is the copy of Settings.xml next to the test
        /// assembly.
        /// </summary>
        private readonly string _datoteka = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Settings.xml");
        private readonly string _isporucena;

        public clsXmlPostavkeTests()
        {
            // If the file is missing, this throws and the test fails before it runs.
            _isporucena = File.ReadAllText(_datoteka);
        }

        public void Dispose()
        {
            File.WriteAllText(_datoteka, _isporucena);
        }

        /// <summary>
        /// A new instance reads Data\Settings.xml as the program does at its next start.
        /// </summary>
        private static IclsXmlPostavke Pokreni()
        {
            // Passing true lets Activator use a non-public constructor.
            return (IclsXmlPostavke)Activator.CreateInstance(typeof(clsXmlPostavke), true);
        }

        [Fact]
        public void ShippedSettingsGiveTheDefaults()
        {
            IclsXmlPostavke postavke = Pokreni();

            Assert.Equal("en-US", postavke.InterfaceLanguage);
            Assert.Equal("Yes", postavke.License);
            Assert.Equal("Aero", postavke.Theme);
            Assert.Equal("", postavke.DefaultSearchLanguage);
            Assert.Equal("WebBased", postavke.Style);
            Assert.Equal("No", postavke.CheckForUpdate);
            Assert.Equal("", postavke.DefaultDownloadFolder);
            Assert.Equal("", postavke.DefaultDownloadAction);
            Assert.Equal("Undefined", postavke.UpdateLink);
            Assert.Equal(950.0, postavke.WindowWidth);
            Assert.Equal(600.0, postavke.WindowHeight);
        }

        [Fact]
        public void SaveSettingsKeepsTheLicenceAnswerAndTheSettingsWindow()
        {
            IclsXmlPostavke postavke = Pokreni();
            postavke.License = "No";
            postavke.DefaultSearchLanguage = "hr";
            postavke.Style = "Classic";
            postavke.DefaultDownloadFolder = @"C:\Titlovi";
            postavke.SaveSettings();

            IclsXmlPostavke sljedeci = Pokreni();
            Assert.Equal("No", sljedeci.License);
            Assert.Equal("hr", sljedeci.DefaultSearchLanguage);
            Assert.Equal("Classic", sljedeci.Style);
            Assert.Equal(@"C:\Titlovi", sljedeci.DefaultDownloadFolder);
        }

        [Fact]
        public void SaveWindowSettingsKeepsThePlacementAndUpdateCheckOnly()
        {
            IclsXmlPostavke postavke = Pokreni();
            postavke.WindowWidth = 1024.5;
            // A negative position is written and read back as -20.0.
            postavke.WindowTop = -20;
            postavke.CheckForUpdate = "Yes";
            // Restyled in Settings but not applied.
            postavke.Style = "Classic";
            postavke.SaveWindowSettings();

            IclsXmlPostavke sljedeci = Pokreni();
            Assert.Equal(1024.5, sljedeci.WindowWidth);
            Assert.Equal(-20.0, sljedeci.WindowTop);
            Assert.Equal("Yes", sljedeci.CheckForUpdate);
            // SaveWindowSettings did not write Style, so the reload still shows the shipped value.
            Assert.Equal("WebBased", sljedeci.Style);
        }

        [Fact]
        public void SaveDownloadSettingsKeepsTheRememberedActionOnly()
        {
            IclsXmlPostavke postavke = Pokreni();
            postavke.DefaultDownloadAction = "Open";
            postavke.License = "No";
            postavke.SaveDownloadSettings();

            IclsXmlPostavke sljedeci = Pokreni();
            Assert.Equal("Open", sljedeci.DefaultDownloadAction);
            // SaveDownloadSettings did not write the License change, so the shipped Yes comes
            // back.
            Assert.Equal("Yes", sljedeci.License);
        }
    }
}
