// Stand-in for the AdornedControl library that MainWindow and winRssFeed use, outside code that no
// package registry serves. The control shows its content and, while IsAdornerVisible is true,
// AdornerContent over it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AdornedControl
{
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty AdornerContentProperty =
            DependencyProperty.Register("AdornerContent", typeof(object), typeof(AdornedControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The content and the adorner share one grid cell, the adorner on top, shown while
        /// IsAdornerVisible is true.
        /// </summary>
        public AdornedControl()
        {
            FrameworkElementFactory celija = new FrameworkElementFactory(typeof(Grid));
            celija.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            FrameworkElementFactory adorner = new FrameworkElementFactory(typeof(ContentPresenter));
            adorner.SetBinding(ContentPresenter.ContentProperty, new Binding("AdornerContent") { RelativeSource = RelativeSource.TemplatedParent });
            adorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsAdornerVisible") { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            celija.AppendChild(adorner);

            Template = new ControlTemplate(typeof(AdornedControl)) { VisualTree = celija };
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        public object AdornerContent
        {
            get { return GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }
    }
}
