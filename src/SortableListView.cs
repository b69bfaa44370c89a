using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TitloviDownloader
{
    /// <summary>
    /// A list whose rows are sorted by a click on a SortableGridViewColumn's header, by the
    /// column's SortPropertyName; a second click on the same header sorts the other way round.
    /// </summary>
    public class SortableListView : ListView
    {
        private SortableGridViewColumn _zadnjiStupac;
        private ListSortDirection _smjer;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(Header_Click));
        }

        private void Header_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            SortableGridViewColumn stupac = header == null ? null : header.Column as SortableGridViewColumn;

            // Headers of the hidden columns and the empty space after the last one don't sort.
            if (stupac == null || ItemsSource == null)
            {
                return;
            }

            if (stupac == _zadnjiStupac && _smjer == ListSortDirection.Ascending)
            {
                _smjer = ListSortDirection.Descending;
            }
            else
            {
                _smjer = ListSortDirection.Ascending;
            }
            _zadnjiStupac = stupac;

            ICollectionView pogled = CollectionViewSource.GetDefaultView(ItemsSource);
            pogled.SortDescriptions.Clear();
            pogled.SortDescriptions.Add(new SortDescription(stupac.SortPropertyName, _smjer));
        }
    }
}
