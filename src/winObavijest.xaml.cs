/*
 * Code-behind for a WPF window that loads its XAML layout and hides itself when the OK button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for winObavijest.xaml
    /// </summary>
    public partial class winObavijest : Window
    {
        public winObavijest()
        {
            InitializeComponent();
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps the window object alive so it can be shown again; after Close, WPF
            // refuses to show it.
            this.Hide();
        }
    }
}
