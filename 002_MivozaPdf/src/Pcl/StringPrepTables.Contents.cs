using System.Collections.Generic;
using System.Globalization;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Fills the stringprep tables (RFC 3454) that SaslPrep applies to AES-256 passwords
    /// (SASLprep, RFC 4013). The short tables are listed here; the unassigned code points (A.1) and
    /// the left-to-right characters (D.2) are derived from the runtime's Unicode data. Only the
    /// Basic Multilingual Plane is covered, as the checks work on UTF-16 chars.
    /// </summary>
    partial class StringPrepTables
    {
        static StringPrepTables()
        {
            // A.1: unassigned code points.
            syncObjectAvailable = Ranges(c => CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.OtherNotAssigned);

            // B.1: commonly mapped to nothing.
            outputLength = Chars(new[] { '\u00AD', '\u034F', '\u1806', '\u180B', '\u180C', '\u180D', '\u200B', '\u200C', '\u200D', '\u2060', '\uFEFF' }, '\uFE00', '\uFE0F');

            // C.1.2: non-ASCII space characters, mapped to a space.
            idHandle = Chars(new[] { '\u00A0', '\u1680', '\u202F', '\u205F', '\u3000' }, '\u2000', '\u200B');

            // C.2.1: ASCII control characters.
            versionInstance = new[] { new[] { '\u0000', '\u001F' }, new[] { '\u007F' } };

            // C.2.2: non-ASCII control characters.
            colorSet = new[]
            {
                new[] { '\u0080', '\u009F' }, new[] { '\u06DD' }, new[] { '\u070F' }, new[] { '\u180E' }, new[] { '\u200C' },
                new[] { '\u200D' }, new[] { '\u2028' }, new[] { '\u2029' }, new[] { '\u2060', '\u2063' }, new[] { '\u206A', '\u206F' },
                new[] { '\uFEFF' }, new[] { '\uFFF9', '\uFFFC' }
            };

            // C.3: private use.
            childName = new[] { new[] { '\uE000', '\uF8FF' } };

            // C.4: non-character code points.
            previousOptions = new[] { new[] { '\uFDD0', '\uFDEF' }, new[] { '\uFFFE', '\uFFFF' } };

            // C.5: surrogate codes.
            parentSession = new[] { new[] { '\uD800', '\uDFFF' } };

            // C.6: inappropriate for plain text.
            valuesSet = new[] { new[] { '\uFFF9', '\uFFFD' } };

            // C.7: inappropriate for canonical representation.
            logInitialized = new[] { new[] { '\u2FF0', '\u2FFB' } };

            // C.8: change display properties or deprecated.
            parentMessage = new[]
            {
                new[] { '\u0340' }, new[] { '\u0341' }, new[] { '\u200E' }, new[] { '\u200F' }, new[] { '\u202A', '\u202E' },
                new[] { '\u206A', '\u206F' }
            };

            // D.1: characters with bidirectional property R or AL.
            nextNode = new[]
            {
                new[] { '\u05BE' }, new[] { '\u05C0' }, new[] { '\u05C3' }, new[] { '\u05D0', '\u05EA' }, new[] { '\u05F0', '\u05F4' },
                new[] { '\u061B' }, new[] { '\u061F' }, new[] { '\u0621', '\u063A' }, new[] { '\u0640', '\u064A' }, new[] { '\u066D', '\u066F' },
                new[] { '\u0671', '\u06D5' }, new[] { '\u06DD' }, new[] { '\u06E5', '\u06E6' }, new[] { '\u06FA', '\u06FE' },
                new[] { '\u0700', '\u070D' }, new[] { '\u0710' }, new[] { '\u0712', '\u072C' }, new[] { '\u0780', '\u07A5' }, new[] { '\u07B1' },
                new[] { '\u200F' }, new[] { '\uFB1D' }, new[] { '\uFB1F', '\uFB28' }, new[] { '\uFB2A', '\uFB36' }, new[] { '\uFB38', '\uFB3C' },
                new[] { '\uFB3E' }, new[] { '\uFB40', '\uFB41' }, new[] { '\uFB43', '\uFB44' }, new[] { '\uFB46', '\uFBB1' },
                new[] { '\uFBD3', '\uFD3D' }, new[] { '\uFD50', '\uFD8F' }, new[] { '\uFD92', '\uFDC7' }, new[] { '\uFDF0', '\uFDFC' },
                new[] { '\uFE70', '\uFE74' }, new[] { '\uFE76', '\uFEFC' }
            };

            // D.2: characters with bidirectional property L: letters and spacing marks outside D.1.
            char[][] rightToLeft = nextNode;
            cancelSet = Ranges(c =>
            {
                UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
                bool letter = category == UnicodeCategory.UppercaseLetter || category == UnicodeCategory.LowercaseLetter ||
                    category == UnicodeCategory.TitlecaseLetter || category == UnicodeCategory.ModifierLetter ||
                    category == UnicodeCategory.OtherLetter || category == UnicodeCategory.SpacingCombiningMark;
                return letter && !InRanges(c, rightToLeft);
            });
        }

        private static char[] Chars(char[] singles, char first, char last)
        {
            List<char> chars = new List<char>(singles);
            for (int c = first; c <= last; c++)
            {
                chars.Add((char)c);
            }
            return chars.ToArray();
        }

        private static bool InRanges(char c, char[][] ranges)
        {
            foreach (char[] range in ranges)
            {
                if (range.Length == 1 ? c == range[0] : c >= range[0] && c <= range[1])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The runs of BMP chars that match, as [first, last] pairs.
        /// </summary>
        private static char[][] Ranges(System.Func<char, bool> match)
        {
            List<char[]> ranges = new List<char[]>();
            int start = -1;
            for (int c = 0; c <= 0x10000; c++)
            {
                bool matches = c < 0x10000 && match((char)c);
                if (matches && start < 0)
                {
                    start = c;
                }
                else if (!matches && start >= 0)
                {
                    ranges.Add(new[] { (char)start, (char)(c - 1) });
                    start = -1;
                }
            }
            return ranges.ToArray();
        }
    }
}
