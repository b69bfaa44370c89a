/*
 * Applies the saved theme and language at startup, chooses the first window, and clears Slike\Temp
 * under the base directory on exit. OnStartup reads values from clsXmlPostavke.Instanca and falls
 * back to "Aero" and "en-US" when they are empty. It then passes the theme to SetTheme, sets
 * StartupUri, registers localization resources and calls SetCulture. SetTheme and SetCulture are
 * public and static, so they can also run after startup. SetTheme keeps the static Theme field
 * matched to the dictionary it loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Globalization;
using System.Windows.Markup;
using Westwind.Wpf.Controls;
using TitloviDownloader.XmlSerialize;


namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds the name of the last theme passed to SetTheme. OnStartup first fills it from
        /// settings and uses "Aero" when the saved value is empty.
        /// </summary>
        public static string Theme;

        /// <summary>
        /// Application.Current already refers to this instance here, so the exit handler is
        /// attached before startup runs.
        /// </summary>
        public App()
        {
            Application.Current.Exit += new ExitEventHandler(Current_Exit);
            AppDomain.CurrentDomain.AppendPrivatePath("Data");
        }

        private clsXmlPostavke xmlPostavke;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            xmlPostavke = clsXmlPostavke.Instanca;
            string jezik = xmlPostavke.InterfaceLanguage;
            string licenca = xmlPostavke.License;
            Theme = xmlPostavke.Theme;

            if (string.IsNullOrEmpty(Theme))
            {
                Theme = "Aero";
            }
            SetTheme(Theme);

            if (string.IsNullOrEmpty(jezik))
            {
                jezik = "en-US";
            }

            // Only the exact, case-sensitive string "Yes" opens the licence screen first. Null,
            // empty or any other value goes to MainWindow.
            if (licenca == "Yes")
            {
                this.StartupUri = new Uri("Windows/LicenseScreen.xaml", System.UriKind.RelativeOrAbsolute);
            }
            else
            {
                this.StartupUri = new Uri("MainWindow.xaml", System.UriKind.RelativeOrAbsolute);
            }

            LocalizationSettings.Initialize(this.GetType().Assembly, TitloviDownloader.Properties.Resources.ResourceManager);
            LocalizationSettings.AddAssembly("TitloviDownloader", this.GetType().Assembly);

            // Uses the overload that does not rebuild windows, because no window has been created
            // from StartupUri yet.
            SetCulture(jezik);
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            emptyTemp();
        }

        /// <summary>
        /// Deletes every file, and every subfolder with its contents, but keeps the Temp folder
        /// itself. Nothing happens if the folder does not exist.
        /// </summary>
        private void emptyTemp()
        {
            string folderSlikeTempPath;

            folderSlikeTempPath = AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Temp\\";

            if (Directory.Exists(folderSlikeTempPath))
            {
                string[] files = Directory.GetFiles(folderSlikeTempPath);
                foreach (string file in files)
                {
                    File.Delete(file);
                }

                string[] dirs = Directory.GetDirectories(folderSlikeTempPath);
                foreach (string dir in dirs)
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        public static void SetCulture(string culture)
        {
            SetCulture(culture, false);
        }
        /// <summary>
        /// Returns early on null, or when the tag matches the current UI culture exactly. For
        /// example, "en-US" while in en-US does nothing, but "en-us" counts as a change. An empty
        /// string creates no culture but still runs the language override and the optional reload.
        /// </summary>
        public static void SetCulture(string culture, bool closeAllWindowsReloadMain)
        {
            if (culture == null) return;
            bool changed = culture != Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;

            if (!changed) return;

            if (!string.IsNullOrEmpty(culture))
            {
                var ci = new CultureInfo(culture);
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }

            try
            {
                // WPF allows this metadata override only once per type, so any later call throws.
                // The empty catch lets repeated language switches continue. It runs after the
                // culture is set, so the elements' default language is the new one.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            }
            catch { }

            if (closeAllWindowsReloadMain)
            {
                // Needs at least one open window and rebuilds the first one. The window's type is
                // created again by full name from the executing assembly, which needs a
                // parameterless constructor.
                var win1 = Application.Current.Windows[0]; // glavni.
                var type = Application.Current.Windows[0].GetType();
                var win = Assembly.GetExecutingAssembly().CreateInstance(type.FullName) as Window;

                // The copy takes the old position and is shown before the other windows close, so
                // one window stays open throughout.
                win.Top = win1.Top;
                win.Left = win1.Left;
                win.Show();

                foreach (Window win2 in Application.Current.Windows)
                {
                    if (win != win2) win2.Close();
                }
            }

        }

        public static void SetTheme(string theme)
        {
            if (string.IsNullOrEmpty(theme)) return;
            // Remove old dictionar /theme
            foreach (ResourceDictionary dic in Application.Current.Resources.MergedDictionaries)
            {
                // The break is required: removing from MergedDictionaries and then continuing the
                // foreach would invalidate the enumerator.
                if (dic.Source != null && dic.Source.ToString().Contains("Themes/"))
                {
                    Application.Current.Resources.MergedDictionaries.Remove(dic);
                    break;
                }
            }

            // Add new dictionar based on selected theme
            if (theme == "Aero")
            {
                var uriAero = new Uri("PresentationFramework.Aero;V3.0.0.0;31bf3856ad364e35;component\\themes/aero.normalcolor.xaml", UriKind.Relative);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(uriAero) as ResourceDictionary);
            }
            else
            {  
                var resDict = new ResourceDictionary();
                // Any other name maps into the Themes folder. For example, "Dark" becomes
                // "Themes/Dark/Dark.xaml".
                resDict.Source = new Uri(string.Format("Themes/{0}/{0}.xaml", theme), UriKind.Relative);
                Application.Current.Resources.MergedDictionaries.Add(resDict);
            }

            Theme = theme;
        }

    }
}
