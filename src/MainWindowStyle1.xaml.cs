/*
 * Runs a WPF window that searches a subtitle web API by title and language, lists the hits in a
 * sortable grid, downloads a chosen subtitle on a worker thread and shows a poster for the
 * selected movie. Column order and widths are read from an XML settings file beside the executable
 * when the window is built. They are written back whenever a column is resized or reordered. A
 * search fills a DataTable from the returned XML, and its column names must match the bindings set
 * up in populateDataGrid. Downloads and poster lookups run on background threads that hand their
 * results to the UI thread through Dispatcher.Invoke, sharing state through instance and static
 * fields.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Data;
using System.Xml.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using System.Globalization;
using System.Windows.Controls.Primitives;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace TitloviDownloader
{
    public partial class MainWindowStyle1 : Window
    {
        /// <summary>
        /// Link read from the selected row by either download button; PostDownload passes it to
        /// winDownload and then resets it to empty.
        /// </summary>
        private string vrijednost = string.Empty;
        /// <summary>
        /// Id whose poster lookup ran last; TMDb compares against it, so selecting the same movie
        /// again reuses URLpostera instead of sending another request.
        /// </summary>
        private string odabraniImdbId = string.Empty;
        private static string applicationID = "YOUR_API_ID";
        /// <summary>
        /// Last whole-number percent shown by UpdateProgress; it is static, so every instance of
        /// this window shares it.
        /// </summary>
        private static int PercentProgress;
        /// <summary>
        /// Search endpoint; dohvatiTitlovePoNaslovu appends the whole query string to it.
        /// </summary>
        private static string APIurl = "http://api.titlovi.com/xml_get_api.ashx";
        /// <summary>
        /// Base of the direct download link; rezultatiUpita appends the digits taken from each
        /// result's page link to form the row's Download value.
        /// </summary>
        private static string downloadLink = "http://titlovi.com/downloads/default.ashx?type=1&mediaid=";
        /// <summary>
        /// Lookup base; getTmdbUrl appends the key, a slash and the id to it.
        /// </summary>
        private static string TMDbMovieImdbLookup = "http://api.themoviedb.org/2.1/Movie.imdbLookup/en/xml/";
        private static string TMDbAPI = "YOUR_TMDB_API_KEY";

        /// <summary>
        /// Set by the first Enter in the title box, so the search storyboard starts only once.
        /// </summary>
        private bool btnKliknut = false;

        /// <summary>
        /// Worker that runs downloadData; btnDownloadHTTP_Click checks IsAlive on it to allow one
        /// download at a time.
        /// </summary>
        private Thread thrDownload;
        /// <summary>
        /// Each selection change starts a new poster thread, and this field keeps only the latest
        /// one.
        /// </summary>
        private Thread thrPoster;
        /// <summary>
        /// Signature used to marshal loadImage and nemaSlike onto the UI thread.
        /// </summary>
        private delegate void GetMoviePoster();
        /// <summary>
        /// 1 while the placeholder image is showing and 0 after a real poster has loaded;
        /// Poster_Clicked ignores clicks while it is 1. It is static, so all windows share it.
        /// </summary>
        private static int zastavica;
        /// <summary>
        /// Count of poster URLs found by the last getTmdbUrl; loadImage uses it as the exclusive
        /// upper bound of its random pick.
        /// </summary>
        private int brojPostera;
        /// <summary>
        /// Poster URLs for odabraniImdbId, sized exactly to brojPostera; null means the last lookup
        /// produced nothing usable.
        /// </summary>
        private string[] URLpostera;

        /// <summary>
        /// Signature of PostDownload, which the download worker invokes on the UI thread.
        /// </summary>
        private delegate void PrikaziDownloadEkran();
        private delegate void UpdateProgessCallback(long BytesRead, long TotalBytes);
        /// <summary>
        /// Bytes of the finished download; the worker writes them and PostDownload reads them on
        /// the UI thread after the worker's final Dispatcher.Invoke.
        /// </summary>
        private byte[] downloadedData;
        /// <summary>
        /// Response headers of the finished download, handed to winDownload together with the
        /// bytes.
        /// </summary>
        private WebHeaderCollection collect;

        /// <summary>
        /// Movie page address from the last lookup; while it is empty, Poster_Clicked does nothing.
        /// </summary>
        private string tmdbMovieUrl = string.Empty;

        /// <summary>
        /// What PostDownload does with the bytes: empty shows the download window, "Open" and
        /// "Save" call winDownload without showing it, and any other value does nothing. onLoad
        /// loads it and PostDownload clears it.
        /// </summary>
        private string downloadAction;

        public MainWindowStyle1()
        {
            InitializeComponent();
            // onLoad runs first, so the language combo and downloadAction are set before any
            // search or download.
            onLoad();
            populateDataGrid();

            // The handler is attached only after populateDataGrid has added every column, so
            // building the grid does not rewrite the settings file on each Add; from here on, each
            // reorder saves the new order.
            dgvRezultati.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(dgvRezultati_CollectionChanged);

            // Passing true for handledEventsToo lets the window see header thumb drags even after
            // the header has marked the event handled, so every resize reaches Thumb_DragDelta.
            lstView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        /// <summary>
        /// Fires on each movement step of a column header's resize thumb and saves the column's
        /// current width, so the settings file is loaded and rewritten many times during one drag.
        /// A thumb whose templated parent is not a header over a SortableGridViewColumn, or a
        /// column with no settings node, throws inside the try and is ignored.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                Thumb thumb = e.OriginalSource as Thumb;
                GridViewColumnHeader gvch = thumb.TemplatedParent as GridViewColumnHeader;
                SortableGridViewColumn sgvch = gvch.Column as SortableGridViewColumn;
                //Shranimo sirinu nakon svakog draggiranja
                SpremiSirinuStupaca(sgvch.ColumnName, sgvch.Width);
            }
            catch (Exception)
            {
            }

        }

        //Spremi poziciju column headera kad god se odnosno kad se promjeni raspored istog
        private void dgvRezultati_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Renumbers every column by its current position, from 0 up, and writes each Index
            // into one loaded document that is saved once at the end.
            int i = 0;
            string configSetingsPath = AppDomain.CurrentDomain.BaseDirectory + "TitloviSettings.xml";

            XmlDocument doc = new XmlDocument();
            // This load is outside the try, so the settings file has to exist whenever the column
            // collection changes.
            doc.Load(configSetingsPath);
            // A column that can't be cast, or that has no settings node, ends the loop here; the
            // indexes written before it are still saved below.
            try
            {
                //Spremi novi raspored na eventualnu reorder stupaca

                foreach (var gvc in dgvRezultati.Columns)
                {
                    SortableGridViewColumn sgvc = (SortableGridViewColumn)gvc;

                    // ColumnIndex is kept equal to the position so the stored Index matches the
                    // on-screen order. For example, dragging the third column to the front gives
                    // it 0 and moves the first two to 1 and 2.
                    sgvc.ColumnIndex = i;
                    i++;
                    SpremiRasporedStupaca(sgvc.ColumnName, sgvc.ColumnIndex, doc);
                }
            }
            catch (Exception) { }

            doc.Save(configSetingsPath);

        }

        /// <summary>
        /// Writes one column's width into its Width attribute under ColumnsWindowClassic and saves
        /// the whole file. The name must be one of the ten column names; any other name leaves the
        /// document unchanged but still rewrites the file, and a missing node or attribute throws
        /// to the caller.
        /// </summary>
        private void SpremiSirinuStupaca(string imeStupca, double sirina)
        {
            XmlNode node;
            XmlAttributeCollection attributeCollection;

            //Spremi novu sirinu u XML
            string configSetingsPath = AppDomain.CurrentDomain.BaseDirectory + "TitloviSettings.xml";

            XmlDocument doc = new XmlDocument();
            doc.Load(configSetingsPath);

            // Rounding keeps two decimals, so 123.4567 becomes 123.46. ToString here and
            // Double.Parse in dodavanjeStupaca both use the current culture, so the value reads
            // back under the same culture.
            double newWidth = Math.Round(sirina, 2);

            switch (imeStupca)
            {
                case "ColumnTitle":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnTitle");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnLanguage":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnLanguage");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnYear":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnYear");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnUploader":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnUploader");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnRelease":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnRelease");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnBrojCD":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnBrojCD");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnFPS":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnFPS");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnRating":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnRating");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnUploadDate":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnUploadDate");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;

                case "ColumnDownloadCount":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnDownloadCount");
                    attributeCollection = node.Attributes;
                    attributeCollection["Width"].Value = newWidth.ToString();
                    break;
            }
            // The file is saved even when no case matched.
            doc.Save(configSetingsPath);
        }

        /// <summary>
        /// Performs the same lookup as SpremiSirinuStupaca but sets the Index attribute, and only
        /// edits the given document. The caller loads the document once and saves it after every
        /// column is written, so a full reorder costs one file write.
        /// </summary>
        private void SpremiRasporedStupaca(string imeStupca, int pozicijaStupca, XmlDocument doc)
        {
            XmlNode node;
            XmlAttributeCollection attributeCollection;
            switch (imeStupca)
            {
                case "ColumnTitle":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnTitle");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnLanguage":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnLanguage");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnYear":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnYear");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnUploader":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnUploader");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnRelease":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnRelease");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnBrojCD":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnBrojCD");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnFPS":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnFPS");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnRating":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnRating");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnUploadDate":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnUploadDate");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;

                case "ColumnDownloadCount":
                    node = doc.SelectSingleNode("/Settings/ColumnsWindowClassic/ColumnDownloadCount");
                    attributeCollection = node.Attributes;
                    attributeCollection["Index"].Value = pozicijaStupca.ToString();
                    break;
            }
        }

        /// <summary>
        /// Builds the grid's columns from the settings file. It reads the stored position and width
        /// of all ten columns, sorts the names by position and adds them in that order, then
        /// appends three zero-width columns. The property name each column gets must match a
        /// DataTable column made in rezultatiUpita, or its cells stay empty.
        /// </summary>
        private void populateDataGrid()
        {
            string configSetingsPath = AppDomain.CurrentDomain.BaseDirectory + "TitloviSettings.xml";

            XmlDocument doc = new XmlDocument();

            // Parallel arrays: orderOfResult holds column names and orderForSort holds their
            // stored Index strings in the same slots.
            string[] orderOfResult = new string[10];
            string[] orderForSort = new string[10];

            // Without a settings file the window is built with no columns instead of throwing.
            if (File.Exists(configSetingsPath))
            {
                // Index and Width are kept as text; Width is parsed only when each column is
                // created.
                doc.Load(configSetingsPath);
                //Kolone
                string ColumnLanguageIndex = string.Empty;
                string ColumnTitleIndex = string.Empty;
                string ColumnYearIndex = string.Empty;
                string ColumnUploaderIndex = string.Empty;
                string ColumnReleaseIndex = string.Empty;
                string ColumnBrojCDIndex = string.Empty;
                string ColumnFPSIndex = string.Empty;
                string ColumnRatingIndex = string.Empty;
                string ColumnUploadDateIndex = string.Empty;
                string ColumnDownloadCountIndex = string.Empty;

                //Sirine kolona
                string ColumnTitleWidth = string.Empty;
                string ColumnLanguageWidth = string.Empty;
                string ColumnYearWidth = string.Empty;
                string ColumnUploaderWidth = string.Empty;
                string ColumnReleaseWidth = string.Empty;
                string ColumnBrojCDWidth = string.Empty;
                string ColumnFPSWidth = string.Empty;
                string ColumnRatingWidth = string.Empty;
                string ColumnUploadDateWidth = string.Empty;
                string ColumnDownloadCountWidth = string.Empty;

                // Each name is read as the first such child of every ColumnsWindowClassic node, so
                // if there is more than one such node the last one wins.
                foreach (XmlNode node in doc.SelectNodes("/Settings/ColumnsWindowClassic"))
                {
                    ColumnTitleIndex = node["ColumnTitle"].GetAttribute("Index");
                    ColumnLanguageIndex = node["ColumnLanguage"].GetAttribute("Index");
                    ColumnYearIndex = node["ColumnYear"].GetAttribute("Index");
                    ColumnUploaderIndex = node["ColumnUploader"].GetAttribute("Index");
                    ColumnReleaseIndex = node["ColumnRelease"].GetAttribute("Index");
                    ColumnBrojCDIndex = node["ColumnBrojCD"].GetAttribute("Index");
                    ColumnFPSIndex = node["ColumnFPS"].GetAttribute("Index");
                    ColumnRatingIndex = node["ColumnRating"].GetAttribute("Index");
                    ColumnUploadDateIndex = node["ColumnUploadDate"].GetAttribute("Index");
                    ColumnDownloadCountIndex = node["ColumnDownloadCount"].GetAttribute("Index");

                    ColumnTitleWidth = node["ColumnTitle"].GetAttribute("Width");
                    ColumnLanguageWidth = node["ColumnLanguage"].GetAttribute("Width");
                    ColumnYearWidth = node["ColumnYear"].GetAttribute("Width");
                    ColumnUploaderWidth = node["ColumnUploader"].GetAttribute("Width");
                    ColumnReleaseWidth = node["ColumnRelease"].GetAttribute("Width");
                    ColumnBrojCDWidth = node["ColumnBrojCD"].GetAttribute("Width");
                    ColumnFPSWidth = node["ColumnFPS"].GetAttribute("Width");
                    ColumnRatingWidth = node["ColumnRating"].GetAttribute("Width");
                    ColumnUploadDateWidth = node["ColumnUploadDate"].GetAttribute("Width");
                    ColumnDownloadCountWidth = node["ColumnDownloadCount"].GetAttribute("Width");
                }

                // The slot order set here is replaced by the sort below; it only pairs each name
                // with its index.
                orderOfResult[0] = "ColumnUploader";
                orderForSort[0] = ColumnUploaderIndex;

                orderOfResult[1] = "ColumnTitle";
                orderForSort[1] = ColumnTitleIndex;

                orderOfResult[2] = "ColumnLanguage";
                orderForSort[2] = ColumnLanguageIndex;

                orderOfResult[3] = "ColumnFPS";
                orderForSort[3] = ColumnFPSIndex;

                orderOfResult[4] = "ColumnUploadDate";
                orderForSort[4] = ColumnUploadDateIndex;

                orderOfResult[5] = "ColumnDownloadCount";
                orderForSort[5] = ColumnDownloadCountIndex;

                orderOfResult[6] = "ColumnRating";
                orderForSort[6] = ColumnRatingIndex;

                orderOfResult[7] = "ColumnRelease";
                orderForSort[7] = ColumnReleaseIndex;

                orderOfResult[8] = "ColumnBrojCD";
                orderForSort[8] = ColumnBrojCDIndex;

                orderOfResult[9] = "ColumnYear";
                orderForSort[9] = ColumnYearIndex;

                //Sortitaj po zadnjem spremljenom rasporedu
                Array.Sort(orderForSort, orderOfResult);

                // The Array.Sort above moved both arrays together, comparing the index strings as
                // text, which matches numeric order while each index is a single digit, as with 0
                // to 9. Example: Title "0", Year "1", Uploader "3" gives Title, Year, Uploader.
                // The loop counter then becomes each column's ColumnIndex.
                for (int i = 0; i < orderOfResult.Length; i++)
                {
                    // Each case maps a settings name to the DataTable property the column shows
                    // and sorts by; the settings name is also the resource key of the header text.
                    switch (orderOfResult[i])
                    {
                        case "ColumnUploader":
                            dodavanjeStupaca(orderOfResult[i], ColumnUploaderWidth, "Uploader", i);
                            break;

                        case "ColumnTitle":
                            dodavanjeStupaca(orderOfResult[i], ColumnTitleWidth, "Naziv", i);
                            break;

                        case "ColumnLanguage":
                            dodavanjeStupaca(orderOfResult[i], ColumnLanguageWidth, "Jezik", i);
                            break;

                        case "ColumnRating":
                            dodavanjeStupaca(orderOfResult[i], ColumnRatingWidth, "Ocjena", i);
                            break;

                        case "ColumnFPS":
                            //Za FPS treba biti string jer neki imaju decimale pri čemu se javlja InvalidCastException
                            dodavanjeStupaca(orderOfResult[i], ColumnFPSWidth, "FPS", i);
                            break;

                        case "ColumnUploadDate":
                            dodavanjeStupaca(orderOfResult[i], ColumnUploadDateWidth, "UploadDate", i);
                            break;

                        case "ColumnDownloadCount":
                            dodavanjeStupaca(orderOfResult[i], ColumnDownloadCountWidth, "BrojDownloada", i);
                            break;

                        case "ColumnRelease":
                            dodavanjeStupaca(orderOfResult[i], ColumnReleaseWidth, "Release", i);
                            break;

                        case "ColumnBrojCD":
                            dodavanjeStupaca(orderOfResult[i], ColumnBrojCDWidth, "BrojCD", i);
                            break;

                        case "ColumnYear":
                            dodavanjeStupaca(orderOfResult[i], ColumnYearWidth, "Godina", i);
                            break;
                    }
                }

                // These three columns hold the browser link, the direct link and the id, and width
                // 0 keeps them out of sight. The handlers read the same values from the selected
                // row itself.
                FixedWidthColumn bindDownloadBrowser = new FixedWidthColumn();
                bindDownloadBrowser.Header = "DownloadBrowser";
                bindDownloadBrowser.DisplayMemberBinding = new Binding("DownloadBrowser");
                bindDownloadBrowser.FixedWidth = 0;
                dgvRezultati.Columns.Add(bindDownloadBrowser);

                FixedWidthColumn bindDownload = new FixedWidthColumn();
                bindDownload.Header = "Download";
                bindDownload.DisplayMemberBinding = new Binding("Download");
                bindDownload.FixedWidth = 0;
                dgvRezultati.Columns.Add(bindDownload);

                FixedWidthColumn bindImdbId = new FixedWidthColumn();
                bindImdbId.Header = "IMDB";
                bindImdbId.DisplayMemberBinding = new Binding("imdbId");
                bindImdbId.FixedWidth = 0;
                dgvRezultati.Columns.Add(bindImdbId);

            }
        }

        /// <summary>
        /// Reloads the default search language and the download action from the settings root. It
        /// runs at startup and again after each HTTP download click, which restores downloadAction
        /// after PostDownload has cleared it. Without the settings file both keep their current
        /// values, and an empty language leaves the combo's selection untouched.
        /// </summary>
        private void onLoad()
        {//Za svaki slučaj još jednom postavi izabrani jezik za pretragu iz settings, npr. slučaj zatvaranje Settings prozora bez spremanja i sl.
            string configSetingsPath = AppDomain.CurrentDomain.BaseDirectory + "TitloviSettings.xml";

            XmlDocument doc = new XmlDocument();

            if (File.Exists(configSetingsPath))
            {
                doc.Load(configSetingsPath);
                string defaultLanguage = string.Empty;
                // A document has a single root, so this loop reads that root's two child elements
                // once.
                foreach (XmlNode node in doc.SelectNodes("/Settings"))
                {
                    defaultLanguage = node["DefaultSearchLanguage"].InnerText;
                    downloadAction = node["DefaultDownloadAction"].InnerText;
                }

                if (defaultLanguage != "")
                {
                    cmbJezici.SelectedValue = defaultLanguage;
                }
            }
        }

        /// <summary>
        /// Adds one sortable column. The header text is a resource found by the column name, the
        /// width is parsed from the stored text, and brojStupca becomes its ColumnIndex. Language
        /// and rating cells show images from BitmapSource columns, so they use cell templates
        /// instead of a text binding. Every other column binds its text to kategorijaStupca, which
        /// is also the sort property.
        /// </summary>
        private void dodavanjeStupaca(string imeStupca, string sirinaStupca, string kategorijaStupca, int brojStupca)
        {
            SortableGridViewColumn column = new SortableGridViewColumn();
            if (imeStupca.Equals("ColumnLanguage"))
            {
                // FindResource throws when no resource has this key, so every column name needs a
                // header string in the window's resources.
                string prevodImena = this.FindResource(imeStupca) as string;

                column.ColumnName = imeStupca;
                column.Header = prevodImena;
                column.ColumnIndex = brojStupca;
                column.CellTemplate = this.FindResource("IDCellTemplate") as DataTemplate;
                // Double.Parse uses the current culture and throws on empty text, so a column
                // without a Width attribute stops the grid build.
                column.Width = Double.Parse(sirinaStupca);
                column.SortPropertyName = kategorijaStupca;
                dgvRezultati.Columns.Add(column);
            }
            else if (imeStupca.Equals("ColumnRating"))
            {
                string prevodImena = this.FindResource(imeStupca) as string;

                column.ColumnName = imeStupca;
                column.Header = prevodImena;
                column.ColumnIndex = brojStupca;
                column.CellTemplate = this.FindResource("IDOcjenaTemplate") as DataTemplate;
                column.Width = Double.Parse(sirinaStupca);
                column.SortPropertyName = kategorijaStupca;
                dgvRezultati.Columns.Add(column);
            }
            else
            {
                string prevodImena = this.FindResource(imeStupca) as string;

                column.ColumnName = imeStupca;
                column.Header = prevodImena;
                column.ColumnIndex = brojStupca;
                column.DisplayMemberBinding = new Binding(kategorijaStupca);
                column.Width = Double.Parse(sirinaStupca);
                column.SortPropertyName = kategorijaStupca;
                dgvRezultati.Columns.Add(column);
            }


        }

        /// <summary>
        /// Accepts only a search by title. The title box is required, and the year and uploader
        /// boxes must both be empty. If either extra box has text, the user is told and nothing is
        /// sent; otherwise any exception from the request or from parsing is shown with its full
        /// text.
        /// </summary>
        private void btnPretrazi_Click(object sender, RoutedEventArgs e)
        {
            // check za prazan field pretrage - da jedan od 2 mora biti popunjen - IME FILMA je OBAVEZNO
            if (txtImeFIlma.Text == "")
            {
                MessageBox.Show(Application.Current.FindResource("obavijest1") as string, Application.Current.FindResource("notificationName") as string, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (txtGodina.Text == "" && txtUploader.Text == "")
            {
                try
                {
                    dohvatiTitlovePoNaslovu();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.FindResource("obavijest7") as string + "\n\n" + ex.ToString(), Application.Current.FindResource("notificationName") as string, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (txtUploader.Text != "" || txtGodina.Text != "")
            {

                MessageBox.Show(Application.Current.FindResource("obavijest2") as string, Application.Current.FindResource("notificationName") as string, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;


            }
        }

        /// <summary>
        /// Sends the title search as a GET with the application id, the typed title and the
        /// selected language in the query string, then hands the response to rezultatiUpita, which
        /// fills the list. Errors while building or sending the request show a numbered message
        /// with the exception text. The response is closed here only on failure, because
        /// rezultatiUpita closes it on the normal path.
        /// </summary>
        private void dohvatiTitlovePoNaslovu()
        {
            XmlTextReader xmlReader = null;
            HttpWebRequest webZahtjev = null;
            HttpWebResponse webOdgovor = null;

            // Request pripreme za slanje na server
            try
            {
                // EscapeDataString keeps the title inside one query parameter. For example, "Up &
                // Down" becomes Up%20%26%20Down, so the ampersand can't start a new parameter.
                webZahtjev = (HttpWebRequest)WebRequest.Create(new Uri(APIurl + "?x-dev_api_id=" + applicationID + "&keyword=" + Uri.EscapeDataString(txtImeFIlma.Text) + "&language=" + cmbJezici.SelectedValue.ToString()));
                webZahtjev.Method = "GET";

                // HttpWebRequest.UserAgent Property
                webZahtjev.UserAgent = "TitloviDownloader/1.1.2";
                // HttpWebRequest.Accept Property
                webZahtjev.Accept = "application/xml;q=0.9,*/*;q=0.8";
                // HttpWebRequest.ContentType Property
                webZahtjev.ContentType = "application/x-www-form-urlencoded";
                // Timeout is in milliseconds, so the request waits up to 40 seconds for a
                // response.
                webZahtjev.Timeout = 40000;
            }
            catch (Exception err)
            {
                string error = "Error 101:\nUnable to open WebRequest.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + err.ToString();
                MessageBox.Show(error);
            }

            //Odgovor u xml formatu
            try
            {
                webOdgovor = (HttpWebResponse)webZahtjev.GetResponse();
                // xmlReader is still null at this point; rezultatiUpita creates its own reader
                // over the response stream.
                rezultatiUpita(xmlReader, webOdgovor);
            }
            catch (Exception err)
            {
                string error = "Error 102:\nUnable to get WebResponse.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + err.ToString();
                MessageBox.Show(error);

                // Only a response that was actually received is closed here.
                if (webOdgovor != null)
                    webOdgovor.Close();
            }
        }

        /// <summary>
        /// Turns the search response into the result list. It shows the root's resultsCount in the
        /// label and builds one DataTable row for each subtitle element, skipping with a message
        /// any element that throws. It then binds the table's view sorted newest first. Optional
        /// elements that are absent get marker text, and each page link is rewritten into a direct
        /// download link.
        /// </summary>
        private void rezultatiUpita(XmlTextReader xmlReader, HttpWebResponse webOdgovor)
        {
            xmlReader = new XmlTextReader(webOdgovor.GetResponseStream());
            xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
            // With no resolver, the reader does not fetch DTDs or other external resources the
            // response refers to.
            xmlReader.XmlResolver = null;

            try
            {
                // A first Read fails fast on an empty or non-XML response, before the table is
                // built; XElement.Load below continues from where this Read left the reader.
                xmlReader.Read();
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error 103:\nUnable to read XML stream.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + exception.ToString());

                if (xmlReader != null)
                    xmlReader.Close();
                return;
            }

            //Stvaranje tablice za binding
            DataTable resultsDT = new DataTable();
            // These column names are the binding paths set in populateDataGrid and in the hidden
            // columns. Jezik and Ocjena hold images, BrojCD and BrojDownloada are ints, and
            // UploadDate is a DateTime, so sorting by it is chronological.
            resultsDT.Columns.Add(new DataColumn("Naziv", typeof(string)));
            resultsDT.Columns.Add("Jezik", typeof(BitmapSource));
            resultsDT.Columns.Add(new DataColumn("Godina", typeof(string)));
            resultsDT.Columns.Add(new DataColumn("Uploader", typeof(string)));
            resultsDT.Columns.Add(new DataColumn("Release", typeof(string)));
            resultsDT.Columns.Add(new DataColumn("BrojCD", typeof(int)));
            resultsDT.Columns.Add(new DataColumn("FPS", typeof(string)));
            resultsDT.Columns.Add("UploadDate", typeof(DateTime));
            resultsDT.Columns.Add(new DataColumn("DownloadBrowser", typeof(string)));
            resultsDT.Columns.Add(new DataColumn("Download", typeof(string)));
            resultsDT.Columns.Add("Ocjena", typeof(BitmapSource));
            resultsDT.Columns.Add(new DataColumn("BrojDownloada", typeof(int)));
            resultsDT.Columns.Add(new DataColumn("imdbId", typeof(string)));

            XElement rss = XElement.Load(xmlReader);

            // The root must carry resultsCount; without it this line throws to btnPretrazi_Click,
            // whose catch shows the error.
            string resultsCount = rss.Attribute("resultsCount").Value;
            lblBrojRezultata.Content = resultsCount;

            // Descendants finds subtitle elements at any depth, not only direct children of the
            // root.
            foreach (XElement itemStories in rss.Descendants("subtitle"))
            {
                try
                {
                    DataRow row = resultsDT.NewRow();

                    // Maps the language code to a flag image; rs and sr share one image and en
                    // uses us.png. Any other code leaves Jezik empty.
                    switch (itemStories.Element("language").Value)
                    {
                        case "hr":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\hr.png", UriKind.RelativeOrAbsolute));
                            break;
                        case "rs":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\rs.png", UriKind.RelativeOrAbsolute));
                            break;
                        case "ba":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\ba.png", UriKind.RelativeOrAbsolute));
                            break;
                        case "mk":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\mk.png", UriKind.RelativeOrAbsolute));
                            break;
                        case "si":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\si.png", UriKind.RelativeOrAbsolute));
                            break;
                        case "en":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\us.png", UriKind.RelativeOrAbsolute));
                            break;
                        case "sr":
                            row["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\rs.png", UriKind.RelativeOrAbsolute));
                            break;
                    }

                    // Kada dohvaćena tag Element vrijednost ima vrijednost null, tada se u tu vrijednost stavlja NaN string.
                    // Ovaj check je odrađem stvarno zbog rijetkog slučaja true null vrijednosti stringa koju DataTable ne može iskoristiti
                    if (itemStories.Element("year") != null)
                    {
                        row["Godina"] = itemStories.Element("year").Value;
                    }
                    else
                    {
                        // The marker text lets the string column show something instead of staying
                        // empty.
                        row["Godina"] = "NaN";
                    }

                    // An absent id is stored as noID, and that text later goes to the poster
                    // lookup as the id.
                    if (itemStories.Element("imdbId") != null)
                    {
                        row["imdbId"] = itemStories.Element("imdbId").Value;
                    }
                    else
                    { row["imdbId"] = "noID"; }


                    if (itemStories.Element("release") != null)
                    {
                        row["Release"] = itemStories.Element("release").Value;
                    }
                    else
                    {
                        row["Release"] = "NaN";
                    }

                    // Only the first urls element is used, and its url child serves both as the
                    // browser link and as the source of the download link; a subtitle without one
                    // throws and is skipped.
                    XElement rssUrls = itemStories.Descendants("urls").First();

                    row["DownloadBrowser"] = rssUrls.Element("url").Value;

                    // Dijela koji ispravlja i (po potrebi) stvara novi link za download prevedenih titlova
                    String vrijednost = rssUrls.Element("url").Value;
                    string sve = "";

                    // Ispravljanje linka za download
                    int trazi = vrijednost.LastIndexOf('-');
                    // Keeps every digit from the last '-' to the end of the link. A link ending in
                    // -12345/ gives "12345", so the row's Download becomes downloadLink followed
                    // by 12345. A link with no '-' makes LastIndexOf return -1, the first index
                    // throws and that subtitle is skipped.
                    for (int i = trazi; i < vrijednost.Length; i++)
                    {
                        // Each char.Parse turns a one-character string into that character, so the
                        // condition tests for '0' to '9'.
                        if (vrijednost[i] == char.Parse("0") || vrijednost[i] == char.Parse("1") || vrijednost[i] == char.Parse("2") || vrijednost[i] == char.Parse("3") || vrijednost[i] == char.Parse("4") ||
                            vrijednost[i] == char.Parse("5") || vrijednost[i] == char.Parse("6") || vrijednost[i] == char.Parse("7") || vrijednost[i] == char.Parse("8") || vrijednost[i] == char.Parse("9"))
                        {
                            sve += vrijednost[i];
                        }
                    }
                    // Stvaranje linka za download
                    String gotoviLink = downloadLink + sve;

                    row["Download"] = gotoviLink;

                    // Dohvacanje ocjene i prema njoj stvaranje potrebne slike u DataTable
                    XElement rssRating = itemStories.Descendants("rating").Last();

                    // The score chooses the star image. 0 gives zero stars, above 0 and below 1.5
                    // gives one, each further point up to 4.5 adds a star, and 4.5 to 5 inclusive
                    // gives five. For example, 3.7 falls between 3.5 and 4.5 and shows zvjezdice4.
                    // Only the last rating element is read, and a score outside 0 to 5 leaves
                    // Ocjena empty.
                    if (Double.Parse(rssRating.Element("score").Value) == 0)
                    {
                        row["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice0.png", UriKind.RelativeOrAbsolute));
                    }

                    // The range checks parse with the invariant culture and AllowDecimalPoint, so
                    // a score like 2.5 is read with a dot as separator whatever the machine's
                    // locale.
                    if (Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) > 0 && Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) < 1.5)
                    {
                        row["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice1.png", UriKind.RelativeOrAbsolute));
                    }

                    if (Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) >= 1.5 && Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) < 2.5)
                    {
                        row["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice2.png", UriKind.RelativeOrAbsolute));
                    }

                    if (Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) >= 2.5 && Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) < 3.5)
                    {
                        row["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice3.png", UriKind.RelativeOrAbsolute));
                    }

                    if (Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) >= 3.5 && Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) < 4.5)
                    {
                        row["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice4.png", UriKind.RelativeOrAbsolute));
                    }

                    if (Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) >= 4.5 && Double.Parse(rssRating.Element("score").Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo) <= 5)
                    {
                        row["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice5.png", UriKind.RelativeOrAbsolute));
                    }

                    // Broj download-anja
                    row["BrojDownloada"] = itemStories.Element("downloads").Value;

                    // Uploader
                    row["Uploader"] = itemStories.Element("uploader").Value;

                    // Kada dohvaćena tag Element vrijednost ima vrijednost null, tada se u tu vrijednost stavlja NaN string.
                    // Ovaj check je odrađem stvarno zbog rijetkog slučaja true null vrijednosti stringa koju DataTable ne može iskoristiti
                    if (itemStories.Element("fps") != null)
                    {
                        row["FPS"] = itemStories.Element("fps").Value;
                    }
                    else
                    {
                        row["FPS"] = "NaN";
                    }

                    // BrojCD is an int column, so the DataTable converts the cd text; non-numeric
                    // text throws and the subtitle is skipped.
                    if (itemStories.Element("cd") != null)
                    {
                        row["BrojCD"] = itemStories.Element("cd").Value;
                    }
                    else
                    {
                        // BrojCD is an int column, so a missing CD count leaves the cell empty.
                        row["BrojCD"] = DBNull.Value;
                    }

                    //Ovo uključuje dohvaćanje season i episode podataka
                    #region TV Serije
                    // Dodavanje season-e i epizode
                    if (itemStories.Element("TVShow") != null)
                    {
                        // The season comes from the first TVShow element and the episode from the
                        // last one, which are the same element when there is only one. For
                        // example, title Show with season 2 and episode 5 gives Show, a tab, then
                        // "Season 2 Episode 5"; a season without an episode ends in "Season 2 All
                        // Season Episodes".
                        XElement rssTVPrvi = itemStories.Descendants("TVShow").First();
                        XElement rssTVZadnji = itemStories.Descendants("TVShow").Last();


                        if (rssTVPrvi.Element("season") != null && rssTVZadnji.Element("episode") != null)
                        {
                            row["Naziv"] = itemStories.Element("title").Value + "\tSeason " + rssTVPrvi.Element("season").Value + " Episode " + rssTVZadnji.Element("episode").Value;
                        }

                        else if (rssTVPrvi.Element("season") != null && rssTVZadnji.Element("episode") == null)
                        {
                            row["Naziv"] = itemStories.Element("title").Value + "\tSeason " + rssTVPrvi.Element("season").Value + " All Season Episodes";
                        }

                        else
                        {
                            row["Naziv"] = itemStories.Element("title").Value;
                        }
                    }
                    else
                    {
                        // Films and shows without TVShow data keep their plain title.
                        row["Naziv"] = itemStories.Element("title").Value;
                    }
                    #endregion

                    // A date that doesn't match the expected pattern exactly throws, and the
                    // subtitle is skipped.
                    DateTime vrijemeUploadaDeklaracija = vrijemeUploada(itemStories.Element("date").Value);
                    row["UploadDate"] = vrijemeUploadaDeklaracija;

                    resultsDT.Rows.Add(row);

                }
                catch (Exception ex)
                {
                    // One bad subtitle shows its exception and is left out; the others are
                    // listed, and the reader and response are closed below.
                    MessageBox.Show(ex.ToString());
                    continue;
                }
            }

            //Stavljanje DataTable-a kao ItemSource za datagrid -Binding
            DataView dvRezultati = resultsDT.DefaultView;
            // Sorting the DefaultView leaves the table's rows in arrival order, while the list
            // shows the newest upload first.
            dvRezultati.Sort = "UploadDate DESC";

            lstView.ItemsSource = dvRezultati;

            resultsDT.Dispose();

            //zatvori otvorene forme sa servera
            xmlReader.Close();
            // Every subtitle has been handled by this point, so the reader and the response can
            // both be closed.
            webOdgovor.Close();
            resultsDT.Dispose();
            GC.Collect();

        }

        /// <summary>
        /// Parses the service's upload time with a fixed pattern under the invariant culture: month
        /// and day without leading zeros, a four-digit year, and a 12-hour clock with AM or PM. A
        /// time of 4:05:09 PM becomes 16:05:09. Any other layout throws FormatException to the
        /// caller.
        /// </summary>
        private DateTime vrijemeUploada(string uploadDate)
        {
            DateTime VrijemeUploadaDeklaracija;

            //Dohvat dateTime objekta
            string patternCultureInvariant = "M/d/yyyy h:mm:ss tt";
            VrijemeUploadaDeklaracija = DateTime.ParseExact(uploadDate, patternCultureInvariant, CultureInfo.InvariantCulture);

            return VrijemeUploadaDeklaracija;


        }

        private void btnIzlaz_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Opens the selected row's browser link in the default browser. Only absolute http or
        /// https links reach Process.Start; anything else is raised as UriFormatException carrying
        /// the raw text. Like an empty selection, it ends in the error box.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                DataRowView vrijednostLinka = lstView.SelectedItem as DataRowView;
                vrijednost = vrijednostLinka.Row["DownloadBrowser"].ToString();

                string webAdresa = WebAdresa(vrijednost);
                if (webAdresa == null)
                {
                    throw new UriFormatException(vrijednost);
                }

                Process.Start(webAdresa);

            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.FindResource("obavijest3") + "\n\n" + ex.ToString(), Application.Current.FindResource("notificationName") as string, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts downloading the selected row's direct link on a worker thread running
        /// downloadData. onLoad runs afterwards on this UI thread, before the worker's
        /// Dispatcher.Invoke of PostDownload can be processed, so PostDownload applies the action
        /// just reloaded from settings.
        /// </summary>
        private void btnDownloadHTTP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one download thread may run at a time. downloadedData, collect and
                // vrijednost are shared fields that a second thread would overwrite, so the
                // link is read only once no download is running. With no row selected the
                // catch reports the error.
                if (thrDownload != null && thrDownload.IsAlive)
                {
                    System.Windows.Forms.MessageBox.Show("A download is already running.\nPlease wait for its completion before starting a new one.",
                        "Download in progress", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                else
                {
                    DataRowView vrijednostLinka = lstView.SelectedItem as DataRowView;

                    vrijednost = vrijednostLinka.Row["Download"].ToString();
                    lblProgress.Content = "Download Starting";
                    // The link goes in as the thread argument, so downloadData works from the
                    // value read here even though vrijednost stays a shared field.
                    thrDownload = new Thread(new ParameterizedThreadStart(downloadData));
                    thrDownload.Start(vrijednost);
                }

                // It runs on both branches, so the language combo and download action are reloaded
                // from settings on every click.
                onLoad();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.FindResource("obavijest4") + "\n\n" + ex.ToString(), Application.Current.FindResource("notificationName") as string, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Runs on the worker thread. It fetches the link into memory in 1 KB reads, reports
        /// progress to the UI thread after each read, and stores the bytes and response headers in
        /// shared fields. Whatever happens, the finally block closes the streams and synchronously
        /// runs PostDownload on the UI thread, which reads those fields.
        /// </summary>
        private void downloadData(object vrijednost)
        {
            String vrijednostLinka = Convert.ToString(vrijednost);


            HttpWebRequest webZahtjev;
            HttpWebResponse webOdgovor = null;
            Stream web = null;
            MemoryStream memoryStream = null;

            // The field is reset first, so a failed download leaves an empty array, which
            // PostDownload reports as a failure.
            downloadedData = new byte[0];

            using (WebClient webClient = new WebClient())
            {
                try
                {
                    webZahtjev = (HttpWebRequest)HttpWebRequest.Create(vrijednostLinka);
                    webOdgovor = (HttpWebResponse)webZahtjev.GetResponse();

                    // ContentLength is -1 when the server sends no length, and UpdateProgress then
                    // skips the percentage.
                    long totalBytes = webOdgovor.ContentLength;

                    web = webOdgovor.GetResponseStream();

                    byte[] buffer = new byte[1024];


                    memoryStream = new MemoryStream();

                    while (true)
                    {
                        // Read can return fewer than 1024 bytes, so only bytesRead are copied, and
                        // 0 marks the end of the stream.
                        int bytesRead = web.Read(buffer, 0, buffer.Length);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        memoryStream.Write(buffer, 0, bytesRead);
                        // Invoke blocks until the UI thread has run UpdateProgress, so the worker
                        // advances in step with the bar.
                        this.Dispatcher.Invoke(new UpdateProgessCallback(this.UpdateProgress), memoryStream.Length, totalBytes);
                        // Each chunk adds a 10 ms pause, so a 100 KB body read in 100 full chunks
                        // takes at least about a second.
                        Thread.Sleep(10);
                    }

                    downloadedData = memoryStream.ToArray();
                    // Headers are kept only after the whole body has arrived; after a failure
                    // collect stays null, as PostDownload left it.
                    collect = webOdgovor.Headers;
                } catch (Exception) 
                {
                    System.Windows.MessageBox.Show("There was an error accessing the URL.");
                } 
                finally 
                { 
                    if (web != null)
                        web.Close(); 
                    if (webOdgovor != null)
                        webOdgovor.Close(); 
                    if (memoryStream != null)
                        memoryStream.Close();
                    // This runs in finally, so the label and bar are reset and the shared fields
                    // cleared even when the request failed.
                    this.Dispatcher.Invoke(new PrikaziDownloadEkran(this.PostDownload));
                }
            }
            
        }

            /// <summary>
            /// Runs on the UI thread after every download attempt. When there is data, it applies
            /// downloadAction: empty opens the download window modally, owned by this one, while
            /// Open and Save call winDownload directly without showing it. Afterwards it clears the
            /// bytes, link, action and headers so the next download starts from nothing, and onLoad
            /// restores the action on the next click.
            /// </summary>
            private void PostDownload() 
            { 
                // After a failure downloadedData is empty, and the error was already shown.
                lblProgress.Content = downloadedData != null && downloadedData.Length != 0 ? "Download complete." : "Download failed.";
                pbDownload.Value = 0;

                if (downloadedData != null
                    && downloadedData.Length != 0
                    && downloadAction == "")
                {
                    // Owner keeps the modal download window in front of this one, and ShowDialog
                    // blocks here until it closes.
                    winDownload download = new winDownload();
                    download.Owner = this;
                    download.downloadedData = downloadedData;
                    download.vrijednost = vrijednost;
                    download.collect = collect;
                    download.loadData();
                    download.ShowDialog();
                }
                else if (downloadedData != null
                    && downloadedData.Length != 0
                    && downloadAction == "Open")
                {
                    winDownload download = new winDownload();
                    download.downloadedData = downloadedData;
                    download.vrijednost = vrijednost;
                    download.collect = collect;
                    download.openFile();
                }
                else if (downloadedData != null
                    && downloadedData.Length != 0
                    && downloadAction == "Save")
                {
                    winDownload download = new winDownload();
                    download.downloadedData = downloadedData;
                    download.vrijednost = vrijednost;
                    download.collect = collect;
                    try
                    {
                        download.saveFile();
                    }
                    catch (Exception ex)
                    { 
                        // Save errors are caught here and shown with their full text, and the
                        // shared fields are still cleared below.
                        System.Windows.Forms.MessageBox.Show(ex.ToString()); 
                    }
                    
                }

                downloadedData = null;
                vrijednost = string.Empty;
                downloadAction = string.Empty;
                collect = null;
            }

            // Progressbar update
            private void UpdateProgress(long BytesRead, long TotalBytes)
            {
                // Integer division gives a whole percent. For example, 512 bytes of 2048 gives
                // 51200 / 2048 = 25. Without a content length there is no percentage to show.
                if (TotalBytes <= 0) return;
                PercentProgress = Convert.ToInt32((BytesRead * 100) / TotalBytes);
                pbDownload.Value = PercentProgress;
                lblProgress.Content = "Downloaded: " + PercentProgress + "%";
            }

            /// <summary>
            /// Enter in the title box runs the same search as the button. The event args arrive as
            /// null, because EventArgs.Empty is not a RoutedEventArgs, and btnPretrazi_Click never
            /// reads them. The storyboard starts only on the first Enter, and marking the key
            /// handled stops it from travelling further.
            /// </summary>
            private void txtImeFIlma_KeyUp(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Return)
                {
                    this.btnPretrazi_Click(this, (System.EventArgs.Empty as RoutedEventArgs));
                    if (btnKliknut == false)
                    {
                        this.btnSearchClick_BeginStoryboard.Storyboard.Begin();
                        btnKliknut = true;
                    }
                    e.Handled = true;
                }
            }

            private void txtImeFIlma_GotFocus(object sender, RoutedEventArgs e)
            {
                // Selecting all text on focus lets a new title replace the old one as soon as
                // typing starts.
                TextBox txt = sender as TextBox;
                txt.SelectAll();
            }

            private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                // A fixed page opened in the default browser when the image is clicked.
                string forumUrl = "http://forum.titlovi.com/titlovidownloader_t31448.html";

                Process.Start(forumUrl);
            }

            private void Image_MouseEnter(object sender, MouseEventArgs e)
            {
                // Hand cursor while over the clickable image, arrow again on leave.
                this.Cursor = System.Windows.Input.Cursors.Hand;
            }

            private void Image_MouseLeave(object sender, MouseEventArgs e)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }

            private void btnPostavke_Click(object sender, RoutedEventArgs e)
            {
                // Settings opens modally and owned by this window, so it stays in front of it
                // until closed.
                Settings settings = new Settings();
                settings.Owner = this;
                settings.ShowDialog();
            }

            /// <summary>
            /// Opens the movie page only when the last lookup stored one and a real poster is
            /// showing. WebAdresa lets through only absolute http or https addresses.
            /// </summary>
            private void Poster_Clicked(object sender, MouseEventArgs e)
            {
                if (tmdbMovieUrl != "" && zastavica != 1)
                {
                    string webAdresa = WebAdresa(tmdbMovieUrl);
                    if (webAdresa != null)
                    {
                        Process.Start(webAdresa);
                    }
                }
            }

            // Vraća apsolutnu http/https adresu ili null
            private static string WebAdresa(string adresa)
            {
                Uri uri;
                // An absolute address with the http or https scheme comes back in normalised form;
                // an ftp address, a bare file name or text that is no URI gives null. Both callers
                // check for null before Process.Start, so it never receives a local path or a
                // program name.
                if (Uri.TryCreate(adresa, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    return uri.AbsoluteUri;
                }
                return null;
            }

            private void Poster_MouseEnter(object sender, MouseEventArgs e)
            {
                this.Cursor = System.Windows.Input.Cursors.Hand;
            }

            private void Poster_MouseLeave(object sender, MouseEventArgs e)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }

            private void lstView_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // A cleared selection, with no DataRowView selected, starts no lookup.
                DataRowView row = lstView.SelectedItem as DataRowView;
                if (row == null)
                    return;
                string imdbId = row.Row["imdbId"].ToString();

                // Each new selection starts the poster lookup on its own thread, so the network
                // call does not block the list.
                thrPoster = new Thread(new ParameterizedThreadStart(TMDb));
                thrPoster.Start(imdbId);

            }

            /// <summary>
            /// Runs on a poster thread. A new id resets the cached posters and movie link, fetches
            /// them, then shows a random poster or the placeholder. The same id as last time reuses
            /// the cached posters without a request, and an empty id shows the placeholder. Every
            /// image change goes through Dispatcher.Invoke because myImage belongs to the UI
            /// thread.
            /// </summary>
            private void TMDb(object Id)
            {
                String imdbId = Id.ToString();

                if (odabraniImdbId != imdbId && imdbId != "")
                {
                    // The id is recorded before the fetch, so a lookup that failed is not retried
                    // when the same row is selected again; the cached empty result shows the
                    // placeholder.
                    odabraniImdbId = imdbId;
                    // The previous movie's posters and link are dropped, so a failed lookup shows
                    // the placeholder.
                    URLpostera = null;
                    tmdbMovieUrl = string.Empty;

                    getTmdbUrl(imdbId);

                    if (URLpostera != null && URLpostera.Length > 0)
                    {
                        this.Dispatcher.Invoke(new GetMoviePoster(this.loadImage));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new GetMoviePoster(this.nemaSlike));
                    }

                }
                else if (odabraniImdbId == imdbId && imdbId != "")
                {
                    if (URLpostera != null && URLpostera.Length > 0)
                    {
                        this.Dispatcher.Invoke(new GetMoviePoster(this.loadImage));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new GetMoviePoster(this.nemaSlike));
                    }
                }
                else
                {
                    // An empty id sends no request and goes straight to the placeholder.
                    this.Dispatcher.Invoke(new GetMoviePoster(this.nemaSlike));
                }

            }

            /// <summary>
            /// Shows the bundled placeholder and sets zastavica to 1, which makes poster clicks do
            /// nothing.
            /// </summary>
            private void nemaSlike()
            {
                zastavica = 1;

                myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\NoImage.jpg"));
            }

            //TMDb skraćena metoda
            private void getTmdbUrl(string imdbID)
            {
                // Queries the movie lookup by id and fills URLpostera with the addresses of images
                // marked poster and cover, then stores the movie page link in tmdbMovieUrl. Errors
                // after the request is sent are swallowed once the response is closed, and TMDb
                // then decides between a poster and the placeholder from whatever URLpostera
                // holds.
                XmlTextReader xmlReader = null;
                HttpWebRequest webZahtjev = null;
                HttpWebResponse webOdgovor = null;

                try
                {
                    // The request path is the lookup base, then the key, a slash and the id, with
                    // the same headers and 40-second timeout as the subtitle search.
                    webZahtjev = (HttpWebRequest)WebRequest.Create(new Uri(TMDbMovieImdbLookup + TMDbAPI + "/" + imdbID));
                    webZahtjev.Method = "GET";

                    // HttpWebRequest.UserAgent Property
                    webZahtjev.UserAgent = "TitloviDownloader/1.1.2";
                    // HttpWebRequest.Accept Property
                    webZahtjev.Accept = "application/xml;q=0.9,*/*;q=0.8";
                    // HttpWebRequest.ContentType Property
                    webZahtjev.ContentType = "application/x-www-form-urlencoded";
                    webZahtjev.Timeout = 40000;
                }
                catch (Exception err)
                {
                    string error = "Error 101:\nUnable to open WebRequest.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + err.ToString();
                    MessageBox.Show(error);
                }

                try
                {
                    webOdgovor = (HttpWebResponse)webZahtjev.GetResponse();

                    xmlReader = new XmlTextReader(webOdgovor.GetResponseStream());
                    xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
                    xmlReader.XmlResolver = null;

                    try
                    {
                        // A first Read fails fast on an empty or non-XML response; the document
                        // then loads from this reader.
                        xmlReader.Read();
                    }
                    catch (Exception exception)
                    {
                        string error = "Error 103:\nUnable to read XML stream.\n\nPlease copy and post the text below to our forum to help solve the issue:\n\n" + exception.ToString();
                        MessageBox.Show(error);

                        if (xmlReader != null)
                            xmlReader.Close();
                        return;
                    }
                    //load the Xml document
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlReader);

                    // Only the first movie's url node is read, while posters are collected from
                    // the images of every movie in the response.
                    XmlNode urlNodes = doc.SelectSingleNode("OpenSearchDescription/movies/movie/url");
                    XmlNodeList posters = doc.SelectNodes("OpenSearchDescription/movies/movie/images/image");

                    // Two passes run over the same list: the first counts matching images so the
                    // array can be sized exactly, and the second fills it in document order.
                    // brojPostera therefore always equals URLpostera's length for loadImage.
                    brojPostera = 0;
                    for (int i = 0; i < posters.Count; i++)
                    {
                        XmlNode poster = posters[i];
                        XmlAttributeCollection attrCollection = poster.Attributes;
                        // Attributes are read by position: the first must be "poster" and the
                        // third "cover", and the second is taken as the URL, so the response has
                        // to list them in that order. An image with fewer than three attributes
                        // throws and ends the whole lookup.
                        if (attrCollection[0].Value == "poster" && attrCollection[2].Value == "cover")
                        {
                            brojPostera++;
                        }
                    }

                    URLpostera = new string[brojPostera];

                    int j = 0;

                    for (int i = 0; i < posters.Count; i++)
                    {
                        XmlNode poster = posters[i];
                        XmlAttributeCollection attrCollection = poster.Attributes;
                        if (attrCollection[0].Value == "poster" && attrCollection[2].Value == "cover")
                        {
                            // j only advances on a match, so the matching URLs fill the array from
                            // slot 0 with no gaps.
                            URLpostera[j] = attrCollection[1].Value;
                            j++;
                        }
                    }

                    // A response without a movie url throws here after the posters were stored, so
                    // a poster can still appear while tmdbMovieUrl stays empty and clicks on it do
                    // nothing.
                    tmdbMovieUrl = urlNodes.InnerText;

                    xmlReader.Close();
                    webOdgovor.Close();
                }
                catch (Exception)
                {
                    if (webOdgovor != null)
                        webOdgovor.Close();
                }
            }

            /// <summary>
            /// Shows one random poster from URLpostera on the UI thread. On success zastavica
            /// becomes 0 and the poster is clickable; an exception while building the image falls
            /// back to the placeholder and sets zastavica to 1.
            /// </summary>
            private void loadImage()
            {
                int odabraniPoster;
                Random random = new Random();
                // Random.Next excludes its upper bound. With 3 posters this picks 0, 1 or 2.
                odabraniPoster = random.Next(0, brojPostera);

                try
                {
                    // brojPostera is 0 only when URLpostera is empty, and TMDb calls this method
                    // only for a non-empty array.
                    string urlPostera = URLpostera[odabraniPoster];
                    ImageSource slika = new BitmapImage(new Uri(urlPostera));
                    myImage.Source = slika;
                    zastavica = 0;
                }
                catch (Exception)
                {
                    zastavica = 1;
                    // The same placeholder as nemaSlike, set here because the chosen poster
                    // address could not be turned into an image.
                    myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\NoImage.jpg"));
                }
            }
        }
    }
