namespace PSTRepairWizard
{
    /// <summary>
    /// Text patterns of the PST reader and of the RTF to HTML conversion. The RTF patterns are
    /// lower case, because the search lowers only the text it searches.
    /// </summary>
    public static class PSTRepairResources
    {
        // Left over after an 8-bit string's terminator; removed from names.
        public const string _MESSAGEFLAGMISSING = "\0";
        // Where the HTML of an RTF body made from HTML begins.
        public const string _FONTTBFHEADERPATTERN = "{\\*\\htmltag";
        // Where the text of any other RTF body begins: its first paragraph.
        public const string _FONTTABLECOMMONHEADERPATTERN = "\\pard";
        // A conditional comment (Office's VML and XML blocks) in the HTML; the end marker is the
        // 9 characters the removal takes in.
        public const string _BeginLink = "<!--[if";
        public const string _EndLink = "endif]-->";
    }
}
