using System.Windows.Forms;

namespace PSTRepairWizard
{
    /// <summary>
    /// A message box that stays above every other window, shown on the main window's thread.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            MainWindow owner = MainWindow._MainWindowForm;
            if (owner != null && owner.InvokeRequired)
                return (DialogResult)owner.Invoke(new System.Func<DialogResult>(() => Show(text, caption)));

            using (Form topMost = new Form())
            {
                topMost.TopMost = true;
                return MessageBox.Show(topMost, text, caption);
            }
        }
    }
}
