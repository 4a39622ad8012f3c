using System;
using System.Collections.Generic;

namespace PSTRepairWizard
{
    public class PSTRepairLostItemsFinder
    {
        public List<long> emailsIdentifiers = new List<long>();
        public List<long> appointmentIdentifiers = new List<long>();
        public List<long> contactsIdentifiers = new List<long>();
        public List<long> tasksIdentifiers = new List<long>();

        public void PSTTableItemCounting(PSTRepairReader pstObj) { throw new NotImplementedException(); }
    }
}
