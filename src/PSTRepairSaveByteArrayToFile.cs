using System.Collections.Generic;

namespace PSTRepairWizard
{
    public static class PSTRepairSaveByteArrayToFile
    {
        /// <summary>
        /// The items of a that are not in b, in a's order.
        /// </summary>
        public static List<long> CompareLists(List<long> a, List<long> b)
        {
            HashSet<long> inB = new HashSet<long>(b);
            return a.FindAll(item => !inB.Contains(item));
        }
    }
}
