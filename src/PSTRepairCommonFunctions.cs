namespace PSTRepairWizard
{
    /// <summary>
    /// Path parts and messages of the PST save.
    /// </summary>
    public static class PSTRepairCommonFunctions
    {
        public const string FOLDER_SEPERATOR = "\\";
        public const string FOLDER_EXTENSION = ".pst";
        public const string UNDERSCORE = "_";
        // Shown when the save was stopped.
        public const string MsgFolderCreated = "The save was stopped. The items saved so far are in the PST file(s).";
        // Shown when the save ran to its end.
        public const string mboxFolderCreated = "The PST file(s) have been saved successfully.";
        // Shown after the first message when some items failed.
        public const string MsgRepairCompleteOpennedFolder = "Some items could not be saved. The log file beside the output lists them.";
    }
}
