// Stand-in for Aspose.Email.Mapi (MapiMessage, MapiContact and their option types): a paid
// library that is not served here. Only the members the program calls.
using System;
using System.IO;
using System.Text;
using MsgKit;
using MsgKit.Enums;
using OpenMcdf;

namespace Aspose.Email.Mapi
{
    [Flags]
    public enum MapiMessageFlags
    {
        /// <summary>
        /// Only the read flag of Aspose's many message flags is defined here.
        /// </summary>
        MsgFlagRead = 0x0001
    }

    public class MapiConversionOptions
    {
        /// <summary>
        /// Gives options with no settings, and FromMailMessage ignores them, unlike Aspose, where
        /// this choice makes the saved message use Unicode strings.
        /// </summary>
        public static MapiConversionOptions UnicodeFormat
        {
            get { return new MapiConversionOptions(); }
        }
    }

    /// <summary>
    /// Writes real .msg files through MsgKit; a loaded message keeps the file's bytes.
    /// </summary>
    public class MapiMessage
    {
        private MailMessage message;
        private byte[] data;
        public MapiMessageFlags Flags { get; private set; }

        /// <summary>
        /// Only keeps the MailMessage and converts it in Save, so later changes to it still reach
        /// the file, unlike Aspose, which converts at this call.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            return new MapiMessage { message = message };
        }

        public static MapiMessage Load(string fileName)
        {
            return new MapiMessage { data = File.ReadAllBytes(fileName) };
        }

        public void SetMessageFlags(MapiMessageFlags flags)
        {
            Flags = flags;
        }

        public void Save(string fileName)
        {
            using (FileStream file = File.Create(fileName))
                Save(file);
        }

        public void Save(Stream stream)
        {
            // A loaded message is written back byte for byte, so flags set on it are not saved,
            // unlike Aspose, which parses the file and saves its properties.
            if (data != null)
            {
                stream.Write(data, 0, data.Length);
                return;
            }
            MailAddress from = message.From ?? new MailAddress("");
            using (MsgKit.Email email = new MsgKit.Email(new Sender(from.Address ?? "", from.DisplayName ?? ""), message.Subject ?? ""))
            {
                foreach (MailAddress address in message.To)
                    email.Recipients.AddTo(address.Address ?? "", address.DisplayName ?? "");
                foreach (MailAddress address in message.CC)
                    email.Recipients.AddCc(address.Address ?? "", address.DisplayName ?? "");
                foreach (MailAddress address in message.Bcc)
                    email.Recipients.AddBcc(address.Address ?? "", address.DisplayName ?? "");
                email.BodyText = message.Body;
                email.BodyHtml = message.HtmlBody;
                if (message.Date != default(DateTime))
                    email.SentOn = message.Date;
                foreach (Attachment attachment in message.Attachments)
                    email.Attachments.Add(attachment.ContentStream, attachment.Name);
                MemoryStream msg = new MemoryStream();
                email.Save(msg);
                if (Flags != 0)
                    AddMessageFlags(msg);
                msg.WriteTo(stream);
            }
        }

