using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Resources;
using System.Diagnostics;
using TitloviDownloader.Interfaces;

namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for winRssFeed.xaml
    /// </summary>
    public partial class winRssFeed : Window
    {
        #region Private variables

        private winRssFeed _instanca;

        MainWindow _mainWindow;

        //deklaracija klase za dohvat RSS informacija
        clsRSS rss;

        //deklaracija thread-a koji dohvaca RSS
        private Thread _thrGetXmlFeed;

        //deklaracija thread-a koji skida informacije o titlu
        private Thread thrDownload;

        private IclsDownload downloadTitla = clsDownload.Instanca;
        private IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;
        /// <summary>
        /// This static field is read once, when the class is first used.
        /// </summary>
        private static string _downloadLink = clsInfo.SubDownloadLink;
        #endregion

        #region Public variables

        /// <summary>
        /// Message strings come from the application's own resources, looked up by name.
        /// </summary>
        public static ResourceManager resursi = new ResourceManager("TitloviDownloader.Properties.Resources", typeof(App).Assembly);

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public winRssFeed()
        {
            InitializeComponent();
            OnLoad();
        }
        /// <summary>
        /// Adorner mode
        /// </summary>
        public void StartStopWait()
        {
            // Each call flips both states, so calls must come in pairs to leave the grid enabled
            // and the adorner hidden.
            Loading.IsAdornerVisible = !Loading.IsAdornerVisible; //Make the Adorner visible
            gridRoot.IsEnabled = !gridRoot.IsEnabled; //Disable the grid
        }

        /// <summary>
        /// On load procedures
        /// </summary>
        /// 
        private void OnLoad()
        {
            _mainWindow = MainWindow.GlavniWindow;
            _instanca = this;
             
            rss = new clsRSS();
            GetFeed();
        }

        /// <summary>
        /// Procedura koja pokrece dohvat RSS feeda u zasebnom thread-u.
        /// </summary>
        /// 
        private void GetFeed()
        {
            //u klasu se prosljeduje cijeli prozor
            rss.RssFeed = _instanca;

            //kreiranje novog thread-a koji dohvaca RSS
            _thrGetXmlFeed = new Thread(rss.GetXmlRss);
            // As a background thread, the feed fetch does not keep the process alive after the
            // windows close.
            _thrGetXmlFeed.IsBackground = true;

            //pokretanje thread-a koji dohvaca RSS
            _thrGetXmlFeed.Start();
        }

        /// <summary>
        /// Procedura za ispis eventualnog problema pri skidanju podataka sa titlovi.com
        /// </summary>
        /// <param name="details"></param>
        public void FeedError(string details)
        {
            winMessageBox.Show("Exception", "There has been an error, please check details.", details, clsMessageBoxButtons.OK, clsMessageBoxImage.Error); //ispis error dijaloga
        }

        /// <summary>
        /// Ovo je handler koji izvrsava promijenu pozicije prozora. Kada korisnik 
        /// drzi lijevi klik na headeru, svaki pokret ce promijeniti poziciju prozora
        /// </summary>
        /// 
        private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #region OnClick events


        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {            
            // Each refresh starts a new fetch thread with the same clsRSS instance.
            GetFeed();
        }

        /// <summary>
        /// Procedura u slucaju pritiska gumba btnClose - zatvara prozor
        /// </summary>
        /// 
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before focusing the owner, so it is reset even if that step
            // fails.
            _mainWindow.WinRssRunning = false;
            try
            {
                // Owner may be unset, so any exception is swallowed and the window still closes.
                this.Owner.Focus(); //vrati fokus na forme?
            }
            catch (Exception) {}
            this.Close();
        }

        /// <summary>
        /// Extracts numbers from input and adds link for new url
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        ///         
        static string ExtractNumbers(string expr)
        {            
            // Splitting on every non-digit and joining with no separator keeps only the digits,
            // e.g. "-98765/" gives "98765", which is appended to the download link.
            string numb = String.Join(null, System.Text.RegularExpressions.Regex.Split(expr, @"[^\d]"));

            return(_downloadLink + numb);
        }

        /// <summary>
        /// Procedura koja se izvrsava u slucaju pritiska gumba btnDownload. 
        /// Ova procedura pokrece skidanje odabranog titla u zasebnom thread-u
        /// </summary>
        /// 
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {            
            // This acts only when exactly one row is selected; otherwise the press does nothing.
            int cnt = lstRSS.SelectedItems.Count;
            if (cnt == 1)
            {

                string[] param = new string[2];

                //ako thread nije null i ako je aktivan, nudimo obavijest da se pricheka zavrsetak
                try
                {
                    string inputValue = ((lstRSS.SelectedItem as System.Data.DataRowView).Row["DownloadLink"].ToString());
                    // Only the text from the last dash onward is searched, so digits earlier in the
                    // link are ignored. A link with no dash is reported by the catch below.
                    int lastDash = inputValue.LastIndexOf('-');
                    string endWord = inputValue.Substring(lastDash);
                    param[0] = ExtractNumbers(endWord);
                    // The first element is the built download address and the second is the row's
                    // original link.
                    param[1] = (lstRSS.SelectedItem as System.Data.DataRowView).Row["DownloadLink"].ToString();

                    // A thread that is still alive, also while it waits on the network, blocks a
                    // new download, so one download runs at a time.
                    if (thrDownload != null && thrDownload.IsAlive)
                    {
                        winMessageBox.Show("Download in progress", "A download is already running.\nPlease wait for its completion before starting a new one.", clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
                    }
                    else
                    {
                        // Set only here, so a press while busy leaves the running download's link.
                        downloadTitla.Vrijednost = param[0];
                        thrDownload = new Thread(downloadTitla.GetSubInfo);
                        thrDownload.Start(param);
                    }
                    //posto kod fejla thread nece zavrsiti, kod svakog pritiska gumba postavit cemo property koji ce reinit thread                    
                    downloadTitla.DownloadAction = xmlPostavke.DefaultDownloadAction;
                    downloadTitla.DefaultDownloadFolder = xmlPostavke.DefaultDownloadFolder;
                }
                catch (Exception ex)
                {
                    winMessageBox.Show(resursi.GetString("notificationName"), resursi.GetString("obavijest4"), ex.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error); //ispis error dijaloga
                }
            }
        }

        private void gridHeader_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.SizeAll;
        }

        private void gridHeader_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Opens translation in web browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWebDownload_Click(object sender, RoutedEventArgs e)
        {
            // With no selection the cast yields null, the exception is swallowed, and the button
            // does nothing.
            try
            {
                string linkVrijednost = ((lstRSS.SelectedItem as System.Data.DataRowView).Row["DownloadLink"].ToString());
                Uri linkUri;
                // Only absolute http or https links are passed to the browser, and other schemes
                // are ignored.
                if (Uri.TryCreate(linkVrijednost, UriKind.Absolute, out linkUri)
                    && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                {
                    //Pokretanje browsera
                    Process.Start(linkUri.AbsoluteUri);
                }

            }
            catch (Exception) { }
        }                

        #endregion
    }
}
