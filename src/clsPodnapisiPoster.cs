/*
 * Loads a movie poster into the main window's image control, from a URL built from a base address
 * and the selected id. GetPoster skips repeated or empty ids, remembers the new id and runs the
 * load on the window's UI thread through its Dispatcher, because the image control belongs to that
 * thread. A MainWindow must be set before GetPoster is called. A failed load shows the error text
 * and falls back to a local placeholder image.
 */
#region using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using System.Windows.Forms;

using TitloviDownloader;

#endregion

namespace TitloviDownloader
{
    internal class clsPodnapisiPoster
    {
        private delegate void GetMoviePoster(string id);

        MainWindow _glavnaForma;
        
        BitmapImage _posterImage;
        string _posterUrl = clsInfo.PodnapisiPosterUrl;

        string _odabraniId = String.Empty;

        

        public BitmapImage PosterImage
        {
            get 
            {
                return _posterImage;
            }
        }

        public MainWindow MainWindow
        {
            get 
            {
                return _glavnaForma;
            }
            set 
            {
                // Assigns only while no window is held, so once one is set, later assignments are
                // ignored.
                if (MainWindow == null)
                    _glavnaForma = value;
            }
        }


        private clsPodnapisiPoster()
        {
        }

        private class Nested
        {
            internal static readonly clsPodnapisiPoster instance = new clsPodnapisiPoster();
        }

        public static clsPodnapisiPoster Instanca
        {
            get
            {
                return Nested.instance;
            }
        }

        public void GetPoster(object movieID)
        {
            string id = (string)movieID;
            // The id is remembered before loading, so after a failed load the same id is not tried
            // again until a different id comes in between.
            if (!_odabraniId.Equals(id) && !String.IsNullOrEmpty(id))
            {
                _odabraniId = id;
                try
                {
                    // Invoke blocks the calling thread until the UI thread has run loadImage.
                    _glavnaForma.Dispatcher.Invoke(
                        new GetMoviePoster(loadImage), id);
                }
                catch (Exception)
                {                    
                    throw;
                }
            }           
        }

        private void loadImage(String movieId)
        {
                try
                {
                    _glavnaForma.myImage.Source = null;
                    String path = _posterUrl + movieId + ".jpg";
                    _posterImage = new BitmapImage();
                    _posterImage.CacheOption = BitmapCacheOption.OnLoad;
                    _posterImage.BeginInit();
                    _posterImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    _posterImage.UriSource = new Uri(path);
                    _posterImage.EndInit();
                    _glavnaForma.myImage.Source = _posterImage;
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.ToString());
                    _glavnaForma.myImage.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Slike\NoImage.jpg"));
                }
        }
    }
}
