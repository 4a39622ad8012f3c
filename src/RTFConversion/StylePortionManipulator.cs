using System;

namespace PSTRepairWizard.RTFConversion
{
    /// <summary>
    /// Finds the style section of an RTF body made from HTML.
    /// </summary>
    public class StylePortionManipulator
    {
        public string _styleString = "";
        public Int32 _styleStart;
        public Int32 _styleEnd;

        public StylePortionManipulator(byte[] _rtf)
        {
            throw new NotImplementedException();
        }
    }
}
