/*
 * Finds the start positions of a pattern in a lowercased copy of a string, for the RTF-to-HTML
 * code.
 */
using System;
using System.Collections.Generic;

namespace PSTRepairWizard.RTFConversion
{
    public class ConstantFunctions
    {
        /// <summary>
        /// Only the input is lowercased, so the pattern must already be lowercase. A match at
        /// position 0 is not recorded. Each search resumes 8 characters after the last hit, so "ab"
        /// in "xxabxxxxxxxxab" gives 2, then a search from 10 gives 12.
        /// </summary>
        public static List<Int32> _PatternMatch(string inputString, string patternString)
        {
            List<Int32> indexList = new List<int>();
            Int32 index = 0;
            inputString = inputString.ToLower();
            index = inputString.IndexOf(patternString, 0);

            if (index > 0)
            {
                indexList.Add(index);
            }
          
            while (index != -1 && index + 8 < inputString.Length)
            {
                index = inputString.IndexOf(patternString, index + 8);

                if (index > 0)
                {
                    indexList.Add(index);
                }
            }

            return indexList;

        }
                 
    }

}
