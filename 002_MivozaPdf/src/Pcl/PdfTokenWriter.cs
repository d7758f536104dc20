using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Writes the tokens of PDF files and content streams: keywords and other text as single bytes, and numbers
    /// each followed by a space, so that the operator or keyword written next is separated from them.
    /// </summary>
    internal static class PdfTokenWriter
    {
        /// <summary>
        /// Writes the text one byte per character (the low 8 bits of each character).
        /// </summary>
        internal static void WriteText(this Stream stream, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                bytes[i] = (byte)text[i];
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes the file header for the given version ("1.4"), followed by a comment of four bytes above 127
        /// that marks the file as binary.
        /// </summary>
        internal static void WriteHeader(Stream stream, string version)
        {
            WriteText(stream, "%PDF-" + version + "\n");
            stream.Write(new byte[] { 0x25, 0xE2, 0xE3, 0xCF, 0xD3, 0x0A }, 0, 6);
        }

        internal static void WriteNumber(Stream stream, double value)
        {
            WriteText(stream, FormatNumber(value));
            stream.WriteByte(0x20);
        }

        internal static void WriteNumber(Stream stream, double x, double y)
        {
            WriteNumber(stream, x);
            WriteNumber(stream, y);
        }

        internal static void WriteNumber(Stream stream, double a, double b, double c)
        {
            WriteNumber(stream, a, b);
            WriteNumber(stream, c);
        }

        internal static void WriteNumber(Stream stream, double a, double b, double c, double d)
        {
            WriteNumber(stream, a, b);
            WriteNumber(stream, c, d);
        }

        internal static void WriteNumber(Stream stream, double a, double b, double c, double d, double e, double f)
        {
            WriteNumber(stream, a, b, c, d);
            WriteNumber(stream, e, f);
        }

        internal static void WriteNumber(Stream stream, double[] values)
        {
            WriteNumber(stream, values, 0, values.Length);
        }

        /// <summary>
        /// Writes count numbers of the array starting at offset.
        /// </summary>
        internal static void WriteNumber(Stream stream, double[] values, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                WriteNumber(stream, values[i]);
            }
        }

        internal static void WriteInteger(Stream stream, long value)
        {
            WriteText(stream, value.ToString(CultureInfo.InvariantCulture));
            stream.WriteByte(0x20);
        }

        /// <summary>
        /// Writes an object number and its generation, as in "12 0 ".
        /// </summary>
        internal static void WriteInteger(Stream stream, long number, int generation)
        {
            WriteInteger(stream, number);
            WriteInteger(stream, (long)generation);
        }

        internal static void WriteInteger(Stream stream, long[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                WriteInteger(stream, values[i]);
            }
        }

        /// <summary>
        /// Writes the colour components followed by the operator that sets a gray (g), RGB (rg) or CMYK (k)
        /// colour, in capitals for the stroke colour.
        /// </summary>
        internal static void WriteColor(Stream stream, double[] components, int offset, int count, bool stroke)
        {
            WriteNumber(stream, components, offset, count);
            string op = count == 1 ? "g" : (count == 4 ? "k" : "rg");
            WriteText(stream, (stroke ? op.ToUpperInvariant() : op) + "\n");
        }

        /// <summary>
        /// Formats a PDF number: an integer without a decimal point, otherwise at most 6 decimals, never with
        /// an exponent.
        /// </summary>
        private static string FormatNumber(double value)
        {
            if (value == (long)value)
            {
                return ((long)value).ToString(CultureInfo.InvariantCulture);
            }
            string text = value.ToString("0.######", CultureInfo.InvariantCulture);
            return text == "-0" ? "0" : text;
        }
    }
}
