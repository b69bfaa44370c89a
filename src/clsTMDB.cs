/*
 * Looks up a movie by IMDb id through an XML HTTP request and shows one of its cover posters in
 * the main window's image, or a placeholder image. A single lazily created instance holds the last
 * id, the poster URL list and its count, and TMDb compares against these to decide whether to
 * fetch again. The MainWindow property must be set before TMDb is called, because every display
 * step runs through its Dispatcher. Zastavica reports 0 after a poster is shown and 1 after the
 * placeholder.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Xml;

namespace TitloviDownloader
{
    public sealed class clsTMDB
    {
        /// <summary>
        /// The request URL is this base, then the API key, then "/" and the IMDb id.
        /// </summary>
        private string TMDbMovieImdbLookup = clsInfo.TMDbMovieImdbLookup;
        private static string TMDbAPI = clsInfo.TMDbApiId;

        /// <summary>
        /// Count of poster/cover images found by the last successful parse, used as the exclusive
        /// upper bound of the random pick in loadImage.
        /// </summary>
        private int brojPostera;
        private string[] URLpostera;
        private int zastavica;

        private MainWindow _glavnaForma;
        private BitmapImage _posterImage;

        /// <summary>
        /// Last id passed to TMDb; a repeat of it reuses URLpostera without a new request.
        /// </summary>
        private string _odabraniImdbId = string.Empty;
        private string _tmdbMovieUrl = string.Empty;

        private clsTMDB()
        {
        }

        /// <summary>
        /// Nested's static field is created on first access of Instanca, and the empty static
        /// constructor keeps that creation from happening earlier.
        /// </summary>
        public static clsTMDB Instanca { get { return Nested.instance; } }

        public BitmapImage PosterImage
        {
            get { return _posterImage; }
        }

        public MainWindow MainWindow
        {
            get { return _glavnaForma; }
            // The first window assigned wins and later assignments are ignored.
            set { if (_glavnaForma == null) _glavnaForma = value; }
        }

        public string TmdbMovieUrl
        {
            get { return _tmdbMovieUrl; }
        }

        public int Zastavica
        {
            get { return zastavica; }
        }

        /// <summary>
        /// Each call with the same id reaches loadImage again when posters exist, so a different
        /// random poster may be shown without refetching. An empty id shows the placeholder.
        /// </summary>
        public void TMDb(object Id)
        {
            string imdbId = Id.ToString();

            if ((_odabraniImdbId != imdbId) && (imdbId != ""))
            {
                // The id is recorded before fetching, so after a failed fetch a repeat of the same
                // id takes the cached branch below. The previous movie's posters and link are
                // dropped first, so a failed fetch shows the placeholder.
                _odabraniImdbId = imdbId;
                URLpostera = null;
                _tmdbMovieUrl = string.Empty;
                try
                {
                    getTmdbUrl(imdbId);
                }
                catch (Exception)
                {
                    throw;
                }

                // URLpostera is null when the fetch failed and empty when the movie had no cover
                // posters; both cases show the placeholder.
                if (URLpostera != null && URLpostera.Length > 0)
                {
                    _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(loadImage));
                }
                else
                {
                    _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike));
                }
            }
            else if ((_odabraniImdbId == imdbId) && (imdbId != ""))
            {
                // If the earlier fetch of this id failed, URLpostera is null and Length throws, so
                // the catch shows the placeholder.
                try
                {
                    if (URLpostera.Length > 0)
                    {
                        _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(loadImage));
                    }
                    else
                    {
                        _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike));
                    }
                }
                catch (Exception)
                {
                    _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike));
                }
            }
            else if (imdbId == "")
            {
                _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike));
            }
        }

        private void nemaSlike()
        {
            zastavica = 1;
            _glavnaForma.myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\NoImage.jpg"));
        }

        /// <summary>
        /// Errors after the request is built are swallowed, leaving URLpostera null, as TMDb clears
        /// it before the fetch.
        /// </summary>
        private void getTmdbUrl(string imdbID)
        {
            XmlTextReader xtr = null;
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            try
            {
                // If building the request fails, the message box is shown and request stays null,
                // so the next block's call on it throws and its catch returns without a message.
                request = (HttpWebRequest)(WebRequest.Create(new Uri(TMDbMovieImdbLookup + TMDbAPI + "/" + imdbID)));
                request.Method = "GET";
                request.UserAgent = "TitloviDownloader/" + Assembly.GetExecutingAssembly().GetName().Version;
                request.Accept = "application/xml;q=0.9,*/*;q=0.8";
                request.ContentType = "application/x-www-form-urlencoded";
                // Timeout is in milliseconds, so the request waits up to 40 seconds.
                request.Timeout = 40000;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error 101:\nUnable to open WebRequest.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + ex);
            }

            try
            {
                response = (HttpWebResponse)request.GetResponse();
                xtr = new XmlTextReader(response.GetResponseStream());
                xtr.DtdProcessing = DtdProcessing.Prohibit;
                xtr.WhitespaceHandling = WhitespaceHandling.Significant;
                try
                {
                    // A stream that cannot even start to read shows Error 103 and returns before
                    // any parsing.
                    xtr.Read();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error 103:\nUnable to read XML stream.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + ex);
                    if (xtr != null)
                    {
                        xtr.Close();
                    }
                    return;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xtr);

                XmlNode nodeUrl = xmlDoc.SelectSingleNode("OpenSearchDescription/movies/movie/url");
                XmlNodeList nodePosteri = xmlDoc.SelectNodes("OpenSearchDescription/movies/movie/images/image");

                // Two passes are made: the first counts matches so the array can be sized, and the
                // second fills it. For example, five image nodes with two poster/cover matches
                // give a two-element array.
                brojPostera = 0;
                for (int podatak = 0; podatak < nodePosteri.Count; podatak++)
                {
                    XmlNode nodePoster = nodePosteri[podatak];
                    XmlAttributeCollection attrPoster = nodePoster.Attributes;
                    // An image node missing the type or size attribute throws here, before
                    // URLpostera is assigned, so the catch leaves it null.
                    if (attrPoster["type"].Value == "poster" && attrPoster["size"].Value == "cover")
                        brojPostera++;
                }

                URLpostera = new string[brojPostera];
                int brojac = 0;
                for (int podatak = 0; podatak < nodePosteri.Count; podatak++)
                {
                    XmlNode nodePoster = nodePosteri[podatak];
                    XmlAttributeCollection attrPoster = nodePoster.Attributes;
                    if (attrPoster["type"].Value == "poster" && attrPoster["size"].Value == "cover")
                    {
                        // The URL is taken from the attribute at position 1 of each matching image
                        // node.
                        URLpostera[brojac] = attrPoster[1].Value;
                        brojac++;
                    }
                }
                // A response with no url node throws here after URLpostera is filled, so posters
                // can still show while TmdbMovieUrl stays empty.
                _tmdbMovieUrl = nodeUrl.InnerText;

                xtr.Close();
                response.Close();
            }
            catch (Exception)
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        private void loadImage()
        {
            int odabraniPoster;

            Random rnd = new Random();
            // Next's upper bound is exclusive, so with brojPostera 3 the pick is 0, 1 or 2.
            odabraniPoster = rnd.Next(0, brojPostera);

            try
            {
                // The old poster is cleared first, so a failed load does not leave the previous
                // movie's image visible.
                _glavnaForma.myImage.Source = null;
                string value = URLpostera[odabraniPoster];
                _posterImage = new BitmapImage();
                _posterImage.CacheOption = BitmapCacheOption.OnLoad;
                _posterImage.BeginInit();
                _posterImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                _posterImage.UriSource = new Uri(value);
                _posterImage.EndInit();
                _glavnaForma.myImage.Source = _posterImage;
                zastavica = 0;
            }
            catch (Exception ex)
            {
                // On failure the exception text is shown, and the flag and image fall back to the
                // placeholder as in nemaSlike.
                MessageBox.Show(ex.ToString());
                zastavica = 1;
                _glavnaForma.myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\NoImage.jpg"));
            }
        }

        #region Singleton
        private static class Nested
        {
            static Nested() { }
            internal static readonly clsTMDB instance = new clsTMDB();
        }
        #endregion Singleton

        /// <summary>
        /// Parameterless signature used to run loadImage and nemaSlike on the main window's
        /// Dispatcher.
        /// </summary>
        private delegate void GetMoviePoster();
    }
}
