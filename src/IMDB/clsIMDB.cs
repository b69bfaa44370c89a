/*
 * Looks up a title's poster and trailer by scraping its IMDb pages with HtmlAgilityPack, and puts
 * the poster into the main window's image control. GetPoster keeps the last requested id and its
 * poster URL in fields. It also caches each fetched URL by id, so an id that comes back is served
 * without a new page load. ImdbTrailer(string, bool) reads the trailer link, title and year and
 * stores the link in _imdbTrailerUrl, which ImdbTrailer(bool) then reuses, so the first call must
 * come before the second. GlavnaForma must be set before any call, because every path of GetPoster
 * updates the window through its Dispatcher.
 */
using System;
using System.Windows;
using HtmlAgilityPack;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TitloviDownloader.IMDB
{
    class clsImdb : IclsImdb
    {
        /// <summary>
        /// Cache of successful lookups, one entry per id. It is created on the first new id and
        /// never trimmed, so it grows with each distinct title.
        /// </summary>
        private List<clsFetchedPosters> _listaPostera;
        private BitmapImage _posterImage;
        private MainWindow _glavnaForma;
        /// <summary>
        /// Relative trailer link read by ImdbTrailer(string, bool); it stays null until that method
        /// has read one.
        /// </summary>
        private string _imdbTrailerUrl;

        public MainWindow GlavnaForma
        {
            get { return _glavnaForma; }
            set { _glavnaForma = value; }
        }

        /// <summary>
        /// Query string that only the overload ImdbTrailer(bool) appends to the player address.
        /// </summary>
        private static string _720p = "?uff=3";
        
        public BitmapImage PosterImage
        {
            get { return _posterImage; }
        }
        
        /// <summary>
        /// Id of the last non-empty request, and the poster URL found for it; GetPoster compares
        /// against the first and reuses the second when the same id comes again.
        /// </summary>
        private string _odabraniImdbId = string.Empty;
        private string _urlPostera = string.Empty;

        private clsImdb()
        {
        }

        /// <summary>
        /// Single shared instance. The empty static constructor in Nested makes the CLR create it
        /// once, thread-safely, on the first read of Instanca, and the private constructor stops
        /// any other instance being made.
        /// </summary>
        public static clsImdb Instanca
        {
            get
            {
                return Nested.instance;
            }
        }

        private class Nested
        {
            static Nested()
            {
            }
            internal static readonly clsImdb instance = new clsImdb();
        }

        /// <summary>
        /// Parameterless signature that lets loadImage and nemaSlike be passed to
        /// Dispatcher.Invoke, which runs them synchronously on the thread that owns myImage.
        /// </summary>
        delegate void GetMoviePoster();
        
        /// <summary>
        /// There are three cases. A new non-empty id is looked up in the cache or fetched, the same
        /// id as last time reuses _urlPostera, and an empty id shows the placeholder. Id is
        /// converted with ToString, so a null Id throws before any case is chosen.
        /// </summary>
        public void GetPoster(object Id)
        {
            bool getPosterUrl = false;
            
            string imdbId = Id.ToString();

            // The selected id is recorded before the fetch, so if the fetch fails, a repeat
            // request for the same id lands in the else-if branch and shows the placeholder.
            if(_odabraniImdbId != imdbId && imdbId != "")
            {
                _odabraniImdbId = imdbId;

                if (_listaPostera == null)
                {
                    _listaPostera = new List<clsFetchedPosters>();
                }
                else
                {
                    foreach(clsFetchedPosters item in _listaPostera)
                    {
                        if(item.IMDBId == imdbId)
                        {
                            _urlPostera = item.PosterUrl;
                            getPosterUrl = true;
                            break;
                        }                        
                    }
                }
                if(!getPosterUrl)
                {
                    try
                    {
                        // Sets _urlPostera as a side effect. The entry is cached only when no
                        // exception was thrown, so a title that failed is fetched again if it is
                        // requested after another id.
                        GetImdbPosterUrl(imdbId);
                        clsFetchedPosters temp = new clsFetchedPosters();
                        temp.IMDBId = imdbId;
                        temp.PosterUrl = _urlPostera;
                        _listaPostera.Add(temp);                   
                    }
                    catch (Exception)
                    {
                        // The previous title's poster URL must not be shown for this one.
                        _urlPostera = string.Empty;
                        _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike), new object[] { });
                    }
                }
                // An empty URL, whether from a failed fetch or from a cached empty src, ends in
                // the placeholder.
                if(_urlPostera != string.Empty)
                {
                    if(_urlPostera.Length > 0)
                    {
                        _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(loadImage), new object[] { });
                    }
                }
                else
                {
                    _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike), new object[] { });
                }
            }
            else if(_odabraniImdbId == imdbId && imdbId != "")
            {
                try
                {
                    if(_urlPostera.Length > 0)
                    {
                        _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(loadImage), new object[] { });
                    }
                    else
                    {
                        _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike), new object[] { });    
                    }
                }
                catch (Exception)
                {
                    _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike), new object[] { });
                }
            }
            else
            {
                _glavnaForma.Dispatcher.Invoke(new GetMoviePoster(nemaSlike), new object[] { });
            }
        }

        private void nemaSlike()
        {
            // The path is built from the application base directory, so the Slike folder holding
            // NoImage.jpg must sit next to the program.
            _glavnaForma.myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\NoImage.jpg"));
        }

        private void loadImage()
        {
            try
            {
                _glavnaForma.myImage.Source = null;
                _posterImage = new BitmapImage();
                // OnLoad caches the whole image in memory when it loads, so the source is not held
                // afterwards; IgnoreColorProfile skips any embedded colour profile.
                _posterImage.CacheOption = BitmapCacheOption.OnLoad;               
                _posterImage.BeginInit();
                _posterImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                // A URL that is not absolute makes the Uri constructor throw, and the catch below
                // then shows the placeholder.
                _posterImage.UriSource = new Uri(_urlPostera);
                _posterImage.EndInit();
                _glavnaForma.myImage.Source = _posterImage;
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.ToString());
                _glavnaForma.myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Slike\\NoImage.jpg"));
            }
        }

        /// <summary>
        /// Loads the title page and takes the src of the first img inside the td whose id is
        /// img_primary. If that cell or image is missing, SelectSingleNode returns null and the
        /// next member access throws; GetPoster catches this.
        /// </summary>
        private void GetImdbPosterUrl(string imdbId)
        {
            string url = "http://www.imdb.com/title/" + imdbId + "/";
            
            HtmlWeb web = new HtmlWeb();
            
            HtmlAgilityPack.HtmlDocument doc = web.Load(url);
                       
            HtmlNode node = doc.DocumentNode.SelectSingleNode("//td[@id=\"img_primary\"]");
            
            HtmlNode img = node.SelectSingleNode(".//img");
            
            _urlPostera = img.Attributes["src"].Value;
        }

        /// <summary>
        /// Returns three entries: [0] the player URL, [1] the title and [2] the year. On any
        /// failure an error box is shown and the array is still returned, with the entries not yet
        /// reached left null; a page without the overview cell, for example, gives three nulls.
        /// </summary>
        public string[] ImdbTrailer(string imdbId, bool HD)
        {
            string[] returnValue = new string[3];
            string year = null;
            string title = null;
            
            string url = "http://www.imdb.com/title/" + imdbId + "/";
            string trailerSite = null;
            
            try
            {
            HtmlWeb web = new HtmlWeb();
            HtmlAgilityPack.HtmlDocument doc = web.Load(url);

            HtmlNode node = doc.DocumentNode.SelectSingleNode("//td[@id=\"overview-bottom\"]");
            HtmlNode link = node.SelectSingleNode(".//a");
            // Kept in the field rather than only locally, so that ImdbTrailer(bool) can rebuild
            // the player address later.
            _imdbTrailerUrl = link.Attributes["href"].Value;
                                                   
            node = doc.DocumentNode.SelectSingleNode("//h1[@class=\"header\"]");
            link = node.SelectSingleNode(".//a");
            // The title is the text of the heading's first child node and the year is the text of
            // its first link. The characters of Environment.NewLine are trimmed from both ends of
            // the title.
            title = node.FirstChild.InnerText;

            char[] charsToTrim = Environment.NewLine.ToCharArray();
            
            title = title.Trim(charsToTrim);
            year = link.InnerText;
            
            clsImdbTrailers returnObj = new clsImdbTrailers();
            returnObj.ImdbId = imdbId;
            returnObj.TrailerUrl = "http://www.imdb.com" + _imdbTrailerUrl + "player";
            returnObj.Title = title;
            returnObj.Year = year;
            
            // The player page is loaded from the address just built, and its text is handed to
            // ParseHtml.
            doc = web.Load(returnObj.TrailerUrl);
            string _html = doc.DocumentNode.InnerText;
            trailerSite = ParseHtml(_html, HD);
            }
            catch (Exception)
            {
                winMessageBox.Show("Error.", "No trailer available.",
                    clsMessageBoxButtons.OK, clsMessageBoxImage.Error);
            }
            
            returnValue[0] = trailerSite;
            returnValue[1] = title;
            returnValue[2] = year;

            return returnValue;
        }

        /// <summary>
        /// Rebuilds the player address from _imdbTrailerUrl with _720p appended, so it depends on
        /// an earlier ImdbTrailer(string, bool) call. It has no catch, so load and parse errors
        /// reach the caller.
        /// </summary>
        public string ImdbTrailer(bool HD)
        {
            string url = "http://www.imdb.com" + _imdbTrailerUrl + "player" + _720p;
            HtmlWeb web = new HtmlWeb();
            HtmlAgilityPack.HtmlDocument doc = web.Load(url);
            
            string _html = doc.DocumentNode.InnerText;

            string trailerSite = ParseHtml(_html, HD);

            return trailerSite;
        }

        /// <summary>
        /// Cuts the text from the first so.addVariable up to IMDbPlayer.notMatureContent, splits it
        /// at semicolons and reads each piece as a quoted name and value. If either marker is
        /// missing, or the two are out of order, Substring gets a negative argument and throws.
        /// </summary>
        private string ParseHtml(string _html, bool HD)
        {
            string returnValue = null;

            clsImdbFlashObject flash = new clsImdbFlashObject();
            
            string parsedString;
            int _indexStart;
            int _indexEnd;
            _indexStart = _html.IndexOf("so.addVariable");
            _indexEnd = _html.IndexOf("IMDbPlayer.notMatureContent"); 
            parsedString = _html.Substring(_indexStart, _indexEnd - _indexStart);
            _html = null;
            string[] parsedStringArray = parsedString.Split(';');
            char[] charsToTrim = Environment.NewLine.ToCharArray();
            for(int i = 0; i < parsedStringArray.Length; i ++)
            {
                parsedStringArray[i] =  parsedStringArray[i].Trim(charsToTrim);
            }
            parsedString = null;
            foreach (string item in parsedStringArray)
            {
                // The quote counter i decides where each character goes: characters after the
                // first quote (i == 1) form the name and those after the third (i == 3) form the
                // value, and all others are dropped. For so.addVariable("id", "abc") this gives
                // name id and value abc; a piece with fewer than four quotes gives a partial or
                // empty pair.
                bool inQuotes = false;
                int i = 0;
                string name = string.Empty;
                string value = string.Empty;

                foreach (Char c in item)
                {
                    if (c.Equals('"'))
                    {
                        inQuotes = !inQuotes;
                        i++;
                    }
                    if (inQuotes && !c.Equals('"') && i > 0 && i < 2)
                    {
                        name += c;
                    }
                    else if(inQuotes && !c.Equals('"') && i > 2 && i < 4)
                    {
                        value += c;
                    }
                }
                
                // Names not listed here are ignored, and a later piece with the same name
                // overwrites the earlier value.
                switch(name)
                {
                    case "file":
                        flash.File = value;
                        break;
                    case "id":
                        flash.Id = value;
                        break;
                    case "recommendations":
                        flash.Recommendations = value;
                        break;
                    case "image":
                        flash.Image = value;
                        break;
                    case "frontcolor":
                        flash.Frontcolor = value;
                        break;
                    case "lightcolor":
                        flash.Lightcolor = value;
                        break;
                    case "backcolor":
                        flash.Backcolor = value;
                        break;
                    case "callback":
                        flash.Callback = value;
                        break;                  
                }
            }

            flash.Autostart = "true";
            flash.Shuffle = "false";
            flash.Repeat = "list";
            flash.Linktarget = "_top";
            flash.Enablejs = "true";
            flash.Width = "640";
            flash.Height = "480";

            // The two URLs differ only in that the non-HD one adds the id parameter. Values are
            // joined unescaped, and a variable missing from the page becomes an empty value.
            if (HD)
            {
                returnValue = "http://www.imdb.com/images/js/app/video/mediaplayer.swf?file=" + flash.File +
                    "&autostart=" + flash.Autostart + "&width=" + flash.Width + "&height=" + flash.Height +
                    "&image=" + flash.Image + "&frontcolor=" + flash.Frontcolor + "&lightcolor=" + flash.Lightcolor +
                    "&backcolor=" + flash.Backcolor + "&shuffle=" + flash.Shuffle + "&callback=" + flash.Callback +
                    "&repeat=" + flash.Repeat + "&linktarget=" + flash.Linktarget + "&enablejs=" + flash.Enablejs;
            }
            else
            {
                returnValue = "http://www.imdb.com/images/js/app/video/mediaplayer.swf?file=" + flash.File +
                    "&id=" + flash.Id + "&autostart=" + flash.Autostart + "&width=" + flash.Width + "&height=" + flash.Height +
                    "&image=" + flash.Image + "&frontcolor=" + flash.Frontcolor + "&lightcolor=" + flash.Lightcolor +
                    "&backcolor=" + flash.Backcolor + "&shuffle=" + flash.Shuffle + "&callback=" + flash.Callback +
                    "&repeat=" + flash.Repeat + "&linktarget=" + flash.Linktarget + "&enablejs=" + flash.Enablejs;
            }
            return returnValue;
        }
    }
    /// <summary>
    /// One cache entry of GetPoster: an id and the poster URL read for it.
    /// </summary>
    public class clsFetchedPosters
    {
        public string IMDBId { get; set; }
        public string PosterUrl { get; set; }
    }

    /// <summary>
    /// Collects what ImdbTrailer(string, bool) reads; only TrailerUrl is read back there.
    /// </summary>
    public class clsImdbTrailers
    {
        public string ImdbId { get; set; }
        public string TrailerUrl { get; set; }
        public string Title { get; set; }
        public string Year { get; set; }
    }

    /// <summary>
    /// Player variables, some parsed from the page and the rest fixed in ParseHtml. Recommendations
    /// is stored but not put into the player URL.
    /// </summary>
    public class clsImdbFlashObject
    {
        public string Height { get; set; }
        public string Width { get; set; }
        public string File { get; set; }
        public string Id { get; set; }
        public string Autostart { get; set; }
        public string Recommendations { get; set; }
        public string Image { get; set; }
        public string Backcolor { get; set; }
        public string Frontcolor { get; set; }
        public string Shuffle { get; set; }
        public string Callback { get; set; }
        public string Repeat { get; set; }
        public string Linktarget { get; set; }
        public string Enablejs { get; set; }
        public string Lightcolor { get; set; }
    }

}
