/*
 * Downloads up to five files at once into a folder taken from the settings or the user's Personal
 * folder. Each file gets its own worker thread and a row of name label, progress bar, percentage
 * and icon. The caller sets Titlovi to the URLs and sizes the shared completion flags through
 * Zastavice before calling startAsyncDownload, which starts one thread per URL index. Each worker
 * follows redirects, buffers the body in memory and passes name, icon and progress to the UI
 * thread through Dispatcher.Invoke, and saves the file only after the whole body was read. When
 * every flag reads 1, OK is enabled and Cancel disabled; Cancel aborts unfinished threads and
 * deletes their files instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Net;
using System.IO;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Drawing;
using System.Threading;
using System.Drawing.Imaging;
using System.Resources;



namespace TitloviDownloader
{
    public partial class winMultipleDownload : Window
    {
        /// <summary>
        /// Read and written only through BrojTitlova; the download loop counts titlovi.Length
        /// instead.
        /// </summary>
        private int brojTitlova;
        /// <summary>
        /// URLs to download; index i drives row i+1 of controls and thread field i+1, and only
        /// indices 0 to 4 match a row.
        /// </summary>
        string[] titlovi;
        /// <summary>
        /// One flag per row, 0 while running and 1 once finished or failed. It is static, so every
        /// instance of this window shares one array.
        /// </summary>
        static int[] zastavice;

        #region Window Methods
        
        #region variable

        /// <summary>
        /// Supplies the localized text and caption for the error message boxes.
        /// </summary>
        public static ResourceManager resursi = new ResourceManager("TitloviDownloader.Properties.Resources", typeof(App).Assembly);
        /// <summary>
        /// Download folder, set once by onLoad; saveFile and Cancel build full paths as this
        /// folder, a backslash and the file name.
        /// </summary>
        string path = string.Empty;
        clsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;        
        /// <summary>
        /// Caps the flag array at five, the number of rows: 8 gives 5 flags, 3 gives 3. It must run
        /// before startAsyncDownload, because downloadData indexes zastavice and finalizeDownload
        /// waits for as many flags as this array holds. A new array also resets every flag to 0.
        /// </summary>
        public void Zastavice(int broj ) {
            if (broj > 5)
            {
                zastavice = new int[5];
            }
            else {
                zastavice = new int[broj];
            }
            
        }

        public string[] Titlovi        {
            set { titlovi = value; }
            get { return titlovi; }
        }
        public int BrojTitlova
        {
            set { brojTitlova = value; }
            get { return brojTitlova; }
        }
        #endregion
        /// <summary>
        /// Hides every row until a download claims it and sets the target folder; no download
        /// starts until a caller invokes startAsyncDownload.
        /// </summary>
        public winMultipleDownload()
        {
            InitializeComponent();
            cloak();
            onLoad();
        }

        private void onLoad()
        {
            string pathSource = xmlPostavke.DefaultDownloadFolder;
            // An empty setting falls back to the user's Personal folder.
            if (pathSource != "")
                path = pathSource;
            else
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// OK stays disabled until finalizeDownload or Cancel enables it.
        /// </summary>
        private void cloak()
        {
            lblFileName_File_1.Visibility = Visibility.Hidden;
            lblFileName_File_2.Visibility = Visibility.Hidden;
            lblFileName_File_3.Visibility = Visibility.Hidden;
            lblFileName_File_4.Visibility = Visibility.Hidden;
            lblFileName_File_5.Visibility = Visibility.Hidden;

            pbBar_file_1.Visibility = Visibility.Hidden;
            pbBar_file_2.Visibility = Visibility.Hidden;
            pbBar_file_3.Visibility = Visibility.Hidden;
            pbBar_file_4.Visibility = Visibility.Hidden;
            pbBar_file_5.Visibility = Visibility.Hidden;

            lblProgress_File_1.Visibility = Visibility.Hidden;
            lblProgress_File_2.Visibility = Visibility.Hidden;
            lblProgress_File_3.Visibility = Visibility.Hidden;
            lblProgress_File_4.Visibility = Visibility.Hidden;
            lblProgress_File_5.Visibility = Visibility.Hidden;

            imgIcon_File_1.Visibility = Visibility.Hidden;
            imgIcon_File_2.Visibility = Visibility.Hidden;
            imgIcon_File_3.Visibility = Visibility.Hidden;
            imgIcon_File_4.Visibility = Visibility.Hidden;
            imgIcon_File_5.Visibility = Visibility.Hidden;

            btnOK.IsEnabled = false;
        }
        
        #endregion

        #region threads
        /// <summary>
        /// Runs on the UI thread and only shows rows and starts threads, so it returns before any
        /// data arrives. URLs after the fifth match no case in downloadFile and are not downloaded.
        /// </summary>
        public void startAsyncDownload()
        {
            for (int i = 0; i < titlovi.Length; i++)
            {
                downloadFile(titlovi[i], i);
            }

        }

        /// <summary>
        /// Filled in order from row 1 by downloadFile; the fields for rows without a URL stay null,
        /// and btnCancel_Click stops at the first such field.
        /// </summary>
        Thread thrFile_1;
        Thread thrFile_2;
        Thread thrFile_3;
        Thread thrFile_4;
        Thread thrFile_5;

        /// <summary>
        /// Last percentage shown per row, written only by UpdateProgress on the UI thread.
        /// </summary>
        static int PercentProgress_file_1;
        static int PercentProgress_file_2;
        static int PercentProgress_file_3;
        static int PercentProgress_file_4;
        static int PercentProgress_file_5;

        /// <summary>
        /// Each case shows its row before starting the thread, so setFileName and UpdateProgress
        /// write to controls that are already visible. The lambda captures this call's own URL and
        /// brojFilea parameters, so each thread keeps its own values. A failure while starting a
        /// thread is reported in a message box.
        /// </summary>
        private void downloadFile(String URL, int brojFilea)
        {
            try
            {
                switch (brojFilea)
                {
                    case 0:
                        pbBar_file_1.Visibility = Visibility.Visible;
                        lblProgress_File_1.Visibility = Visibility.Visible;
                        lblFileName_File_1.Visibility = Visibility.Visible;
                        imgIcon_File_1.Visibility = Visibility.Visible; 
                        thrFile_1 = new Thread(() => downloadData(URL, brojFilea));
                        thrFile_1.Start();
                        break;
                    case 1:
                        pbBar_file_2.Visibility = Visibility.Visible;
                        lblProgress_File_2.Visibility = Visibility.Visible;
                        lblFileName_File_2.Visibility = Visibility.Visible;
                        imgIcon_File_2.Visibility = Visibility.Visible;
                        thrFile_2 = new Thread(() => downloadData(URL, brojFilea));
                        thrFile_2.Start();
                        break;
                    case 2:
                        pbBar_file_3.Visibility = Visibility.Visible;
                        lblProgress_File_3.Visibility = Visibility.Visible;
                        lblFileName_File_3.Visibility = Visibility.Visible;
                        imgIcon_File_3.Visibility = Visibility.Visible;
                        thrFile_3 = new Thread(() => downloadData(URL, brojFilea));
                        thrFile_3.Start();
                        break;
                    case 3:
                        pbBar_file_4.Visibility = Visibility.Visible;
                        lblProgress_File_4.Visibility = Visibility.Visible;
                        lblFileName_File_4.Visibility = Visibility.Visible;
                        imgIcon_File_4.Visibility = Visibility.Visible;
                        thrFile_4 = new Thread(() => downloadData(URL, brojFilea));
                        thrFile_4.Start();
                        break;
                    case 4:
                        pbBar_file_5.Visibility = Visibility.Visible;
                        lblProgress_File_5.Visibility = Visibility.Visible;
                        lblFileName_File_5.Visibility = Visibility.Visible;
                        imgIcon_File_5.Visibility = Visibility.Visible;
                        thrFile_5 = new Thread(() => downloadData(URL, brojFilea));
                        thrFile_5.Start();
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(resursi.GetString("obavijest4") + "\n\n" + ex.ToString(), resursi.GetString("notificationName"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        
        /// <summary>
        /// Worker body: resolves the final address, streams the body into memory while reporting
        /// progress, saves it, then marks its flag. Dispatcher.Invoke is synchronous, so each chunk
        /// waits until the UI has drawn the update.
        /// </summary>
        private void downloadData(string url, int brojFilea)
        {
            // As a background thread, an unfinished download does not keep the process alive once
            // the foreground threads have ended.
            Thread.CurrentThread.IsBackground = true;
            zastavice[brojFilea] = 0; 
            byte[] DownloadedData = new byte[0];
            // Set only when the whole file was read; a failed or cancelled download saves nothing.
            bool preuzeto = false;

            using (WebClient Client = new WebClient())
            {
                WebHeaderCollection header = null;
                HttpWebResponse firstResponse = null;
                HttpWebResponse secondResponse = null;
                System.IO.Stream responseStream = null;
                MemoryStream ms = null;
                string uri_potvrdjen = null;
                try
                {
                    // The first request serves only to learn ResponseUri after any redirects; its
                    // body is never read.
                    HttpWebRequest firstRequest = (HttpWebRequest)WebRequest.Create(url);
                    firstResponse = (HttpWebResponse)firstRequest.GetResponse();
                    // The final address; the part after its first 39 characters yields the file
                    // name in setFileName and saveFile.
                    uri_potvrdjen = firstResponse.ResponseUri.ToString();

                    HttpWebRequest secondRequest = (HttpWebRequest)WebRequest.Create(firstResponse.ResponseUri);
                    // Closed before the second request, so downloads from one host do not use up
                    // its connections.
                    firstResponse.Close();
                    secondResponse = (HttpWebResponse)secondRequest.GetResponse();

                    // ContentLength is -1 when the server sends none, and UpdateProgress then
                    // shows nothing.
                    long TotalBytes = secondResponse.ContentLength;

                    responseStream = secondResponse.GetResponseStream();
                    header = secondResponse.Headers;


                    // Name and icon are set before the first byte is read.
                    this.Dispatcher.Invoke(new UpdateFileNames(setFileName), header, uri_potvrdjen, brojFilea);


                    // One kilobyte per read; with the 20 ms pause below, a file arrives at no more
                    // than 1024 bytes / 0.02 s = 51,200 bytes per second.
                    byte[] buffer = new byte[1024];

                    ms = new MemoryStream();

                    while (true)
                    {
                        // Read returns 0 only at the end of the stream; it may return fewer than
                        // 1024 bytes at any time, so only bytesRead bytes are copied.
                        int bytesRead = responseStream.Read(buffer, 0, buffer.Length);

                        if (bytesRead == 0)
                            break;

                        ms.Write(buffer, 0, bytesRead);

                        // Passes the running total, so the percentage grows with each chunk.
                        this.Dispatcher.Invoke(new UpdateProgessCallback(this.UpdateProgress), ms.Length, TotalBytes, brojFilea);

                        Thread.Sleep(20);
                        
                    }
                    DownloadedData = ms.ToArray();
                    preuzeto = true;

                }
                catch (ThreadAbortException)
                {
                    // Cancelled by the user, who was already told.
                }
                catch (Exception ex)
                {
                    // Other failures, such as a WebException from GetResponse on an error status,
                    // are shown from this worker thread; preuzeto stays false, so nothing is
                    // saved.
                    System.Windows.Forms.MessageBox.Show(resursi.GetString("obavijest4") + "\n\n" + ex.ToString(), resursi.GetString("notificationName"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                
                finally
                {
                    try
                    {
                        // Each close is guarded because the failure may have come before that
                        // object was created.
                        if (secondResponse != null) secondResponse.Close();
                        if (firstResponse != null) firstResponse.Close();
                        if (responseStream != null) responseStream.Close();
                        if (ms != null) ms.Close();
                        // Saving happens after the streams are closed, and a save error goes to
                        // the message box below instead of escaping the thread.
                        if (preuzeto) saveFile(uri_potvrdjen,DownloadedData);                                     
                    }
                    catch (Exception ex)                    
                    {
                        System.Windows.Forms.MessageBox.Show(resursi.GetString("obavijest4") + "\n\n" + ex.ToString(), resursi.GetString("notificationName"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    // The file is done, also when it failed, so the OK button comes on once all
                    // of them are.
                    zastavice[brojFilea] = 1;
                    // Also runs when the thread is aborted, because finally blocks execute while
                    // ThreadAbortException unwinds the thread.
                    finalizeDownload();
                }
               
            }


        }

        /// <summary>
        /// Called by each worker after it sets its flag; the worker that finds every flag at 1
        /// enables the buttons. With three files and flags 1,0,1 the count is 2 and nothing
        /// happens; once the middle one finishes the count is 3. Two workers finishing together may
        /// both see all flags set, and UpdateButtons then sets the same states twice.
        /// </summary>
        private void finalizeDownload()
        {
            int sumaZastavica = 0;
            for (int i = 0; i < zastavice.Length; i++)
            {
                if (zastavice[i] == 1)
                    sumaZastavica++;
            }

            if (sumaZastavica == zastavice.Length)
                this.Dispatcher.Invoke(new Buttons(this.UpdateButtons));
        }
        private delegate void Buttons();
        /// <summary>
        /// Reached through Dispatcher.Invoke, because WPF controls can be changed only from the
        /// thread that created them.
        /// </summary>
        private void UpdateButtons()
        {
            btnOK.IsEnabled = true;
            btnCancel.IsEnabled = false;
        }
        private delegate void UpdateProgessCallback(long BytesRead, long TotalBytes, int brojFilea);
        /// <summary>
        /// The bytes are multiplied by 100 in long before dividing, and integer division truncates:
        /// 51,200 of 204,800 bytes gives 5,120,000 / 204,800 = 25, shown as "25%", and 99.9% shows
        /// as 99 until the last chunk.
        /// </summary>
        private void UpdateProgress(long BytesRead, long TotalBytes, int brojFilea)
        {
            // Without a content length there is no percentage to show.
            if (TotalBytes <= 0) return;
            switch (brojFilea)
            {
                case 0:
                    PercentProgress_file_1 = Convert.ToInt32((BytesRead * 100) / TotalBytes);
                    pbBar_file_1.Value = PercentProgress_file_1;
                    lblProgress_File_1.Content = PercentProgress_file_1 + "%";
                    break;
                case 1:
                    PercentProgress_file_2 = Convert.ToInt32((BytesRead * 100) / TotalBytes);
                    pbBar_file_2.Value = PercentProgress_file_2;
                    lblProgress_File_2.Content = PercentProgress_file_2 + "%";
                    break;
                case 2:
                    PercentProgress_file_3 = Convert.ToInt32((BytesRead * 100) / TotalBytes);
                    pbBar_file_3.Value = PercentProgress_file_3;
                    lblProgress_File_3.Content = PercentProgress_file_3 + "%";
                    break;
                case 3:
                    PercentProgress_file_4 = Convert.ToInt32((BytesRead * 100) / TotalBytes);
                    pbBar_file_4.Value = PercentProgress_file_4;
                    lblProgress_File_4.Content = PercentProgress_file_4 + "%";
                    break;
                case 4:
                    PercentProgress_file_5 = Convert.ToInt32((BytesRead * 100) / TotalBytes);
                    pbBar_file_5.Value = PercentProgress_file_5;
                    lblProgress_File_5.Content = PercentProgress_file_5 + "%";
                    break;
            }

        }

        /// <summary>
        /// Called from downloadData's finally block on the worker thread with the final URI and the
        /// whole body. FileMode.Create overwrites a file of the same name. A URI shorter than 39
        /// characters makes Substring throw, and that error reaches the message box in
        /// downloadData.
        /// </summary>
        public void saveFile(String fileName, Byte[] downloadedData)
        {          
            // Only the name part is kept, so the file stays inside the download folder.
            fileName = Path.GetFileName(fileName.Substring(39));
            try
            {
                using (FileStream s_File = new FileStream(path +"\\"+ fileName, System.IO.FileMode.Create))
                {
                    s_File.Write(downloadedData, 0, downloadedData.Length);
                }
            }
            catch (Exception)
            {
                // Passed on unchanged to downloadData.
                throw;
            }
        }

        private delegate void UpdateFileNames(WebHeaderCollection collect, string fileName, int brojFilea);
        /// <summary>
        /// Runs on the UI thread before the first byte is read. Only the label and icon of the
        /// chosen row change; the fetched Content-Type does not affect either.
        /// </summary>
        private void setFileName(WebHeaderCollection collect, string fileName,int brojFilea)
        {
            string contentType = string.Empty;

            contentType = collect.Get("Content-Type");
            // The same name as saveFile writes, which Cancel deletes.
            fileName = Path.GetFileName(fileName.Substring(39));

            // The extension runs from the last dot, dot included: "sub.srt" gives ".srt",
            // "a.tar.gz" gives ".gz", and a name without a dot gives an empty string.
            int pos = fileName.LastIndexOf('.');
            string extension = pos >= 0 ? fileName.Substring(pos) : string.Empty;

            switch (brojFilea)
            {
                case 0:
                    lblFileName_File_1.Content = fileName;
                    try
                    {
                        // Any exception from resolving the program or extracting its icon makes
                        // the row fall back to the icon of shell32.dll.
                        string exePath = Extension_GetExePath(extension);
                        imgIcon_File_1.Source = dohvatiIkonu(exePath);
                    }
                    catch (Exception)
                    {
                        imgIcon_File_1.Source = dohvatiIkonu(System.Environment.SystemDirectory + "\\shell32.dll");
                    }
                    break;
                case 1:
                    lblFileName_File_2.Content = fileName;
                    try
                    {
                        string exePath = Extension_GetExePath(extension);
                        imgIcon_File_2.Source = dohvatiIkonu(exePath);
                    }
                    catch (Exception)
                    {
                        imgIcon_File_2.Source = dohvatiIkonu(System.Environment.SystemDirectory + "\\shell32.dll");
                    }
                    break;
                case 2:
                    lblFileName_File_3.Content = fileName;
                    try
                    {
                        string exePath = Extension_GetExePath(extension);
                        imgIcon_File_3.Source = dohvatiIkonu(exePath);
                    }
                    catch (Exception)
                    {
                        imgIcon_File_3.Source = dohvatiIkonu(System.Environment.SystemDirectory + "\\shell32.dll");
                    }
                    break;
                case 3:
                    lblFileName_File_4.Content = fileName;
                    try
                    {
                        string exePath = Extension_GetExePath(extension);
                        imgIcon_File_4.Source = dohvatiIkonu(exePath);
                    }
                    catch (Exception)
                    {
                        imgIcon_File_4.Source = dohvatiIkonu(System.Environment.SystemDirectory + "\\shell32.dll");
                    }
                    break;
                case 4:
                    lblFileName_File_5.Content = fileName;
                    try
                    {
                        string exePath = Extension_GetExePath(extension);
                        imgIcon_File_5.Source = dohvatiIkonu(exePath);
                    }
                    catch (Exception)
                    {
                        imgIcon_File_5.Source = dohvatiIkonu(System.Environment.SystemDirectory + "\\shell32.dll");
                    }
                    break;

            }

        }

        /// <summary>
        /// Follows the file association in HKEY_CLASSES_ROOT: the extension key's default value
        /// names a ProgID, whose shell\open\command default value holds the launch command. Returns
        /// an empty string when a key on that path is missing; a key without a default value throws
        /// instead, which setFileName catches.
        /// </summary>
        private static string Extension_GetExePath(string strExtension)
        {
            // Accepts "txt" as well as ".txt".
            if (!strExtension.StartsWith("."))
            {
                strExtension = "." + strExtension;
            }
            // e.g. ".pdf"
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(strExtension);
            if (key == null) { return string.Empty; }

            // AcroExch.Document.7
            string progId = key.GetValue("").ToString();
            // Each key is closed as soon as the next one is open.
            key.Close();
            RegistryKey key2 = Registry.ClassesRoot.OpenSubKey(progId);
            if (key2 == null) { return string.Empty; }

            RegistryKey key3 = key2.OpenSubKey("shell");
            key2.Close();
            if (key3 == null) { return string.Empty; }
            RegistryKey key4 = key3.OpenSubKey("open");
            key3.Close();
            if (key4 == null) { return string.Empty; }
            RegistryKey key5 = key4.OpenSubKey("command");
            key4.Close();
            if (key5 == null) { return string.Empty; }

            // "C:\\Program Files (x86)\\Adobe\\Reader 11.0\\Reader\\AcroRd32.exe" "%1"
            string command = key5.GetValue("").ToString();
            key5.Close();
            // "C:\\Program Files (x86)\\Adobe\\Reader 11.0\\Reader\\AcroRd32.exe"
            string exePath;
            // A quoted command split on quotes has the path at index 1: "\"C:\A B\x.exe\" \"%1\""
            // gives C:\A B\x.exe. Otherwise the text before the first space is taken, so x.exe %1
            // gives x.exe.
            if (command.StartsWith("\""))
            {
                exePath = command.Split('\"')[1]; // get text between quotes
            }
            else
            {
                // no space in exe path, space is delimiter for switches
                exePath = command.Split(' ')[0];
            }
            return exePath;
        }
        /// <summary>
        /// Turns the icon associated with the file at path into a WPF ImageSource by way of a PNG
        /// in memory. The MemoryStream is not disposed here because it becomes the image's
        /// StreamSource.
        /// </summary>
        private static System.Windows.Media.ImageSource dohvatiIkonu(string path)
        {
            MemoryStream s = new MemoryStream();
            // The icon and bitmap are only needed to write the PNG, then their handles are freed.
            using (Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
            using (Bitmap image = icon.ToBitmap())
            {
                image.Save(s, ImageFormat.Png);
            }

            BitmapImage ik = new BitmapImage();
            ik.BeginInit();
            // Save leaves the position at the end of the PNG; without rewinding, the image would
            // be read from that point.
            s.Seek(0, SeekOrigin.Begin);
            ik.StreamSource = s;
            ik.EndInit();

            return ik;
        }

        /// <summary>
        /// Each row whose thread has not stopped gets its file deleted, its thread aborted, and its
        /// row reset to "Canceled." and 0%. Thread fields are filled from row 1 upward, so with
        /// fewer than five downloads the first null field throws; the empty catch swallows that,
        /// and only the unused rows after it are skipped. With two files, rows 1 and 2 are handled
        /// and thrFile_3 ends the block.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            string nazivFila = string.Empty;

            try
            {


                if (thrFile_1.ThreadState != ThreadState.Stopped)
                {
                    nazivFila = lblFileName_File_1.Content.ToString();
                    if (System.IO.File.Exists(path + "\\" + nazivFila))
                    {
                        System.IO.File.Delete(path + "\\" + nazivFila);
                    }

                    // Abort raises ThreadAbortException in the worker; its finally block still
                    // sets the flag and calls finalizeDownload.
                    thrFile_1.Abort();
                    lblFileName_File_1.Content = "Canceled.";
                    lblProgress_File_1.Content = "0%";
                    pbBar_file_1.Value = 0;
                }
                if (thrFile_2.ThreadState != ThreadState.Stopped)
                {
                    thrFile_2.Abort();
                    nazivFila = lblFileName_File_2.Content.ToString();
                    if (System.IO.File.Exists(path + "\\" + nazivFila))
                    {

                        System.IO.File.Delete(path + "\\" + nazivFila);
                    }

                    lblFileName_File_2.Content = "Canceled.";
                    lblProgress_File_2.Content = "0%";
                    pbBar_file_2.Value = 0;
                }
                if (thrFile_3.ThreadState != ThreadState.Stopped)
                {
                    thrFile_3.Abort();
                    nazivFila = lblFileName_File_3.Content.ToString();
                    if (System.IO.File.Exists(path + "\\" + nazivFila))
                    {

                        System.IO.File.Delete(path + "\\" + nazivFila);
                    }

                    lblFileName_File_3.Content = "Canceled.";
                    lblProgress_File_3.Content = "0%";
                    pbBar_file_3.Value = 0;
                }
                if (thrFile_4.ThreadState != ThreadState.Stopped)
                {
                    thrFile_4.Abort();
                    nazivFila = lblFileName_File_4.Content.ToString();
                    if (System.IO.File.Exists(path + "\\" + nazivFila))
                    {

                        System.IO.File.Delete(path + "\\" + nazivFila);
                    }

                    lblFileName_File_4.Content = "Canceled.";
                    lblProgress_File_4.Content = "0%";
                    pbBar_file_4.Value = 0;
                }
                if (thrFile_5.ThreadState != ThreadState.Stopped)
                {
                    thrFile_5.Abort();
                    nazivFila = lblFileName_File_5.Content.ToString();
                    if (System.IO.File.Exists(path + "\\" + nazivFila))
                    {

                        System.IO.File.Delete(path + "\\" + nazivFila);
                    }


                    lblFileName_File_5.Content = "Canceled.";
                    lblProgress_File_5.Content = "0%";
                    pbBar_file_5.Value = 0;
                }
            }
            catch (Exception)
            {                
            }

            // Set whichever rows were running, so OK can close the window afterwards.
            btnCancel.IsEnabled = false;
            btnOK.IsEnabled = true;

        }

        
       
    }
}
