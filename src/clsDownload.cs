using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Controls;
using Microsoft.Win32;
using TitloviDownloader.Interfaces;

namespace TitloviDownloader
{
    /// <summary>
    /// What is done with a downloaded subtitle: opened, saved into the default folder, or saved
    /// where the user says.
    /// </summary>
    public enum DownloadType
    {
        OpenFile,
        SaveFile,
        SaveFileWithDialog
    }

    /// <summary>
    /// Singleton that downloads the subtitle behind Vrijednost. It runs on the callers' threads
    /// and reaches the main window, whose progress bar of the selected tab shows the download,
    /// only through its Dispatcher.
    /// </summary>
    class clsDownload : IclsDownload
    {
        private MainWindow _glavnaForma;
        private string _vrijednost;
        private string _downloadAction;
        private string _defaultDownloadFolder;

        private class Nested
        {
            internal static readonly clsDownload instance = new clsDownload();
        }

        private clsDownload()
        {
        }

        public static clsDownload Instanca
        {
            get { return Nested.instance; }
        }

        public MainWindow MainWindow
        {
            get { return _glavnaForma; }
            set { _glavnaForma = value; }
        }

        /// <summary>
        /// The subtitle's direct download link.
        /// </summary>
        public string Vrijednost
        {
            get { return _vrijednost; }
            set { _vrijednost = value; }
        }

        /// <summary>
        /// Empty to ask with winDownload, "Open" or "Save" to do that at once.
        /// </summary>
        public string DownloadAction
        {
            get { return _downloadAction; }
            set { _downloadAction = value; }
        }

        public string DefaultDownloadFolder
        {
            get { return _defaultDownloadFolder; }
            set { _defaultDownloadFolder = value; }
        }

        private delegate void PrikaziDownloadEkran(string fileName, string fileSize);
        private delegate void UpdateProgessCallback(long BytesRead, long TotalBytes);
        private delegate void ShowMessages(string exception);
        private delegate void DownloadComplete();
        private delegate string SaveDialog(string fileName);

        /// <summary>
        /// Thread start. The argument is {direct link, page link}; the direct link is asked for the
        /// file's name and size, then the saved DownloadAction decides: ask with winDownload on the
        /// UI thread, or open or save at once on this thread.
        /// </summary>
        public void GetSubInfo(object vrijednosti)
        {
            try
            {
                string fileName;
                string fileSize;
                HttpWebRequest webZahtjev = (HttpWebRequest)WebRequest.Create(((string[])vrijednosti)[0]);
                using (HttpWebResponse webOdgovor = (HttpWebResponse)webZahtjev.GetResponse())
                {
                    fileName = NazivDatoteke(webOdgovor);
                    fileSize = (webOdgovor.ContentLength / 1024.0).ToString("0.##") + " KB";
                }

                switch (_downloadAction)
                {
                    case "Open":
                        DownloadData(DownloadType.OpenFile);
                        break;
                    case "Save":
                        DownloadData(DownloadType.SaveFile);
                        break;
                    default:
                        _glavnaForma.Dispatcher.Invoke(new PrikaziDownloadEkran(PrikaziDownload), fileName, fileSize);
                        break;
                }
            }
            catch (Exception ex)
            {
                _glavnaForma.Dispatcher.Invoke(new ShowMessages(PrikaziGresku), ex.ToString());
            }
        }

        /// <summary>
        /// Thread start with a DownloadType. Downloads Vrijednost, showing the progress, then opens
        /// or saves the file. A failure is reported with the obavijest4 message.
        /// </summary>
        public void DownloadData(object tip)
        {
            try
            {
                HttpWebRequest webZahtjev = (HttpWebRequest)WebRequest.Create(_vrijednost);
                using (HttpWebResponse webOdgovor = (HttpWebResponse)webZahtjev.GetResponse())
                using (Stream web = webOdgovor.GetResponseStream())
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    long totalBytes = webOdgovor.ContentLength;
                    byte[] buffer = new byte[1024];
                    int bytesRead;
                    while ((bytesRead = web.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, bytesRead);
                        _glavnaForma.Dispatcher.Invoke(new UpdateProgessCallback(UpdateProgress), memoryStream.Length, totalBytes);
                    }

                    SpremiDatoteku((DownloadType)tip, NazivDatoteke(webOdgovor), memoryStream.ToArray());
                }
                _glavnaForma.Dispatcher.Invoke(new DownloadComplete(PostDownload));
            }
            catch (Exception ex)
            {
                _glavnaForma.Dispatcher.Invoke(new ShowMessages(PrikaziGresku), ex.ToString());
            }
        }

