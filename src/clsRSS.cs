/*
 * Fetches a fixed RSS feed, parses it into Rss.Items, and shows the results in the list control of
 * a winRssFeed window, sorted newest first. The RssFeed setter must run before GetXmlRss, because
 * it stores the window whose Dispatcher all later UI work goes through and it builds the grid
 * columns once. GetXmlRss loads the XML, reads the channel title and description, and rebuilds
 * _rssItems. It then has FillRssResults turn each item title into name, year and a language-flag
 * image in a DataTable. Errors during loading or parsing go to the window's FeedError as the
 * exception text.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Xml;

namespace TitloviDownloader
{
    class clsRSS : IDisposable
    {
        /// <summary>
        /// The emptiness check in GetXmlRss tests this field.
        /// </summary>
        private string _rssUrl = "http://titlovi.com/rss/titlovi/novi-titlovi/";
        private winRssFeed _winRssFeed;
        private clsGridSettings xmlPostavke = clsGridSettings.Instanca;
        /// <summary>
        /// Cleared and refilled by each ParseRssItems call and read by FillRssResults, so it holds
        /// only the latest fetch.
        /// </summary>
        private Collection<Rss.Items> _rssItems = new Collection<Rss.Items>();
        private string _feedTitle;
        private string _feedDescription;
        private XmlSerialize.clsPostavke postavke;
        private bool _isDisposed = false;

        public clsRSS()
        {
            postavke = xmlPostavke.Postavke;
        }

        public Collection<Rss.Items> RssItems
        {
            get { return _rssItems; }
        }

        public winRssFeed RssFeed
        {
            // Only the first window assigned is kept and later assignments are ignored, so
            // PopulateGrid adds the columns once.
            set { if (_winRssFeed == null) { _winRssFeed = value; PopulateGrid(); }; }
        }

        public string FeedDescription
        {
            get { return _feedDescription; }
        }

        public string FeedTitle
        {
            get { return _feedTitle; }
        }

        public void GetXmlRss()
        {
            // StartStopWait is called here and again at the end of the method, whether the parse
            // succeeded or was caught as an error.
            _winRssFeed.Dispatcher.Invoke(new Feed(PretragaUTijeku));

            // This check sits outside the try, so its exception goes to the caller rather than to
            // FeedError, and the closing StartStopWait call is not reached.
            if (string.IsNullOrEmpty(_rssUrl))
            {
                throw new ArgumentException("You must provide a feed URL");
            }

            try
            {
                using (XmlReader xr = XmlReader.Create(_rssUrl))
                {
                    XmlDocument xmlRssDoc = new XmlDocument();
                    xmlRssDoc.Load(xr);
                    // "//channel" matches the first channel element anywhere in the document; a
                    // channel with no title child yields "Unresolvable".
                    ParseDocElements(xmlRssDoc.SelectSingleNode("//channel"), "title", ref _feedTitle);
                    ParseDocElements(xmlRssDoc.SelectSingleNode("//channel"), "description", ref _feedDescription);
                    // A pubDate that does not fit the expected format makes ParseExact throw, so
                    // control jumps to the catch and the grid is not refilled.
                    ParseRssItems(xmlRssDoc);

                    // FillRssResults sets properties of controls, so it is run on the window's
                    // Dispatcher.
                    _winRssFeed.Dispatcher.Invoke(new Feed(FillRssResults));

                }
            }
            catch (Exception ex)
            {
                _winRssFeed.Dispatcher.Invoke(new Error(_winRssFeed.FeedError), new object[] { ex.ToString() });
            }

            _winRssFeed.Dispatcher.Invoke(new Feed(PretragaUTijeku));
        }

        private void PretragaUTijeku()
        {
            _winRssFeed.StartStopWait();
        }

        /// <summary>
        /// The path is taken from the document node, so items are found only when the root element
        /// is rss. Because the list is cleared first, an exception partway through leaves only the
        /// items parsed before it.
        /// </summary>
        private void ParseRssItems(XmlDocument xmlDoc)
        {
            _rssItems.Clear();
            XmlNodeList rssItems = xmlDoc.SelectNodes("rss/channel/item");
            foreach (XmlNode node in rssItems)
            {
                Rss.Items rssItem = new Rss.Items();
                ParseDocElements(node, "title", ref rssItem.Title);
                ParseDocElements(node, "description", ref rssItem.Description);
                ParseDocElements(node, "link", ref rssItem.Link);
                ParseDocElements(node, "author", ref rssItem.Author);
                String vrijemeDownload = null;
                // A missing pubDate becomes "Unresolvable", which vrijemeUploada cannot parse and
                // which therefore throws.
                ParseDocElements(node, "pubDate", ref vrijemeDownload);
                DateTime dTime = vrijemeUploada(vrijemeDownload);
                rssItem.Date = dTime;
                _rssItems.Add(rssItem);
            }
        }

        /// <summary>
        /// Invariant culture means month first and an AM/PM designator, e.g. "3/7/2012 9:05:41 PM"
        /// parses to 7 March 2012 21:05:41.
        /// </summary>
        private static DateTime vrijemeUploada(String uploadDate)
        {
            DateTime dTime;
            String format = "M/d/yyyy h:mm:ss tt";
            dTime = DateTime.ParseExact(uploadDate, format, CultureInfo.InvariantCulture);
            return dTime;
        }

        /// <summary>
        /// The ref target is overwritten in both cases, so a value left from an earlier item never
        /// carries over.
        /// </summary>
        private void ParseDocElements(XmlNode parent, string xPath, ref string property)
        {
            XmlNode child = parent.SelectSingleNode(xPath);
            if (child != null) property = child.InnerText;
            else property = "Unresolvable";
        }

        /// <summary>
        /// An empty result returns before the list control is touched, so whatever was shown before
        /// stays on screen.
        /// </summary>
        private void FillRssResults()
        {
            if (_rssItems == null || _rssItems.Count == 0) return;
            
            DataTable rssItems = new DataTable();
            // These column names match the bindings set up in PopulateGrid; the Download column is
            // declared but never given a value here.
            rssItems.Columns.Add("Download", typeof(BitmapSource));
            rssItems.Columns.Add(new DataColumn("Subtitle", typeof(string)));
            rssItems.Columns.Add(new DataColumn("Uploader", typeof(string)));
            rssItems.Columns.Add(new DataColumn("Year", typeof(string)));
            rssItems.Columns.Add("Language", typeof(BitmapSource));
            rssItems.Columns.Add("UploadDate", typeof(DateTime));
            rssItems.Columns.Add(new DataColumn("DownloadLink", typeof(string)));

            foreach (Rss.Items Item in _rssItems)
            {
                DataRow rssRow = rssItems.NewRow();
                // Index 0 is the name, index 1 the year and index 2 the flag image path.
                String[] svalue = FormatString(Item.Title);
                
                rssRow["Subtitle"] = svalue[0];
                rssRow["Year"] = svalue[1];
                // A language not matched in FormatString leaves this path null, and the row is
                // listed with no flag.
                if (svalue[2] != null)
                {
                    rssRow["Language"] = new BitmapImage(new Uri(svalue[2], UriKind.RelativeOrAbsolute));
                }
                rssRow["Uploader"] = Item.Author;
                rssRow["DownloadLink"] = Item.Link;
                rssRow["UploadDate"] = Item.Date;
                rssItems.Rows.Add(rssRow);
            }
            DataView dv = rssItems.DefaultView;
            // Sorting is on the DateTime column, so the order is by time and not by text.
            dv.Sort = "UploadDate DESC";
            _winRssFeed.lstRSS.ItemsSource = dv;
            _winRssFeed.lstRSS.SelectedIndex = 0;
            rssItems.Dispose();
            DateTime now = DateTime.Now;
            // Hour and Minute are joined as plain integers from local time, without padding.
            _winRssFeed.lblLastUpdated.Content = "Last updated " + now.Hour + ":" + now.Minute;
        }

        /// <summary>
        /// For "Spider-Man (2002) - English titlovi." the last '-' is the one before the language.
        /// The name is cut one character before it, giving "Spider-Man (2002)". The year is the
        /// four characters after the last '(', and the name is cut again one character before that
        /// '('. The result is "Spider-Man", "2002" and us.png. A title with no '-' or no '(' makes
        /// Substring throw.
        /// </summary>
        private static string[] FormatString(string item)
        {
            string[] stringRes = new string[3];
            // Newlines are removed before any index is taken, so a line break in the feed title
            // does not shift the positions.
            item = item.Replace("\n", "");

            int zadnjaCrtica = item.LastIndexOf('-');

            string naziv = item.Substring(0, zadnjaCrtica - 1);

            int index = naziv.LastIndexOf('(');
            string year = naziv.Substring(index + 1, 4);
            naziv = naziv.Substring(0, index - 1);

            stringRes[0] = naziv;
            stringRes[1] = year;

            string sub = item.Substring(zadnjaCrtica + 1);
            sub = sub.Trim();
            // The match is exact after trimming and includes the trailing period. Srpski and
            // Cirilica share rs.png, and any other text leaves index 2 null.
            switch (sub)
            {
                case "Hrvatski titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\hr.png";
                    break;

                case "Srpski titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\rs.png";
                    break;

                case "Cirilica titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\rs.png";
                    break;

                case "English titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\us.png";
                    break;
                    
                case "Makedonski titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\mk.png";
                    break;

                case "Slovenski titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\si.png";
                    break;

                case "Bosanski titlovi.":
                    stringRes[2] = AppDomain.CurrentDomain.BaseDirectory + "Slike\\ba.png";
                    break;

            }

            return stringRes;
        }

        /// <summary>
        /// Columns are bound by name to the DataView built in FillRssResults. Language uses the
        /// window's IDCellTemplate resource instead of a text binding. The last column binds
        /// DownloadLink with a FixedWidth of 0.
        /// </summary>
        private void PopulateGrid()
        {
            SortableGridViewColumn nCol;
            nCol = new SortableGridViewColumn();
            nCol.ColumnName = "Subtitle";
            nCol.Header = "Subtitle";
            nCol.ColumnIndex = 0;
            nCol.DisplayMemberBinding = new Binding("Subtitle");
            nCol.Width = 150;
            nCol.SortPropertyName = "Subtitle";
            _winRssFeed.dgvRSS.Columns.Add(nCol);

            nCol = new SortableGridViewColumn();
            nCol.ColumnName = "Year";
            nCol.Header = "Year";
            nCol.ColumnIndex = 1;
            nCol.DisplayMemberBinding = new Binding("Year");
            nCol.Width = 50;
            nCol.SortPropertyName = "Year";
            _winRssFeed.dgvRSS.Columns.Add(nCol);

            nCol = new SortableGridViewColumn();
            nCol.ColumnName = "Language";
            nCol.Header = "Language";
            nCol.ColumnIndex = 2;
            nCol.CellTemplate = _winRssFeed.FindResource("IDCellTemplate") as DataTemplate;
            nCol.Width = 70;
            nCol.SortPropertyName = "Language";
            _winRssFeed.dgvRSS.Columns.Add(nCol);

            nCol = new SortableGridViewColumn();
            nCol.ColumnName = "Uploader";
            nCol.Header = "Uploader";
            nCol.ColumnIndex = 3;
            nCol.DisplayMemberBinding = new Binding("Uploader");
            nCol.Width = 100;
            nCol.SortPropertyName = "Uploader";
            _winRssFeed.dgvRSS.Columns.Add(nCol);
            
            nCol = new SortableGridViewColumn();
            nCol.ColumnName = "Upload date";
            nCol.Header = "Upload date";
            nCol.ColumnIndex = 4;
            nCol.DisplayMemberBinding = new Binding("UploadDate");
            nCol.Width = 120;
            nCol.SortPropertyName = "UploadDate";
            _winRssFeed.dgvRSS.Columns.Add(nCol);

            FixedWidthColumn hlCol = new FixedWidthColumn();
            hlCol.Header = "DownloadLink";
            hlCol.DisplayMemberBinding = new Binding("DownloadLink");
            hlCol.FixedWidth = 0;
            _winRssFeed.dgvRSS.Columns.Add(hlCol);
        }

        /// <summary>
        /// Items and feed strings are cleared only on the first call with disposing true; a call
        /// with false only sets the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !_isDisposed)
            {
                _rssItems.Clear(); _feedTitle = null; _feedDescription = null;
            }
            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Signatures passed to Dispatcher.Invoke: Feed for parameterless UI steps, Error for
        /// FeedError with the exception text.
        /// </summary>
        private delegate void Feed();
        private delegate void Error(string details);
    }
}
