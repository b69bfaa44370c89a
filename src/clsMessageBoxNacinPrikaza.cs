/*
 * Enums and view model behind winMessageBox. The box binds to a clsMessageBoxNacinPrikaza, which
 * exposes text, an optional details area, a system icon and a single button. The button's command
 * writes a clsMessageBoxResult into the window and closes it.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TitloviDownloader
{
    public enum clsMessageBoxButtons
    {
        OK,
        /// <summary>
        /// The member's name is also the button's caption, through ButtonText.
        /// </summary>
        Close
    }

    public enum clsMessageBoxImage
    {
        Default,
        Information,
        Error,
        Alert
    }

    /// <summary>
    /// None is what Show returns when the box was closed without its button.
    /// </summary>
    public enum clsMessageBoxResult
    {
        /// <summary>
        /// Zatvori never sets None, so None remains only when the window is closed some other way.
        /// </summary>
        None,
        OK,
        Close
    }

    /// <summary>
    /// What a winMessageBox shows, bound as its DataContext: the title, the message, the details
    /// (hidden when there are none), the image and the button, which sets the box's Result and
    /// closes it.
    /// </summary>
    public class clsMessageBoxNacinPrikaza
    {
        private readonly winMessageBox _prozor;
        private readonly clsMessageBoxButtons _gumb;
        private readonly clsMessageBoxImage _slika;

        public clsMessageBoxNacinPrikaza(winMessageBox prozor, string title, string message, string details, clsMessageBoxButtons buttons, clsMessageBoxImage image)
        {
            _prozor = prozor;
            _gumb = buttons;
            _slika = image;
            Title = title;
            Message = message;
            Details = details;
            // The command keeps this object so that Execute can reach the private Zatvori.
            ButtonCommand = new NaredbaGumba(this);
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string Details { get; private set; }

        public Visibility DetailsVisibility
        {
            // Null or empty details collapse the area; clsDownload passes exception text, so its
            // error boxes show it.
            get { return string.IsNullOrEmpty(Details) ? Visibility.Collapsed : Visibility.Visible; }
        }

        public string ButtonText
        {
            // Enum ToString gives the member name, so the caption is "OK" or "Close" and is not
            // translated.
            get { return _gumb.ToString(); }
        }

        public ICommand ButtonCommand { get; private set; }

        /// <summary>
        /// The system's own icon for the kind of message; Default shows none.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                switch (_slika)
                {
                    case clsMessageBoxImage.Information:
                        return Ikona(SystemIcons.Information);
                    case clsMessageBoxImage.Error:
                        return Ikona(SystemIcons.Error);
                    case clsMessageBoxImage.Alert:
                        // Alert has no system icon of its own and uses the warning icon.
                        return Ikona(SystemIcons.Warning);
                    default:
                        return null;
                }
            }
        }

        private static ImageSource Ikona(Icon ikona)
        {
            // Int32Rect.Empty copies the whole icon at its own size into a WPF bitmap. A new
            // bitmap is made on each read of Image.
            return Imaging.CreateBitmapSourceFromHIcon(ikona.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void Zatvori()
        {
            // The result mirrors the button: OK gives OK, and Close gives Close.
            _prozor.Result = _gumb == clsMessageBoxButtons.OK ? clsMessageBoxResult.OK : clsMessageBoxResult.Close;
            _prozor.Close();
        }

        private class NaredbaGumba : ICommand
        {
            private readonly clsMessageBoxNacinPrikaza _nacinPrikaza;

            public NaredbaGumba(clsMessageBoxNacinPrikaza nacinPrikaza)
            {
                _nacinPrikaza = nacinPrikaza;
            }

            public event EventHandler CanExecuteChanged
            {
                // CanExecute always returns true, so there is never a change to report; handlers
                // are not stored.
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _nacinPrikaza.Zatvori();
            }
        }
    }
}
