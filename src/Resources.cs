namespace PSTRepairWizard
{
    /// <summary>
    /// Messages and names the save routines show and use.
    /// </summary>
    public static class Resources
    {
        public const string MergeMBOXProceStop = "The process was stopped before all files were saved.";
        public const string MergeMBOXProceCompl = "The process has completed successfully.";
        public const string msgSavedInMerge = "\nThe output is saved in: ";
        public const string FinalMiniDump = "Some items could not be saved. The log file in the output folder lists them.";
        // The file manager that opens the output folder.
        public const string WINEXPLORER = "explorer.exe";
        // A placeholder: it is no licence key and unlocks nothing.
        public const string SAMPLE_LICENSE_KEY = "SAMPLE-LICENSE-KEY";
        // Chilkat's name of the POSIX ustar tar format.
        public const string UStar = "ustar";
    }
}
