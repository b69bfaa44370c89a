/*
 * Runs a subtitle search against the Podnapisi server and hands the results to the main window.
 * The caller sets the query properties and GlavnaForma on the single instance, then calls
 * CreateSearchUrl, which picks a URL builder by search type and by which of year and release are
 * filled. GetXml loads the first XML result page and each further page. ParseItems turns every
 * subtitle with a known language into a clsSub in the shared _subtitles collection and adds to
 * _results, and the collection and count are then passed to the window through its Dispatcher.
 */
using System;
using System.Windows;
using System.Xml;
using System.Collections.ObjectModel;
using PodnapisiPlugin;

namespace TitloviDownloader
{
    /// <summary>
    /// Ovaj objekt definira sve vezano za pretraživanje Podnapisi.NET.org servera. 
    /// </summary>

    class clsPodnapisiSearch : IclsPodnapisiSearch
    {
        /// <summary>
        /// Running total of subtitles added across all pages of the current search; GetXml resets
        /// it to zero.
        /// </summary>
        private int _results;
        /// <summary>
        /// Search URL of the current query. It keeps its previous value when the search type is
        /// neither Movie nor TVSeries.
        /// </summary>
        private String _url;
        private String _movieName;
        private String _release;
        private String _year;
        private String _language;
        private PodnapisiPlugin.SearchType _searchType;
        private string _season;
        private string _episode;
        private bool _seasonPack;
        private MainWindow _glavnaForma;
        
        public MainWindow GlavnaForma
        {
            get { return _glavnaForma; }
            set { _glavnaForma = value; }
        }
        
        public bool SeasonPack
        {
            get { return _seasonPack; }
            set { _seasonPack = value; }
        }

        public string Episode
        {
            get { return _episode; }
            set { _episode = value; }
        }

        public string Season
        {
            get { return _season; }
            set { _season = value; }
        }

        public PodnapisiPlugin.SearchType SearchType
        {
            get { return _searchType; }
            set { _searchType = value; }
        }

        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }
        
        public string Year
        {
            get { return _year; }
            set { _year = value; }
        }

        public string Release
        {
            get { return _release; }
            set { _release = value; }
        }

        public string MovieName
        {
            get { return _movieName; }
            set { _movieName = value; }
        }

        /// <summary>
        /// One collection reused by every search. GetXml clears it, and the same instance is handed
        /// to the window each time.
        /// </summary>
        private Collection<clsSub> _subtitles = new Collection<clsSub>();

        private clsPodnapisiSearch()
        {
        }

