// Stand-in for Aspose.Email's message types (MailMessage, Attachment, MailAddress,
// MailAddressCollection): a paid library that is not served here. Only the members the
// program calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Email
{
    public class MailAddress
    {
        public MailAddress(string address) : this(address, null) { }

        public MailAddress(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        public string Address { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayName) ? Address : DisplayName + " <" + Address + ">";
        }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        public override string ToString()
        {
            return string.Join("; ", this);
        }
    }

    public class Attachment
    {
        /// <summary>Reads the file now, so the file may be deleted once it is attached.</summary>
        public Attachment(string fileName)
        {
            Name = Path.GetFileName(fileName);
            ContentStream = new MemoryStream(File.ReadAllBytes(fileName));
        }

        public string Name { get; set; }
        public Stream ContentStream { get; private set; }
    }

    public class MailMessage
    {
        public MailAddress From { get; set; }
        public MailAddressCollection To { get; set; } = new MailAddressCollection();
        public MailAddressCollection CC { get; set; } = new MailAddressCollection();
        public MailAddressCollection Bcc { get; set; } = new MailAddressCollection();
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HtmlBody { get; set; }
        public DateTime Date { get; set; }
        public List<Attachment> Attachments { get; } = new List<Attachment>();
    }
}
