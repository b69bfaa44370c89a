using System.Windows;
using System.Windows.Controls;

namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for LicenseScreen.xaml
    /// </summary>
    public partial class LicenseScreen : Window
    {
        Interfaces.IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;
        public LicenseScreen()
        {
            InitializeComponent();
            // Placed at the stored WindowTop and WindowLeft position.
            this.Top = xmlPostavke.WindowTop;
            this.Left = xmlPostavke.WindowLeft;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The main window opens either way. Only a ticked box records the licence as accepted
            // (License No) and saves the settings, so the screen is not shown at the next start.
            if (chkUvjeti.IsChecked == true)
            {
                xmlPostavke.License = "No";
                xmlPostavke.SaveSettings();

                MainWindow main = new MainWindow();
                main.Show();
                this.Close();
            }
            else
            {
                MainWindow main = new MainWindow();
                main.Show();
                this.Close();
            }
        }
    }
}
