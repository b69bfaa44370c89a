/*
 * Contract for building and filling the result grids. Web and Classic are the two layouts of the
 * titlovi.com grid, chosen by the saved Style. The Podnapisi members serve the second grid.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace TitloviDownloader.Interfaces
{
    /// <summary>
    /// Builds the columns of both result grids and fills them with search results.
    /// </summary>
    interface IclsPopulateDataGrid
    {
        MainWindow GlavnaForma { get; set; }
        GridView DgvRezultati { get; set; }
        GridView DgvResultsPodnapisi { get; set; }

        void populateDataGridWeb();
        void populateDataGridClassic();
        void PopulatePodnapisiGrid();
        void restyleDataGrid(string style);
        void changeColumnHeaders();
        /// <summary>
        /// clsSearch calls these on the UI thread with its shared results and the server's
        /// resultsCount text.
        /// </summary>
        void rezultatiUpitaWeb(Collection<clsSub> _subtitles, string resultNumber);
        void rezultatiUpitaClassic(Collection<clsSub> _subtitles, string resultNumber);
        void RezultatiUpitaPodnapisi(Collection<clsSub> _subtitles, string resultNumber);
    }
}
