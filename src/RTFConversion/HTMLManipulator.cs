/*
 * Strips RTF syntax from a character array in place, leaving the embedded HTML and text.
 * Characters to drop are overwritten with '~' as a scan walks the array, and GetText removes every
 * '~' at the end, so a tilde already in the input disappears too. The helper methods advance the
 * shared cursor currentIndex as well as the scan loop, so the loops re-check bounds after calling
 * them. The array passed in is the one changed, so a second scan works on already blanked text.
 */
using System;

namespace PSTRepairWizard.RTFConversion
{
    public class HTMLManipulator
    {
        char[] localRTF;
        int currentIndex = 0;

        public HTMLManipulator(char[] _rtf)
        {
            localRTF = _rtf;
        }

        private string GetText()
        {
            string text = new string(localRTF);
            text = text.Replace("~~~~~~~~", "");
            return text.Replace("~", "");
        }

        /// <summary>
        /// When "HYPERLINK" starts at currentIndex, it blanks the keyword and everything through
        /// the second double quote after it, or to the end of the array. currentIndex is left just
        /// past the last character blanked.
        /// </summary>
        private void RemoveHTMLKeyword()
        {
            if (currentIndex + 8 < localRTF.Length && localRTF[currentIndex] == 'H' && localRTF[currentIndex + 1] == 'Y' && localRTF[currentIndex + 2] == 'P' && localRTF[currentIndex + 3] == 'E' && localRTF[currentIndex + 4] == 'R' && localRTF[currentIndex + 5] == 'L' && localRTF[currentIndex + 6] == 'I' && localRTF[currentIndex + 7] == 'N' && localRTF[currentIndex + 8] == 'K')
            {
                localRTF[currentIndex] = '~';
                localRTF[currentIndex + 1] = '~';
                localRTF[currentIndex + 2] = '~';
                localRTF[currentIndex + 3] = '~';
                localRTF[currentIndex + 4] = '~';
                localRTF[currentIndex + 5] = '~';
                localRTF[currentIndex + 6] = '~';
                localRTF[currentIndex + 7] = '~';
                localRTF[currentIndex + 8] = '~';
                int countDoubleQuotes = 0;

                // Starts again at the keyword's first letter, already blanked, and blanks through
                // the second double quote. For example, 'HYPERLINK "x" more' keeps only " more".
                while (countDoubleQuotes < 2 && currentIndex < localRTF.Length)
                {
                    if (localRTF[currentIndex] == '"')
                    {
                        countDoubleQuotes++;
                    }
                    localRTF[currentIndex++] = '~';
                }
            }

        }

        /// <summary>
        /// Braces and backslash are treated as RTF syntax. Everything else passes through as
        /// content.
        /// </summary>
        private bool IsHTMLChar()
        {
            return localRTF[currentIndex] != '{' && localRTF[currentIndex] != '}' && localRTF[currentIndex] != '\\';
        }

        /// <summary>
        /// Blanks an RTF group brace. A backslash before a brace escapes it: the backslash is blanked
        /// and the brace is stepped onto, so it stays as text. Any other backslash gets false and goes
        /// to RemoveTagName. Reading past the end returns false.
        /// </summary>
        private bool RemoveNonHTMLBracket()
        {
            try
            {
                if (!(localRTF[currentIndex + 1] == '{' || localRTF[currentIndex + 1] == '}'))
                {
                    if (!(localRTF[currentIndex] == '{' || localRTF[currentIndex] == '}'))
                        return false;
                    localRTF[currentIndex] = '~';
                    return true;
                }
                else
                {
                    bool escaped = localRTF[currentIndex] == '\\';
                    localRTF[currentIndex] = '~';
                    // Stepping onto the brace lets the caller's increment move past it, so it is
                    // never treated as syntax.
                    if (escaped)
                        currentIndex++;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Called on a brace or backslash that RemoveNonHTMLBracket declined. Blanks forward until
        /// a space, '&lt;', '/' or the end, and stops on that character without blanking it. Each
        /// step first lets RemoveHTMLKeyword blank a HYPERLINK field. For example, "\par text"
        /// becomes "~~~~ text" and GetText leaves " text", while "\htmltag&lt;p&gt;" keeps its
        /// "&lt;p&gt;".
        /// </summary>
        private void RemoveTagName()
        {
            try
            {
                if (currentIndex < localRTF.Length)
                {
                    while (localRTF[currentIndex] != ' ')
                    {
                        if (localRTF[currentIndex] != '<' && localRTF[currentIndex] != '/')
                        {
                            RemoveHTMLKeyword();
                            localRTF[currentIndex] = '~';
                            currentIndex++;
                            if (!(currentIndex < localRTF.Length))
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }
                    localRTF[currentIndex - 1] = '~';
                }
            }

            catch (Exception error)
            {
                // The error is shown and the caller's scan goes on from wherever currentIndex
                // stands.
                Constants.ShowExceptionMessage(error);
            }

        }

        /// <summary>
        /// At each position it first blanks any HYPERLINK field and re-checks the bound, because
        /// that call can run to the end. A brace or backslash then goes to RemoveNonHTMLBracket,
        /// and to RemoveTagName when that returns false. The closing increment steps over the
        /// character a helper stopped on, so a space or '&lt;' after a control word is kept.
        /// </summary>
        public string _ReturnHTML()
        {
            currentIndex = 0;
            while (currentIndex < localRTF.Length)
            {
                RemoveHTMLKeyword();
                if (currentIndex < localRTF.Length && IsHTMLChar() == false)
                {
                    if (RemoveNonHTMLBracket() == false)
                    {
                        RemoveTagName();
                    }
                }
                currentIndex++;
            }
            return GetText();
        }

        /// <summary>
        /// Same scan as _ReturnHTML without the top-level HYPERLINK pass; RemoveTagName can still
        /// blank such a field when it meets one inside a run it is removing.
        /// </summary>
        public string _ReturnStylePortion()
        {
            currentIndex = 0;
            while (currentIndex < localRTF.Length)
            {
                if (IsHTMLChar() == false)
                {
                    if (RemoveNonHTMLBracket() == false)
                    {
                        RemoveTagName();
                    }
                }
                currentIndex++;
            }
            return GetText();
        }

    }
}
