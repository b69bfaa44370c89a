/*
 * Dialog that shows the name, size, type and icon of a subtitle download and lets the user open or
 * save it. The owner sets FileName and FileSize, then calls loadData. The OK button can store the
 * choice as the default action in the shared settings, then starts clsDownload's DownloadData on a
 * background thread with the matching DownloadType. Cancel only writes a status on the main window
 * and closes.
 */
using System;
using System.Windows;
using System.Drawing;
using Microsoft.Win32;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Resources;

namespace TitloviDownloader
{
    public partial class winDownload : Window
    {
        /// <summary>
        /// Thread of the last download started from this window; ThreadedDownload refuses to start
        /// another while it is alive.
        /// </summary>
        Thread thrDownload;
        
        private String fileName;
        private String _fileSize;

        /// <summary>
        /// Set by MainWindowStyle1, the older window, which downloads the file itself and hands on
        /// its bytes, its link and the response headers.
        /// </summary>
        public byte[] downloadedData;
        public string vrijednost;
        public System.Net.WebHeaderCollection collect;
        /// <summary>
        /// Shared by all windows; returns localized message strings from the project resources by
        /// key.
        /// </summary>
        public static ResourceManager resursi = new ResourceManager("TitloviDownloader.Properties.Resources",
        typeof(App).Assembly);

        public string FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private clsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;
        private Interfaces.IclsDownload download = clsDownload.Instanca;
        
        public winDownload()
        {
            InitializeComponent();
            // Open is the preselected choice.
            this.rbOpenWith.IsChecked = true;
        }

        /// <summary>
        /// A FileName with no dot has an empty extension. The icon falls back to shell32.dll when
        /// there is no association.
        /// </summary>
        public void loadData()
        {
            string app = string.Empty;
            int i = fileName.LastIndexOf('.');
            string fileExtension = i >= 0 ? fileName.Substring(i) : string.Empty;
            
            try
            {
                app = Extension_GetExePath(fileExtension);                              
                imgIcon.Source = dohvatiIkonu(app);
            }
            catch (Exception)
            {
                imgIcon.Source = dohvatiIkonu(Environment.SystemDirectory + "\\shell32.dll");
            }

            this.lblFileSize.Content = _fileSize;
            
            // Names longer than 50 characters are shown as the first 40, an ellipsis and the last
            // 7, so a 60-character name is shown as 50 characters.
            if (fileName.Length > 50)
            {
                string pocetak = fileName.Substring(0, 40);
                string kraj = fileName.Substring(fileName.Length - 7);

                lblFileName.Content = pocetak + "..." + kraj;
            }
            else
            {
                this.lblFileName.Content = fileName;
            }

            // The comparison is case-sensitive, so .RAR and .ZIP get the subtitle label.
            if(fileExtension == ".rar")
            {
                this.lblTipAplikacije.Content = "WinRAR archive";
            }
            else if(fileExtension == ".zip")
            {
                this.lblTipAplikacije.Content = "WinZip archive";
            }
            else
            {
                this.lblTipAplikacije.Content = "Subtitle file (" + fileExtension + ")";
            }
        }

        /// <summary>
        /// Writes Canceled to the progress label of whichever tab is selected on the main window;
        /// if neither tab is selected, the window only closes.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = MainWindow.GlavniWindow;
            if (main.tabPodnapisi.IsSelected)
            {
                main.lblProgress1.Content = "Canceled";
            }
            else if (main.tabTitlovi.IsSelected)
            {
                main.lblProgress.Content = "Canceled";
            }
            Close();
        }

        public void saveFile()
        {
            ThreadedDownload(DownloadType.SaveFile);
        }

        public void openFile()
        {
            ThreadedDownload(DownloadType.OpenFile);
        }

        private void saveFileWithDialog()
        {
            ThreadedDownload(DownloadType.SaveFileWithDialog);
        }
		        
