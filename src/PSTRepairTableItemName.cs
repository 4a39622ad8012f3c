/*
 * Turns a raw property value into a string, choosing the text decoding by value-type codes copied
 * from PSTRepairReader when the class is first used.
 */
using System;
using System.Text;

namespace PSTRepairWizard
{
    public class PSTRepairTableItemName
    {
        static PSTRepairTableItemName()
        {
            _string8Type = PSTRepairReader.PT_STRING8;
            _binaryType = PSTRepairReader.PT_BINARY;
            _unicodeType = PSTRepairReader.PT_UNICODE;
        }

        #region METHODS
        private static string _RemoveMissingMessageFlag(string value1)
        {
            value1 = value1.Replace(PSTRepairResources._MESSAGEFLAGMISSING, "");
            return value1;
        }

        /// <summary>
        /// Null or empty input gives null. The Unicode type decodes as UTF-16 little-endian. The
        /// binary and 8-bit string types decode as ASCII and then lose every occurrence of
        /// PSTRepairResources._MESSAGEFLAGMISSING. Any other type is ASCII-decoded without that
        /// step. ASCII decoding turns bytes above 127 into '?'.
        /// </summary>
        public static string GetTableItemName(byte[] array, int valueType)
        {
            string str = null;
            if (array == null)
            {
                return str;
            }
            if (array.Length == 0)
            {
                return str;
            }
            if (valueType == _unicodeType)
            {
                str = Encoding.Unicode.GetString(array);
            }
            else if (valueType == _binaryType || valueType == _string8Type)
            {
                string value1 = Encoding.ASCII.GetString(array);
                str = PSTRepairTableItemName._RemoveMissingMessageFlag(value1);
            }
            else
            {
                str = Encoding.ASCII.GetString(array);
            }
            return str;
        }
        #endregion

        #region PROPERTIES/FIELDS
        private static int _string8Type;
        private static int _binaryType;
        private static int _unicodeType;
        #endregion
    }
}
