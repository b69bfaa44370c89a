namespace TitloviDownloader
{
    /// <summary>
    /// The web addresses the program talks to.
    /// </summary>
    public static class clsInfo
    {
        /// <summary>
        /// titlovi.com's XML interface and the program's id for it.
        /// </summary>
        public static string TitloviApiUrl = "http://api.titlovi.com/xml_get_api.ashx";
        public static string TitloviApiId = "YOUR_API_ID";

        /// <summary>
        /// Direct download of a titlovi.com subtitle: the subtitle's number is appended.
        /// </summary>
        public static string SubDownloadLink = "http://titlovi.com/downloads/default.ashx?type=1&mediaid=";

        public static string TMDbMovieImdbLookup = "http://api.themoviedb.org/2.1/Movie.imdbLookup/en/xml/";
        public static string TMDbApiId = "YOUR_TMDB_API_KEY";

        /// <summary>
        /// A podnapisi.net poster: the movie id and ".jpg" are appended.
        /// </summary>
        public static string PodnapisiPosterUrl = "http://static.podnapisi.net/images/film/";
    }
}
