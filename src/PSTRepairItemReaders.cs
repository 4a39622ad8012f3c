/*
 * Reads one PST item's properties through PSTRepairReader and returns them as strings, mail
 * addresses, UTC times and attachments. The base reader loads the item's property dictionary once,
 * in its constructor. Each getter then looks up a key built as id << 16 | property type. Named
 * properties first get their id from pstObj.GetNamedPropertyId. Recipients and attachments come
 * from the item's subnodes, which are read again on each call and filtered by NID type. The
 * compressed RTF body is decompressed here, then turned into HTML by SmartRTFToHTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email;
using PSTRepairWizard.RTFConversion;

namespace PSTRepairWizard
{
    /// <summary>
    /// The properties of one item of PSTRepairMessageItems.EmailItems, keyed by tag, as the reader
    /// read them.
    /// </summary>
    public class PSTRepairItemReader
    {
        /// <summary>
        /// Property-set GUIDs. GetNamedString and the appointment getters pass one of them, with a
        /// lid, to GetNamedPropertyId to find the id that a named property has in this file.
        /// </summary>
        public static readonly Guid PSETID_Appointment = new Guid("00062002-0000-0000-C000-000000000046");
        public static readonly Guid PSETID_Address = new Guid("00062004-0000-0000-C000-000000000046");
        public static readonly Guid PSETID_Common = new Guid("00062008-0000-0000-C000-000000000046");

        /// <summary>
        /// The key holds the property id in its upper 16 bits and the type in its lower 16. For
        /// example, integer property 0x0C15 is stored under 0x0C150003. Values are the raw bytes.
        /// </summary>
        public Dictionary<int, byte[]> Properties;
        protected PSTRepairReader pstObj;
        protected _64Bit_DescriptorItem item;

        public PSTRepairItemReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item)
        {
            this.pstObj = pstObj;
            this.item = item;
            // Loaded only here. Every later getter reads this dictionary, so each reader object
            // reflects the file as it was when the object was built.
            Properties = pstObj.ReadProperties(item.offsetItemIdentifier, item.localDescriptorsOffsetIndex);
        }

        protected string GetString(int id)
        {
            return PSTRepairReader.GetString(Properties, id);
        }

        /// <summary>
        /// The subject without its prefix marker (0x01 and the prefix length).
        /// </summary>
        protected string GetSubject()
        {
            string subject = GetString(0x0037);
            if (subject != null && subject.Length >= 2 && subject[0] == '\u0001')
                subject = subject.Substring(2);
            return subject;
        }

        protected string GetNamedString(Guid propertySet, int lid)
        {
            int id = pstObj.GetNamedPropertyId(propertySet, lid);
            // Id 0 means the named property has no mapping in this file, so null is returned
            // instead of a lookup for id 0.
            return id == 0 ? null : GetString(id);
        }

        /// <summary>
        /// A time property (PT_SYSTIME) as round-trip text in UTC, which Convert.ToDateTime reads;
        /// null when it is missing.
        /// </summary>
        protected string GetTime(int id)
        {
            byte[] data;
            // Id 0 reaches here when an appointment getter's named property is not mapped. The key
            // for id 0x0039 is 0x00390040.
            if (id == 0 || !Properties.TryGetValue(id << 16 | 0x0040, out data))
                return null;
            // The first 8 bytes are a FILETIME. Because the DateTime kind is Utc, the "o" format
            // ends in Z.
            return DateTime.FromFileTimeUtc(BitConverter.ToInt64(data, 0)).ToString("o");
        }

        protected int GetInteger(Dictionary<int, byte[]> properties, int id)
        {
            byte[] data;
            // A missing property yields 0. GetRecipients compares this value with 1, 2 or 3, so a
            // row without 0x0C15 matches no recipient type.
            return properties.TryGetValue(id << 16 | 0x0003, out data) ? BitConverter.ToInt32(data, 0) : 0;
        }

        /// <summary>
        /// The item's subnodes of one NID type (0x05 attachments, 0x12 the recipient table).
        /// </summary>
        protected List<_64Bit_DescriptorItem> GetSubnodes(int nidType)
        {
            List<_64Bit_DescriptorItem> subnodes = new List<_64Bit_DescriptorItem>();
            // The low 5 bits of a subnode identifier are its NID type. For example, 0x8025 & 0x1F
            // = 0x05, so that subnode counts as an attachment.
            foreach (_64Bit_DescriptorItem subnode in pstObj.ReadSubnodes(item.localDescriptorsOffsetIndex).Values)
                if ((subnode.identifier & 0x1F) == nidType)
                    subnodes.Add(subnode);
            return subnodes;
        }
    }

    /// <summary>
    /// Pairs an attachment's bytes with its file name. GetAttachmentData returns the same array
    /// that was passed in, not a copy.
    /// </summary>
    public class PSTRepairEmailAttachments
    {
        private readonly byte[] data;
        private readonly string fileName;

        public PSTRepairEmailAttachments(byte[] data, string fileName)
        {
            this.data = data;
            this.fileName = fileName;
        }

        public byte[] GetAttachmentData()
        {
            return data;
        }

        public string GetAttachmentFileName()
        {
            return fileName;
        }
    }

    public class PSTRepairEmailItemsReader : PSTRepairItemReader
    {
        public PSTRepairEmailItemsReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item) : base(ref pstObj, item)
        {
        }

        /// <summary>
        /// Each of these three calls reads the recipient table subnodes from the file again.
        /// </summary>
        public MailAddressCollection GetTo() { return GetRecipients(1); }
        public MailAddressCollection GetCC() { return GetRecipients(2); }
        public MailAddressCollection GetBCC() { return GetRecipients(3); }

        /// <summary>
        /// The recipients of one type (1 To, 2 CC, 3 BCC) from the recipient table.
        /// </summary>
        private MailAddressCollection GetRecipients(int type)
        {
            MailAddressCollection recipients = new MailAddressCollection();
            foreach (_64Bit_DescriptorItem table in GetSubnodes(0x12))
                foreach (Dictionary<int, byte[]> row in pstObj.ReadTable(table.offsetItemIdentifier, table.localDescriptorsOffsetIndex))
                    if (GetInteger(row, 0x0C15) == type)
                        recipients.Add(new MailAddress(PSTRepairReader.GetString(row, 0x39FE) ?? PSTRepairReader.GetString(row, 0x3003), PSTRepairReader.GetString(row, 0x3001)));
            return recipients;
        }

        public MailAddress GetFrom()
        {
            // The address is the first non-null of tags 0x5D01, 0x0C1F and 0x0065. The display
            // name is 0x0C1A, falling back to 0x0042.
            return new MailAddress(GetString(0x5D01) ?? GetString(0x0C1F) ?? GetString(0x0065), GetString(0x0C1A) ?? GetString(0x0042));
        }

        public string GetEmailSubject()
        {
            return GetSubject();
        }

        public string GetTextBody()
        {
            return GetString(0x1000);
        }

        /// <summary>
        /// The HTML body, kept as text or as bytes in the message's Internet code page.
        /// </summary>
        public string GetHTMLBody()
        {
            byte[] data;
            // The HTML body may be stored as binary or as a string; only the binary form needs
            // decoding.
            if (!Properties.TryGetValue(0x1013 << 16 | PSTRepairReader.PT_BINARY, out data))
                return GetString(0x1013);
            int codePage = GetInteger(Properties, 0x3FDE);
            try
            {
                // The code page comes from integer property 0x3FDE. A missing value reads as 0 and
                // is treated as 65001 (UTF-8).
                return Encoding.GetEncoding(codePage == 0 ? 65001 : codePage).GetString(data);
            }
            catch
            {
                // Reached when GetEncoding or GetString throws, for example on a code page the
                // runtime cannot provide. The bytes are then read as UTF-8.
                return Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>
        /// The compressed RTF body (PR_RTF_COMPRESSED), decompressed and turned into HTML.
        /// </summary>
        public string GetRTFBody()
        {
            byte[] data;
            // Without a compressed RTF property the result is null and no decompression runs.
            if (!Properties.TryGetValue(0x1009 << 16 | PSTRepairReader.PT_BINARY, out data))
                return null;
            return new SmartRTFToHTML(DecompressRTF(data)).htmlBody;
        }

        /// <summary>
        /// [MS-OXRTFCP]: a "MELA" body is stored as it is, an "LZFu" body is LZ77-compressed
        /// against a 4096-byte dictionary that starts with a fixed RTF header.
        /// </summary>
        public static byte[] DecompressRTF(byte[] data)
        {
            // Header layout: bytes 4-7 hold the raw size and bytes 8-11 the type marker. The data
            // starts at byte 16. Bytes 0-3 and 12-15 are not used here.
            int rawSize = BitConverter.ToInt32(data, 4);
            string type = Encoding.ASCII.GetString(data, 8, 4);
            if (type == "MELA")
                return new ArraySegment<byte>(data, 16, Math.Min(rawSize, data.Length - 16)).ToArray();
            if (type != "LZFu")
                throw new InvalidDataException("Unknown compressed RTF type " + type);
            byte[] dictionary = new byte[4096];
            byte[] header = Encoding.ASCII.GetBytes("{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript \\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx");
            // The write position starts right after the prefilled header text. Back-references can
            // therefore point into that text from the first token.
            Array.Copy(header, dictionary, header.Length);
            int write = header.Length;
            // rawSize only sets the initial capacity; the stream grows if the output is longer.
            MemoryStream output = new MemoryStream(rawSize);
            int position = 16;
            while (position < data.Length)
            {
                // Each bit of the control byte, lowest first, marks the next token. A 0 bit is one
                // literal byte and a 1 bit is a 2-byte reference. The inner loop also stops when
                // the input runs out partway through the eight tokens.
                int control = data[position++];
                for (int bit = 0; bit < 8 && position < data.Length; bit++)
                {
                    if ((control & (1 << bit)) == 0)
                    {
                        output.WriteByte(data[position]);
                        dictionary[write] = data[position++];
                        write = (write + 1) % 4096;
                        continue;
                    }
                    // The reference is big-endian: the upper 12 bits are a dictionary offset and
                    // the lower 4 bits are the length minus 2. For example, bytes 0x12 0x34 give
                    // offset 0x123 (291) and length 4 + 2 = 6.
                    int reference = data[position] << 8 | data[position + 1];
                    position += 2;
                    int offset = reference >> 4;
                    // A reference whose offset equals the current write position marks the end of
                    // the stream. The output so far is returned, even when more input follows.
                    if (offset == write)
                        return output.ToArray();
                    // Bytes are copied one at a time, and each is written into the dictionary
                    // before the next is read, so a reference may overlap its own output. With
                    // offset = write - 1 and length 5, the last byte is repeated five times. Both
                    // indices wrap at 4096.
                    for (int counter = 0; counter < (reference & 0xF) + 2; counter++)
                    {
                        byte b = dictionary[(offset + counter) % 4096];
                        output.WriteByte(b);
                        dictionary[write] = b;
                        write = (write + 1) % 4096;
                    }
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// When the message was sent (else delivered), as round-trip text in UTC.
        /// </summary>
        public string GetSentTime()
        {
            // Tag 0x0039 is used first, then 0x0E06. When neither is present the result is null.
            return GetTime(0x0039) ?? GetTime(0x0E06);
        }

        /// <summary>
        /// The attachments that hold data, with their file names.
        /// </summary>
        public List<PSTRepairEmailAttachments> GetAttachments()
        {
            List<PSTRepairEmailAttachments> attachments = new List<PSTRepairEmailAttachments>();
            foreach (_64Bit_DescriptorItem subnode in GetSubnodes(0x05))
            {
                Dictionary<int, byte[]> properties = pstObj.ReadProperties(subnode.offsetItemIdentifier, subnode.localDescriptorsOffsetIndex);
                byte[] data;
                // Only attachments with binary data under 0x3701 are returned; all other
                // attachment subnodes are skipped.
                if (properties.TryGetValue(0x3701 << 16 | PSTRepairReader.PT_BINARY, out data))
                    attachments.Add(new PSTRepairEmailAttachments(data, PSTRepairReader.GetString(properties, 0x3707) ?? PSTRepairReader.GetString(properties, 0x3704) ?? PSTRepairReader.GetString(properties, 0x3001)));
            }
            return attachments;
        }
    }

    public class PSTRepairAppointmentReader : PSTRepairItemReader
    {
        public PSTRepairAppointmentReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item) : base(ref pstObj, item)
        {
        }

        /// <summary>
        /// Each property is computed on every access. The start and end times look up their
        /// named-property ids each time and return null when the id is 0.
        /// </summary>
        public string GetAppointmentSubject { get { return GetSubject(); } }
        public string GetAppointmentNotes { get { return GetString(0x1000); } }
        public string GetAppointmentLocation { get { return GetNamedString(PSETID_Appointment, 0x8208); } }
        public string GetAppointmentStartDate { get { return GetTime(pstObj.GetNamedPropertyId(PSETID_Appointment, 0x820D)); } }
        public string GetAppointmentEndDate { get { return GetTime(pstObj.GetNamedPropertyId(PSETID_Appointment, 0x820E)); } }
    }

    public class PSTRepairContactReader : PSTRepairItemReader
    {
        public PSTRepairContactReader(ref PSTRepairReader pstObj, _64Bit_DescriptorItem item) : base(ref pstObj, item)
        {
        }

        /// <summary>
        /// Each property reads the dictionary on access. The address and email entries go through
        /// GetNamedString, which returns null when the name has no mapping in this file.
        /// </summary>
        public string AssistantName { get { return GetString(0x3A30); } }
        public string AssistantTelephoneNumber { get { return GetString(0x3A2E); } }
        public string Business2TelephoneNumber { get { return GetString(0x3A1B); } }
        public string BusinessAddress { get { return GetNamedString(PSETID_Address, 0x801B); } }
        public string BusinessAddressCountry { get { return GetString(0x3A26); } }
        public string BusinessAddressPostalCode { get { return GetString(0x3A2A); } }
        public string BusinessAddressPostOfficeBox { get { return GetString(0x3A2B); } }
        public string BusinessAddressState { get { return GetString(0x3A28); } }
        public string BusinessAddressStreet { get { return GetString(0x3A29); } }
        public string BusinessFaxNumber { get { return GetString(0x3A24); } }
        public string BusinessHomePage { get { return GetString(0x3A51); } }
        public string BusinessTelephoneNumber { get { return GetString(0x3A08); } }
        public string CallbackTelephoneNumber { get { return GetString(0x3A02); } }
        public string CarTelephoneNumber { get { return GetString(0x3A1E); } }
        public string Children { get { return GetString(0x3A58); } }
        public string Companies { get { return GetNamedString(PSETID_Common, 0x8539); } }
        public string CompanyMainTelephoneNumber { get { return GetString(0x3A57); } }
        public string CompanyName { get { return GetString(0x3A16); } }
        public string Department { get { return GetString(0x3A18); } }
        public string Email1Address { get { return GetNamedString(PSETID_Address, 0x8083); } }
        public string Email2Address { get { return GetNamedString(PSETID_Address, 0x8093); } }
        public string Email3Address { get { return GetNamedString(PSETID_Address, 0x80A3); } }
        public string FirstName { get { return GetString(0x3A06); } }
        public string FullName { get { return GetString(0x3001); } }
        public string Hobby { get { return GetString(0x3A43); } }
        public string Home2TelephoneNumber { get { return GetString(0x3A2F); } }
        public string HomeAddress { get { return GetNamedString(PSETID_Address, 0x801A); } }
        public string HomeAddressCity { get { return GetString(0x3A59); } }
        public string HomeAddressCountry { get { return GetString(0x3A5A); } }
        public string HomeAddressPostalCode { get { return GetString(0x3A5B); } }
        public string HomeAddressPostOfficeBox { get { return GetString(0x3A5E); } }
        public string HomeAddressState { get { return GetString(0x3A5C); } }
        public string HomeAddressStreet { get { return GetString(0x3A5D); } }
        public string HomeFaxNumber { get { return GetString(0x3A25); } }
        public string HomeTelephoneNumber { get { return GetString(0x3A09); } }
        public string ISDNNumber { get { return GetString(0x3A2D); } }
        public string JobTitle { get { return GetString(0x3A17); } }
        public string LastName { get { return GetString(0x3A11); } }
        public string ManagerName { get { return GetString(0x3A4E); } }
        public string MiddleName { get { return GetString(0x3A44); } }
        public string MobileTelephoneNumber { get { return GetString(0x3A1C); } }
        public string NickName { get { return GetString(0x3A4F); } }
        public string OfficeLocation { get { return GetString(0x3A19); } }
        public string OtherAddress { get { return GetNamedString(PSETID_Address, 0x801C); } }
        public string OtherAddressCity { get { return GetString(0x3A5F); } }
        public string OtherAddressCountry { get { return GetString(0x3A60); } }
        public string OtherAddressPostalCode { get { return GetString(0x3A61); } }
        public string OtherAddressPostOfficeBox { get { return GetString(0x3A64); } }
        public string OtherAddressState { get { return GetString(0x3A62); } }
        public string OtherAddressStreet { get { return GetString(0x3A63); } }
        public string OtherTelephoneNumber { get { return GetString(0x3A1F); } }
        public string PagerNumber { get { return GetString(0x3A21); } }
        public string PersonalHomePage { get { return GetString(0x3A50); } }
        public string PrimaryTelephoneNumber { get { return GetString(0x3A1A); } }
        public string Profession { get { return GetString(0x3A46); } }
        public string RadioTelephoneNumber { get { return GetString(0x3A1D); } }
        public string Spouse { get { return GetString(0x3A48); } }
        public string Subject { get { return GetSubject(); } }
        public string TelexNumber { get { return GetString(0x3A2C); } }
        public string TTYTDDTelephoneNumber { get { return GetString(0x3A4B); } }
    }
}
