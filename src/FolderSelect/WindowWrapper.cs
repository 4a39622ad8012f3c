using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
    /// Lets a raw window handle own a dialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
