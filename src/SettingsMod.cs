/*
 * Settings window that loads stored preferences from xmlPostavke into its controls, lets the user
 * edit them, and writes them all back when btnPrimjeni_Click calls SaveSettings. Window_Loaded
 * runs load() first, which restores the saved values, then fills the theme list and selects the
 * current theme. Some choices take effect at once: selecting an interface language calls
 * App.SetCulture and refreshes the grid headers, and a theme selection after the first calls
 * App.SetTheme. The display style is held in the field stil and shown by two image buttons, whose
 * Tag of "Selected" or "NotSelected" decides whether hover animations and clicks do anything.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using TitloviDownloader.Interfaces;
using Westwind.Wpf.Controls;
using System.Windows.Markup;
using System.ComponentModel;

namespace TitloviDownloader
{
    public partial class Settings: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for CurrentCulture. It stays null until cmbLanguages_SelectionChanged
        /// assigns it, and Window_Loaded relies on that null.
        /// </summary>
        private CultureInfo _CultureInfo;
        public CultureInfo CurrentCulture
        {
            get { return _CultureInfo; }
            // Raising PropertyChanged lets any binding to CurrentCulture refresh.
            set { _CultureInfo = value; RaisePropertyChanged("CurrentCulture"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Static resource lookup shared by every Settings instance; it supplies the browse
        /// dialog's title.
        /// </summary>
        public static ResourceManager resursi = new ResourceManager("TitloviDownloader.Properties.Resources", typeof(App).Assembly);

        /// <summary>
        /// Both helpers come from static Instanca members, so whatever this window writes through
        /// them is whatever the rest of the program reads from those same members.
        /// </summary>
        IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;
        IclsPopulateDataGrid grid = clsPopulateDataGrid.Instanca;
        /// <summary>
        /// True until the first theme SelectionChanged event, which is consumed without applying a
        /// theme.
        /// </summary>
        private Boolean startup = true;

        /// <summary>
        /// Pending display style, either "Classic" or "WebBased". load() and the image click
        /// handlers set it, and it is persisted only when btnPrimjeni_Click runs.
        /// </summary>
        String stil = String.Empty;

        public Settings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads Style into a local, not the field. The active style's button gets the go image and
        /// Tag "Selected", and the other gets the stop image and "NotSelected". Any other style
        /// value leaves both images and tags unchanged.
        /// </summary>
        private void SetDisplayImages()
        {
            String stil = xmlPostavke.Style;

            if (stil.Equals("Classic"))
            {
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                // An absolute file URI built from the application base folder, so the image loads
                // no matter what the working directory is.
                bi3.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-go-64.png");
                bi3.EndInit();

                //set image source
                btnClassicImage.Source = bi3;
                btnClassicImage.Tag = "Selected";


                BitmapImage bi4 = new BitmapImage();
                bi4.BeginInit();
                bi4.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-stop-64.png");
                bi4.EndInit();

                //set image source
                btnWebImage.Source = bi4;
                btnWebImage.Tag = "NotSelected";
            }
            else if (stil.Equals("WebBased"))
            {
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-stop-64.png");
                bi3.EndInit();

                //set image source
                btnClassicImage.Source = bi3;
                btnClassicImage.Tag = "NotSelected";


                BitmapImage bi4 = new BitmapImage();
                bi4.BeginInit();
                bi4.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-go-64.png");
                bi4.EndInit();

                //set image source
                btnWebImage.Source = bi4;
                btnWebImage.Tag = "Selected";
            }

        }

        /// <summary>
        /// Copies each stored setting into its control. It is called once, from Window_Loaded,
        /// before the theme list exists.
        /// </summary>
        private void load()
        {
            SetDisplayImages();

            String folder = xmlPostavke.DefaultDownloadFolder;
            String jezikSucelja = xmlPostavke.InterfaceLanguage;
            String tipTraganja = xmlPostavke.DefaultSearchLanguage;
            stil = xmlPostavke.Style;
            String kontrolaVerzije = xmlPostavke.CheckForUpdate;

            // Only the exact string "Yes" ticks the box. Any other value leaves the checkbox in
            // its default state.
            if (kontrolaVerzije == "Yes")
            {
                this.chkUpdate.IsChecked = true;
            }

            if (!String.IsNullOrEmpty(folder))
            {
                txtPath.Text = folder;
            }
            else
            {
                // A null or empty stored folder shows as an empty text box.
                txtPath.Text = "";
            }

            // Each listed code selects the item with the same value. Any other non-empty code sets
            // the value to "", and an empty or null code leaves the combo box untouched.
            if (!String.IsNullOrEmpty(tipTraganja))
            {
                switch (tipTraganja)
                {
                    case "en":
                        cmbDefaultJezik.SelectedValue = "en";
                        break;
                    case "hr":
                        cmbDefaultJezik.SelectedValue = "hr";
                        break;
                    case "ba":
                        cmbDefaultJezik.SelectedValue = "ba";
                        break;
                    case "sr":
                        cmbDefaultJezik.SelectedValue = "sr";
                        break;
                    case "si":
                        cmbDefaultJezik.SelectedValue = "si";
                        break;
                    case "rs":
                        cmbDefaultJezik.SelectedValue = "rs";
                        break;
                    case "mk":
                        cmbDefaultJezik.SelectedValue = "mk";
                        break;
                    default:
                        cmbDefaultJezik.SelectedValue = "";
                        break;
                }
            }

            if (!String.IsNullOrEmpty(jezikSucelja))
            {
                // Items are matched by their string Tag. Selecting one fires
                // cmbLanguages_SelectionChanged, which applies that culture and fills
                // CurrentCulture. If no Tag matches, nothing is selected.
                foreach (ComboBoxItem cbi in cmbLanguages.Items)
                {
                    if ((String)cbi.Tag == jezikSucelja)
                    {
                        cbi.IsSelected = true;
                        break;
                    }
                }

            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFolderDialog dlg = new BrowseForFolderDialog();
            dlg.Title = resursi.GetString("lblDefaultDownFolder");
            dlg.InitialExpandedFolder = @"c:\";
            dlg.OKButtonText = "OK";

            // If the dialog is cancelled, txtPath keeps its previous text.
            if (dlg.ShowDialog(this) == true)
            {
                txtPath.Text = dlg.SelectedFolder;
            }
        }

        private void btnZatvori_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from focusing the owner is swallowed so the window still closes.
                this.Owner.Focus();
            }
            catch (Exception)
            {
            }
            this.Close();
        }

        /// <summary>
        /// Writes every control's value into xmlPostavke and then saves once. Style comes from the
        /// pending stil field, not from the images.
        /// </summary>
        private void btnPrimjeni_Click(object sender, RoutedEventArgs e)
        {
            string checkUpdate = string.Empty;

            if (this.chkUpdate.IsChecked == true)
            {
                checkUpdate = "Yes";
            }
            else
            {
                checkUpdate = "No";
            }

            xmlPostavke.Style = stil;
            xmlPostavke.CheckForUpdate = checkUpdate;
            xmlPostavke.DefaultDownloadFolder = txtPath.Text;
            try
            {
                // If no language item is selected, the cast yields null and the resulting
                // exception is caught, so InterfaceLanguage keeps its previous value.
                xmlPostavke.InterfaceLanguage = (cmbLanguages.SelectedValue as ComboBoxItem).Tag as String;
            }
            catch (Exception)
            {
            }
            xmlPostavke.DefaultSearchLanguage = cmbDefaultJezik.SelectedValue.ToString();
            try
            {
                // Theme is stored as the selected item's string form. A missing selection throws,
                // the exception is caught, and Theme stays unchanged.
                xmlPostavke.Theme = cmbThemeSelection.SelectedItem.ToString();
            }
            catch (Exception)
            {
            }
            // Called only after all properties are assigned, so a single save captures every
            // field.
            xmlPostavke.SaveSettings();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            winAbout wa = new winAbout();
            wa.Owner = this;
            // Shown modelessly with this window as owner, so the settings window stays usable.
            wa.Show();
        }

        private void cmbThemeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first event only clears startup. Window_Loaded sets SelectedItem to App.Theme,
            // and that first event is skipped, so the current theme is not applied again. Later
            // picks pass the item's string to App.SetTheme. An event with no added items also
            // clears startup.
            if ((e.AddedItems.Count > 0) && (!startup))
            {
                string strThemeName = e.AddedItems[0].ToString();
                App.SetTheme(strThemeName);
            }
            else
            {
                startup = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // load() must run first. Its language selection fills CurrentCulture, which the lookup
            // below reads.
            load();
            cmbThemeSelection.ItemsSource = GetThemes();
            // Sets the window's XmlLanguage from the thread's current culture, which WPF uses when
            // formatting bound values.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            // This is the window's own CurrentCulture, filled by cmbLanguages_SelectionChanged
            // when load() selects the saved interface language, not the CultureInfo.CurrentCulture
            // read on the line above. When no item matched, the current UI culture is used.
            string culture = (CurrentCulture ?? CultureInfo.CurrentUICulture).IetfLanguageTag;

            // If the tag matches the item that load() already selected, nothing changes. A
            // different match raises cmbLanguages_SelectionChanged again.
            foreach (ComboBoxItem cbi in cmbLanguages.Items)
            {
                if ((String)cbi.Tag == culture)
                {
                    cbi.IsSelected = true;
                    break;
                }
            }
            cmbThemeSelection.SelectedItem = App.Theme;
        }

        /// <summary>
        /// Returns one name per subfolder of the Themes folder under the base directory, in the
        /// order Directory.GetDirectories returns them. If that folder is missing, GetDirectories
        /// throws DirectoryNotFoundException.
        /// </summary>
        private static String[] GetThemes()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\Themes\\";
            string[] themesPath = Directory.GetDirectories(path);

            string[] themes = new string[themesPath.Length];

            int count = 0;
            foreach (string theme in themesPath)
            {
                themes[count] = DirectoryName(theme);
                count++;
            }

            return themes;
        }

        /// <summary>
        /// Returns the text after the last backslash, for example "C:\App\Themes\Dark" gives
        /// "Dark". A path with no backslash gives -1 from LastIndexOf, so Substring(0) returns the
        /// whole string.
        /// </summary>
        static String DirectoryName(string path)
        {
            int lastIndex;
            lastIndex = path.LastIndexOf(@"\");
            path = path.Substring(lastIndex + 1);
            return path;
        }

        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, for example while the items are being reset, is ignored.
            if (cmbLanguages.SelectedValue == null)
                return;

            string culture = (cmbLanguages.SelectedValue as ComboBoxItem).Tag as String;
            // After SetCulture, the thread's CurrentUICulture is read as the window's culture and
            // passed to the grid headers and LocalizationSettings.Current.
            App.SetCulture(culture, false);
            CurrentCulture = CultureInfo.CurrentUICulture;

            grid.changeColumnHeaders();
            LocalizationSettings.Current.CurrentCulture = CurrentCulture;
        }

        /// <summary>
        /// Deletes the stored search items file if it exists and clears the main window's
        /// autocomplete sources. txtImeFilmaPodnapisi is touched only when AssemblyLoaded is true.
        /// The confirmation appears even if no file existed.
        /// </summary>
        private void BtnHistory_Click(object sender, RoutedEventArgs e)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + @"\Data\SearchItems.xml";

            if (File.Exists(path))
            {
                File.Delete(path);
            }
            MainWindow mw = MainWindow.GlavniWindow;

            mw.txtImeFilma.ItemsSource = null;
            if (mw.AssemblyLoaded)
            {
                mw.txtImeFilmaPodnapisi.ItemsSource = null;
            }
            winMessageBox.Show("History deleted.", "Search history deleted.", clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
        }

        private void btnClassicImage_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover storyboards run only on the unselected button, so the selected one keeps its
            // look.
            if (!(btnClassicImage.Tag.Equals("Selected")))
            {
                Storyboard myStoryboard = TryFindResource("onImageHoverClassic") as Storyboard;
                myStoryboard.Begin(this);
            }
        }

        private void btnClassicImage_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!(btnClassicImage.Tag.Equals("Selected")))
            {
                Storyboard myStoryboard = TryFindResource("onImageLeaveClassic") as Storyboard;
                myStoryboard.Begin(this);
            }
        }

        private void btnWebImage_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!(btnWebImage.Tag.Equals("Selected")))
            {
                Storyboard myStoryboard = TryFindResource("onImageEnterWeb") as Storyboard;
                myStoryboard.Begin(this);
            }
        }

        private void btnWebImage_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!(btnWebImage.Tag.Equals("Selected")))
            {
                Storyboard myStoryboard = TryFindResource("onImageLeaveWeb") as Storyboard;
                myStoryboard.Begin(this);
            }
        }

        private void btnWebImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the already selected button does nothing. Otherwise the style becomes
            // WebBased and the grid restyles at once, but the choice is saved only by
            // btnPrimjeni_Click.
            if (!(btnWebImage.Tag.Equals("Selected")))
            {
                stil = "WebBased";
                grid.restyleDataGrid("WebBased");

                btnWebImage.Tag = "Selected";
                btnClassicImage.Tag = "NotSelected";

                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-go-64.png");
                bi3.EndInit();

                //set image source
                btnWebImage.Source = bi3;

                bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-stop-64.png");
                bi3.EndInit();

                //set image source
                btnClassicImage.Source = bi3;

                // The leave storyboard is played here because MouseLeave will now skip it, since
                // this button's Tag is "Selected".
                Storyboard myStoryboard = TryFindResource("onImageLeaveWeb") as Storyboard;
                myStoryboard.Begin(this);
            }
        }

        private void btnClassicImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the web button handler: it switches to Classic, restyles the grid, swaps the
            // tags and images, and plays the leave storyboard that MouseLeave will no longer run.
            if (!(btnClassicImage.Tag.Equals("Selected")))
            {
                stil = "Classic";
                grid.restyleDataGrid("Classic");

                btnClassicImage.Tag = "Selected";
                btnWebImage.Tag = "NotSelected";

                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-go-64.png");
                bi3.EndInit();

                //set image source
                btnClassicImage.Source = bi3;

                bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Button-stop-64.png");
                bi3.EndInit();

                //set image source
                btnWebImage.Source = bi3;

                Storyboard myStoryboard = TryFindResource("onImageLeaveClassic") as Storyboard;
                myStoryboard.Begin(this);
            }
        }
    }
}
