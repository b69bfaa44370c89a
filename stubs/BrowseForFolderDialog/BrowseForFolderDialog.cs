// Stand-in for the BrowseForFolderDialog that Settings uses, outside code that no package registry
// serves. It hands the work on to Windows Forms' FolderBrowserDialog.
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace TitloviDownloader
{
    public class BrowseForFolderDialog
    {
        public string Title { get; set; }

        public string InitialExpandedFolder { get; set; }

        /// <summary>
        /// FolderBrowserDialog has no way to rename its OK button, so the text is only kept.
        /// </summary>
        public string OKButtonText { get; set; }

        public string SelectedFolder { get; private set; }

        /// <summary>
        /// Shows the dialog over the owner; true when a folder was chosen.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = InitialExpandedFolder;

                NativeWindow vlasnik = new NativeWindow();
                vlasnik.AssignHandle(new WindowInteropHelper(owner).Handle);
                DialogResult rezultat = dialog.ShowDialog(vlasnik);
                vlasnik.ReleaseHandle();

                if (rezultat != DialogResult.OK)
                {
                    return false;
                }
                SelectedFolder = dialog.SelectedPath;
                return true;
            }
        }
    }
}
