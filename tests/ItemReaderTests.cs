/*
 * Tests the item readers directly against sample PST files, without the window. Each test opens a
 * sample with PSTRepairReader, fetches descriptors by fixed node ids, wraps them in an email,
 * appointment or contact reader, checks the values, and closes the file. The last two tests cover
 * RTF: decompressing a stored body and turning RTF built from HTML back into HTML through
 * SmartRTFToHTML.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PSTRepairWizard.RTFConversion;
using Xunit;

namespace PSTRepairWizard.Tests
{
    public class ItemReaderTests
    {
        /// <summary>
        /// ReadFile's result is asserted, so a sample that fails to parse stops the test here
        /// rather than later.
        /// </summary>
        private static PSTRepairReader Open(string sample)
        {
            PSTRepairReader reader = new PSTRepairReader();
            Assert.True(reader.ReadFile(TestSupport.Sample(sample)));
            return reader;
        }

        /// <summary>
        /// GetDescriptor reports success through its return value; the test fails at once on a
        /// missing node id.
        /// </summary>
        private static _64Bit_DescriptorItem Item(PSTRepairReader reader, long nid)
        {
            _64Bit_DescriptorItem item;
            Assert.True(reader.GetDescriptor(nid, out item));
            return item;
        }

        [Theory]
        [InlineData("ansi-one-email.pst")]
        [InlineData("unicode-one-email.pst")]
        public void EmailReaderGivesHeaderBodiesAndAttachment(string sample)
        {
            PSTRepairReader reader = Open(sample);
            PSTRepairEmailItemsReader email = new PSTRepairEmailItemsReader(ref reader, Item(reader, 0x200024));

            Assert.Equal("Here is a sample message", email.GetEmailSubject());
            Assert.Equal("Terry Mahaffey", email.GetFrom().DisplayName);
            Assert.Equal("terrymah@microsoft.com", email.GetTo().Single().Address);
            Assert.Contains("my daughter and our puppy", email.GetTextBody());
            Assert.StartsWith("<html", email.GetHTMLBody());
            // Both sides are compared in UTC, so the machine's time zone does not change the
            // result.
            Assert.Equal(new DateTime(2010, 3, 15, 17, 12, 5, DateTimeKind.Utc), Convert.ToDateTime(email.GetSentTime()).ToUniversalTime());
            PSTRepairEmailAttachments attachment = email.GetAttachments().Single();
            Assert.Equal("leah_thumper.jpg", attachment.GetAttachmentFileName());
            Assert.Equal(93142, attachment.GetAttachmentData().Length);
            // A JPEG begins with FF D8, so this checks that the attachment bytes came out intact
            // and not re-encoded.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, attachment.GetAttachmentData().Take(2));
            reader.CloseFile();
        }

        [Fact]
        public void EmailReaderGivesRecipientsByType()
        {
            PSTRepairReader reader = Open("unicode-enron-71-emails.pst");
            PSTRepairEmailItemsReader email = new PSTRepairEmailItemsReader(ref reader, Item(reader, 0x200024));

            Assert.Equal(new[] { "Lorraine.Lindberg@ENRON.com", "Kimberly.Watson@ENRON.com" }, email.GetTo().Select(a => a.Address));
            Assert.Equal("Dennis.Lee@ENRON.com", email.GetCC().Single().Address);
            Assert.Empty(email.GetBCC());
            Assert.True(Convert.ToDateTime(email.GetSentTime()).Year == 2001);
            reader.CloseFile();
        }

        [Fact]
        public void AppointmentAndContactReadersGiveNamedProperties()
        {
            PSTRepairReader reader = Open("unicode-calendar-contacts.pst");
            PSTRepairAppointmentReader appointment = new PSTRepairAppointmentReader(ref reader, Item(reader, 0x2000C4));
            PSTRepairContactReader contact = new PSTRepairContactReader(ref reader, Item(reader, 0x200064));

            // The appointment reader exposes its values as properties, hence no parentheses.
            Assert.Equal("Test appointment", appointment.GetAppointmentSubject);
            Assert.Equal(new DateTime(2016, 8, 2, 15, 0, 0, DateTimeKind.Utc), Convert.ToDateTime(appointment.GetAppointmentStartDate).ToUniversalTime());
            Assert.Equal(new DateTime(2016, 8, 2, 15, 30, 0, DateTimeKind.Utc), Convert.ToDateTime(appointment.GetAppointmentEndDate).ToUniversalTime());
            Assert.Equal("contact name 1", contact.FullName);
            Assert.Equal("contact", contact.FirstName);
            Assert.Equal("contact1@rjohnson.id.au", contact.Email1Address);
            reader.CloseFile();
        }

        [Fact]
        public void CompressedRtfOfASampleComesOutAsHtmlWithItsText()
        {
            PSTRepairReader reader = Open("unicode-calendar-contacts.pst");
            // The appointment's descriptor is read through the email reader so that its raw
            // Properties table and RTF body can be reached.
            PSTRepairEmailItemsReader item = new PSTRepairEmailItemsReader(ref reader, Item(reader, 0x2000C4));

            // The key puts property id 0x1009 in the high 16 bits and type 0x0102 in the low bits,
            // giving 0x10090102.
            byte[] rtf = PSTRepairEmailItemsReader.DecompressRTF(item.Properties[0x1009 << 16 | 0x0102]);
            Assert.Equal(9752, rtf.Length);
            Assert.StartsWith("{\\rtf1", Encoding.ASCII.GetString(rtf));
            string html = item.GetRTFBody();
            // Trailing spaces, line breaks and NULs left by the conversion are trimmed before
            // comparing.
            Assert.Equal("This is a complete test", html.Trim(' ', '\r', '\n', '\0'));
            reader.CloseFile();
        }

        [Fact]
        public void RtfMadeFromHtmlGivesItsHtmlBack()
        {
            string rtf = string.Join("\r\n", "{\\rtf1\\ansi\\ansicpg1252\\fromhtml1 \\deff0{\\fonttbl", "{\\f0\\fswiss\\fcharset0 Arial;}}",
                "{\\*\\htmltag19 <html>}", "{\\*\\htmltag34 <head>}", "{\\*\\htmltag241 <style>}", "{\\*\\htmltag241 p \\{color:red;\\}}",
                "{\\*\\htmltag249 </style>}", "{\\*\\htmltag41 </head>}", "{\\*\\htmltag50 <body>}",
                "{\\*\\htmltag64 <!--[if gte mso 9]><xml>office</xml><![endif]-->}",
                "{\\*\\htmltag64 <p>}\\htmlrtf {\\htmlrtf0 Hello world", "{\\*\\htmltag72 </p>}\\htmlrtf }\\htmlrtf0",
                "{\\*\\htmltag58 </body>}", "{\\*\\htmltag27 </html>}}");

            // Runs of whitespace collapse to single spaces, so the comparison ignores how the RTF
            // lines broke.
            string html = Regex.Replace(new SmartRTFToHTML(Encoding.ASCII.GetBytes(rtf)).htmlBody, @"\s+", " ").Trim();

            // The tag groups come back in order, the escaped braces in the style become literal
            // braces, and the conditional comment group is dropped.
            Assert.Equal("<html> <head> <style> p {color:red;} </style> </head> <body> <p> Hello world </p> </body> </html>", html);
        }
    }
}
