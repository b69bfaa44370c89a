/*
 * Holds every input of a podnapisi.net search as a property, since CreateSearchUrl takes no
 * arguments. Season, Episode and SeasonPack sit beside SearchType, so one set of properties serves
 * movie and series searches.
 */
namespace TitloviDownloader
{
    /// <summary>
    /// The podnapisi.net search, run through the PodnapisiPlugin.
    /// </summary>
    interface IclsPodnapisiSearch
    {
        MainWindow GlavnaForma { get; set; }
        PodnapisiPlugin.SearchType SearchType { get; set; }
        string MovieName { get; set; }
        string Release { get; set; }
        string Year { get; set; }
        string Language { get; set; }
        string Season { get; set; }
        string Episode { get; set; }
        bool SeasonPack { get; set; }

        void CreateSearchUrl();
    }
}