        /// <summary>
        /// MsgKit writes its own message flags (PR_MESSAGE_FLAGS, 0x0E070003); the flags set here
        /// are added to them in the .msg's top-level property stream (a 32-byte header, then
        /// 16-byte entries: tag, flags, value).
        /// </summary>
        private void AddMessageFlags(MemoryStream msg)
        {
            using (RootStorage root = RootStorage.Open(msg, StorageModeFlags.LeaveOpen))
            using (CfbStream properties = root.OpenStream("__properties_version1.0"))
            {
                MemoryStream copy = new MemoryStream();
                properties.CopyTo(copy);
                byte[] data = copy.ToArray();
                for (int offset = 32; offset + 16 <= data.Length; offset += 16)
                {
                    if (BitConverter.ToUInt32(data, offset) != 0x0E070003)
                        continue;
                    properties.Position = offset + 8;
                    properties.Write(BitConverter.GetBytes(BitConverter.ToInt32(data, offset + 8) | (int)Flags), 0, 4);
                }
            }
        }
    }

    public class MapiContact
    {
        public string Subject { get; set; }
        public string[] Companies { get; set; }
        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();
        public MapiContactPersonalInfoPropertySet PersonalInfo { get; } = new MapiContactPersonalInfoPropertySet();
        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet();

        /// <summary>
        /// The contact as a vCard 3.0 text, the fields that have a value.
        /// </summary>
        internal string ToVCard()
        {
            // Aspose's MapiContact has no such method and writes vCards through Save; this one
            // writes only the fields below, so other properties set on the contact, such as
            // Assistant, Hobbies or Children, never reach the card.
            StringBuilder card = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
            Action<string, string> line = (name, value) => { if (!string.IsNullOrEmpty(value)) card.Append(name + ":" + value.Replace("\r\n", "\\n") + "\r\n"); };
            line("FN", NameInfo.DisplayName ?? Subject);
            line("N", NameInfo.Surname + ";" + NameInfo.GivenName + ";" + NameInfo.MiddleName + ";;");
            line("NICKNAME", NameInfo.Nickname);
            line("ORG", ProfessionalInfo.CompanyName + ";" + ProfessionalInfo.DepartmentName);
            line("TITLE", ProfessionalInfo.Title);
            foreach (string email in new[] { ElectronicAddresses.Email1, ElectronicAddresses.Email2, ElectronicAddresses.Email3 })
                line("EMAIL;TYPE=INTERNET", email);
            line("TEL;TYPE=WORK", Telephones.BusinessTelephoneNumber);
            line("TEL;TYPE=HOME", Telephones.HomeTelephoneNumber);
            line("TEL;TYPE=CELL", Telephones.MobileTelephoneNumber);
            line("TEL;TYPE=WORK,FAX", ElectronicAddresses.BusinessFax.FaxNumber);
            line("TEL;TYPE=HOME,FAX", ElectronicAddresses.HomeFax);
            foreach (var address in new[] { Tuple.Create("WORK", PhysicalAddresses.WorkAddress), Tuple.Create("HOME", PhysicalAddresses.HomeAddress), Tuple.Create("OTHER", PhysicalAddresses.OtherAddress) })
                if (!string.IsNullOrEmpty(address.Item2.Street + address.Item2.City + address.Item2.Country))
                    line("ADR;TYPE=" + address.Item1, address.Item2.PostOfficeBox + ";;" + address.Item2.Street + ";" + address.Item2.City + ";" + address.Item2.StateOrProvince + ";" + address.Item2.PostalCode + ";" + address.Item2.Country);
            line("URL", PersonalInfo.PersonalHomePage ?? PersonalInfo.BusinessHomePage);
            return card.Append("END:VCARD\r\n").ToString();
        }
    }

    public class MapiContactNamePropertySet
    {
        public string GivenName { get; set; }
        public string DisplayName { get; set; }
        public string Surname { get; set; }
        public string MiddleName { get; set; }
        public string Nickname { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string Assistant { get; set; }
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string Title { get; set; }
        public string ManagerName { get; set; }
        public string OfficeLocation { get; set; }
        public string Profession { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string BusinessHomePage { get; set; }
        public string PersonalHomePage { get; set; }
        public string Hobbies { get; set; }
        public string SpouseName { get; set; }
        public string[] Children { get; set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string AssistantTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string IsdnNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string TtyTddPhoneNumber { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string FaxNumber { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Email3 { get; set; }
        public string HomeFax { get; set; }
        public MapiContactElectronicAddress BusinessFax { get; } = new MapiContactElectronicAddress();
    }

    public class MapiContactPhysicalAddress
    {
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string PostOfficeBox { get; set; }
        public string StateOrProvince { get; set; }
        public string Street { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress HomeAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress OtherAddress { get; } = new MapiContactPhysicalAddress();
    }
}
