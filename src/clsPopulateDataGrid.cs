/*
 * Builds and fills the WPF GridView columns and row data for two subtitle result lists: the main
 * results list, in a "Classic" or "WebBased" layout, and a second list filled by
 * RezultatiUpitaPodnapisi. Column order and width come from per-layout settings read through
 * clsGridSettings. Each populate method sorts the column keys by their stored index, adds one
 * SortableGridViewColumn per key, then appends zero-width columns that carry link or id values.
 * The rezultatiUpita methods turn a collection of clsSub into a DataTable whose column names match
 * those bindings, sort a view of it newest first and give it to a list on the main window. The
 * shared instance needs GlavnaForma and both GridView properties set before any populate or fill
 * call, because templates, labels and lists are reached through them.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using TitloviDownloader.Interfaces;
using TitloviDownloader.XmlSerialize;

namespace TitloviDownloader
{
    /// <summary>
    /// Singleton: the private constructor and the Nested holder keep every caller on the one
    /// Instanca, so the grid references, the main window and the cached settings below are shared
    /// across the program.
    /// </summary>
    public sealed class clsPopulateDataGrid : IclsPopulateDataGrid
    {
        #region Field

        #region Private
        /// <summary>
        /// Settings snapshot taken from xmlPostavke at the start of each Classic or Web populate
        /// call; PopulatePodnapisiGrid reads xmlPostavke directly instead.
        /// </summary>
        private clsPostavke postavke;

        /// <summary>
        /// Main results view. cleanDataGrid, both populate methods, AddFixedWidthColumns and
        /// changeColumnHeaders all change its Columns, so it must be assigned through DgvRezultati
        /// first.
        /// </summary>
        private GridView _dgvRezultati;
        /// <summary>
        /// Second results view, filled only by PopulatePodnapisiGrid and relabeled by
        /// changeColumnHeaders.
        /// </summary>
        private GridView _dgvResultsPodnapisi;

        #endregion private

        #region Public

        /// <summary>
        /// Plain accessor with no validation; assigning a different view does not carry existing
        /// columns over to it.
        /// </summary>
        public GridView DgvRezultati
        {
            get
            {
                return _dgvRezultati;
            }

            set
            {
                _dgvRezultati = value;
            }
        }

        /// <summary>
        /// Like DgvRezultati, this has to be set before PopulatePodnapisiGrid runs, because that
        /// method adds columns to it without a null check.
        /// </summary>
        public GridView DgvResultsPodnapisi
        {
            get
            {
                return _dgvResultsPodnapisi;
            }

            set
            {
                _dgvResultsPodnapisi = value;
            }
        }
        #endregion Public

        #endregion Field

        #region Class

        #region Private

        /// <summary>
        /// Read once, when the singleton is built, so later changes to clsInfo.SubDownloadLink are
        /// not picked up. PopulateCommonFields appends each subtitle's id digits to it to form the
        /// row's Download value.
        /// </summary>
        private string downloadLink = clsInfo.SubDownloadLink;
        /// <summary>
        /// Holds the column index and width settings for the Classic, Web and Podnapisi layouts;
        /// each populate call reads Postavke from it again.
        /// </summary>
        private clsGridSettings xmlPostavke = clsGridSettings.Instanca;
        /// <summary>
        /// Receives the chosen layout name in restyleDataGrid.
        /// </summary>
        private IclsXmlPostavke xmlSettings = clsXmlPostavke.Instanca;

        #endregion Private

        #region Constructors

        /// <summary>
        /// Private so that Nested.instance is the only instance.
        /// </summary>
        private clsPopulateDataGrid()
        { }

        #endregion Constructors

        #endregion Class

        #region Properties

        #region Public
        /// <summary>
        /// Returns the instance created by the Nested holder's static field initializer. The
        /// runtime runs that initializer once, so concurrent first calls still get the same object.
        /// </summary>
        public static clsPopulateDataGrid Instanca
        {
            get { return Nested.instance; }
        }

        private MainWindow _glavnaForma;
        /// <summary>
        /// Write-once: the setter stores a value only while the field is still null, so after a
        /// window is assigned, later assignments are ignored. Cell templates, result-count labels
        /// and list views are all reached through it, so it must be set before any column or row is
        /// built.
        /// </summary>
        public MainWindow GlavnaForma
        {
            get { return _glavnaForma; }

            set
            {
                if (_glavnaForma == null)
                {
                    _glavnaForma = value;
                }
            }
        }

        #endregion Public

        #endregion Properties

        #region Methods

        #region Public

        /// <summary>
        /// Restyles results datagrid based on style argument(WebBased or Classic)
        /// </summary>
        /// <param name="style"></param>
        public void restyleDataGrid(string style)
        {
            // Columns are removed first so the new layout does not stack on top of the old one.
            // Any style other than "WebBased" or "Classic" leaves the grid with no columns, yet
            // the string is still saved to xmlSettings.Style.
            cleanDataGrid();
            if (style == "WebBased")
            {
                populateDataGridWeb();
            }
            else if (style == "Classic")
            {
                populateDataGridClassic();
            }
            xmlSettings.Style = style;
        }

        /// <summary>
        /// Cleans the datagrid
        /// </summary>
        private void cleanDataGrid()
        {
            try
            {
                // Removing by index while counting up skips the column that slides into the
                // removed slot, so one pass drops every other column and the outer while repeats
                // until none are left. With columns a, b, c, d, e, the first pass removes a, c and
                // e, the second removes b, and the third removes d. A null view throws inside the
                // try and is silently ignored.
                while (_dgvRezultati.Columns.Count > 0)
                {
                    for (int i = 0; i < _dgvRezultati.Columns.Count; i++)
                    {
                        GridViewColumn column = _dgvRezultati.Columns[i];
                        _dgvRezultati.Columns.Remove(column);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Populates classic style datagrid
        /// </summary>
        public void populateDataGridClassic()
        {
            // Refreshing the snapshot here means grid settings saved since the last call take
            // effect on this restyle.
            postavke = xmlPostavke.Postavke;

            // Parallel arrays: stupcici holds the ten column keys and indeksi the stored position
            // of each. They must stay the same length and aligned slot by slot for the sort below.
            string[] stupcici = new string[10];
            string[] indeksi = new string[10];

            //Indeks
            string indeksNazivaClassic = postavke.ColumnsWindowClassic.ColumnTitle.Index;
            // Index and Width both come back as strings. Index only decides order, and Width is
            // parsed when the column is added.
            string indeksJezikaClassic = postavke.ColumnsWindowClassic.ColumnLanguage.Index;
            string indeksGodineClassic = postavke.ColumnsWindowClassic.ColumnYear.Index;
            string indeksUploaderaClassic = postavke.ColumnsWindowClassic.ColumnUploader.Index;
            string indeksReleaseaClassic = postavke.ColumnsWindowClassic.ColumnRelease.Index;
            string indeksBrojaCDClassic = postavke.ColumnsWindowClassic.ColumnBrojCD.Index;
            string indeksFPSClassic = postavke.ColumnsWindowClassic.ColumnFPS.Index;
            string indeksOcjeneClassic = postavke.ColumnsWindowClassic.ColumnRating.Index;
            string indeksDatumaObjaveClassic = postavke.ColumnsWindowClassic.ColumnUploadDate.Index;
            string indeksBrojaDownloadaClassic = postavke.ColumnsWindowClassic.ColumnDownloadCount.Index;

            //Širina
            string sirinaNazivaClassic = postavke.ColumnsWindowClassic.ColumnTitle.Width;
            string sirinaJezikaClassic = postavke.ColumnsWindowClassic.ColumnLanguage.Width;
            string sirinaGodineClassic = postavke.ColumnsWindowClassic.ColumnYear.Width;
            string sirinaUploaderaClassic = postavke.ColumnsWindowClassic.ColumnUploader.Width;
            string sirinaReleaseaClassic = postavke.ColumnsWindowClassic.ColumnRelease.Width;
            string sirinaBrojaCDClassic = postavke.ColumnsWindowClassic.ColumnBrojCD.Width;
            string sirinaFPSClassic = postavke.ColumnsWindowClassic.ColumnFPS.Width;
            string sirinaOcjeneClassic = postavke.ColumnsWindowClassic.ColumnRating.Width;
            string sirinaDatumaObjaveClassic = postavke.ColumnsWindowClassic.ColumnUploadDate.Width;
            string sirinaBrojaDownloadaClassic = postavke.ColumnsWindowClassic.ColumnDownloadCount.Width;

            // The slot order here does not matter; only the indeksi values decide the final column
            // order.
            stupcici[0] = "ColumnUploader";
            indeksi[0] = indeksUploaderaClassic;
            stupcici[1] = "ColumnTitle";
            indeksi[1] = indeksNazivaClassic;
            stupcici[2] = "ColumnLanguage";
            indeksi[2] = indeksJezikaClassic;
            stupcici[3] = "ColumnFPS";
            indeksi[3] = indeksFPSClassic;
            stupcici[4] = "ColumnUploadDate";
            indeksi[4] = indeksDatumaObjaveClassic;
            stupcici[5] = "ColumnDownloadCount";
            indeksi[5] = indeksBrojaDownloadaClassic;
            stupcici[6] = "ColumnRating";
            indeksi[6] = indeksOcjeneClassic;
            stupcici[7] = "ColumnRelease";
            indeksi[7] = indeksReleaseaClassic;
            stupcici[8] = "ColumnBrojCD";
            indeksi[8] = indeksBrojaCDClassic;
            stupcici[9] = "ColumnYear";
            indeksi[9] = indeksGodineClassic;

            // Sorts indeksi and reorders stupcici the same way. The keys are strings, so they
            // compare as text rather than numbers: indexes "0", "1", "2", "10" sort as "0", "1",
            // "10", "2", which puts the "10" column third. A null index sorts first, and columns
            // with equal indexes come out in no set order because this sort is not stable.
            Array.Sort(indeksi, stupcici);

            // j is the column's position after sorting and becomes its ColumnIndex, so stored
            // indexes that skip numbers still produce positions 0 to 9 in order.
            for (int j = 0; j < stupcici.Length; j++)
            {
                // Each case pairs the key with its width setting and with the DataTable column
                // name that the new column binds and sorts on; that name must match a column built
                // in rezultatiUpitaClassic.
                switch (stupcici[j])
                {
                    #region UploaderColumn
                    case "ColumnUploader":
                        dodavanjeStupacaClassic(stupcici[j], sirinaUploaderaClassic, "Uploader", j);
                        break;

                    #endregion UploaderColumn
                    #region Stupac 'Naziv'

                    case "ColumnTitle":
                        dodavanjeStupacaClassic(stupcici[j], sirinaNazivaClassic, "Naziv", j);
                        break;

                    #endregion Stupac 'Naziv'
                    #region JezikColumn

                    case "ColumnLanguage":
                        dodavanjeStupacaClassic(stupcici[j], sirinaJezikaClassic, "Jezik", j);
                        break;

                    #endregion JezikColumn
                    #region RatingColumn

                    case "ColumnRating":
                        dodavanjeStupacaClassic(stupcici[j], sirinaOcjeneClassic, "Ocjena", j);
                        break;

                    #endregion RatingColumn
                    #region FPSColumn

                    case "ColumnFPS":
                        dodavanjeStupacaClassic(stupcici[j], sirinaFPSClassic, "FPS", j);
                        break;

                    #endregion FPSColumn
                    #region UploadDate

                    case "ColumnUploadDate":
                        dodavanjeStupacaClassic(stupcici[j], sirinaDatumaObjaveClassic, "UploadDate", j);
                        break;

                    #endregion UploadDate
                    #region DownloadCount

                    case "ColumnDownloadCount":
                        dodavanjeStupacaClassic(stupcici[j], sirinaBrojaDownloadaClassic, "BrojDownloada", j);
                        break;

                    #endregion DownloadCount
                    #region ColumnRelease

                    case "ColumnRelease":
                        dodavanjeStupacaClassic(stupcici[j], sirinaReleaseaClassic, "Release", j);
                        break;

                    #endregion ColumnRelease
                    #region ColumnBrojCD
                    case "ColumnBrojCD":
                        dodavanjeStupacaClassic(stupcici[j], sirinaBrojaCDClassic, "BrojCD", j);
                        break;

                    #endregion ColumnBrojCD
                    #region ColumnYear
                    case "ColumnYear":
                        dodavanjeStupacaClassic(stupcici[j], sirinaGodineClassic, "Godina", j);
                        break;
                        #endregion ColumnYear
                }
            }

            // Appended after the sortable columns, so they are always the last three.
            AddFixedWidthColumns();
        }

        /// <summary>
        /// Populates Web style datagrid
        /// </summary>
        public void populateDataGridWeb()
        {
            // Same flow as the Classic layout but with seven columns. The Web layout has no
            // Release, BrojCD or Godina column, and rezultatiUpitaWeb puts year and CD into the
            // title text instead.
            postavke = xmlPostavke.Postavke;

            string[] stupcici = new string[7];
            string[] indeksi = new string[7];

            //Indeks
            string indeksNazivaWeb = postavke.ColumnsWindowWeb.ColumnTitle.Index;
            string indeksJezikaWeb = postavke.ColumnsWindowWeb.ColumnLanguage.Index;
            string indeksUploaderaWeb = postavke.ColumnsWindowWeb.ColumnUploader.Index;
            string indeksFPSWeb = postavke.ColumnsWindowWeb.ColumnFPS.Index;
            string indeksOcjeneWeb = postavke.ColumnsWindowWeb.ColumnRating.Index;
            string indeksDatumaObjaveWeb = postavke.ColumnsWindowWeb.ColumnUploadDate.Index;
            string indeksBrojaDownloadaWeb = postavke.ColumnsWindowWeb.ColumnDownloadCount.Index;

            //Širina
            string sirinaNazivaWeb = postavke.ColumnsWindowWeb.ColumnTitle.Width;
            string sirinaJezikaWeb = postavke.ColumnsWindowWeb.ColumnLanguage.Width;
            string sirinaUploaderaWeb = postavke.ColumnsWindowWeb.ColumnUploader.Width;
            string sirinaFPSWeb = postavke.ColumnsWindowWeb.ColumnFPS.Width;
            string sirinaOcjeneWeb = postavke.ColumnsWindowWeb.ColumnRating.Width;
            string sirinaDatumaObjaveWeb = postavke.ColumnsWindowWeb.ColumnUploadDate.Width;
            string sirinaBrojaDownloadaWeb = postavke.ColumnsWindowWeb.ColumnDownloadCount.Width;

            stupcici[0] = "ColumnUploader";
            indeksi[0] = indeksUploaderaWeb;
            stupcici[1] = "ColumnTitle";
            indeksi[1] = indeksNazivaWeb;
            stupcici[2] = "ColumnLanguage";
            indeksi[2] = indeksJezikaWeb;
            stupcici[3] = "ColumnFPS";
            indeksi[3] = indeksFPSWeb;
            stupcici[4] = "ColumnUploadDate";
            indeksi[4] = indeksDatumaObjaveWeb;
            stupcici[5] = "ColumnDownloadCount";
            indeksi[5] = indeksBrojaDownloadaWeb;
            stupcici[6] = "ColumnRating";
            indeksi[6] = indeksOcjeneWeb;

            // Same text-based ordering as the Classic layout, so "10" sorts before "2".
            Array.Sort(indeksi, stupcici);

            for (int j = 0; j < stupcici.Length; j++)
            {
                // Only these seven keys can appear, because stupcici is filled with exactly these
                // names above.
                switch (stupcici[j])
                {
                    #region UploaderColumn
                    case "ColumnUploader":
                        dodavanjeStupacaWeb(stupcici[j], sirinaUploaderaWeb, "Uploader", j);
                        break;

                    #endregion UploaderColumn
                    #region Stupac 'Naziv'
                    case "ColumnTitle":
                        dodavanjeStupacaWeb(stupcici[j], sirinaNazivaWeb, "Naziv", j);
                        break;

                    #endregion Stupac 'Naziv'
                    #region JezikColumn
                    case "ColumnLanguage":
                        dodavanjeStupacaWeb(stupcici[j], sirinaJezikaWeb, "Jezik", j);
                        break;

                    #endregion JezikColumn
                    #region RatingColumn
                    case "ColumnRating":
                        dodavanjeStupacaWeb(stupcici[j], sirinaOcjeneWeb, "Ocjena", j);
                        break;

                    #endregion RatingColumn
                    #region FPSColumn
                    case "ColumnFPS":
                        dodavanjeStupacaWeb(stupcici[j], sirinaFPSWeb, "FPS", j);
                        break;

                    #endregion FPSColumn
                    #region UploadDate
                    case "ColumnUploadDate":
                        dodavanjeStupacaWeb(stupcici[j], sirinaDatumaObjaveWeb, "UploadDate", j);
                        break;

                    #endregion UploadDate
                    #region DownloadCount
                    case "ColumnDownloadCount":
                        dodavanjeStupacaWeb(stupcici[j], sirinaBrojaDownloadaWeb, "BrojDownloada", j);
                        break;

                    #endregion DownloadCount
                }
            }

            // Web rows also fill Download and imdbId through PopulateCommonFields, so the same
            // three trailing columns are appended.
            AddFixedWidthColumns();
        }

        private void AddFixedWidthColumns()
        {
            // Bound to the subtitle page URL and given a fixed width of 0.0, unlike the sortable
            // columns, whose widths come from settings.
            FixedWidthColumn downBrowserColumn = new FixedWidthColumn();
            downBrowserColumn.Header = "DownloadBrowser";
            downBrowserColumn.DisplayMemberBinding = new Binding("DownloadBrowser");
            downBrowserColumn.FixedWidth = 0.0;
            _dgvRezultati.Columns.Add(downBrowserColumn);

            // Bound to the direct link built from downloadLink plus the digits taken from the page
            // URL.
            FixedWidthColumn downColumn = new FixedWidthColumn();
            downColumn.Header = "Download";
            downColumn.DisplayMemberBinding = new Binding("Download");
            downColumn.FixedWidth = 0.0;
            _dgvRezultati.Columns.Add(downColumn);

            // The header reads "IMDB", but the binding uses the DataTable column name imdbId.
            FixedWidthColumn imdbColumn = new FixedWidthColumn();
            imdbColumn.Header = "IMDB";
            imdbColumn.DisplayMemberBinding = new Binding("imdbId");
            imdbColumn.FixedWidth = 0.0;
            _dgvRezultati.Columns.Add(imdbColumn);
        }

        /// <summary>
        /// Changes headers on DataGrid to different language
        /// </summary>
        public void changeColumnHeaders()
        {
            // Separate try blocks keep a failure on the second list, which is handled first, from
            // stopping the main list's relabeling. Headers are looked up again by ColumnName in
            // resursi, which reads the current UI culture, so calling this after changing that
            // culture switches the header language.
            try
            {
                foreach (SortableGridViewColumn column in _dgvResultsPodnapisi.Columns)
                {
                    var header = resursi.GetString(column.ColumnName);
                    column.Header = header;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // The foreach casts every column to SortableGridViewColumn. If a fixed-width
                // column is not one, the cast throws there and the catch ends the loop; because
                // those columns are appended last, every sortable header before them has already
                // been updated by then.
                foreach (SortableGridViewColumn column in _dgvRezultati.Columns)
                {
                    var header = resursi.GetString(column.ColumnName);
                    column.Header = header;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds columns to Search Results Datagrid with header texts in the language of the GUI(Main Window) and type of binding.
        /// </summary>
        /// <param name="imeStupca">Column name. Also a key from Resources file for selecting texts in GUI language for header text</param>
        /// <param name="sirinaStupca"></param>
        /// <param name="kategorijaStupca"></param>
        /// <param name="brojStupca"></param>
        private void dodavanjeStupacaWeb(string imeStupca, string sirinaStupca, string kategorijaStupca, int brojStupca)
        {
            // Creates one column per call. Language and Rating cells use templates from the main
            // window's resources because their DataTable values are BitmapSource images. Title
            // uses the "stupacNaziv" template, and every other key shows its DataTable column as
            // text through DisplayMemberBinding. FindResource throws if a key is missing, and
            // nothing here catches it.
            SortableGridViewColumn kolona = new SortableGridViewColumn();

            if (imeStupca.Equals("ColumnLanguage"))
            {
                // The header is the resource string keyed by the column name, so the resources
                // need an entry for each key; a missing entry gives a null header.
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("LanguageTemplate") as DataTemplate;
                // Double.Parse uses the current culture, so a stored width such as "120.5" depends
                // on that culture's decimal separator. An unparsable width throws out of the whole
                // populate call.
                kolona.Width = Double.Parse(sirinaStupca);
                // SortPropertyName is the DataTable column name, the same name the plain-text
                // columns bind to.
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
            else if (imeStupca.Equals("ColumnRating"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("RatingTemplate") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
            else if (imeStupca.Equals("ColumnTitle"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("stupacNaziv") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
            else
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                // Only this branch sets DisplayMemberBinding; the branches above rely on a
                // CellTemplate alone.
                kolona.DisplayMemberBinding = new Binding(kategorijaStupca);
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
        }

        /// <summary>
        /// Adds columns to Search Results Datagrid with header texts in the language of the GUI(Main Window) and type of binding.
        /// </summary>
        /// <param name="imeStupca">Column name. Also a key from Resources file for selecting texts in GUI language for header text</param>
        /// <param name="sirinaStupca"></param>
        /// <param name="kategorijaStupca"></param>
        /// <param name="brojStupca"></param>
        private void dodavanjeStupacaClassic(string imeStupca, string sirinaStupca, string kategorijaStupca, int brojStupca)
        {
            // Same as the Web variant except that Title has no template branch. In the Classic
            // layout the title is plain text bound to Naziv, and a tab separates the title from
            // the season text.
            SortableGridViewColumn kolona = new SortableGridViewColumn();

            if (imeStupca.Equals("ColumnLanguage"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("LanguageTemplate") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
            else if (imeStupca.Equals("ColumnRating"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("RatingTemplate") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
            else
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.DisplayMemberBinding = new Binding(kategorijaStupca);
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvRezultati.Columns.Add(kolona);
            }
        }

        /// <summary>
        /// Populates search results datagrid with Classic style values from xml deserialization
        /// </summary>
        /// <param name="_subtitles">List of subtitles with details. clsSub type</param>
        /// <param name="resultNumber">Number of results shown in the results label</param>
        public void rezultatiUpitaClassic(Collection<clsSub> _subtitles, string resultNumber)
        {
            // The column names and types here are what the Classic grid's bindings and sort names
            // refer to. Jezik and Ocjena hold images, BrojCD and BrojDownloada hold ints, and
            // UploadDate holds a DateTime, so the view sort below orders by time rather than by
            // text.
            DataTable titlovi = new DataTable();
            titlovi.Columns.Add(new DataColumn("Naziv", typeof(string)));
            titlovi.Columns.Add("Jezik", typeof(BitmapSource));
            titlovi.Columns.Add(new DataColumn("Godina", typeof(string)));
            titlovi.Columns.Add(new DataColumn("Uploader", typeof(string)));
            titlovi.Columns.Add(new DataColumn("Release", typeof(string)));
            titlovi.Columns.Add(new DataColumn("BrojCD", typeof(int)));
            titlovi.Columns.Add(new DataColumn("FPS", typeof(string)));
            titlovi.Columns.Add("UploadDate", typeof(DateTime));
            titlovi.Columns.Add(new DataColumn("DownloadBrowser", typeof(string)));
            titlovi.Columns.Add(new DataColumn("Download", typeof(string)));
            titlovi.Columns.Add("Ocjena", typeof(BitmapSource));
            titlovi.Columns.Add(new DataColumn("BrojDownloada", typeof(int)));
            titlovi.Columns.Add(new DataColumn("imdbId", typeof(string)));

            // The count text is shown as given, before any row is built, so it is the caller's
            // number, not the count of rows that survive the loop.
            _glavnaForma.lblBrojRezultata.Content = resultNumber;

            foreach (clsSub titl in _subtitles)
            {
                try
                {
                    DataRow titlovirow = titlovi.NewRow();
                    // PopulateCommonFields fills the id, language flag, links, rating stars,
                    // download count, uploader, FPS and upload date. It can throw on a bad URL,
                    // rating, count or date, and the catch below then skips the whole row.
                    titlovirow = PopulateCommonFields(titl, titlovirow, downloadLink);

                    // A missing year or release shows the text "NaN" rather than an empty cell,
                    // since these are string columns.
                    if (titl.Year != null)
                    { titlovirow["Godina"] = titl.Year; }
                    else { titlovirow["Godina"] = "NaN"; }

                    if (titl.Release != null)
                    { titlovirow["Release"] = titl.Release; }
                    else { titlovirow["Release"] = "NaN"; }

                    // BrojCD is an int column, so a missing CD count leaves the cell empty.
                    if (titl.CD != null)
                    { titlovirow["BrojCD"] = titl.CD; }
                    else { titlovirow["BrojCD"] = DBNull.Value; }

                    // The Classic title puts a tab between the title and the season text. With
                    // Title "Lost", Season "2" and Episode "5", the cell is "Lost\tSeason 2
                    // Episode 5"; with Episode null it is "Lost\tSeason 2 All Season Episodes";
                    // with Season null it is just "Lost".
                    if (titl.Season != null)
                    {
                        if (titl.Season != null && titl.Episode != null)
                        {
                            titlovirow["Naziv"] = titl.Title + "\t" + "Season " + titl.Season + " "
                                                 + "Episode " + titl.Episode;
                        }
                        else if (titl.Season != null && titl.Episode == null)
                        {
                            titlovirow["Naziv"] = titl.Title + "\t" + "Season " + titl.Season + " "
                                                + "All Season Episodes";
                        }
                        else { titlovirow["Naziv"] = titl.Title; }
                    }
                    else { titlovirow["Naziv"] = titl.Title; }
                    // Rows.Add comes last, so a row is listed only if every field above was set
                    // without throwing.
                    titlovi.Rows.Add(titlovirow);
                }
                catch (Exception ex)
                {
                    // Only the row that fails is left out; the others are still listed.
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                    continue;
                }
            }

            // Sorting on the DateTime column puts the newest upload first; the view, not the
            // table, becomes the list's items source.
            DataView dv = titlovi.DefaultView;
            dv.Sort = "UploadDate DESC";
            _glavnaForma.lstView.ItemsSource = dv;
            // Selects the first, newest row after each fill.
            _glavnaForma.lstView.SelectedIndex = 0;

            titlovi.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// Populates search results Datagrid with Web style values from xml deserialization
        /// </summary>
        /// <param name="_subtitles">List of subtitles with details. clsSub type</param>
        /// <param name="resultNumber">Number of results shown in the results label</param>
        public void rezultatiUpitaWeb(Collection<clsSub> _subtitles, string resultNumber)
        {
            // Declared outside the loop, but each iteration assigns both before use, so no value
            // carries over from one subtitle to the next.
            string godina = String.Empty; string brojCD = String.Empty;

            // The Web table has no Godina or BrojCD column; year and CD appear only inside the
            // Naziv text.
            DataTable titlovi = new DataTable();
            titlovi.Columns.Add(new DataColumn("Naziv", typeof(string)));
            titlovi.Columns.Add("Jezik", typeof(BitmapSource));
            titlovi.Columns.Add(new DataColumn("Uploader", typeof(string)));
            titlovi.Columns.Add(new DataColumn("Release", typeof(string)));
            titlovi.Columns.Add(new DataColumn("FPS", typeof(string)));
            titlovi.Columns.Add("UploadDate", typeof(DateTime));
            titlovi.Columns.Add(new DataColumn("DownloadBrowser", typeof(string)));
            titlovi.Columns.Add(new DataColumn("Download", typeof(string)));
            titlovi.Columns.Add("Ocjena", typeof(BitmapSource));
            titlovi.Columns.Add(new DataColumn("BrojDownloada", typeof(int)));
            titlovi.Columns.Add(new DataColumn("imdbId", typeof(string)));

            _glavnaForma.lblBrojRezultata.Content = resultNumber;

            foreach (clsSub titl in _subtitles)
            {
                try
                {
                    DataRow titlovirow = titlovi.NewRow();
                    titlovirow = PopulateCommonFields(titl, titlovirow, downloadLink);

                    if (titl.Year != null)
                    { godina = titl.Year; }
                    else { godina = "NaN"; }

                    // The release text carries the localized "ColumnRelease" label in front, so a
                    // label of "Release" and a release of "DVDRip" give "Release: DVDRip". The
                    // label follows the UI culture at fill time and does not change when headers
                    // are relabeled later.
                    if (titl.Release != null)
                    { titlovirow["Release"] = resursi.GetString("ColumnRelease") + ": " + titl.Release; }
                    else { titlovirow["Release"] = resursi.GetString("ColumnRelease") + ": " + "NaN"; }

                    if (titl.CD != null)
                    { brojCD = titl.CD; }
                    else { brojCD = "NaN"; }

                    // Web titles are upper-cased, with the year in parentheses. Title "Lost", Year
                    // "2004", CD "1", Season "2" and Episode "5" give "LOST (2004) 1 CD", a line
                    // break, then "Season 2 Episode 5". With Episode null the CD part is dropped,
                    // giving "LOST (2004) " then "Season 2 All Season Episodes" on the next line.
                    // With Season null the cell is "LOST (2004) 1 CD". A null Title throws on
                    // ToUpper, and the row is skipped.
                    if (titl.Season != null)
                    {
                        if (titl.Season != null && titl.Episode != null)
                        {
                            titlovirow["Naziv"] = titl.Title.ToUpper() + " " + "(" + godina + ") " + brojCD + " CD" + "\n" + "Season " + titl.Season + " "
                                                 + "Episode " + titl.Episode;
                        }
                        else if (titl.Season != null && titl.Episode == null)
                        {
                            titlovirow["Naziv"] = titl.Title.ToUpper() + " " + "(" + godina + ") " + "\n" + "Season " + titl.Season + " "
                                                + "All Season Episodes";
                        }
                        else { titlovirow["Naziv"] = titl.Title.ToUpper() + " " + "(" + godina + ") "; }
                    }
                    else
                    {
                        titlovirow["Naziv"] = titl.Title.ToUpper() + " " + "(" + godina + ") " + brojCD + " CD";
                    }
                    titlovi.Rows.Add(titlovirow);
                }
                catch (Exception ex)
                {
                    // Only the row that fails is left out; the others are still listed.
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                    continue;
                }
            }

            // Unlike the Classic fill, no row is selected afterwards.
            DataView dv = titlovi.DefaultView;
            dv.Sort = "UploadDate DESC";
            _glavnaForma.lstView.ItemsSource = dv;

            titlovi.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// Populate fields that are not dependent on DataGrid type(Classic/Web based)
        /// </summary>
        /// <param name="titl">clsSub instance</param>
        /// <param name="titlRed"></param>
        /// <param name="downloadLink"></param>
        /// <returns>DataRow that should be returned to DataGrid.CellData</returns>
        private static DataRow PopulateCommonFields(clsSub titl, DataRow titlRed, string downloadLink)
        {
            // A missing IMDB id is stored as the text "noID" rather than left empty.
            if (titl.ImdbId != null)
            { titlRed["imdbId"] = titl.ImdbId; }
            else { titlRed["imdbId"] = "noID"; }

            // Flag images are loaded from a Slike folder under the application base directory.
            // "sr" and "rs" share rs.png, and "en" uses us.png. Any other code, including null,
            // matches no case and leaves Jezik empty.
            switch (titl.Language)
            {
                case "hr":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\hr.png", UriKind.RelativeOrAbsolute));
                    break;

                case "rs":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\rs.png", UriKind.RelativeOrAbsolute));
                    break;

                case "ba":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\ba.png", UriKind.RelativeOrAbsolute));
                    break;

                case "mk":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\mk.png", UriKind.RelativeOrAbsolute));
                    break;

                case "si":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\si.png", UriKind.RelativeOrAbsolute));
                    break;

                case "en":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\us.png", UriKind.RelativeOrAbsolute));
                    break;

                case "sr":
                    titlRed["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\rs.png", UriKind.RelativeOrAbsolute));
                    break;
            }

            // The URL must contain a '-'. Without one, LastIndexOf returns -1, Substring throws,
            // and the caller shows the error and leaves the row out. Every digit after the last dash is kept:
            // "abc-12345/" gives "-12345/", then "12345", which is appended to downloadLink.
            titlRed["DownloadBrowser"] = titl.URL;
            String str = titl.URL;
            String resultString = "";
            int index = str.LastIndexOf('-');
            string substring = str.Substring(index);
            resultString = ExtractNumbers(substring);
            titlRed["Download"] = downloadLink + resultString;
            // The star image is chosen by rating range. Exactly 0 gives zvjezdice0; above 0 and
            // below 1.5 gives 1; the ranges then step at each half point up to [4.5, 5], which
            // gives 5. For example, "3.7" falls in [3.5, 4.5) and gets zvjezdice4.png. A rating
            // above 5 matches no range and leaves Ocjena empty. The first parse uses the current
            // culture, the rest use the invariant culture with only a decimal point allowed, so a
            // sign, spaces or a null rating throw and the row is skipped.
            if (double.Parse(titl.Rating) == 0)
            {
                titlRed["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice0.png", UriKind.RelativeOrAbsolute));
            }
            if (double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > 0 && double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.5)
            {
                titlRed["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice1.png", UriKind.RelativeOrAbsolute));
            }
            if (double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 1.5 && double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 2.5)
            {
                titlRed["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice2.png", UriKind.RelativeOrAbsolute));
            }
            if (double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 2.5 && double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 3.5)
            {
                titlRed["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice3.png", UriKind.RelativeOrAbsolute));
            }
            if (double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 3.5 && double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 4.5)
            {
                titlRed["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice4.png", UriKind.RelativeOrAbsolute));
            }
            if (double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 4.5 && double.Parse(titl.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) <= 5)
            {
                titlRed["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice5.png", UriKind.RelativeOrAbsolute));
            }
            // BrojDownloada is an int column, so the value must convert to a whole number;
            // otherwise storing it throws and the row is skipped.
            titlRed["BrojDownloada"] = titl.Downloads;
            titlRed["Uploader"] = titl.Uploader;
            if (titl.FPS != null)
            { titlRed["FPS"] = titl.FPS; }
            else { titlRed["FPS"] = "NaN"; }

            // Time goes to the string overload of vrijemeUploada, which expects a fixed US-style
            // pattern; any other layout throws and the row is skipped.
            DateTime datumObjave = vrijemeUploada(titl.Time);
            titlRed["UploadDate"] = datumObjave;

            return titlRed;
        }

        /// <summary>
        /// Splits on every non-digit character and joins the pieces with no separator, keeping all
        /// digits in order. "-12345/" splits into "", "12345" and "" and yields "12345", while
        /// "-12a3" yields "123". A string with no digits yields an empty string.
        /// </summary>
        private static string ExtractNumbers(string expr)
        {
            return string.Join(null, System.Text.RegularExpressions.Regex.Split(expr, "[^\\d]"));
        }

        public void PopulatePodnapisiGrid()
        {
            // Same sort-by-stored-index flow as the main grid, for the seven columns of the second
            // list, read straight from xmlPostavke.Postavke.ColumnsPodnapisi. Nothing clears the
            // view first, so a second call appends another full set of columns.
            string[] stupcici = new string[7];
            string[] indeksi = new string[7];

            //Indeks
            string indeksNazivaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnTitle.Index;
            string indeksJezikaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnLanguage.Index;
            string indeksUploaderaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnUploader.Index;
            string indeksFPSPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnFPS.Index;
            string indeksOcjenePodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnRating.Index;
            string indeksDatumaObjavePodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnUploadDate.Index;
            string indeksBrojaDownloadaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnDownloadCount.Index;

            //Širina
            string sirinaNazivaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnTitle.Width;
            string sirinaJezikaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnLanguage.Width;
            string sirinaUploaderaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnUploader.Width;
            string sirinaFPSPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnFPS.Width;
            string sirinaOcjenePodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnRating.Width;
            string sirinaDatumaObjavePodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnUploadDate.Width;
            string sirinaBrojaDownloadaPodnapisi = xmlPostavke.Postavke.ColumnsPodnapisi.ColumnDownloadCount.Width;

            stupcici[0] = "ColumnUploader";
            indeksi[0] = indeksUploaderaPodnapisi;
            stupcici[1] = "ColumnTitle";
            indeksi[1] = indeksNazivaPodnapisi;
            stupcici[2] = "ColumnLanguage";
            indeksi[2] = indeksJezikaPodnapisi;
            stupcici[3] = "ColumnFPS";
            indeksi[3] = indeksFPSPodnapisi;
            stupcici[4] = "ColumnUploadDate";
            indeksi[4] = indeksDatumaObjavePodnapisi;
            stupcici[5] = "ColumnRating";
            indeksi[5] = indeksOcjenePodnapisi;
            stupcici[6] = "ColumnDownloadCount";
            indeksi[6] = indeksBrojaDownloadaPodnapisi;

            // Index strings compare as text here too, so "10" sorts before "2".
            Array.Sort(indeksi, stupcici);

            // As in the other grids, the position after sorting becomes each column's ColumnIndex.
            for (int j = 0; j < stupcici.Length; j++)
            {
                switch (stupcici[j])
                {
                    #region UploaderColumn
                    case "ColumnUploader":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaUploaderaPodnapisi, "Uploader", j);
                        break;

                    #endregion UploaderColumn
                    #region Stupac 'Naziv'
                    case "ColumnTitle":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaNazivaPodnapisi, "Naziv", j);
                        break;

                    #endregion Stupac 'Naziv'
                    #region JezikColumn
                    case "ColumnLanguage":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaJezikaPodnapisi, "Jezik", j);
                        break;

                    #endregion JezikColumn
                    #region RatingColumn
                    case "ColumnRating":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaOcjenePodnapisi, "Ocjena", j);
                        break;

                    #endregion RatingColumn
                    #region FPSColumn
                    case "ColumnFPS":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaFPSPodnapisi, "FPS", j);
                        break;

                    #endregion FPSColumn
                    #region UploadDate
                    case "ColumnUploadDate":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaDatumaObjavePodnapisi, "UploadDate", j);
                        break;

                    #endregion UploadDate
                    #region DownloadCount
                    case "ColumnDownloadCount":
                        dodavanjeStupacaPodnapisiGrid(stupcici[j], sirinaBrojaDownloadaPodnapisi, "BrojDownloada", j);
                        break;
                        #endregion DownloadCount
                }
            }

            // Two trailing zero-width columns carry the page URL and MovieId. There is no Download
            // or imdbId column, because RezultatiUpitaPodnapisi fills neither.
            FixedWidthColumn downBrowserColumn = new FixedWidthColumn();
            downBrowserColumn.Header = "DownloadBrowser";
            downBrowserColumn.DisplayMemberBinding = new Binding("DownloadBrowser");
            downBrowserColumn.FixedWidth = 0.0;
            _dgvResultsPodnapisi.Columns.Add(downBrowserColumn);

            FixedWidthColumn movieIdColumn = new FixedWidthColumn();
            movieIdColumn.Header = "MovieId";
            movieIdColumn.DisplayMemberBinding = new Binding("MovieId");
            movieIdColumn.FixedWidth = 0.0;
            _dgvResultsPodnapisi.Columns.Add(movieIdColumn);
        }

        private void dodavanjeStupacaPodnapisiGrid(string imeStupca, string sirinaStupca, string kategorijaStupca, int brojStupca)
        {
            // Mirrors dodavanjeStupacaWeb but adds to the second view, and the title cell uses the
            // "DataTemplateExpander" template from the main window.
            SortableGridViewColumn kolona = new SortableGridViewColumn();

            if (imeStupca.Equals("ColumnLanguage"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("LanguageTemplate") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvResultsPodnapisi.Columns.Add(kolona);
            }
            else if (imeStupca.Equals("ColumnRating"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("RatingTemplate") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvResultsPodnapisi.Columns.Add(kolona);
            }
            else if (imeStupca.Equals("ColumnTitle"))
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.CellTemplate = _glavnaForma.FindResource("DataTemplateExpander") as DataTemplate;
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvResultsPodnapisi.Columns.Add(kolona);
            }
            else
            {
                var stringZaColumn = resursi.GetString(imeStupca);
                kolona.ColumnName = imeStupca;
                kolona.Header = stringZaColumn;
                kolona.ColumnIndex = brojStupca;
                kolona.DisplayMemberBinding = new Binding(kategorijaStupca);
                kolona.Width = Double.Parse(sirinaStupca);
                kolona.SortPropertyName = kategorijaStupca;
                _dgvResultsPodnapisi.Columns.Add(kolona);
            }
        }

        public void RezultatiUpitaPodnapisi(Collection<clsSub> _subtitles, string resultNumber)
        {
            var godina = string.Empty;
            var brojCD = string.Empty;

            // This table adds MovieId and seven flag image columns and leaves out Download and
            // imdbId. Its rows are filled field by field here rather than through
            // PopulateCommonFields.
            DataTable titlovi = new DataTable();
            titlovi.Columns.Add(new DataColumn("Naziv", typeof(string)));
            titlovi.Columns.Add("Jezik", typeof(BitmapSource));
            titlovi.Columns.Add(new DataColumn("Uploader", typeof(string)));
            titlovi.Columns.Add(new DataColumn("Release", typeof(string)));
            titlovi.Columns.Add(new DataColumn("FPS", typeof(string)));
            titlovi.Columns.Add("UploadDate", typeof(DateTime));
            titlovi.Columns.Add(new DataColumn("DownloadBrowser", typeof(string)));
            titlovi.Columns.Add(new DataColumn("BrojDownloada", typeof(int)));
            titlovi.Columns.Add("Ocjena", typeof(BitmapSource));
            titlovi.Columns.Add(new DataColumn("MovieId", typeof(string)));
            titlovi.Columns.Add("AuthorFlag", typeof(BitmapSource));
            titlovi.Columns.Add("RetailFlag", typeof(BitmapSource));
            titlovi.Columns.Add("HDFlag", typeof(BitmapSource));
            titlovi.Columns.Add("HearingFlag", typeof(BitmapSource));
            titlovi.Columns.Add("UnicodeFlag", typeof(BitmapSource));
            titlovi.Columns.Add("DVDFlag", typeof(BitmapSource));
            titlovi.Columns.Add("EEFlag", typeof(BitmapSource));

            // Writes the caller's count to the second list's own label, not to the main list's
            // label.
            _glavnaForma.lblBrojRezultataPodnapisi.Content = resultNumber;
            foreach (clsSub _titloviPod in _subtitles)
            {
                try
                {
                    #region Stupci

                    DataRow titlovirow = titlovi.NewRow();
                    // This mapping must stay in step with the one in PopulateCommonFields; a
                    // language code added there needs adding here too.
                    switch (_titloviPod.Language)
                    {
                        case "hr":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\hr.png", UriKind.RelativeOrAbsolute));
                            break;

                        case "rs":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\rs.png", UriKind.RelativeOrAbsolute));
                            break;

                        case "ba":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\ba.png", UriKind.RelativeOrAbsolute));
                            break;

                        case "mk":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\mk.png", UriKind.RelativeOrAbsolute));
                            break;

                        case "si":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\si.png", UriKind.RelativeOrAbsolute));
                            break;

                        case "en":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\us.png", UriKind.RelativeOrAbsolute));
                            break;

                        case "sr":
                            titlovirow["Jezik"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\rs.png", UriKind.RelativeOrAbsolute));
                            break;
                    }
                    // Uses the same star ranges and parsing as PopulateCommonFields, so a rating
                    // above 5, or one with a sign or spaces, behaves the same way here.
                    if (double.Parse(_titloviPod.Rating) == 0)
                    {
                        titlovirow["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice0.png", UriKind.RelativeOrAbsolute));
                    }
                    if (double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > 0 && double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.5)
                    {
                        titlovirow["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice1.png", UriKind.RelativeOrAbsolute));
                    }
                    if (double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 1.5 && double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 2.5)
                    {
                        titlovirow["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice2.png", UriKind.RelativeOrAbsolute));
                    }
                    if (double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 2.5 && double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 3.5)
                    {
                        titlovirow["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice3.png", UriKind.RelativeOrAbsolute));
                    }
                    if (double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 3.5 && double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 4.5)
                    {
                        titlovirow["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice4.png", UriKind.RelativeOrAbsolute));
                    }
                    if (double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) >= 4.5 && double.Parse(_titloviPod.Rating, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) <= 5)
                    {
                        titlovirow["Ocjena"] = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\zvjezdice5.png", UriKind.RelativeOrAbsolute));
                    }
                    // Only the page URL is stored; no direct download link is built for this list.
                    titlovirow["DownloadBrowser"] = _titloviPod.URL;

                    if (_titloviPod.Year != null)
                    { godina = _titloviPod.Year; }
                    else { godina = "NaN"; }

                    // An empty release string counts as missing here, unlike in the other two
                    // fills.
                    if (_titloviPod.Release != null && _titloviPod.Release != "")
                    { titlovirow["Release"] = _titloviPod.Release; }
                    else { titlovirow["Release"] = "NaN"; }

                    if (_titloviPod.CD != null)
                    { brojCD = _titloviPod.CD; }
                    else { brojCD = "NaN"; }

                    // In this list a Season or Episode of "0" means absent, instead of null. With
                    // Title "Lost", Year "2004", CD "1", Season "2" and Episode "5", the cell is
                    // "Lost (2004) 1 CD", a line break, then "Season 2 Episode 5". Episode "0"
                    // gives "Lost (2004) " with "Season 2 All Season Episodes" on the next line,
                    // and Season "0" gives "Lost (2004) 1 CD". The title keeps its original case.
                    if (_titloviPod.Season != "0")
                    {
                        if (_titloviPod.Season != "0" && _titloviPod.Episode != "0")
                        {
                            titlovirow["Naziv"] = _titloviPod.Title + " " + "(" + godina + ") " + brojCD + " CD" + "\n" + "Season " + _titloviPod.Season + " "
                                                 + "Episode " + _titloviPod.Episode;
                        }
                        else if (_titloviPod.Season != "0" && _titloviPod.Episode == "0")
                        {
                            titlovirow["Naziv"] = _titloviPod.Title + " " + "(" + godina + ") " + "\n" + "Season " + _titloviPod.Season + " "
                                                + "All Season Episodes";
                        }
                        else { titlovirow["Naziv"] = _titloviPod.Title + " " + "(" + godina + ") "; }
                    }
                    else
                    {
                        titlovirow["Naziv"] = _titloviPod.Title + " " + "(" + godina + ") " + brojCD + " CD";
                    }

                    // Stored into an int column, so a value that is not a whole number throws and
                    // the row is skipped.
                    titlovirow["BrojDownloada"] = _titloviPod.Downloads;
                    titlovirow["Uploader"] = _titloviPod.Uploader;
                    if (_titloviPod.FPS != null)
                    { titlovirow["FPS"] = _titloviPod.FPS; }
                    else { titlovirow["FPS"] = "NaN"; }

                    // Here Time is a Unix timestamp in seconds, parsed with the current culture
                    // and passed to the double overload; a non-numeric value throws and the row is
                    // skipped.
                    double vrijeme = Double.Parse(_titloviPod.Time);
                    DateTime datumObjave = vrijemeUploada(vrijeme);
                    titlovirow["UploadDate"] = datumObjave;
                    // Fills the zero-width MovieId column appended by PopulatePodnapisiGrid.
                    titlovirow["MovieId"] = _titloviPod.MovieId;

                    // Each true flag gets a small image loaded from the application's own
                    // resources through a pack URI; a false flag stores null.
                    if (_titloviPod.Author == true)
                    { titlovirow["AuthorFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/a.png")); }
                    else { titlovirow["AuthorFlag"] = null; }

                    if (_titloviPod.Retail == true)
                    { titlovirow["RetailFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/o.png")); }
                    else { titlovirow["RetailFlag"] = null; }

                    if (_titloviPod.HD == true)
                    { titlovirow["HDFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/h.png")); }
                    else { titlovirow["HDFlag"] = null; }

                    if (_titloviPod.HearingEmpared == true)
                    { titlovirow["HearingFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/n.png")); }
                    else { titlovirow["HearingFlag"] = null; }

                    if (_titloviPod.DVD == true)
                    { titlovirow["DVDFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/d.png")); }
                    else { titlovirow["DVDFlag"] = null; }

                    if (_titloviPod.Unicode == true)
                    { titlovirow["UnicodeFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/u.png")); }
                    else { titlovirow["UnicodeFlag"] = null; }

                    if (_titloviPod.ExtendedEdition == true)
                    { titlovirow["EEFlag"] = new BitmapImage(new Uri("pack://application:,,,/TitloviDownloader;component/Images/e.png")); }
                    else { titlovirow["EEFlag"] = null; }

                    #endregion Stupci

                    titlovi.Rows.Add(titlovirow);
                }
                catch (Exception ex)
                {
                    // Only the row that fails is left out; the others are still listed.
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                    continue;
                }
            }

            // Sorts newest first and binds the view to the second list, as the other fills do for
            // theirs.
            DataView dv = titlovi.DefaultView;
            dv.Sort = "UploadDate DESC";
            _glavnaForma.lstViewPodnapisi.ItemsSource = dv;

            titlovi.Dispose();
            GC.Collect();
        }

        private static DateTime vrijemeUploada(double unixTimeStamp)
        {
            // Adds the seconds to 1 January 1970 and converts the result to local time. The start
            // value has no time-zone kind, and ToLocalTime treats that as UTC. For 86400 the
            // result is 2 January 1970 00:00 UTC shown in local time, for example 01:00 in a UTC+1
            // zone.
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            result = result.AddSeconds(unixTimeStamp).ToLocalTime();
            return result;
        }

        private static DateTime vrijemeUploada(string uploadDate)
        {
            DateTime dateUpload;
            // Parses exact text such as "3/14/2015 9:05:00 PM" with the invariant culture: one- or
            // two-digit month, day and hour, a 12-hour clock and AM/PM. Unlike the timestamp
            // overload, the result is not converted between time zones.
            string format = "M/d/yyyy h:mm:ss tt";
            dateUpload = DateTime.ParseExact(uploadDate, format, CultureInfo.InvariantCulture);
            return dateUpload;
        }

        /// <summary>
        /// Static and shared by every method that builds headers or the Release label. GetString
        /// looks strings up in the current UI culture and returns null for a missing key.
        /// </summary>
        public static ResourceManager resursi = new ResourceManager("TitloviDownloader.Properties.Resources",
                                                    typeof(App).Assembly);

        #endregion Public

        #region Nested classes

        private class Nested
        {
            /// <summary>
            /// Created during Nested's type initialization, which the runtime performs once even
            /// when several threads reach it at the same time.
            /// </summary>
            internal static readonly clsPopulateDataGrid instance = new clsPopulateDataGrid();

            public Nested()
            {
            }
        }

        #endregion Nested classes

        #endregion Methods
    }
}
