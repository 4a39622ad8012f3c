/*
 * Converts an RTF byte array to an HTML string held in htmlBody, doing all the work in the
 * constructor. It finds where a font table header starts and blanks the RTF syntax from there to
 * the end with HTMLManipulator. When StylePortionManipulator reports a style section, the text
 * before and after it is converted separately and the style string goes back between them
 * unchanged. The result then loses its first link span. Any exception is shown through
 * Constants.ShowExceptionMessage, and htmlBody keeps whatever it last held, which is empty if
 * nothing was assigned.
 */
using System;
using System.Collections.Generic;

namespace PSTRepairWizard.RTFConversion
{
    public class SmartRTFToHTML
    {
        byte[] localByte;
        public string htmlBody = "";

        public SmartRTFToHTML(byte[] _rtf)
        {
            try
            {
                localByte = _rtf;
                StylePortionManipulator stylePortion = new StylePortionManipulator(_rtf);
                // ISO-8859-1 maps each byte to one character, so match positions in the decoded
                // string are also byte offsets into localByte. The more specific header pattern is
                // tried first.
                List<int> findCorrectFContent = ConstantFunctions._PatternMatch(System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(_rtf), PSTRepairResources._FONTTBFHEADERPATTERN);
                char[] lhs = null;
                char[] rhs = null;
                if (findCorrectFContent.Count > 0)
                {
                    if (string.IsNullOrEmpty(stylePortion._styleString) == true)
                    {
                        Int32 index = findCorrectFContent[0];
                        htmlBody = _ConvertToBodyHTML(_CopyArraySection(index));
                        htmlBody = _RemoveLink(htmlBody);

                    }
                    else
                    {
                        Int32 index = findCorrectFContent[0];
                        // The left part runs from the header to the style start; the right part
                        // starts just after the style end, and _styleString replaces everything
                        // between.
                        lhs = _CopyArraySection(index, stylePortion._styleStart);
                        rhs = _CopyArraySection(stylePortion._styleEnd + 1);

                        string htmBodyTag = _ConvertToBodyHTML(lhs);
                        string bodyHTMLTag = _ConvertToBodyHTML(rhs);
                        htmlBody = htmBodyTag + stylePortion._styleString + bodyHTMLTag;
                        htmlBody = _RemoveLink(htmlBody);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(stylePortion._styleString) == true)
                    {

                        // Falls back to the common header pattern; if that is not found either,
                        // htmlBody stays empty.
                        findCorrectFContent = ConstantFunctions._PatternMatch(System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(_rtf), PSTRepairResources._FONTTABLECOMMONHEADERPATTERN);

                        if (findCorrectFContent.Count > 0)
                        {
                            lhs = _CopyArraySection(findCorrectFContent[0]);

                            htmlBody = _ConvertToBodyHTML(lhs);
                            htmlBody = _ConvertToBodyHTML(lhs);
                            htmlBody = _RemoveLink(htmlBody);
                        }

                    }
                    else
                    {
                        findCorrectFContent = ConstantFunctions._PatternMatch(System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(_rtf), PSTRepairResources._FONTTABLECOMMONHEADERPATTERN);

                        if (findCorrectFContent.Count > 0)
                        {
                            Int32 index = findCorrectFContent[0];
                            lhs = _CopyArraySection(index, stylePortion._styleStart);
                            rhs = _CopyArraySection(stylePortion._styleEnd + 1);

                            string htmBodyTag = _ConvertToBodyHTML(lhs);
                            string bodyHTMLTag = _ConvertToBodyHTML(rhs);
                            htmlBody = htmBodyTag + stylePortion._styleString + bodyHTMLTag;
                            htmlBody = _RemoveLink(htmlBody);
                        }
                    }
                }
            }

            catch (Exception error)
            {
                Constants.ShowExceptionMessage(error);
            }



        }

        /// <summary>
        /// Copies the bytes between the two indices into a new char array, one char per byte. The
        /// length is the distance between the indices, and the copy always starts at startIndex.
        /// Equal indices leave destArray null, so Array.Copy throws and the constructor's catch
        /// reports it.
        /// </summary>
        private char[] _CopyArraySection(Int32 startIndex, Int32 endIndex)
        {
            char[] destArray = null;

            if (startIndex < endIndex)
            {
                destArray = new char[endIndex - startIndex];
            }
            else if (startIndex > endIndex)
            {
                destArray = new char[startIndex - endIndex];
            }

            Array.Copy(localByte, startIndex, destArray, 0, destArray.Length);
            return destArray;
        }

        /// <summary>
        /// Copies from startIndex to the end of localByte; a startIndex equal to the length gives
        /// an empty array.
        /// </summary>
        private char[] _CopyArraySection(Int32 startIndex)
        {
            char[] destArray = new char[localByte.Length - startIndex];
            Array.Copy(localByte, startIndex, destArray, 0, destArray.Length);
            return destArray;
        }

        /// <summary>
        /// Each call builds a new HTMLManipulator over the given array, which it blanks in place.
        /// </summary>
        private string _ConvertToBodyHTML(char[] rtf)
        {
            HTMLManipulator manipulator = new HTMLManipulator(rtf);
            return _RemoveUnwantedString(manipulator._ReturnHTML());
        }

        /// <summary>
        /// Removes every '§' and '¦' left after the RTF syntax is blanked.
        /// </summary>
        private string _RemoveUnwantedString(string inputString)
        {
            inputString = inputString.Replace("§", "");
            inputString = inputString.Replace("¦", "");
            return inputString;
        }

        /// <summary>
        /// Only the first span is removed, from the first begin match through the first end match
        /// plus 9 characters. For example, begin 10 and end 40 remove 39 characters, indices 10 to
        /// 48. A match at index 0 is not found. If the count is negative or runs past the end,
        /// Remove throws into the constructor's catch.
        /// </summary>
        private string _RemoveLink(string htmlBody)
        {
            List<Int32> beginLinkPattern = ConstantFunctions._PatternMatch(htmlBody, PSTRepairResources._BeginLink);
            List<Int32> endLinkPattern = ConstantFunctions._PatternMatch(htmlBody, PSTRepairResources._EndLink);

            if (beginLinkPattern.Count > 0 && endLinkPattern.Count >0)
            {
                htmlBody = htmlBody.Remove(beginLinkPattern[0], endLinkPattern[0] - beginLinkPattern[0] + 9);
            }

            return htmlBody;
        }

        }

}
