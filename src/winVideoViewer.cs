/*
 * Shows a movie trailer in a Flash ActiveX control hosted in a window. The caller sets MovieName
 * and Year, then sets VideoUrl, which labels the window, shows it and loads the standard trailer.
 * The quality buttons switch the same control between that URL and an HD link, which is fetched
 * lazily from the shared clsImdb instance and then cached. Closing the window, or any failure to
 * load a movie, re-enables the main window's trailer button and clears its TrailerRunning flag.
 */
namespace TitloviDownloader
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using TitloviDownloader.IMDB;

    public partial class winVideoViewer : Window
    {
        #region Fields
        /// <summary>
        /// Static, so every viewer window shares it; while it is true, setting VideoUrl does
        /// nothing.
        /// </summary>
        static bool IsExpanded;
        static bool standard;
        static bool highDef;
        string _videoUrl = string.Empty;
        string _HdLink = string.Empty;
        string _movieName = string.Empty;
        string _year = string.Empty;
        private IclsImdb imdb;
        #endregion
        public winVideoViewer()
        {
            InitializeComponent();
        }
        #region Properties
        public string Year { set { _year = value; } }
        /// <summary>
        /// A title of 48 or more characters drops the label to font size 20; shorter titles keep
        /// the default size.
        /// </summary>
        public string MovieName { set { _movieName = value; if (_movieName.Length >= 48) { lblMovie.FontSize = 20; } } }
        /// <summary>
        /// Setting this opens the viewer. MovieName and Year must already be set, because the label
        /// is built from their current values: "Heat" and "1995" give "Heat [1995]".
        /// </summary>
        public string VideoUrl
        {
            set
            {
                if (!IsExpanded)
                {

                    lblMovie.Content = _movieName + " [" + _year + "]";
                    _videoUrl = value;
                    this.Show();
                    try
                    {
                        // An unregistered Flash ActiveX makes this assignment throw, which sends
                        // control to the error dialog and closes the window.
                        axFlash.Movie = _videoUrl;
                    }
                    catch (Exception)
                    {
                        winMessageBox.Show("ActiveX Error", "ActiveX error, check details", "You have an unregistered flash activeX, you need to register your .OCX file (eg: Flash10e.ocx), or go to our forum to see detailed instructions on how to solve it.", clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                        // As with the close button, another trailer can then be opened.
                        MainWindow.GlavniWindow.btnTrailer.IsEnabled = true;
                        MainWindow.GlavniWindow.TrailerRunning = false;
                        this.Close();
                    }
                }
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Only the first HD request asks clsImdb for the link; later clicks reuse the cached
        /// _HdLink, so it is fetched at most once per window.
        /// </summary>
        private void PlayHDTrailer()
        {
            if (_HdLink == string.Empty)
            {
                imdb = clsImdb.Instanca;
                _HdLink = imdb.ImdbTrailer(true);
            }
            try
            {
                // Assigning Movie replaces whatever is playing on the same control, so switching
                // quality needs no new control.
                axFlash.Movie = _HdLink;
            }
            catch (Exception)
            {
                winMessageBox.Show("ActiveX Error", "ActiveX error, check details", "You have an unregistered flash activeX, you need to register your .OCX file (eg: Flash10e.ocx), the best way to do this is to open your IE and install flash plugin, or go to our forum to see detailed instructions on how to solve it.", clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                MainWindow.GlavniWindow.btnTrailer.IsEnabled = true;
                MainWindow.GlavniWindow.TrailerRunning = false;
                this.Close();
            }
        }
        /// <summary>
        /// Reloads the URL given to VideoUrl, which lets the user switch back after choosing HD.
        /// </summary>
        private void PlayStandardTrailer()
        {
            try
            {
                axFlash.Movie = _videoUrl;
            }
            catch (Exception)
            {
                winMessageBox.Show("ActiveX Error", "ActiveX error, check details", "You have an unregistered flash activeX, you need to register your .OCX file (eg: Flash10e.ocx), the best way to do this is to open your IE and install flash plugin, or go to our forum to see detailed instructions on how to solve it.", clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
                MainWindow.GlavniWindow.btnTrailer.IsEnabled = true;
                MainWindow.GlavniWindow.TrailerRunning = false;
                this.Close();
            }
        }
        #endregion
        #region Events Handler
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The hosted Flash control is disposed before the window closes and before the main
            // window's trailer state is reset.
            this.axFlash.Dispose();
            MainWindow mw = MainWindow.GlavniWindow;
            mw.btnTrailer.IsEnabled = true;
            mw.TrailerRunning = false;
            this.Close();
        }
        #endregion
        #region Window Dragging Click
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // wfh hosts the Flash control. BeginInit followed by CreateControl forces its
            // underlying control to be created when the window loads.
            AxShockwaveFlashObjects.AxShockwaveFlash ax = wfh.Child as AxShockwaveFlashObjects.AxShockwaveFlash;
            ax.BeginInit();
            ax.CreateControl();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button to be held down, which this event guarantees,
            // so dragging the grid moves the window.
            DragMove();
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The SizeAll cursor over the grid shows that the window can be dragged from there.
            this.Cursor = Cursors.SizeAll;
        }
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // Over the close button the cursor goes back to the arrow.
            this.Cursor = Cursors.Arrow;
        }
        #endregion
        #region HD or Standard Trailer Quality Select
        private void btn720p_Click(object sender, RoutedEventArgs e)
        {
            PlayHDTrailer();
        }

        private void btnStandard_Click(object sender, RoutedEventArgs e)
        {
            PlayStandardTrailer();
        }
        #endregion
    }
}
