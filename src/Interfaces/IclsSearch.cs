namespace TitloviDownloader.Interfaces
{
    /// <summary>
    /// The titlovi.com search by title.
    /// </summary>
    interface IclsSearch
    {
        MainWindow GlavnaForma { get; set; }
        string SearchQuery { get; set; }
        string SelectedLanguage { get; set; }

        void dohvatiTitlovePoNaslovu();
    }
}
