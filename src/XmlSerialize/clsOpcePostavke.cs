using System.Xml.Serialization;

namespace TitloviDownloader.XmlSerialize
{
    /// <summary>
    /// Root of Data\Settings.xml, the program's own settings, serialized by XmlSerializer as a
    /// Settings element. The window placement is its UserPreferences element.
    /// </summary>
    [XmlRoot("Settings")]
    public class clsOpcePostavke
    {
        public string InterfaceLanguage { get; set; }
        public string License { get; set; }
        public string Theme { get; set; }
        public string DefaultSearchLanguage { get; set; }
        public string Style { get; set; }
        public string CheckForUpdate { get; set; }
        public string DefaultDownloadFolder { get; set; }
        public string DefaultDownloadAction { get; set; }
        public string UpdateLink { get; set; }
        public UserPreferences UserPreferences { get; set; }
    }
}
