using System;
using System.Text;

namespace PSTRepairWizard.RTFConversion
{
    /// <summary>
    /// Finds the style section of an RTF body made from HTML: the groups from the one holding
    /// "&lt;style" to the one holding "&lt;/style&gt;". _styleStart is the first group's opening
    /// brace, _styleEnd the last group's closing brace, and _styleString the section as CSS. The
    /// RTF escapes its braces (\{ and \}); they stand in as § and ¦ while the RTF syntax is
    /// removed. With no style section, _styleString stays empty.
    /// </summary>
    public class StylePortionManipulator
    {
        public string _styleString = "";
        public Int32 _styleStart;
        public Int32 _styleEnd;

        public StylePortionManipulator(byte[] _rtf)
        {
            string rtf = Encoding.GetEncoding("ISO-8859-1").GetString(_rtf);
            string lower = rtf.ToLower();
            int open = lower.IndexOf("<style");
            int close = open == -1 ? -1 : lower.IndexOf("</style>", open);
            if (close == -1)
                return;
            _styleStart = rtf.LastIndexOf('{', open);
            _styleEnd = rtf.IndexOf('}', close);
            if (_styleStart == -1 || _styleEnd == -1)
                return;
            string portion = rtf.Substring(_styleStart, _styleEnd - _styleStart + 1).Replace("\\{", "§").Replace("\\}", "¦");
            _styleString = new HTMLManipulator(portion.ToCharArray())._ReturnStylePortion().Replace("§", "{").Replace("¦", "}");
        }
    }
}