        /// <summary>
        /// Lazily created single instance: the empty static constructor makes the CLR build it on
        /// the first read of Instanca, and the private constructor stops any other instance being
        /// made.
        /// </summary>
        public static clsPodnapisiSearch Instanca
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
            internal static readonly clsPodnapisiSearch instance = new clsPodnapisiSearch();
        }
       
               /// <summary>
               /// Signatures for the three private callbacks, so they can be passed to
               /// Dispatcher.Invoke, which runs them synchronously on the window's thread.
               /// </summary>
               delegate void SearchInProgress();
        delegate void ShowMessages(string exception);
        delegate void Results(Collection<clsSub> _subtitles, string resultNumber);
        
        /// <summary>
        /// StartStopWait is a toggle, so the waits must pair up: start at the top, stop at the very
        /// end, also after a reported failure.
        /// </summary>
        public void CreateSearchUrl()
        {
            _glavnaForma.Dispatcher.Invoke(new SearchInProgress(PretragaUTijeku), new object[] { });
            try
            {
                // Whether release and year are empty decides the overload; for example, year 2010
                // with no release takes the second call. A year that is not an integer makes
                // Int32.Parse throw FormatException, which is caught below, so the error is shown
                // and no results are passed on.
                if(_searchType == PodnapisiPlugin.SearchType.Movie)
                {
                    if(!string.IsNullOrEmpty(_release) && !string.IsNullOrEmpty(_year))
                    {
                        _url = clsPodnapisiUrl.GetPodnapisiUrl(_movieName, Int32.Parse(_year), _release, _language, _searchType);
                    }
                    else if(string.IsNullOrEmpty(_release) && !string.IsNullOrEmpty(_year))
                    {
                        _url = clsPodnapisiUrl.GetPodnapisiUrl(_movieName, Int32.Parse(_year), _language,  _searchType);
                    }
                    else if(!string.IsNullOrEmpty(_release) && string.IsNullOrEmpty(_year))
                    {
                        _url = clsPodnapisiUrl.GetPodnapisiUrl(_movieName, _release, _language, _searchType);
                    }
                    else if(string.IsNullOrEmpty(_release) && string.IsNullOrEmpty(_year))
                    {
                        _url = clsPodnapisiUrl.GetPodnapisiUrl(_movieName, _language, _searchType);
                    }
                }
                else if(_searchType == PodnapisiPlugin.SearchType.TVSeries)
                {
                    // For series the year is passed through as a string, unparsed.
                    _url = clsPodnapisiUrl.GetSeriesUrl(_movieName, _language, _year, _season, _episode, _release, _seasonPack, _searchType);
                }
                // Any failure while loading or parsing is shown, yet the results are still passed
                // on. Because GetXml clears the collection first, they hold whatever pages were
                // parsed before the failure, possibly none.
                try
                {
                    GetXml();
                }
                catch (Exception exception)
                {
                    _glavnaForma.Dispatcher.Invoke(new ShowMessages(PrikaziPoruku), new object[] { exception.ToString() });
                }
                _glavnaForma.Dispatcher.Invoke(new Results(QueryResults), new object[] { _subtitles, _results.ToString() });
            }
            catch (FormatException exception)
            {
                _glavnaForma.Dispatcher.Invoke(new ShowMessages(PrikaziPoruku), new object[] { exception.ToString() });
            }
            _glavnaForma.Dispatcher.Invoke(new SearchInProgress(PretragaUTijeku), new object[] { });
        }

        /// <summary>
        /// Reads the current page and the page count from the pagination element, parses the first
        /// page, then loads each later page by appending &amp;page=N to the URL. For current 1 and
        /// count 3 it fetches pages 2 and 3; with a count of 0 or 1 only the first page is read.
        /// Values that don't parse as integers throw, and CreateSearchUrl's inner catch reports the
        /// error.
        /// </summary>
        private void GetXml()
        {
            _subtitles.Clear();
            string page = string.Empty;
            string count = string.Empty;
            _results = 0;

            using (XmlReader xml = XmlReader.Create(_url))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xml);

                page = clsPodnapisiScrape.ParseDocElements(xmlDoc.SelectSingleNode("//pagination"), "current");
                count = clsPodnapisiScrape.ParseDocElements(xmlDoc.SelectSingleNode("//pagination"), "count");

                int totalPages = Int32.Parse(count);
                int currentPage = Int32.Parse(page);

               ParseItems(xmlDoc);

                while (currentPage < totalPages)
                {
                    currentPage = currentPage + 1;
                    using(XmlReader otherPage = XmlReader.Create(_url + "&page=" + currentPage))
                    {
                        XmlDocument xmlDocOtherPage = new XmlDocument();
                        xmlDocOtherPage.Load(otherPage);
                        ParseItems(xmlDocOtherPage);
                    }
                }
            }
        }

        /// <summary>
        /// The path results/subtitle is relative to the document, so it matches only subtitle
        /// elements directly under a root element named results. Entries whose language gets no
        /// name from GetLanguageName are skipped and not counted. A languageId that is not an
        /// integer throws and ends the whole parse.
        /// </summary>
        private void ParseItems(XmlDocument xmlDoc)
        {
            int brojNovih = 0;
            XmlNodeList xmlNodeList = xmlDoc.SelectNodes("results/subtitle");
            
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                clsSub sub = new clsSub();

                sub.LanguageId = PodnapisiPlugin.clsPodnapisiScrape.ParseDocElements(xmlNode, "languageId");
                sub.Language = PodnapisiPlugin.clsPodnapisiGeneral.GetLanguageName(Int32.Parse(sub.LanguageId));
                if(sub.Language != null)
                {
                    sub.ID = clsPodnapisiScrape.ParseDocElements(xmlNode, "id");
                    sub.Title = clsPodnapisiScrape.ParseDocElements(xmlNode, "title");
                    sub.Year = clsPodnapisiScrape.ParseDocElements(xmlNode, "year");
                    sub.MovieId = clsPodnapisiScrape.ParseDocElements(xmlNode, "movieId");
                    sub.URL = clsPodnapisiScrape.ParseDocElements(xmlNode, "url");
                    sub.UploaderId = clsPodnapisiScrape.ParseDocElements(xmlNode, "uploaderId");
                    sub.Uploader = clsPodnapisiScrape.ParseDocElements(xmlNode, "uploaderName");
                    // This local hides the field of the same name, so the query's release is left
                    // unchanged.
                    string _release = clsPodnapisiScrape.ParseDocElements(xmlNode, "release");
                    sub.Release = clsPodnapisiScrape.Releases(_release);
                    sub.Time = clsPodnapisiScrape.ParseDocElements(xmlNode, "time");
                    sub.Season = clsPodnapisiScrape.ParseDocElements(xmlNode, "tvSeason");
                    sub.Episode = clsPodnapisiScrape.ParseDocElements(xmlNode, "tvEpisode");
                    sub.TvSpecial = clsPodnapisiScrape.ParseDocElements(xmlNode, "tvSpecial");
                    sub.CD = clsPodnapisiScrape.ParseDocElements(xmlNode, "cds");
                    sub.Format = clsPodnapisiScrape.ParseDocElements(xmlNode, "format");
                    sub.FPS = clsPodnapisiScrape.ParseDocElements(xmlNode, "fps");
                    sub.Rating = clsPodnapisiScrape.ParseDocElements(xmlNode, "rating");
                    sub.Flags = clsPodnapisiScrape.ParseDocElements(xmlNode, "flags");

                    // Each character of flags switches on one property; for example, "hu" sets HD
                    // and Unicode. Other characters are ignored, and flags are only ever set to
                    // true here.
                    for (int i = 0; i < sub.Flags.Length; i++)
                    {
                        if (sub.Flags[i] == 'a')
                        {
                            sub.Author = true;
                        }
                        if (sub.Flags[i] == 'e')
                        {
                            sub.ExtendedEdition = true;
                        }
                        if (sub.Flags[i] == 'n')
                        {
                            sub.HearingEmpared = true;
                        }
                        if (sub.Flags[i] == 'h')
                        {
                            sub.HD = true;
                        }
                        if (sub.Flags[i] == 'o')
                        {
                            sub.Retail = true;
                        }
                        if (sub.Flags[i] == 'u')
                        {
                            sub.Unicode = true;
                        }
                        if (sub.Flags[i] == 'd')
                        {
                            sub.DVD = true;
                        }
                    }
                    
                    sub.Downloads = clsPodnapisiScrape.ParseDocElements(xmlNode, "downloads");
                    _subtitles.Add(sub);
                    brojNovih = brojNovih + 1;
                }
            }
            // The count is added rather than assigned, so _results sums all pages.
            _results = _results + brojNovih;
        }

        private void PretragaUTijeku()
        {
            _glavnaForma.StartStopWait();
        }

        private void PrikaziPoruku(string exception)
        {
            _glavnaForma.ShowSearchErrorMessage(exception);
        }

        /// <summary>
        /// Any exception from filling the grid is swallowed, and the storyboard for the Podnapisi
        /// grid runs either way.
        /// </summary>
        private void QueryResults(Collection<clsSub> _subtitles, string resultNumber)
        {
            try
            {
                _glavnaForma.Populate.RezultatiUpitaPodnapisi(_subtitles, resultNumber);
            }
            catch (Exception)
            {
            }
            _glavnaForma.Storyboard(GridType.PodnapisiGrid);
        }
    }
}
