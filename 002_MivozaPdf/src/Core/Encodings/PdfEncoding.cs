using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Represents a font encoding: the map between character codes and text. The base class is a
    /// single-byte encoding driven by a 256-entry table; codes can be remapped one by one, as a
    /// /Differences array does.
    /// </summary>
    public class PdfEncoding
    {
        private string name;
        private char[] table;
        private Dictionary<int, string> differences;
        private Dictionary<char, byte> reverse;

        /// <summary>
        /// Creates an encoding named name (a PDF name with its slash) over a 256-entry table, where
        /// '\0' marks an unused code other than 0. A null table makes an encoding with no
        /// single-byte map.
        /// </summary>
        internal PdfEncoding(string name, char[] table)
        {
            this.name = name;
            this.table = table;
            if (table != null)
            {
                reverse = new Dictionary<char, byte>();
                for (int code = 255; code >= 0; code--)
                {
                    if (table[code] != '\0' || code == 0)
                    {
                        // Walking down keeps the lowest code for a character that several codes share.
                        reverse[table[code]] = (byte)code;
                    }
                }
            }
        }

        /// <summary>
        /// The encoding's PDF name, such as /WinAnsiEncoding.
        /// </summary>
        internal string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Encodes text into bytes, one per character; a character with no code becomes '?'.
        /// </summary>
        internal virtual byte[] Encode(string text)
        {
            byte[] result = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                byte code;
                result[i] = reverse != null && reverse.TryGetValue(text[i], out code) ? code : (byte)'?';
            }

            return result;
        }

        /// <summary>
        /// Decodes length bytes from offset into text.
        /// </summary>
        internal virtual string Decode(byte[] data, int offset, int length)
        {
            if (differences == null && table != null)
            {
                char[] chars = new char[length];
                for (int i = 0; i < length; i++)
                {
                    chars[i] = table[data[offset + i]];
                }

                return new string(chars);
            }

            var builder = new System.Text.StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                char[] chars = GetChars(data[offset + i]);
                if (chars != null)
                {
                    builder.Append(chars);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Tells whether every character of text has a code in this encoding.
        /// </summary>
        internal virtual bool CanEncode(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (reverse == null || !reverse.ContainsKey(text[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the text of one code, or null when the code is not mapped.
        /// </summary>
        internal virtual char[] GetChars(int code)
        {
            string text;
            if (differences != null && differences.TryGetValue(code, out text))
            {
                return text.ToCharArray();
            }

            if (table != null && code >= 0 && code < 256)
            {
                return new char[] { table[code] };
            }

            return null;
        }

        /// <summary>
        /// Maps code to text, replacing the table's entry.
        /// </summary>
        internal virtual void SetDifference(int code, string text)
        {
            if (differences == null)
            {
                differences = new Dictionary<int, string>();
            }

            differences[code] = text;
            if (reverse != null && text.Length == 1 && code >= 0 && code < 256)
            {
                reverse[text[0]] = (byte)code;
            }
        }

        /// <summary>
        /// Returns the encoding a font's /Encoding entry names: a name, or a dictionary with a base
        /// encoding and a /Differences array. A missing entry gives WinAnsi.
        /// </summary>
        internal static PdfEncoding FromCosObject(PdfCosObject encodingObject)
        {
            PdfCosName encodingName = encodingObject as PdfCosName;
            if (encodingName != null)
            {
                return FromName(encodingName.Value);
            }

            PdfCosDictionary encodingDictionary = encodingObject as PdfCosDictionary;
            if (encodingDictionary == null)
            {
                return PdfWinAnsiEncoding.Instance;
            }

            PdfEncoding encoding = Create(encodingDictionary.GetString("/BaseEncoding", ""));
            PdfCosArray differences = encodingDictionary.GetArray("/Differences", null);
            if (differences != null)
            {
                // A number sets the next code; each name after it takes that code and the ones after.
                int code = 0;
                for (int i = 0; i < differences.Length; i++)
                {
                    PdfCosName glyphName = differences[i] as PdfCosName;
                    PdfCosNumber number = differences[i] as PdfCosNumber;
                    if (number != null)
                    {
                        code = (int)number.Value;
                    }
                    else if (glyphName != null)
                    {
                        string glyph = glyphName.Value.Substring(1);
                        char unicode;
                        int value;
                        if (PdfAdobeGlyphList.Glyphs.TryGetValue(glyph, out unicode))
                        {
                            encoding.SetDifference(code, unicode.ToString());
                        }
                        else if (glyph.StartsWith("uni") && glyph.Length == 7 &&
                            int.TryParse(glyph.Substring(3), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                        {
                            encoding.SetDifference(code, ((char)value).ToString());
                        }
                        code++;
                    }
                }
            }

            return encoding;
        }

        /// <summary>
        /// Returns the shared encoding for a name; an unknown or empty name gives WinAnsi.
        /// </summary>
        internal static PdfEncoding FromName(string name)
        {
            switch (name)
            {
                case "/MacRomanEncoding":
                    return PdfMacRomanEncoding.Instance;
                case "/PDFDocEncoding":
                case "/PdfDocEncoding":
                    return PdfPdfDocEncoding.Instance;
                case "/Identity-H":
                case "/Identity-V":
                    return PdfIdentityHEncoding.Instance;
                default:
                    return PdfWinAnsiEncoding.Instance;
            }
        }

        /// <summary>
        /// Tells whether text needs Unicode (UTF-16) because WinAnsi cannot hold all of it.
        /// </summary>
        internal static bool RequiresUnicode(string text)
        {
            return !PdfWinAnsiEncoding.Instance.CanEncode(text);
        }

        /// <summary>
        /// A new, changeable instance of a named single-byte encoding.
        /// </summary>
        private static PdfEncoding Create(string name)
        {
            switch (name)
            {
                case "/MacRomanEncoding":
                    return new PdfMacRomanEncoding();
                case "/PDFDocEncoding":
                case "/PdfDocEncoding":
                    return new PdfPdfDocEncoding();
                default:
                    return new PdfWinAnsiEncoding();
            }
        }
    }
}
