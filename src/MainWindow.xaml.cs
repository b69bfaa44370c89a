/*
 * The main window of a subtitle downloader with two search tabs, the second shown only when the
 * PodnapisiPlugin assembly loads. On Loaded it restores the saved window geometry, tries to load
 * the plugin, hooks the grid column events, and calls OnLoad, which wires the singleton helpers
 * and builds the result grids. Search and download clicks copy the form values into those
 * singletons and start worker threads. The shared thread fields refuse a second search or download
 * while one is running. Column widths and order, and the window geometry, go to the settings
 * singletons and are saved when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Data;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Collections.Specialized;
using PodnapisiPlugin;
using TitloviDownloader.Interfaces;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Diagnostics;
using TitloviDownloader.IMDB;
using System.Reflection;
using System.Resources;
using TitloviDownloader.Classes;

namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        
        #region Fields
        /// <summary>
        /// Set to true only in GlavniProzor_Loaded when Assembly.Load succeeds. OnLoad reads it to
        /// decide whether the Podnapisi grid and boxes are set up.
        /// </summary>
        private bool _assemblyLoaded;
        /// <summary>
        /// Fetched on the first search click. The column resize and reorder handlers write widths
        /// and order through it.
        /// </summary>
        private clsGridSettings gridSettings;
        private IclsPodnapisiSearch podnapisiSearch;
        private IclsSearchItems itemi;
        private IclsPopulateDataGrid populate;
        private IclsDownload downloadTitla;
        private IclsSearch pretraga;
        private IclsImdb imdb;
        private clsPodnapisiPoster poster;
        /// <summary>
        /// Holds the last download thread. Both download paths check IsAlive on it, so only one
        /// download runs at a time across both tabs.
        /// </summary>
        private Thread thrDownload;
        /// <summary>
        /// Replaced on every result selection change, so earlier poster threads are not tracked
        /// once a new one starts.
        /// </summary>
        private Thread thrPoster;
        /// <summary>
        /// Shared by both tabs, so a running Titlovi search also blocks a Podnapisi search, and the
        /// reverse.
        /// </summary>
        private Thread thrSearch;
        private Thread updateCheck;
        /// <summary>
        /// This flag and the next make Storyboard play each tab's storyboard once. This file never
        /// sets them back to false.
        /// </summary>
        private bool btnTitloviKliknut;
        private bool btnPodnapisiKliknut;
        /// <summary>
        /// Set when the RSS window opens. This file clears it only through the public setter, never
        /// itself.
        /// </summary>
        private bool winRssRunning;
        private bool trailerRunning;
        private static MainWindow _mainWindow;
        /// <summary>
        /// Per-session trailer cache keyed by IMDb id, created on the first trailer click and never
        /// cleared here.
        /// </summary>
        private List<clsImdbTrailers> _listaTrailera;
        #endregion

        #region Properties

        internal IclsPopulateDataGrid Populate
        {
            get { return populate; }
        }

        internal IclsXmlPostavke XmlPostavke
        {
            get { return xmlPostavke; }
        }

        /// <summary>
        /// False until GlavniProzor_Loaded has tried to load the plugin.
        /// </summary>
        public bool AssemblyLoaded
        {
            get { return _assemblyLoaded; }
        }

        public bool TrailerRunning
        {
            get { return trailerRunning; }
            set { trailerRunning = value; }
        }

        public bool WinRssRunning
        {
            get { return winRssRunning; }
            set { winRssRunning = value; }
        }
        #endregion

        #region Global Variables

        /// <summary>
        /// Settings singleton. GlavniProzor_Loaded and OnLoad read window geometry, language, style
        /// and update options from it, and Window_Closing writes the geometry back.
        /// </summary>
        IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;
        /// <summary>
        /// Localized strings for the message boxes, looked up by keys such as notificationName and
        /// the obavijest entries.
        /// </summary>
        public static ResourceManager resursi = new ResourceManager("TitloviDownloader.Properties.Resources", typeof(App).Assembly);
        /// <summary>
        /// Two-element array reused by both download paths. Index 0 holds the download link, also
        /// copied to Vrijednost; index 1 holds the browser link. The array object itself is passed
        /// to GetSubInfo on the worker thread.
        /// </summary>
        String[] vrijednost = new String[2];
        String _odabraniImdb = string.Empty;
        #endregion

        #region Constructor

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null until OnLoad has run and stored the window.
        /// </summary>
        public static MainWindow GlavniWindow
        {
            get
            {
                return _mainWindow;
            }
        }
        #endregion

        #region OnLoad Method
        /// <summary>
        /// Runs from GlavniProzor_Loaded after _assemblyLoaded is known. The helpers must get this
        /// window and the grid before any populate call, because the populate calls build columns
        /// into the grid they were given.
        /// </summary>
        private void OnLoad()
        {
            itemi = clsSearchItems.Instanca;
            populate = clsPopulateDataGrid.Instanca;
            downloadTitla = clsDownload.Instanca;
            // GlavniProzor is the window's own named element, so this stores this window in the
            // static field.
            _mainWindow = GlavniProzor;

            // The stored search history becomes the autocomplete source of the name box. A null
            // list leaves ItemsSource unset.
            List<clsUpitiPretrage> lista = itemi.Lista;
            if (lista != null)
            {
                txtImeFilma.ItemsSource = lista;
            }

            populate.GlavnaForma = this;
            populate.DgvRezultati = dgvRezultati;
            downloadTitla.MainWindow = this;
            string defaultLang = xmlPostavke.DefaultSearchLanguage;
            string definedStyle = xmlPostavke.Style;

            // An empty or missing default language keeps the combo box's XAML selection.
            if (!string.IsNullOrEmpty(defaultLang))
            {
                OdaberiJezik(cmbJezici, defaultLang);
            }

            // The Style setting picks the column layout. Any value other than "WebBased" or
            // "Classic" leaves the Titlovi grid unpopulated here.
            if (definedStyle == "WebBased")
            {
                populate.populateDataGridWeb();
            }
            else if (definedStyle == "Classic")
            {
                populate.populateDataGridClassic();
            }

            if (_assemblyLoaded)
            {
                PodnapisiStuff(defaultLang, lista);
            }
        }

        /// <summary>
        /// Podnapisi counterpart of the Titlovi setup in OnLoad. The grid must be handed to
        /// populate before PopulatePodnapisiGrid runs. Unlike OnLoad, it calls OdaberiJezik even
        /// when defaultLang is empty.
        /// </summary>
        private void PodnapisiStuff(string defaultLang, List<clsUpitiPretrage> lista)
        {
            if (lista != null)
            {
                txtImeFilmaPodnapisi.ItemsSource = lista;
            }

            populate.DgvResultsPodnapisi = dgvResultsPodnapisi;
            OdaberiJezik(cmbJeziciPodnapisi, defaultLang);

            populate.PopulatePodnapisiGrid();
        }

        /// <summary>
        /// DefaultSearchLanguage holds the short code that is the Tag of the language items, while
        /// the searches read the visible name through SelectedValue. A code no item has leaves the
        /// selection as it is.
        /// </summary>
        private static void OdaberiJezik(ComboBox jezici, string kod)
        {
            // The loop does not stop at a match, so if several items share a Tag the last one
            // stays selected. A Tag that is not a string makes the cast throw.
            foreach (ComboBoxItem jezik in jezici.Items)
            {
                if ((string)jezik.Tag == kod)
                {
                    jezici.SelectedItem = jezik;
                }
            }
        }

        /// <summary>
        /// Each call flips the loading adorner and both group boxes, so calls must come in pairs.
        /// The first shows the adorner and disables the boxes, and the second undoes it.
        /// </summary>
        public void StartStopWait()
        {
            Loading.IsAdornerVisible = !Loading.IsAdornerVisible;
            grbAlati.IsEnabled = !grbAlati.IsEnabled;
            grbPretrazi.IsEnabled = !grbPretrazi.IsEnabled;
        }
        #endregion

        #region btnClicks
        private void btnPretrazi_Click(object sender, RoutedEventArgs e)
        {
            // Fetched lazily here rather than in OnLoad.
            if (gridSettings == null)
            {
                gridSettings = clsGridSettings.Instanca;
            }

            // The Podnapisi tab is checked first, and the return keeps the Titlovi path from
            // running too.
            if (tabPodnapisi.IsSelected)
            {
                PodnapisiSearch();
                return;
            }

            if (tabTitlovi.IsSelected)
            {
                TitloviSearch();
            }
        }

        /// <summary>
        /// Requires a non-empty name. The Tag of the selected type item, "mov" or "ser", picks a
        /// movie or series search, and any other Tag gets an alert. SelectedValue is cast straight
        /// to ComboBoxItem, which holds because GlavniProzor_Loaded preselects index 0.
        /// </summary>
        private void PodnapisiSearch()
        {
            if (txtImeFilmaPodnapisi.Text != "")
            {
                if (podnapisiSearch == null)
                {
                    podnapisiSearch = clsPodnapisiSearch.Instanca;
                    podnapisiSearch.GlavnaForma = this;
                }

                if (((ComboBoxItem)cmbTypePodnapisi.SelectedValue).Tag.ToString() == "mov")
                {
                    try
                    {
                        // A null thrSearch means no search has started yet in this session.
                        if (thrSearch != null)
                        {
                            if (thrSearch.ThreadState == System.Threading.ThreadState.Running)
                            {
                                winMessageBox.Show("Search in progress",
                                    "Search is already in progress, please standby.",
                                    clsMessageBoxButtons.OK, clsMessageBoxImage.Information);

                                return;
                            }
                        }

                        // The name goes into history before the search starts. The list is re-read
                        // below and bound to both name boxes, so the new entry shows in
                        // autocomplete on either tab.
                        itemi.AddSearchItem(txtImeFilmaPodnapisi.Text);
                        podnapisiSearch.SearchType = PodnapisiPlugin.SearchType.Movie;
                        podnapisiSearch.MovieName = txtImeFilmaPodnapisi.Text;
                        podnapisiSearch.Release = txtReleasePodnapisi.Text;
                        podnapisiSearch.Year = txtGodinaPodnapisi.Text;
                        // Podnapisi takes a language code, so the visible name is converted here.
                        // Titlovi is given the name itself.
                        podnapisiSearch.Language = clsPodnapisiGeneral.GetLanguageCode(cmbJeziciPodnapisi.SelectedValue.ToString());
                        // CreateSearchUrl runs on the new thread, so this method returns before
                        // any results exist.
                        thrSearch = new System.Threading.Thread(podnapisiSearch.CreateSearchUrl);

                        try
                        {
                            thrSearch.Start();
                        }
                        catch (Exception)
                        {
                            // A failure to start the thread is only reported in a Windows Forms
                            // box. The history rebinding below still runs.
                            System.Windows.Forms.MessageBox.Show("ThreadException!!!!");
                        }

                        List<clsUpitiPretrage> data = itemi.Lista;

                        if (data != null)
                        {
                            txtImeFilmaPodnapisi.ItemsSource = data;
                            txtImeFilma.ItemsSource = data;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while filling the search, such as a null SelectedValue, are shown
                        // with the exception text as details.
                        winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest7"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                    }
                }
                else if (((ComboBoxItem)cmbTypePodnapisi.SelectedValue).Tag.ToString() == "ser")
                {
                    try
                    {
                        if (thrSearch != null)
                        {
                            if (thrSearch.ThreadState == System.Threading.ThreadState.Running)
                            {
                                winMessageBox.Show("Search in progress",
                                    "Search is already in progress, please standby.",
                                    clsMessageBoxButtons.OK, clsMessageBoxImage.Information);

                                return;
                            }
                        }

                        itemi.AddSearchItem(txtImeFilmaPodnapisi.Text);
                        podnapisiSearch.SearchType = PodnapisiPlugin.SearchType.TVSeries;
                        podnapisiSearch.MovieName = txtImeFilmaPodnapisi.Text;
                        podnapisiSearch.Release = txtReleasePodnapisi.Text;
                        podnapisiSearch.Year = txtGodinaPodnapisi.Text;
                        podnapisiSearch.Language = clsPodnapisiGeneral.GetLanguageCode(cmbJeziciPodnapisi.SelectedValue.ToString());
                        // With the season pack box checked, Episode is "0", because
                        // chkSeasonPackPodnapisi_Checked writes that value and disables the box.
                        podnapisiSearch.Episode = txtEpisodePodnapisi.Text;
                        podnapisiSearch.Season = txtSeasonPodnapisi.Text;
                        // IsChecked.Value throws if the checkbox is in its indeterminate state;
                        // that exception lands in the catch below.
                        podnapisiSearch.SeasonPack = chkSeasonPackPodnapisi.IsChecked.Value;
                        thrSearch = new System.Threading.Thread(podnapisiSearch.CreateSearchUrl);

                        try
                        {
                            thrSearch.Start();
                        }
                        catch (Exception)
                        {
                            System.Windows.Forms.MessageBox.Show("ThreadException!!!!");
                        }

                        List<clsUpitiPretrage> data = itemi.Lista;

                        if (data != null)
                        {
                            txtImeFilma.ItemsSource = data;
                            txtImeFilmaPodnapisi.ItemsSource = data;
                        }
                    }
                    catch (Exception ex)
                    {
                        winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest7"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                    }
                }
                else
                {
                    // Reached when the selected type item's Tag is neither "mov" nor "ser".
                    winMessageBox.Show("Search error.",
                                    "You must choose the type of subtitle to search for, Movie or Series.",
                                    clsMessageBoxButtons.OK, clsMessageBoxImage.Alert);

                    return;
                }
            }
            else
            {
                winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest1"), clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Rejects an empty name, a filled Year box and a one-character name before starting
        /// dohvatiTitlovePoNaslovu on thrSearch.
        /// </summary>
        private void TitloviSearch()
        {
            if (txtImeFilma.Text == "")
            {
                winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest1"), clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
                return;
            }

            // A search runs only while the Year box is empty. With a year entered, the user is
            // told that the search is by title only.
            if (txtGodina.Text == string.Empty)
            {
                if (pretraga == null)
                {
                    pretraga = clsSearch.Instanca;
                    pretraga.GlavnaForma = this;
                }

                // A one-character name such as "A" gives Length 1 and only turns the border red.
                // This method never restores the border.
                if (txtImeFilma.Text.Length > 1)
                {
                    try
                    {
                        if (thrSearch != null)
                        {
                            if (thrSearch.ThreadState == System.Threading.ThreadState.Running)
                            {
                                winMessageBox.Show("Search in progress",
                                    "Search is already in progress, please standby.",
                                    clsMessageBoxButtons.OK, clsMessageBoxImage.Information);

                                return;
                            }
                        }

                        itemi.AddSearchItem(txtImeFilma.Text);
                        pretraga.SearchQuery = txtImeFilma.Text;
                        // cmbJezici uses SelectedValuePath="Content", so this is the visible
                        // language name, for example "Hrvatski". DefaultSearchLanguage holds the
                        // item's Tag code instead, which OnLoad preselects by.
                        pretraga.SelectedLanguage = cmbJezici.SelectedValue.ToString();
                        // dohvatiTitlovePoNaslovu reads SearchQuery and SelectedLanguage, which
                        // were set just above, so those two must be assigned before the thread
                        // starts.
                        thrSearch = new System.Threading.Thread(pretraga.dohvatiTitlovePoNaslovu);

                        try
                        {
                            thrSearch.Start();
                        }
                        catch (Exception)
                        {
                            System.Windows.Forms.MessageBox.Show("ThreadException!!!!");
                        }

                        List<clsUpitiPretrage> data = itemi.Lista;

                        if (data != null)
                        {
                            txtImeFilma.ItemsSource = data;
                            txtImeFilmaPodnapisi.ItemsSource = data;
                        }
                    }
                    catch (Exception ex)
                    {
                        winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest7"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                    }
                }
                else
                {
                    txtImeFilma.BorderBrush = new SolidColorBrush(Colors.Red);
                }
            }
            else
            {
                winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest2"), clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Close raises Window_Closing, so leaving through this button also saves the settings.
        /// </summary>
        private void btnIzlaz_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// WindowState is saved with the size and position, and GlavniProzor_Loaded restores all
        /// five in the same order on the next start.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            xmlPostavke.WindowHeight = this.Height;
            xmlPostavke.WindowWidth = this.Width;
            xmlPostavke.WindowTop = this.Top;
            xmlPostavke.WindowLeft = this.Left;
            xmlPostavke.WindowState = this.WindowState;
            xmlPostavke.SaveWindowSettings();
            // Column widths and order dragged in the grids are kept in memory until now.
            clsGridSettings.Instanca.SaveSettings();
        }

        /// <summary>
        /// Opens the row's DownloadBrowser link with the shell's default handler. With no row
        /// selected, the as cast gives null and the Row access throws. With neither tab selected,
        /// browserLink stays empty and Process.Start throws. Both errors are shown as obavijest3.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            string browserLink = string.Empty;
            try
            {
                if (tabPodnapisi.IsSelected)
                {
                    browserLink = (lstViewPodnapisi.SelectedItem as DataRowView).Row["DownloadBrowser"].ToString();
                }

                if (tabTitlovi.IsSelected)
                {
                    browserLink = (lstView.SelectedItem as DataRowView).Row["DownloadBrowser"].ToString();
                }

                Process.Start(browserLink);
            }
            catch (Exception ex)
            {
                winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest3"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
            }
        }

        private void btnDownloadHTTP_Click(object sender, RoutedEventArgs e)
        {
            if (tabPodnapisi.IsSelected)
            {
                PodnapisiDownload();
                return;
            }

            if (tabTitlovi.IsSelected)
            {
                TitloviDownload();
            }
        }

        /// <summary>
        /// Acts only when exactly one row is selected; with none or several it does nothing. The
        /// page behind the browser link is scraped on the UI thread, and the result is appended to
        /// the site root to form the HTTP link. This happens before the busy check, so the label
        /// and the shared array are updated even when no thread starts.
        /// </summary>
        private void PodnapisiDownload()
        {
            int selectedCount = lstViewPodnapisi.SelectedItems.Count;

            if (selectedCount == 1)
            {
                lblProgress1.Content = "Download Starting";
                string browserLink = (lstViewPodnapisi.SelectedItem as DataRowView).Row["DownloadBrowser"].ToString();
                string HttpLink = "http://www.podnapisi.net" + clsPodnapisiScrape.ScrapeHTML(browserLink);
                vrijednost[0] = HttpLink;
                vrijednost[1] = browserLink;

                try
                {
                    // A download thread that is still alive, also while it waits on the network,
                    // blocks a new one, and the link it downloads is left as it is.
                    if (thrDownload != null && thrDownload.IsAlive)
                    {
                        winMessageBox.Show("Download in progress",
                            "A download is already running.\nPlease wait for its completion before starting a new one.",
                            clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
                    }
                    else
                    {
                        downloadTitla.Vrijednost = vrijednost[0];
                        thrDownload = new Thread(downloadTitla.GetSubInfo);
                        thrDownload.Start(vrijednost);
                    }

                    // The action and folder are re-read from settings on every attempt, including
                    // refused ones.
                    downloadTitla.DownloadAction = xmlPostavke.DefaultDownloadAction;
                    downloadTitla.DefaultDownloadFolder = xmlPostavke.DefaultDownloadFolder;
                }
                catch (Exception ex)
                {
                    winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest4"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Same flow as PodnapisiDownload, except that the Download column already holds the direct
        /// link, so nothing is scraped. The progress label changes only when a thread actually
        /// starts.
        /// </summary>
        private void TitloviDownload()
        {
            int selectedCount = lstView.SelectedItems.Count;

            if (selectedCount == 1)
            {
                vrijednost[0] = (lstView.SelectedItem as DataRowView).Row["Download"].ToString();
                vrijednost[1] = (lstView.SelectedItem as DataRowView).Row["DownloadBrowser"].ToString();

                try
                {
                    if (thrDownload != null && thrDownload.IsAlive)
                    {
                        winMessageBox.Show("Download in progress",
                            "A download is already running.\nPlease wait for its completion before starting a new one.",
                            clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
                    }
                    else
                    {
                        downloadTitla.Vrijednost = vrijednost[0];
                        lblProgress.Content = "Download Starting";
                        thrDownload = new Thread(downloadTitla.GetSubInfo);
                        thrDownload.Start(vrijednost);
                    }

                    downloadTitla.DownloadAction = xmlPostavke.DefaultDownloadAction;
                    downloadTitla.DefaultDownloadFolder = xmlPostavke.DefaultDownloadFolder;
                }
                catch (Exception ex)
                {
                    winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest4"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                }
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Enter in a search box runs the same search as the button. The cast yields null, and
        /// btnPretrazi_Click does not read its event arguments.
        /// </summary>
        private void txtBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnPretrazi_Click(this, EventArgs.Empty as RoutedEventArgs);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The storyboards come from window resources. Visibility.Hidden matches neither case, so
        /// in that state the click does nothing.
        /// </summary>
        private void btnHideGridTitlovi_Click(object sender, RoutedEventArgs e)
        {
            switch (gridSearchTitlovi.Visibility)
            {
                case Visibility.Collapsed:
                    Storyboard showBox = (Storyboard)this.FindResource("ShowTitloviSearchBox");
                    showBox.Begin();
                    btnHideGridTitlovi.ToolTip = "Hide SearchBox";
                    break;
                case Visibility.Visible:
                    Storyboard hideBox = (Storyboard)this.FindResource("HideTitloviSearchBox");
                    hideBox.Begin();
                    btnHideGridTitlovi.ToolTip = "Show SearchBox";
                    break;
            }
        }

        /// <summary>
        /// Public entry that plays a tab's result storyboard the first time it is asked for that
        /// tab. Later calls for the same tab are ignored because of the flags.
        /// </summary>
        public void Storyboard(GridType type)
        {
            switch (type)
            {
                case GridType.PodnapisiGrid:
                    if (!btnPodnapisiKliknut)
                    {
                        PodnapisiSearch_BeginStoryboard.Storyboard.Begin();
                        btnPodnapisiKliknut = true;
                    }
                    break;
                case GridType.TitloviGrid:
                    if (!btnTitloviKliknut)
                    {
                        btnPretraziClicked_BeginStoryboard.Storyboard.Begin();
                        btnTitloviKliknut = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Selects all text on focus, so typing replaces the previous query.
        /// </summary>
        private void txtImeFilma_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// The logo link depends on the selected tab, matching the logo set in
        /// taboviCollection_SelectionChanged.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (tabTitlovi.IsSelected)
            {
                string url = "http://forum.titlovi.com/titlovidownloader_t31448.html";
                Process.Start(url);
                return;
            }

            if (tabPodnapisi.IsSelected)
            {
                string url = "http://www.podnapisi.net";
                Process.Start(url);
            }
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Only the Titlovi tab opens an IMDb page, built from the row's imdbId. A missing
        /// selection or column throws, and the catch returns silently.
        /// </summary>
        private void Poster_Clicked(object sender, MouseEventArgs e)
        {
            if (tabTitlovi.IsSelected)
            {
                try
                {
                    string imdbId = (lstView.SelectedItem as DataRowView).Row["imdbId"].ToString();
                    string url = "http://www.imdb.com/title/" + imdbId + "/";
                    Process.Start(url);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private void Poster_MouseEnter(object sender, MouseEventArgs e)
        {
            if (tabTitlovi.IsSelected)
            {
                this.Cursor = Cursors.Hand;
            }

        }

        private void Poster_MouseLeave(object sender, MouseEventArgs e)
        {
            if (tabTitlovi.IsSelected)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Opened modally, so the main window is blocked until Settings closes.
        /// </summary>
        private void btnPostavke_Click(object sender, RoutedEventArgs e)
        {
            Settings settings = new Settings();
            settings.Owner = this;
            settings.ShowDialog();
        }

        /// <summary>
        /// Public entry that shows a fixed header and puts the given exception text in the details
        /// area.
        /// </summary>
        public void ShowSearchErrorMessage(string exception)
        {
            winMessageBox.Show("Error",
                "Error 101:\nUnable to open WebRequest.\n\nSee details below.",
                "Please copy and post the text below to our forum to help solve the issue:\n\n"+exception,
                clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
        }

        /// <summary>
        /// Works on the Titlovi list only and needs exactly one selected row. This local
        /// three-element vrijednost hides the two-element field: index 0 is the trailer URL, 1 the
        /// title, 2 the year.
        /// </summary>
        private void btnTrailer_Click(object sender, RoutedEventArgs e)
        {
            bool trailerFound = false;
            String[] vrijednost = new string[3];
            int selectedCount = lstView.SelectedItems.Count;

            if (selectedCount == 1)
            {
                string imdbId = (lstView.SelectedItem as DataRowView).Row["imdbId"].ToString();

                imdb = TitloviDownloader.IMDB.clsImdb.Instanca;

                // On the first click the list is created and the lookup skipped, so the first
                // trailer always comes from ImdbTrailer.
                if (_listaTrailera == null)
                {
                    _listaTrailera = new List<clsImdbTrailers>();
                }
                else
                {
                    foreach (var traileri in _listaTrailera)
                    {
                        if (traileri.ImdbId == imdbId)
                        {
                            vrijednost[0] = traileri.TrailerUrl;
                            vrijednost[1] = traileri.Title;
                            vrijednost[2] = traileri.Year;
                            trailerFound = true;

                            break;
                        }
                    }
                }

                // Misses are cached even when no URL came back, so later clicks for the same id
                // reuse that result without calling ImdbTrailer again.
                if (!trailerFound)
                {
                    vrijednost = imdb.ImdbTrailer(imdbId, false);
                    clsImdbTrailers trailerClass = new clsImdbTrailers();
                    trailerClass.TrailerUrl = vrijednost[0];
                    trailerClass.Title = vrijednost[1];
                    trailerClass.Year = vrijednost[2];
                    trailerClass.ImdbId = imdbId;
                    _listaTrailera.Add(trailerClass);
                }

                // The viewer is only opened when a URL was found; setting VideoUrl shows it. The
                // button is disabled and trailerRunning set before that, so the viewer, when it
                // closes, also after a player error, resets them through TrailerRunning.
                if (vrijednost[0] != null)
                {
                    winVideoViewer winVideo = new winVideoViewer();
                    winVideo.Owner = this;
                    winVideo.MovieName = vrijednost[1];
                    winVideo.Year = vrijednost[2];
                    btnTrailer.IsEnabled = false;
                    trailerRunning = true;
                    winVideo.VideoUrl = vrijednost[0];
                }
            }
        }

        /// <summary>
        /// Opens the RSS window without an owner-blocking dialog. The flag stops a second copy
        /// while it is true.
        /// </summary>
        private void btnRss_Click(object sender, RoutedEventArgs e)
        {
            if (!winRssRunning)
            {
                winRssRunning = true;
                winRssFeed winRss = new winRssFeed();
                winRss.Owner = this;
                winRss.Show();
            }
        }
        #endregion

        /// <summary>
        /// A season pack has no single episode, so the box is fixed to "0" for the series search
        /// and locked. Unchecking clears it and unlocks it.
        /// </summary>
        private void chkSeasonPackPodnapisi_Checked(object sender, RoutedEventArgs e)
        {
            txtEpisodePodnapisi.Text = "0";
            txtEpisodePodnapisi.IsEnabled = false;
        }

        private void chkSeasonPackPodnapisi_Unchecked(object sender, RoutedEventArgs e)
        {
            txtEpisodePodnapisi.Text = "";
            txtEpisodePodnapisi.IsEnabled = true;
        }

        /// <summary>
        /// The order matters here. The plugin load sets _assemblyLoaded before OnLoad reads it, and
        /// the event hooks are in place before OnLoad builds the grid columns.
        /// </summary>
        private void GlavniProzor_Loaded(object sender, RoutedEventArgs e)
        {
            imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/titloviLogo.png"));

            try
            {
                // Assembly.Load throws when the assembly cannot be found or loaded. Any exception
                // leaves _assemblyLoaded false and hides the tab below.
                Assembly.Load("PodnapisiPlugin");
                _assemblyLoaded = true;
            }
            catch (Exception)
            {
                //nothing to do, assembly not loaded
            }

            if (!_assemblyLoaded)
            {
                tabPodnapisi.IsEnabled = false;
                tabPodnapisi.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.Height = xmlPostavke.WindowHeight;
            this.Width = xmlPostavke.WindowWidth;
            this.Top = xmlPostavke.WindowTop;
            this.Left = xmlPostavke.WindowLeft;
            this.WindowState = xmlPostavke.WindowState;
            // Index 0 fires cmbTypePodnapisi_SelectionChanged, which hides the series options. It
            // also gives PodnapisiSearch a selected item to cast.
            cmbTypePodnapisi.SelectedIndex = 0;

            //Lets track selection changes in the Tabs
            taboviCollection.SelectionChanged += new SelectionChangedEventHandler(taboviCollection_SelectionChanged);

            //Lets track when column changes events on GridViews
            dgvRezultati.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(dgvRezultati_CollectionChanged);
            // Both grids share one handler, which picks the grid from the selected tab rather than
            // from sender.
            dgvResultsPodnapisi.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(dgvRezultati_CollectionChanged);

            //register the DragDelta event handler (i.e. for when columns are resizes
            lstView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            // Passing true receives DragDelta events even after the column header has marked them
            // handled, so resizes still reach Thumb_DragDelta.
            lstViewPodnapisi.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            //update grid content (both datagrids, titlovi and podnapisi)

            //start the onLoad tasks, mandatory before the Grid creation
            OnLoad();

            //udate check

            string checkForUpdates = xmlPostavke.CheckForUpdate;

            // Only the exact value "Yes" starts the check. The thread is a background thread, so
            // it does not keep the process alive after the window closes.
            if (checkForUpdates == "Yes")
            {
                updateCheck = new Thread(Check_for_updates);
                updateCheck.IsBackground = true;
                updateCheck.SetApartmentState(ApartmentState.STA);
                updateCheck.Start();
            }
        }
        
        /// <summary>
        /// Check if there is a newer version of the program.
        /// This is an asynchronous check, it won't freeze the client
        /// </summary>
        private void Check_for_updates() 
        {
            // Runs on updateCheck, an STA background thread started in GlavniProzor_Loaded.
            clsUpdateCheck _update = new clsUpdateCheck();
            _update.provjeraVerzije(); 
        }

        /// <summary>
        /// Walks from the dragged thumb to its header and then its column, and records the column's
        /// current width after each drag step. Thumbs outside a sortable column header give null
        /// casts, and the resulting exception is swallowed.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                Thumb thumb = e.OriginalSource as Thumb;
                GridViewColumnHeader header = thumb.TemplatedParent as GridViewColumnHeader;
                SortableGridViewColumn stupac = header.Column as SortableGridViewColumn;

                if (tabPodnapisi.IsSelected)
                {
                    gridSettings.SpremiSirinuStupaca(stupac.ColumnName, stupac.Width, GridType.PodnapisiGrid);
                }
                else if (tabTitlovi.IsSelected)
                {
                    gridSettings.SpremiSirinuStupaca(stupac.ColumnName, stupac.Width, GridType.TitloviGrid);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Add and Remove are ignored. Other changes, such as Move when a header is dragged to a
        /// new place, rewrite every column's index for the grid of the selected tab.
        /// </summary>
        private void dgvRezultati_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove && e.Action != NotifyCollectionChangedAction.Add)
            {
                if (tabTitlovi.IsSelected)
                {
                    // Here i counts every position, so a column that is not sortable is skipped
                    // but still takes up an index.
                    for (int i = 0; i < dgvRezultati.Columns.Count; i++)
                    {
                        try
                        {
                            SortableGridViewColumn stupac = dgvRezultati.Columns[i] as SortableGridViewColumn;
                            stupac.ColumnIndex = i;
                            gridSettings.SpremiRasporedStupaca(stupac.ColumnName, stupac.ColumnIndex, GridType.TitloviGrid);
                        }
                        catch (Exception)
                        { }
                    }
                }
                else if (tabPodnapisi.IsSelected)
                {
                    // Here i advances only after a successful save, so a failing column does not
                    // take up an index and later columns shift down by one.
                    int i = 0;
                    foreach (var kolona in dgvResultsPodnapisi.Columns)
                    {
                        try
                        {
                            var stupac = (SortableGridViewColumn)kolona;
                            stupac.ColumnIndex = i;
                            gridSettings.SpremiRasporedStupaca(stupac.ColumnName, stupac.ColumnIndex, GridType.PodnapisiGrid);
                            i++;
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Same toggle as btnHideGridTitlovi_Click, but for the other search panel and its own
        /// storyboards.
        /// </summary>
        private void btnHideGrid_Click(object sender, RoutedEventArgs e)
        {
            switch (gridSearchBy.Visibility)
            {
                case Visibility.Collapsed:
                    Storyboard showClick = (Storyboard)this.FindResource("btnShowClick");
                    showClick.Begin();
                    btnHideGrid.ToolTip = "Hide SearchBox";
                    break;
                case Visibility.Visible:
                    Storyboard hideClick = (Storyboard)this.FindResource("btnHideClick");
                    hideClick.Begin();
                    btnHideGrid.ToolTip = "Show SearchBox";
                    break;
            }
        }

        /// <summary>
        /// A double click starts the same download as the HTTP download button, under the same
        /// single-row and busy checks.
        /// </summary>
        private void lstView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (tabPodnapisi.IsSelected)
            {
                PodnapisiDownload();
                return;
            }

            if (tabTitlovi.IsSelected)
            {
                TitloviDownload();
            }
        }

        /// <summary>
        /// Each change starts a fresh poster thread, with imdbId on the Titlovi tab or MovieId on
        /// the Podnapisi tab. The helper is fetched lazily and given this window before first use.
        /// </summary>
        private void lstView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabTitlovi.IsSelected)
            {
                // New results empty the selection before their first row is selected.
                if (lstView.SelectedItem == null)
                {
                    return;
                }

                string image = (lstView.SelectedItem as DataRowView).Row["imdbId"].ToString();

                if (imdb == null)
                {
                    imdb = TitloviDownloader.IMDB.clsImdb.Instanca;
                    imdb.GlavnaForma = this;
                }
                thrPoster = new System.Threading.Thread(imdb.GetPoster);
                thrPoster.Start(image);
                return;
            }

            if (tabPodnapisi.IsSelected)
            {
                if (poster == null)
                {
                    poster = clsPodnapisiPoster.Instanca;
                    poster.MainWindow = this;
                }

                // Checked after the poster helper is set up, so that helper exists even when the
                // selection is empty.
                if (lstViewPodnapisi.SelectedItem == null)
                {
                    return;
                }

                string image = (lstViewPodnapisi.SelectedItem as DataRowView).Row["MovieId"].ToString();
                thrPoster = new System.Threading.Thread(poster.GetPoster);
                thrPoster.Start(image);
            }
        }

        /// <summary>
        /// Index 1 shows and enables the series options grid. Any other index, including the 0 set
        /// at load, hides and disables it.
        /// </summary>
        private void cmbTypePodnapisi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbTypePodnapisi.SelectedIndex == 1)
            {
                gridSerijeOptions.Visibility = Visibility.Visible;
                gridSerijeOptions.IsEnabled = true;
            }
            else
            {
                gridSerijeOptions.Visibility = Visibility.Collapsed;
                gridSerijeOptions.IsEnabled = false;
            }
        }

        /// <summary>
        /// Switches the logo to the selected source and shows that source's last poster. When the
        /// helper has no poster, the image from the other tab stays in place.
        /// </summary>
        private void taboviCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabTitlovi.IsSelected)
            {
                if (imdb == null)
                {
                    imdb = TitloviDownloader.IMDB.clsImdb.Instanca;
                    imdb.GlavnaForma = this;
                }

                imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/titloviLogo.png"));
                BitmapImage myImageSource = imdb.PosterImage;

                if (myImageSource != null)
                {
                    myImage.Source = myImageSource;
                }

                return;
            }

            if (tabPodnapisi.IsSelected)
            {
                if (poster == null)
                {
                    poster = clsPodnapisiPoster.Instanca;
                    poster.MainWindow = this;
                }

                imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/podnapisiLogo.png"));
                BitmapImage myImageSource = poster.PosterImage;

                if (myImageSource != null)
                {
                    myImage.Source = myImageSource;
                }
            }
        }
    }
}
