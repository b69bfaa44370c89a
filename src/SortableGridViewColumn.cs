using System.Windows.Controls;

namespace TitloviDownloader
{
    /// <summary>
    /// A result grid column that knows its name in the layout settings (also the resource key of
    /// its header), its position and the row property a header click sorts by.
    /// </summary>
    public class SortableGridViewColumn : GridViewColumn
    {
        public string ColumnName { get; set; }

        public int ColumnIndex { get; set; }

        public string SortPropertyName { get; set; }
    }
}