        /// <summary>
        /// The catch covers only creating and starting the thread. Errors inside DownloadData
        /// happen on the new thread and never reach it. Being a background thread, it does not keep
        /// the process alive.
        /// </summary>
        private void ThreadedDownload(DownloadType type)
        {
            try
            {
                if (thrDownload != null)
                {
                    // A thread that is still alive is busy, also while it waits on the network; as a
                    // background thread its state is never exactly Running.
                    if (thrDownload.IsAlive)
                    {
                        winMessageBox.Show("Download in progress",
                            "A download is already running.\nPlease wait for its completion before starting a new one.",
                            clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
                        return;
                    }
                }
                // DownloadData receives the DownloadType boxed as the thread's object argument.
                thrDownload = new Thread(new ParameterizedThreadStart(download.DownloadData));
                thrDownload.IsBackground = true;
                thrDownload.Start(type);
            }
            catch (Exception exc)
            {
                winMessageBox.Show(winDownload.resursi.GetString("notificationName"), winDownload.resursi.GetString("obavijest4"), exc.ToString(), clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
            }
        }
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string setSelected = string.Empty;            
            // With Remember checked, the choice is saved as the default action before the download
            // starts. Saving needs a default download folder; without one a warning is shown and
            // the dialog stays open. Without Remember, Save goes through the dialog variant and
            // nothing is stored.
            if (chkRemember.IsChecked == true && chkRemember.IsChecked != null)
            {
                if (rbOpenWith.IsChecked == true && rbOpenWith.IsChecked != null)
                {
                    setSelected = "Open";
                    xmlPostavke.DefaultDownloadAction = setSelected;
                    xmlPostavke.SaveDownloadSettings();
                    openFile();
                    Close();
                    return;
                }
                if (rbSaveFile.IsChecked == true && rbSaveFile.IsChecked != null)
                {
                    setSelected = "Save";
                    if (string.IsNullOrEmpty(xmlPostavke.DefaultDownloadFolder))
                    {
                        System.Windows.Forms.MessageBox.Show(winDownload.resursi.GetString("obavijest9"), "Notification", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                    else
                    {
                        xmlPostavke.DefaultDownloadAction = setSelected;
                        xmlPostavke.SaveDownloadSettings();
                        saveFile();
                        rbOpenWith.IsChecked = false;
                        rbSaveFile.IsChecked = false;
                        Close();
                        return;
                    }
                }
            }
            else
            {
                if (rbOpenWith.IsChecked == true && rbOpenWith.IsChecked != null)
                {
                    openFile();
                }
                else if (rbSaveFile.IsChecked == true && rbSaveFile.IsChecked != null)
                {
                    saveFileWithDialog();
                }
                Close();
            }
        }

        /// <summary>
        /// Follows the registry from the extension's key to its file type name, then to
        /// shell\open\command, and returns the program path from that command line. Any missing key
        /// returns an empty string, while a key with no default value throws, which loadData
        /// catches. A quoted command gives the text inside the first pair of quotes, otherwise the
        /// text before the first space; both "app.exe" "%1" and app.exe %1 give app.exe.
        /// </summary>
        private static string Extension_GetExePath(string strExtension)
        {
            if (!strExtension.StartsWith("."))
            {
                strExtension = "." + strExtension;
            }
            RegistryKey regkey1 = Registry.ClassesRoot.OpenSubKey(strExtension);
            if (regkey1 == null) return string.Empty;

            string strValue = regkey1.GetValue("").ToString();
            // Each key is closed as soon as the next one is open.
            regkey1.Close();

            RegistryKey regkey2 = Registry.ClassesRoot.OpenSubKey(strValue);
            if (regkey2 == null) return string.Empty;

            RegistryKey regkey3 = regkey2.OpenSubKey("shell");
            regkey2.Close();
            if (regkey3 == null) return string.Empty;

            RegistryKey regkey4 = regkey3.OpenSubKey("open");
            regkey3.Close();
            if (regkey4 == null) return string.Empty;

            RegistryKey regkey5 = regkey4.OpenSubKey("command");
            regkey4.Close();
            if (regkey5 == null) return string.Empty;

            string path = regkey5.GetValue("").ToString();
            regkey5.Close();

            string exePath;
            if (path.StartsWith("\""))
            {
                exePath = path.Split('"')[1];
            }
            else
            {
                exePath = path.Split(' ')[0];
            }

            return exePath;
        } 

        /// <summary>
        /// The icon is turned into PNG in memory because WPF cannot use a GDI Icon directly, and
        /// is then freed with its bitmap. The stream is rewound before it is handed over.
        /// </summary>
        private static ImageSource dohvatiIkonu(string path)
        {
            System.IO.MemoryStream memstream = new System.IO.MemoryStream();
            using (Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
            using (Bitmap icn = icon.ToBitmap())
            {
                icn.Save(memstream, System.Drawing.Imaging.ImageFormat.Png);
            }

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            memstream.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapImage.StreamSource = memstream;
            bitmapImage.EndInit();

            return bitmapImage;
        }
    }
}
