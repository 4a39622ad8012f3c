using System;

namespace PSTRepairWizard
{
    public static class Constants
    {
        /// <summary>
        /// Shows the error in the main window's status box, so a long save goes on without a
        /// dialog for every item.
        /// </summary>
        public static void ShowExceptionMessage(Exception exception)
        {
            if (MainWindow._MainWindowForm != null)
                MainWindow._MainWindowForm.DisplayStatus("Error: " + exception.Message + "\r\n");
        }
    }
}
