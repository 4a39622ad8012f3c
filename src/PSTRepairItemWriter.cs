using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace PSTRepairWizard
{
    /// <summary>
    /// What the saves in other formats share: file names, the email header block, the body as
    /// text, PDF pages and the property listing.
    /// </summary>
    public static class PSTRepairItemWriter
    {
        /// <summary>
        /// A free path in the folder for a file named after the name (characters a file name
        /// can't hold replaced), with a counter where the name is taken.
        /// </summary>
        public static string UniqueFileName(string folder, string name, string extension)
        {
            name = Regex.Replace(name ?? "", "[\\\\/:*?\"<>|\\x00-\\x1F]", "_").Trim().TrimEnd('.');
            if (name.Length > 100)
                name = name.Substring(0, 100);
            if (name.Length == 0)
                name = "No subject";
            string path = folder + "\\" + name + extension;
            for (int counter = 1; File.Exists(path) || Directory.Exists(path); counter++)
                path = folder + "\\" + name + "_" + counter + extension;
            return path;
        }

        public static List<string> GetHeader(PSTRepairEmailItemsReader email)
        {
            return new List<string>
            {
                "From: " + email.GetFrom(),
                "To: " + email.GetTo(),
                "Cc: " + email.GetCC(),
                "Date: " + email.GetSentTime(),
                "Subject: " + email.GetEmailSubject()
            };
        }

        /// <summary>
        /// The text body, else the HTML (or RTF) body without its tags.
        /// </summary>
        public static string GetBodyText(PSTRepairEmailItemsReader email)
        {
            string text = email.GetTextBody();
            if (!string.IsNullOrEmpty(text))
                return text;
            string html = email.GetHTMLBody() ?? email.GetRTFBody() ?? "";
            html = Regex.Replace(html, "<(style|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
        }

        public static IEnumerable<string> GetLines(string text)
        {
            return (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        /// <summary>
        /// The lines on A4 pages, long lines wrapped at word ends where the text, measured in
        /// the font that draws it, reaches the right margin; a word longer than a line is
        /// broken at the margin.
        /// </summary>
        public static void WritePdf(string path, IEnumerable<string> lines)
        {
            PdfDocument document = new PdfDocument();
            XFont font = new XFont("Arial", 10, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
            PdfPage page = document.AddPage();
            XGraphics graphics = XGraphics.FromPdfPage(page);
            double width = page.Width.Point - 100;
            Func<string, bool> fits = text => graphics.MeasureString(text, font).Width <= width;
            double y = 50;
            foreach (string line in lines.SelectMany(l => Wrap(l.Replace('\t', ' '), fits)))
            {
                if (y > page.Height.Point - 50)
                {
                    graphics.Dispose();
                    page = document.AddPage();
                    graphics = XGraphics.FromPdfPage(page);
                    y = 50;
                }
                graphics.DrawString(line, font, XBrushes.Black, 50, y);
                y += 14;
            }
            graphics.Dispose();
            document.Save(path);
        }

        private static IEnumerable<string> Wrap(string line, Func<string, bool> fits)
        {
            string current = "";
            foreach (Match word in Regex.Matches(line, "\\s*\\S+"))
            {
                string next = current + word.Value;
                if (current.Length > 0 && !fits(next) && fits(word.Value.TrimStart()))
                {
                    yield return current;
                    next = word.Value.TrimStart();
                }
                while (!fits(next))
                {
                    int length = 1;
                    while (fits(next.Substring(0, length + 1)))
                        length++;
                    yield return next.Substring(0, length);
                    next = next.Substring(length);
                }
                current = next;
            }
            yield return current;
        }

        /// <summary>
        /// One line a property: 0xTAG (type): value.
        /// </summary>
        public static IEnumerable<string> GetPropertyLines(Dictionary<int, byte[]> properties)
        {
            foreach (KeyValuePair<int, byte[]> property in properties.OrderBy(p => (uint)p.Key))
            {
                int type = property.Key & 0xFFFF;
                byte[] data = property.Value;
                string value;
                switch (type)
                {
                    case 0x1F: value = Encoding.Unicode.GetString(data).TrimEnd('\0'); break;
                    case 0x1E: value = Encoding.Default.GetString(data).TrimEnd('\0'); break;
                    case 0x02: value = BitConverter.ToInt16(data, 0).ToString(); break;
                    case 0x03: value = BitConverter.ToInt32(data, 0).ToString(); break;
                    case 0x0B: value = (data[0] != 0).ToString(); break;
                    case 0x14: value = BitConverter.ToInt64(data, 0).ToString(); break;
                    case 0x40: value = DateTime.FromFileTimeUtc(BitConverter.ToInt64(data, 0)).ToString("o"); break;
                    default: value = BitConverter.ToString(data).Replace("-", ""); break;
                }
                yield return string.Format("0x{0:X8} (0x{1:X4}): {2}", property.Key, type, value.Replace("\r", "\\r").Replace("\n", "\\n"));
            }
        }
    }
}
