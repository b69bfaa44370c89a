// Stand-in for the WPF Toolkit's AutoCompleteBox (System.Windows.Controls.Input.Toolkit), which no
// package registry serves. A text box that, while text is typed, offers in a drop-down the entries
// of ItemsSource that begin with it; a click on one takes it into the box.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class AutoCompleteBox : TextBox
    {
        private readonly ListBox _prijedlozi = new ListBox();
        private readonly Popup _popup = new Popup();

        public AutoCompleteBox()
        {
            _popup.PlacementTarget = this;
            _popup.StaysOpen = false;
            _popup.Child = _prijedlozi;
            _prijedlozi.PreviewMouseLeftButtonUp += Prijedlozi_MouseLeftButtonUp;
        }

        /// <summary>
        /// The entries offered; each is shown and matched by its text.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            string[] podudarni = new string[0];
            if (ItemsSource != null && Text.Length > 0)
            {
                podudarni = ItemsSource.Cast<object>().Select(item => item.ToString())
                    .Where(item => item.StartsWith(Text, StringComparison.CurrentCultureIgnoreCase) && item != Text)
                    .ToArray();
            }
            _prijedlozi.ItemsSource = podudarni;
            _popup.MinWidth = ActualWidth;
            _popup.IsOpen = podudarni.Length > 0 && IsKeyboardFocusWithin;
        }

        private void Prijedlozi_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_prijedlozi.SelectedItem != null)
            {
                Text = (string)_prijedlozi.SelectedItem;
                CaretIndex = Text.Length;
                _popup.IsOpen = false;
                Focus();
            }
        }
    }
}
