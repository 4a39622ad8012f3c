using System;
using System.Text;

namespace PSTRepairWizard
{
    public class PSTRepairTableItemName
    {
        static PSTRepairTableItemName()
        {
            _tableItemTypeA = 30;
            _tableItemTypeB = 258;
            _tableItemTypeC = 31; 
        }

        #region METHODS
        /// <summary>
        /// Removes every occurrence of the marker and returns the rest unchanged.
        /// </summary>
        private static string _AddMissingMessageFlag(string value1)
        {
            value1 = value1.Replace(PSTRepairResources._MESSAGEFLAGMISSING, "");
            return value1;
        }

        /// <summary>
        /// Returns null for a null or empty array. Type 31 is decoded as UTF-16. Types 30 and 258
        /// are decoded as ASCII with every missing-flag marker removed. Any other type is plain
        /// ASCII.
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
            if (valueType == _tableItemTypeC)
            {
                str = Encoding.Unicode.GetString(array);
            }
            else if (valueType == _tableItemTypeB || valueType == _tableItemTypeA)
            {
                string value1 = Encoding.ASCII.GetString(array);
                str = PSTRepairTableItemName._AddMissingMessageFlag(value1);
            }
            else
            {
                str = Encoding.ASCII.GetString(array);
            }
            return str;
        }
        #endregion

        #region PROPERTIES/FIELDS
        private static int _tableItemTypeA;
        private static int _tableItemTypeB;
        private static int _tableItemTypeC;
        #endregion
    }
}
