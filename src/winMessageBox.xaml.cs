/*
 * Shows a modal message dialog and returns the user's choice. Each Show overload fills its missing
 * arguments with an empty string, OK buttons or the Default image, then calls the five-argument
 * Show. That method builds a fresh window and binds a clsMessageBoxNacinPrikaza to it as
 * DataContext. It blocks on ShowDialog and then reads back Result.
 */
using System;
using System.Windows;

namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for winMessageBox.xaml
    /// </summary>
    public partial class winMessageBox : Window
    {
        /// <summary>
        /// Being thread-static, each UI thread holds its own latest dialog, and every Show call
        /// overwrites it.
        /// </summary>
        [ThreadStatic()]
        private static winMessageBox _messageBox;

        public winMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read by Show once ShowDialog returns, so it must be assigned before the window closes.
        /// </summary>
        public clsMessageBoxResult Result { get; set; }

        public static clsMessageBoxResult Show(string poruka)
        {
            return Show(string.Empty, poruka, string.Empty, clsMessageBoxButtons.OK, clsMessageBoxImage.Default);
        }

        public static clsMessageBoxResult Show(string title, string message)
        {
            return Show(title, message, string.Empty, clsMessageBoxButtons.OK, clsMessageBoxImage.Default);
        }

        public static clsMessageBoxResult Show(string title, string message, string details)
        {
            return Show(title, message, details, clsMessageBoxButtons.OK, clsMessageBoxImage.Default);
        }

        public static clsMessageBoxResult Show(string title, string message, clsMessageBoxButtons buttonOption)
        {
            return Show(title, message, string.Empty, buttonOption, clsMessageBoxImage.Default);
        }

        public static clsMessageBoxResult Show(string title, string message, string details, clsMessageBoxButtons buttonOption)
        {
            return Show(title, message, details, buttonOption, clsMessageBoxImage.Default);
        }

        public static clsMessageBoxResult Show(string title, string message, clsMessageBoxImage image)
        {
            return Show(title, message, string.Empty, clsMessageBoxButtons.OK, image);
        }

        public static clsMessageBoxResult Show(string title, string message, string details, clsMessageBoxImage image)
        {
            return Show(title, message, details, clsMessageBoxButtons.OK, image);
        }

        public static clsMessageBoxResult Show(string title, string message, clsMessageBoxButtons buttonOption, clsMessageBoxImage image)
        {
            return Show(title, message, string.Empty, buttonOption, image);
        }


        /// <summary>
        /// The display object gets the window itself, so it can reach the dialog. ShowDialog blocks
        /// until the window closes, and only then is Result returned.
        /// </summary>
        public static clsMessageBoxResult Show(string title, string message, string details, clsMessageBoxButtons buttonOption, clsMessageBoxImage image)
        {
            _messageBox = new winMessageBox();

            var messageBoxNacinPrikaza = new clsMessageBoxNacinPrikaza(_messageBox, title, message, details, buttonOption, image);
            _messageBox.DataContext = messageBoxNacinPrikaza;

            _messageBox.ShowDialog();

            return _messageBox.Result;
        }

        /// <summary>
        /// Runs after the native window handle exists, which icon removal relies on.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
    }
}
