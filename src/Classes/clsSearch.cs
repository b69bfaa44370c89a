/*
 * Singleton that runs a titlovi.com title search on a worker thread. dohvatiTitlovePoNaslovu
 * builds a GET request from SearchQuery and SelectedLanguage and reads the XML answer. It turns
 * each subtitle element into a clsSub and hands the collection to the main window's grid for the
 * saved style. Every use of the window goes through its Dispatcher.Invoke, so GlavnaForma must be
 * set before the thread starts. The results live in one shared collection that each search clears
 * and refills.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using TitloviDownloader.Interfaces;

namespace TitloviDownloader.Classes
{
    /// <summary>
    /// Ovaj objekt definira pretraživanje titlovi.com servera po nazivu filma ili serije.
    /// </summary>
    class clsSearch : IclsSearch
    {
        private string _searchQuery;
        private string _selectedLanguage;
        private MainWindow _glavnaForma;
        /// <summary>
        /// The grid-filling methods receive this same instance, not a copy, so the next search's
        /// Clear empties what they were given.
        /// </summary>
        private Collection<clsSub> _subtitles = new Collection<clsSub>();

        private clsSearch()
        {
        }

        public static clsSearch Instanca
        {
            get { return Nested.instance; }
        }

        private class Nested
        {
            /// <summary>
            /// The single instance is held in a static field of a nested class and is created by
            /// that class's type initialization, so Instanca always returns the same object.
            /// </summary>
            internal static readonly clsSearch instance = new clsSearch();
        }

        public MainWindow GlavnaForma
        {
            get { return _glavnaForma; }
            set { _glavnaForma = value; }
        }

        public string SearchQuery
        {
            get { return _searchQuery; }
            set { _searchQuery = value; }
        }

        /// <summary>
        /// The visible name from cmbJezici, e.g. "Hrvatski"; "All" searches every language.
        /// </summary>
        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; }
        }

        delegate void SearchInProgress();
        delegate void ShowMessages(string exception);
        delegate void Results(Collection<clsSub> _subtitles, string resultNumber);

        /// <summary>
        /// Thread start. The wait indicator is toggled on at the top and off at the end, whether
        /// the search succeeded or its failure was reported.
        /// </summary>
        public void dohvatiTitlovePoNaslovu()
        {
            _glavnaForma.Dispatcher.Invoke(new SearchInProgress(PretragaUTijeku), new object[] { });
            try
            {
                // The interface takes the language in lower case, e.g. "hrvatski", and an empty
                // language for all of them.
                string jezik = _selectedLanguage == "All" ? string.Empty : _selectedLanguage.ToLowerInvariant();

                // Only the keyword is escaped; the language is the lower-cased combo name or
                // empty. For example, "Star Wars" with "Hrvatski" gives
                // keyword=Star%20Wars&language=hrvatski.
                HttpWebRequest webZahtjev = (HttpWebRequest)WebRequest.Create(new Uri(clsInfo.TitloviApiUrl + "?x-dev_api_id=" + clsInfo.TitloviApiId + "&keyword=" + Uri.EscapeDataString(_searchQuery) + "&language=" + jezik));
                webZahtjev.Method = "GET";
                webZahtjev.UserAgent = "TitloviDownloader/" + Assembly.GetExecutingAssembly().GetName().Version;
                webZahtjev.Accept = "application/xml;q=0.9,*/*;q=0.8";
                webZahtjev.ContentType = "application/x-www-form-urlencoded";
                // 40000 ms: if no answer comes within 40 seconds, GetResponse throws, and the
                // catch below reports it like any other failure.
                webZahtjev.Timeout = 40000;

                using (HttpWebResponse webOdgovor = (HttpWebResponse)webZahtjev.GetResponse())
                using (XmlTextReader xmlReader = new XmlTextReader(webOdgovor.GetResponseStream()))
                {
                    xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
                    // With no resolver, the reader does not fetch DTDs or external entities named
                    // in the answer.
                    xmlReader.XmlResolver = null;
                    // The whole answer is loaded into memory; its root element carries the
                    // resultsCount attribute read below.
                    XElement rezultati = XElement.Load(xmlReader);

                    _subtitles.Clear();
                    // Descendants finds subtitle elements at any depth under the root, in document
                    // order.
                    foreach (XElement titl in rezultati.Descendants("subtitle"))
                    {
                        _subtitles.Add(ProcitajTitl(titl));
                    }
                    // The count shown is the server's resultsCount text, not the number of parsed
                    // elements. If the attribute is missing, the resulting exception is caught
                    // below and shown as an error.
                    _glavnaForma.Dispatcher.Invoke(new Results(QueryResults), new object[] { _subtitles, rezultati.Attribute("resultsCount").Value });
                }
            }
            catch (Exception exception)
            {
                // The full exception text, stack trace included, goes to the window as the error's
                // details.
                _glavnaForma.Dispatcher.Invoke(new ShowMessages(PrikaziPoruku), new object[] { exception.ToString() });
            }
            _glavnaForma.Dispatcher.Invoke(new SearchInProgress(PretragaUTijeku), new object[] { });
        }

        /// <summary>
        /// The link is the first urls/url, the rating the last rating/score, the season the first
        /// TVShow's and the episode the last TVShow's.
        /// </summary>
        private static clsSub ProcitajTitl(XElement titl)
        {
            clsSub sub = new clsSub();
            // Each field is null when its element is missing, never an empty text.
            sub.Title = Vrijednost(titl, "title");
            sub.Year = Vrijednost(titl, "year");
            sub.ImdbId = Vrijednost(titl, "imdbId");
            sub.Language = Vrijednost(titl, "language");
            sub.Release = Vrijednost(titl, "release");
            sub.Downloads = Vrijednost(titl, "downloads");
            sub.Uploader = Vrijednost(titl, "uploader");
            sub.FPS = Vrijednost(titl, "fps");
            sub.CD = Vrijednost(titl, "cd");
            sub.Time = Vrijednost(titl, "date");
            // When a subtitle has no urls, rating or TVShow element, FirstOrDefault or
            // LastOrDefault gives null. Vrijednost then returns null instead of throwing.
            sub.URL = Vrijednost(titl.Descendants("urls").FirstOrDefault(), "url");
            sub.Rating = Vrijednost(titl.Descendants("rating").LastOrDefault(), "score");
            sub.Season = Vrijednost(titl.Descendants("TVShow").FirstOrDefault(), "season");
            sub.Episode = Vrijednost(titl.Descendants("TVShow").LastOrDefault(), "episode");
            return sub;
        }

        private static string Vrijednost(XElement roditelj, string ime)
        {
            // A null parent is accepted so the chained lookups above need no checks of their own.
            XElement element = roditelj == null ? null : roditelj.Element(ime);
            return element == null ? null : element.Value;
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
        /// The rows are built for the grid's saved style.
        /// </summary>
        private void QueryResults(Collection<clsSub> _subtitles, string resultNumber)
        {
            // Any Style other than exactly "Classic", including null, gets the web layout.
            if (_glavnaForma.XmlPostavke.Style == "Classic")
            {
                _glavnaForma.Populate.rezultatiUpitaClassic(_subtitles, resultNumber);
            }
            else
            {
                _glavnaForma.Populate.rezultatiUpitaWeb(_subtitles, resultNumber);
            }
            _glavnaForma.Storyboard(GridType.TitloviGrid);
        }
    }
}
