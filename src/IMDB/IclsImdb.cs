using System.Windows.Media.Imaging;

namespace TitloviDownloader.IMDB
{
    /// <summary>
    /// Poster and trailer of a title, scraped from its IMDb page.
    /// </summary>
    interface IclsImdb
    {
        MainWindow GlavnaForma { get; set; }
        BitmapImage PosterImage { get; }

        void GetPoster(object Id);
        string[] ImdbTrailer(string imdbId, bool HD);
        string ImdbTrailer(bool HD);
    }
}