        /// <summary>
        /// OpenFile keeps the file in Slike\Temp, which the program empties at exit, and opens it
        /// with the program Windows has for it. SaveFileWithDialog saves nothing when the dialog is
        /// cancelled.
        /// </summary>
        private void SpremiDatoteku(DownloadType tip, string fileName, byte[] downloadedData)
        {
            string putanja;
            switch (tip)
            {
                case DownloadType.OpenFile:
                    string temp = AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\Temp\\";
                    Directory.CreateDirectory(temp);
                    putanja = temp + fileName;
                    break;
                case DownloadType.SaveFile:
                    putanja = Path.Combine(_defaultDownloadFolder, fileName);
                    break;
                default:
                    putanja = (string)_glavnaForma.Dispatcher.Invoke(new SaveDialog(PitajGdjeSpremiti), fileName);
                    break;
            }

            if (putanja == null)
            {
                return;
            }
            File.WriteAllBytes(putanja, downloadedData);
            if (tip == DownloadType.OpenFile)
            {
                Process.Start(putanja);
            }
        }

        /// <summary>
        /// The file's name from the Content-Disposition header, else the last part of the address
        /// that answered.
        /// </summary>
        private static string NazivDatoteke(HttpWebResponse webOdgovor)
        {
            string disposition = webOdgovor.Headers["Content-Disposition"];
            int pozicija = disposition == null ? -1 : disposition.IndexOf("filename=", StringComparison.OrdinalIgnoreCase);
            if (pozicija >= 0)
            {
                return disposition.Substring(pozicija + "filename=".Length).Split(';')[0].Trim().Trim('"');
            }
            return Uri.UnescapeDataString(webOdgovor.ResponseUri.Segments.Last());
        }

        private void PrikaziDownload(string fileName, string fileSize)
        {
            winDownload download = new winDownload();
            download.Owner = _glavnaForma;
            download.FileName = fileName;
            download.FileSize = fileSize;
            download.loadData();
            download.ShowDialog();
        }

        private string PitajGdjeSpremiti(string fileName)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = fileName;
            return dialog.ShowDialog(_glavnaForma) == true ? dialog.FileName : null;
        }

        private void UpdateProgress(long BytesRead, long TotalBytes)
        {
            // Without a content length there is no percentage to show.
            if (TotalBytes <= 0) return;
            int percentProgress = Convert.ToInt32((BytesRead * 100) / TotalBytes);
            PrikaziNapredak(percentProgress, "Downloaded: " + percentProgress + "%");
        }

        private void PostDownload()
        {
            PrikaziNapredak(0, "Download complete.");
        }

        /// <summary>
        /// The Titlovi and the Podnapisi tab each have their own progress bar and label.
        /// </summary>
        private void PrikaziNapredak(int postotak, string poruka)
        {
            bool podnapisi = _glavnaForma.tabPodnapisi.IsSelected;
            ProgressBar pbDownload = podnapisi ? _glavnaForma.pbDownload1 : _glavnaForma.pbDownload;
            Label lblProgress = podnapisi ? _glavnaForma.lblProgress1 : _glavnaForma.lblProgress;
            pbDownload.Value = postotak;
            lblProgress.Content = poruka;
        }

        private void PrikaziGresku(string exception)
        {
            winMessageBox.Show(MainWindow.resursi.GetString("notificationName"), MainWindow.resursi.GetString("obavijest4"), exception, clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
        }
    }
}
