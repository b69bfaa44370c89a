/*
 * Settings are mostly kept as text, and callers compare them as text: clsSearch tests Style
 * against "Classic". UpdateLink can only be read here. The window's placement and the download
 * choices each have their own save method, beside SaveSettings.
 */
using System.Windows;

namespace TitloviDownloader.Interfaces
{
    /// <summary>
    /// The program's settings, kept in Data\Settings.xml beside the exe.
    /// </summary>
    interface IclsXmlPostavke
    {
        string InterfaceLanguage { get; set; }
        string License { get; set; }
        string Theme { get; set; }
        string DefaultSearchLanguage { get; set; }
        string Style { get; set; }
        string CheckForUpdate { get; set; }
        string DefaultDownloadFolder { get; set; }
        string DefaultDownloadAction { get; set; }
        string UpdateLink { get; }
        double WindowHeight { get; set; }
        double WindowWidth { get; set; }
        double WindowTop { get; set; }
        double WindowLeft { get; set; }
        /// <summary>
        /// The System.Windows import is needed for this WPF WindowState type.
        /// </summary>
        WindowState WindowState { get; set; }

        void SaveSettings();
        void SaveWindowSettings();
        void SaveDownloadSettings();
    }
}
