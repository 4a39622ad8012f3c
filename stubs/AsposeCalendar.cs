// Stand-in for Aspose.Email.Calendar.Appointment (paid library, not served here): the
// constructor and properties the program uses.
using System;

namespace Aspose.Email.Calendar
{
    public class Appointment
    {
        public Appointment(string location, DateTime startDate, DateTime endDate, MailAddress organizer, MailAddressCollection attendees)
        {
            Location = location;
            StartDate = startDate;
            EndDate = endDate;
            Organizer = organizer;
            Attendees = attendees;
        }

        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public MailAddress Organizer { get; set; }
        public MailAddressCollection Attendees { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
    }
}
