/*
 * Lets the user pick a folder. On Windows major version 6 and later it drives the wrapped
 * OpenFileDialog's native dialog through reflection with the pick-folders option set; elsewhere it
 * falls back to FolderBrowserDialog. The property setters substitute defaults for missing values.
 * Both display paths leave the choice in the wrapped dialog, so FileName reads it from one place.
 */
using System;
using System.Windows.Forms;

namespace FolderSelect
{
    // Wraps System.Windows.Forms.OpenFileDialog to make it present
    // a vista-style dialog.
    public class FolderSelectDialog
    {
        // Wrapped dialog
        private System.Windows.Forms.OpenFileDialog _ofd = null;

        // Default instance constructor
        public FolderSelectDialog()
        {
            _ofd = new System.Windows.Forms.OpenFileDialog();
            _ofd.Filter = "Folders|\n";
            _ofd.AddExtension = false;
            // CheckFileExists is off so a chosen folder name is not rejected for not being an
            // existing file.
            _ofd.CheckFileExists = false;
            _ofd.DereferenceLinks = true;
            _ofd.Multiselect = false;
        }

        // Property wrappers to OpenFileDialog
        public string FileName
        {
            get { return _ofd.FileName; }
        }

        public string InitialDirectory
        {
            get { return _ofd.InitialDirectory; }
            // A null or empty value becomes the process's current directory.
            set { _ofd.InitialDirectory = value == null || value.Length == 0 ? Environment.CurrentDirectory : value; }
        }

        public string Title
        {
            get { return _ofd.Title; }
            set { _ofd.Title = value == null ? "Select a folder" : value; }
        }

        // Show the dialog
        public bool ShowDialog()
        {
            return ShowDialog(IntPtr.Zero);
        }
        public bool ShowDialog(IntPtr hWndOwner)
        {
            UInt32 dwFlags;
            bool result = false;
            // Windows major version 6 and above gets the modern IFileDialog. Older systems and
            // other platforms (Mono reports its kernel's version) use FolderBrowserDialog.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
            {
                Reflector r = new Reflector("System.Windows.Forms");
                UInt32 cookie = 0;
                Type typeIFileDialog = r.GetType("FileDialogNative.IFileDialog");
                // Builds the native dialog through non-public members of the wrapped dialog, takes
                // the options that dialog reports, and ORs in FOS_PICKFOLDERS so the dialog
                // selects folders instead of files.
                object dialog = r.Call(_ofd, "CreateVistaDialog");
                r.Call(_ofd, "OnBeforeVistaDialog", dialog);
                dwFlags = (uint)r.CallAs(typeof(System.Windows.Forms.FileDialog), _ofd, "GetOptions");
                dwFlags |= (uint)r.GetEnum("FileDialogNative.FOS", "FOS_PICKFOLDERS");
                r.CallAs(typeIFileDialog, dialog, "SetOptions", dwFlags);
                object pfde = r.New("FileDialog.VistaDialogEvents", _ofd);
                // Advise's cookie is an out argument that reflection writes back into the
                // parameters array, so it is read from there afterwards for Unadvise.
                object[] parameters = new object[] { pfde, cookie };
                r.CallAs2(typeIFileDialog, dialog, "Advise", parameters);
                cookie = (uint)parameters[1];
                try
                {
                    int hresult = (int)r.CallAs(typeIFileDialog, dialog, "Show", hWndOwner);
                    // Show returns an HRESULT, and only zero (S_OK) counts as a selection, so
                    // cancelling yields false.
                    result = 0 == hresult;
                }
                finally
                {
                    // Unadvise runs even if Show throws, and KeepAlive keeps the event sink
                    // reachable until it has been detached.
                    r.CallAs(typeIFileDialog, dialog, "Unadvise", cookie);
                    GC.KeepAlive(pfde);
                }
            }
            else
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                fbd.Description = Title;
                fbd.SelectedPath = InitialDirectory;
                fbd.ShowNewFolderButton = false;
                // Show the FolderBrowserDialog.
                result = fbd.ShowDialog(new WindowWrapper(hWndOwner)) == DialogResult.OK;
                // Copying the path into the wrapped dialog makes FileName report the choice on
                // this path too.
                if (result)
                    _ofd.FileName = fbd.SelectedPath;
            }
            return result;
        }
    }
}
