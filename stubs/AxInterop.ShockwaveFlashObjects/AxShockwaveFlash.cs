// Stand-in for the Flash player ActiveX interop (AxInterop.ShockwaveFlashObjects), which is a
// renderer and is not rebuilt here. It is a plain Windows Forms label that shows the address of
// the movie it was given, so winVideoViewer runs through all its steps.
using System.Drawing;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : Label
    {
        public AxShockwaveFlash()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            ForeColor = Color.White;
            BackColor = Color.Black;
        }

        /// <summary>
        /// The address of the movie to play; the stand-in shows it as its text.
        /// </summary>
        public string Movie
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The ActiveX control starts its initialisation here; the stand-in has nothing to set up.
        /// </summary>
        public void BeginInit()
        {
        }
    }
}
