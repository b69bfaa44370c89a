/*
 * Tests the Podnapisi plugin's helpers: building search addresses for films and series, turning
 * languages into ids and back, reading XML elements, splitting release lists and finding a
 * download link in an HTML page. The scraping test needs a web server. Posluzi provides one: an
 * HttpListener on a free loopback port, with a background thread that answers a fixed number of
 * requests and picks each page by the number at the end of the path.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using PodnapisiPlugin;
using Xunit;

namespace TitloviDownloader.Tests
{
    public class PodnapisiPluginTests
    {
        /// <summary>
        /// Every expected address starts with this. Each test appends the query parts in the order
        /// the builder writes them.
        /// </summary>
        private const string Search = "http://www.podnapisi.net/ppodnapisi/search?sXML=1";

        [Fact]
        public void SearchAddressHoldsTheGivenValues()
        {
            // The overloads differ in whether they take a year and a release. A value that is not
            // given leaves its parameter out entirely. The space in the title becomes %20, and
            // SearchType.Movie gives sT=0.
            Assert.Equal(Search + "&sK=The%20Matrix&sJ=38&sY=1999&sR=DVDRip&sT=0",
                clsPodnapisiUrl.GetPodnapisiUrl("The Matrix", 1999, "DVDRip", "38", SearchType.Movie));
            Assert.Equal(Search + "&sK=The%20Matrix&sJ=38&sY=1999&sT=0",
                clsPodnapisiUrl.GetPodnapisiUrl("The Matrix", 1999, "38", SearchType.Movie));
            Assert.Equal(Search + "&sK=The%20Matrix&sJ=38&sR=DVDRip&sT=0",
                clsPodnapisiUrl.GetPodnapisiUrl("The Matrix", "DVDRip", "38", SearchType.Movie));
            // All languages: no language id.
            Assert.Equal(Search + "&sK=The%20Matrix&sT=0",
                clsPodnapisiUrl.GetPodnapisiUrl("The Matrix", "", SearchType.Movie));
        }

        [Fact]
        public void SeriesAddressAsksForTheEpisodeOrTheWholeSeason()
        {
            // An empty year and an empty release are left out. Season and episode become sTS and
            // sTE, and TVSeries gives sT=1. In the second call the episode is "0" and the flag is
            // true, so sTE=0 is expected.
            Assert.Equal(Search + "&sK=Lost&sJ=2&sTS=1&sTE=3&sT=1",
                clsPodnapisiUrl.GetSeriesUrl("Lost", "2", "", "1", "3", "", false, SearchType.TVSeries));
            Assert.Equal(Search + "&sK=Lost&sJ=2&sY=2004&sR=HDTV&sTS=1&sTE=0&sT=1",
                clsPodnapisiUrl.GetSeriesUrl("Lost", "2", "2004", "1", "0", "HDTV", true, SearchType.TVSeries));
        }

        [Fact]
        public void LanguagesTranslateBetweenNamesAndIds()
        {
            // Names map to numeric ids given as strings. "All" maps to empty, which drops sJ from
            // the search address.
            Assert.Equal("38", clsPodnapisiGeneral.GetLanguageCode("Hrvatski"));
            Assert.Equal("", clsPodnapisiGeneral.GetLanguageCode("All"));
            // The reverse lookup takes a numeric id and gives the short code, so 35 gives "mk".
            Assert.Equal("mk", clsPodnapisiGeneral.GetLanguageName(35));
            // A language the program does not list is skipped by the search.
            Assert.Null(clsPodnapisiGeneral.GetLanguageName(27));
        }

        [Fact]
        public void DocElementsGiveTheTextOrEmpty()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Title has text and flags is empty, but there is no release element at all.
            xmlDoc.LoadXml("<subtitle><title>Lost</title><flags></flags></subtitle>");

            Assert.Equal("Lost", clsPodnapisiScrape.ParseDocElements(xmlDoc.DocumentElement, "title"));
            // A missing element gives an empty string, not null.
            Assert.Equal("", clsPodnapisiScrape.ParseDocElements(xmlDoc.DocumentElement, "release"));
        }

        [Fact]
        public void ReleasesStandOneUnderAnother()
        {
            // The input has runs of spaces plus a space at each end. The releases come back
            // trimmed and joined by a single newline.
            Assert.Equal("Lost.S01E03.HDTV-LOL\nLost.S01E03.720p-DIMENSION",
                clsPodnapisiScrape.Releases(" Lost.S01E03.HDTV-LOL  Lost.S01E03.720p-DIMENSION "));
        }

        [Fact]
        public void ScrapeHtmlFindsTheDownloadLink()
        {
            // Page 0 has another link before the download link. Page 1 has no download link.
            string adresa = Posluzi(
                "<html><body><a href=\"/en/ppodnapisi/podnapis/i/123\">Lost</a>" +
                "<a href=\"/en/ppodnapisi/download/i/123/k/abc\">Download</a></body></html>",
                "<html><body><a href=\"/en/ppodnapisi/search\">Search</a></body></html>");

            // The href comes back as it stands in the page, still relative to the host. Without a
            // download link the result is empty.
            Assert.Equal("/en/ppodnapisi/download/i/123/k/abc", clsPodnapisiScrape.ScrapeHTML(adresa + "0"));
            Assert.Equal("", clsPodnapisiScrape.ScrapeHTML(adresa + "1"));
        }

        /// <summary>
        /// Serves the pages on 127.0.0.1, page N at the returned address followed by N, one
        /// request each, then stops.
        /// </summary>
        private static string Posluzi(params string[] stranice)
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so that
            // HttpListener can bind that port.
            TcpListener slobodan = new TcpListener(IPAddress.Loopback, 0);
            slobodan.Start();
            int port = ((IPEndPoint)slobodan.LocalEndpoint).Port;
            slobodan.Stop();

            // An HttpListener prefix must end with "/". The page number is added after it.
            string adresa = "http://127.0.0.1:" + port + "/podnapis/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(adresa);
            listener.Start();

            Thread server = new Thread(() =>
            {
                // The loop counts requests, not pages. It answers exactly as many requests as
                // there are pages and then stops listening.
                for (int i = 0; i < stranice.Length; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    // For "/podnapis/1" the segments are "/", "podnapis/" and "1", so segment 2 is
                    // the page number. Requests may therefore arrive in any order.
                    string stranica = stranice[int.Parse(context.Request.Url.Segments[2])];
                    byte[] tijelo = Encoding.UTF8.GetBytes(stranica);
                    context.Response.ContentType = "text/html; charset=utf-8";
                    // The length is set before the body is written, so the response is sent with a
                    // fixed length.
                    context.Response.ContentLength64 = tijelo.Length;
                    context.Response.OutputStream.Write(tijelo, 0, tijelo.Length);
                    context.Response.Close();
                }
                listener.Stop();
            });
            // As a background thread it cannot keep the test process alive if a test makes fewer
            // requests than expected.
            server.IsBackground = true;
            server.Start();
            return adresa;
        }
    }
}
