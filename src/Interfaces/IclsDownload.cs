namespace TitloviDownloader.Interfaces
{
    /// <summary>
    /// Fetches a subtitle file from its direct link and opens or saves it.
    /// </summary>
    interface IclsDownload
    {
        MainWindow MainWindow { get; set; }
        string Vrijednost { get; set; }
        string DownloadAction { get; set; }
        string DefaultDownloadFolder { get; set; }

        void GetSubInfo(object vrijednosti);
        void DownloadData(object tip);
    }
}
