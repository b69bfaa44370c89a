/*
 * Adds a FixedWidth dependency property to a grid view column. Changing FixedWidth re-coerces
 * Width, and Width's coercion callback replaces the requested width only when FixedWidth is zero.
 */
namespace TitloviDownloader
{
    using System.Windows;
    using System.Windows.Controls;

    public class FixedWidthColumn : GridViewColumn
    {
        static FixedWidthColumn()
        {
            FixedWidthProperty = DependencyProperty.Register(
                "FixedWidth", typeof(double), typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(
                     double.NaN,  new PropertyChangedCallback(OnFixedWidthChanged)));

            WidthProperty.OverrideMetadata(
                   typeof(FixedWidthColumn), new FrameworkPropertyMetadata(null,
                   new CoerceValueCallback(OnCoerceWidth)));
        }

        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (null != column)
            {
                // Only an exact zero pins the width, and the default NaN never equals zero.
                // FixedWidth 0 forces Width to 0, while FixedWidth 120 lets a dragged width of 80
                // stay 80.
                if (column.FixedWidth == 0)
                {
                    return column.FixedWidth;
                }
            }
            return baseValue;
        }

        public static readonly DependencyProperty FixedWidthProperty;
        public double FixedWidth
        {
            get
            {
                return (double)GetValue(FixedWidthProperty);
            }
            set
            {
                SetValue(FixedWidthProperty, value);
            }
        }

        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (null != column)
            {
                // Width's coercion otherwise runs only when Width itself is set, so re-coercing
                // here applies a new FixedWidth at once.
                column.CoerceValue(WidthProperty);
            }
        }
    }
}
