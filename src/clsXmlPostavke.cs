using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using TitloviDownloader.Interfaces;
using TitloviDownloader.XmlSerialize;

namespace TitloviDownloader
{
    /// <summary>
    /// Singleton holding the program's settings from Data\Settings.xml beside the executable. The
    /// file is read once, on first access to Instanca; each Save method writes its own part of
    /// the settings back, so a value a window changed but did not save is not written by another.
    /// </summary>
    class clsXmlPostavke : IclsXmlPostavke
    {
        string path = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\Settings.xml";

        clsOpcePostavke _postavke;

        private class Nested
        {
            internal static readonly clsXmlPostavke instance = new clsXmlPostavke();
        }

        private clsXmlPostavke()
        {
            _postavke = Procitaj();
        }

        public static clsXmlPostavke Instanca
        {
            get { return Nested.instance; }
        }

        public string InterfaceLanguage
        {
            get { return _postavke.InterfaceLanguage; }
            set { _postavke.InterfaceLanguage = value; }
        }

        /// <summary>
        /// "Yes" until the licence is accepted, then "No".
        /// </summary>
        public string License
        {
            get { return _postavke.License; }
            set { _postavke.License = value; }
        }

        public string Theme
        {
            get { return _postavke.Theme; }
            set { _postavke.Theme = value; }
        }

        /// <summary>
        /// The short code of the language searched by default, e.g. "hr", or empty for all.
        /// </summary>
        public string DefaultSearchLanguage
        {
            get { return _postavke.DefaultSearchLanguage; }
            set { _postavke.DefaultSearchLanguage = value; }
        }

        /// <summary>
        /// "WebBased" or "Classic", the style of the Titlovi grid.
        /// </summary>
        public string Style
        {
            get { return _postavke.Style; }
            set { _postavke.Style = value; }
        }

        public string CheckForUpdate
        {
            get { return _postavke.CheckForUpdate; }
            set { _postavke.CheckForUpdate = value; }
        }

        public string DefaultDownloadFolder
        {
            get { return _postavke.DefaultDownloadFolder; }
            set { _postavke.DefaultDownloadFolder = value; }
        }

        /// <summary>
        /// Empty to ask each time, or "Open" or "Save".
        /// </summary>
        public string DefaultDownloadAction
        {
            get { return _postavke.DefaultDownloadAction; }
            set { _postavke.DefaultDownloadAction = value; }
        }

        public string UpdateLink
        {
            get { return String.IsNullOrEmpty(_postavke.UpdateLink) ? "Undefined" : _postavke.UpdateLink; }
        }

        /// <summary>
        /// The window placement is kept as text in the invariant culture.
        /// </summary>
        public double WindowHeight
        {
            get { return Double.Parse(_postavke.UserPreferences.Height, CultureInfo.InvariantCulture); }
            set { _postavke.UserPreferences.Height = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double WindowWidth
        {
            get { return Double.Parse(_postavke.UserPreferences.Width, CultureInfo.InvariantCulture); }
            set { _postavke.UserPreferences.Width = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double WindowTop
        {
            get { return Double.Parse(_postavke.UserPreferences.Top, CultureInfo.InvariantCulture); }
            set { _postavke.UserPreferences.Top = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double WindowLeft
        {
            get { return Double.Parse(_postavke.UserPreferences.Left, CultureInfo.InvariantCulture); }
            set { _postavke.UserPreferences.Left = value.ToString(CultureInfo.InvariantCulture); }
        }

        public WindowState WindowState
        {
            get { return (WindowState)Enum.Parse(typeof(WindowState), _postavke.UserPreferences.State); }
            set { _postavke.UserPreferences.State = value.ToString(); }
        }

        /// <summary>
        /// Writes every setting, as the Settings window and the licence screen leave them.
        /// </summary>
        public void SaveSettings()
        {
            Zapisi(_postavke);
        }

        /// <summary>
        /// Writes the window placement and the update check, which winUpdateCheck may have
        /// turned off while the main window was open.
        /// </summary>
        public void SaveWindowSettings()
        {
            clsOpcePostavke spremljene = Procitaj();
            spremljene.UserPreferences = _postavke.UserPreferences;
            spremljene.CheckForUpdate = _postavke.CheckForUpdate;
            Zapisi(spremljene);
        }

        /// <summary>
        /// Writes the action winDownload remembers.
        /// </summary>
        public void SaveDownloadSettings()
        {
            clsOpcePostavke spremljene = Procitaj();
            spremljene.DefaultDownloadAction = _postavke.DefaultDownloadAction;
            Zapisi(spremljene);
        }

        private clsOpcePostavke Procitaj()
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(clsOpcePostavke));
            using (TextReader tr = new StreamReader(path))
            {
                return (clsOpcePostavke)deserializer.Deserialize(tr);
            }
        }

        private void Zapisi(clsOpcePostavke postavke)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(clsOpcePostavke));
            using (TextWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, postavke);
            }
        }
    }
}
