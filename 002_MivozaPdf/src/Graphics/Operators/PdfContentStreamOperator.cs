/*
 * Base type for every content stream operator: it holds the operator's kind and the container it
 * belongs to, and maps each kind to its keyword through one shared static table. Subclasses write
 * their operands first and then call the base Write, which appends the keyword, so operands come
 * before the keyword in the output. The static helpers go the other way, packing a keyword's
 * characters or bytes into an integer and casting it to the operator type.
 */
using Mivoza.Pdf.Pcl;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator.
    /// </summary>
    public class PdfContentStreamOperator
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards, so all instances share
        /// it.
        /// </summary>
        private static Dictionary<PdfContentStreamOperatorType, string> s_opCodes;
        /// <summary>
        /// Stays null until code in this assembly assigns it; operators that resolve resources
        /// through it need it set first.
        /// </summary>
        private PdfContentStreamContainer m_context;
        private PdfContentStreamOperatorType m_type;

        /// <summary>
        /// The table must contain an entry for every type an instance can carry; a missing type
        /// makes OpCode and Write throw KeyNotFoundException.
        /// </summary>
        static PdfContentStreamOperator()
        {
            s_opCodes = new Dictionary<PdfContentStreamOperatorType, string>();

            s_opCodes[PdfContentStreamOperatorType.CloseFillNonZeroStroke] = "b";
            s_opCodes[PdfContentStreamOperatorType.FillNonZeroStroke] = "B";
            s_opCodes[PdfContentStreamOperatorType.CloseFillEvenOddStroke] = "b*";
            s_opCodes[PdfContentStreamOperatorType.FillEvenOddStroke] = "B*";
            s_opCodes[PdfContentStreamOperatorType.BeginMarkedContentPropertyList] = "BDC";
            s_opCodes[PdfContentStreamOperatorType.BeginImage] = "BI";
            s_opCodes[PdfContentStreamOperatorType.BeginMarkedContent] = "BMC";
            s_opCodes[PdfContentStreamOperatorType.BeginText] = "BT";
            s_opCodes[PdfContentStreamOperatorType.BeginCompatibilitySection] = "BX";
            s_opCodes[PdfContentStreamOperatorType.CCurveTo] = "c";
            s_opCodes[PdfContentStreamOperatorType.ConcatenateMatrix] = "cm";
            s_opCodes[PdfContentStreamOperatorType.SetFillColorSpace] = "cs";
            s_opCodes[PdfContentStreamOperatorType.SetStrokeColorSpace] = "CS";
            s_opCodes[PdfContentStreamOperatorType.SetLineDashPattern] = "d";
            s_opCodes[PdfContentStreamOperatorType.SetType3GlyphWidth] = "d0";
            s_opCodes[PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox] = "d1";
            s_opCodes[PdfContentStreamOperatorType.DisplayXObject] = "Do";
            s_opCodes[PdfContentStreamOperatorType.DefineMarkedContentPropertyList] = "DP";
            s_opCodes[PdfContentStreamOperatorType.EndImage] = "EI";
            s_opCodes[PdfContentStreamOperatorType.EndMarkedContent] = "EMC";
            s_opCodes[PdfContentStreamOperatorType.EndText] = "ET";
            s_opCodes[PdfContentStreamOperatorType.EndCompatibilitySection] = "EX";
            s_opCodes[PdfContentStreamOperatorType.FillNonZero] = "f";
            s_opCodes[PdfContentStreamOperatorType.FillNonZero2] = "F";
            s_opCodes[PdfContentStreamOperatorType.FillOddEven] = "f*";
            s_opCodes[PdfContentStreamOperatorType.SetGrayFill] = "g";
            s_opCodes[PdfContentStreamOperatorType.SetGrayStroke] = "G";
            s_opCodes[PdfContentStreamOperatorType.SetGraphicsState] = "gs";
            s_opCodes[PdfContentStreamOperatorType.CloseSubpath] = "h";
            s_opCodes[PdfContentStreamOperatorType.SetFlatnessTolerance] = "i";
            // BeginImageData maps to ID while BeginImage maps to BI; the inline image subclass
            // writes its keywords directly and does not read this entry.
            s_opCodes[PdfContentStreamOperatorType.BeginImageData] = "ID";
            s_opCodes[PdfContentStreamOperatorType.SetLineJoin] = "j";
            s_opCodes[PdfContentStreamOperatorType.SetLineCap] = "J";
            s_opCodes[PdfContentStreamOperatorType.SetCmykFill] = "k";
            s_opCodes[PdfContentStreamOperatorType.SetCmykStroke] = "K";
            s_opCodes[PdfContentStreamOperatorType.LineTo] = "l";
            s_opCodes[PdfContentStreamOperatorType.MoveTo] = "m";
            s_opCodes[PdfContentStreamOperatorType.SetMiterLimit] = "M";
            s_opCodes[PdfContentStreamOperatorType.DefineMarkedContent] = "MP";
            s_opCodes[PdfContentStreamOperatorType.EndPath] = "n";
            s_opCodes[PdfContentStreamOperatorType.SaveGraphicsState] = "q";
            s_opCodes[PdfContentStreamOperatorType.RestoreGraphicsState] = "Q";
            s_opCodes[PdfContentStreamOperatorType.Rectangle] = "re";
            s_opCodes[PdfContentStreamOperatorType.SetRgbFill] = "rg";
            s_opCodes[PdfContentStreamOperatorType.SetRgbStroke] = "RG";
            s_opCodes[PdfContentStreamOperatorType.SetRenderingIntent] = "ri";
            s_opCodes[PdfContentStreamOperatorType.CloseStroke] = "s";
            s_opCodes[PdfContentStreamOperatorType.Stroke] = "S";
            s_opCodes[PdfContentStreamOperatorType.SetFillColor] = "sc";
            s_opCodes[PdfContentStreamOperatorType.SetStrokeColor] = "SC";
            s_opCodes[PdfContentStreamOperatorType.SetFillColorN] = "scn";
            s_opCodes[PdfContentStreamOperatorType.SetStrokeColorN] = "SCN";
            s_opCodes[PdfContentStreamOperatorType.SetShading] = "sh";
            s_opCodes[PdfContentStreamOperatorType.MoveStartNextTextLine] = "T*";
            s_opCodes[PdfContentStreamOperatorType.SetCharacterSpacing] = "Tc";
            s_opCodes[PdfContentStreamOperatorType.MoveTextPosition] = "Td";
            s_opCodes[PdfContentStreamOperatorType.MoveTextPositionSetLeading] = "TD";
            s_opCodes[PdfContentStreamOperatorType.SetTextFontAndSize] = "Tf";
            s_opCodes[PdfContentStreamOperatorType.ShowText] = "Tj";
            s_opCodes[PdfContentStreamOperatorType.ShowText2] = "TJ";
            s_opCodes[PdfContentStreamOperatorType.SetTextLeading] = "TL";
            s_opCodes[PdfContentStreamOperatorType.SetTextMatrix] = "Tm";
            s_opCodes[PdfContentStreamOperatorType.SetTextRendering] = "Tr";
            s_opCodes[PdfContentStreamOperatorType.SetTextRise] = "Ts";
            s_opCodes[PdfContentStreamOperatorType.SetWordSpacing] = "Tw";
            s_opCodes[PdfContentStreamOperatorType.SetTextHorizontalScaling] = "Tz";
            s_opCodes[PdfContentStreamOperatorType.VCurveTo] = "v";
            s_opCodes[PdfContentStreamOperatorType.SetLineWidth] = "w";
            s_opCodes[PdfContentStreamOperatorType.SetClipNonZero] = "W";
            s_opCodes[PdfContentStreamOperatorType.SetClipEvenOdd] = "W*";
            s_opCodes[PdfContentStreamOperatorType.YCurveTo] = "y";
            // The single-quote and double-quote text operators are stored as one-character
            // strings.
            s_opCodes[PdfContentStreamOperatorType.ShowText3] = "'";
            s_opCodes[PdfContentStreamOperatorType.ShowText4] = "\"";
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfContentStreamOperator(PdfContentStreamOperatorType type)
        {
            // The type alone picks the keyword; no operands are stored here.
            m_type = type;
        }

        /// <summary>
        /// Gets the content stream container witch holds this operator .
        /// </summary>
        public PdfContentStreamContainer Context
        {
            get { return m_context; }
            internal set { m_context = value; }
        }
        /// <summary>
        /// Gets or sets PDF content stream operator type.
        /// </summary>
        public PdfContentStreamOperatorType Type
        {
            get { return m_type; }
            // Changing the type changes only the keyword that Write and OpCode produce; operands
            // held by a subclass are still written in front of it unchanged.
            set { m_type = value; }
        }
        /// <summary>
        /// Gets PDF content stream operator code.
        /// </summary>
        public string OpCode
        {
            // Throws KeyNotFoundException for a type that has no entry in the table.
            get { return s_opCodes[m_type]; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal virtual void Write(Stream stream)
        {
            // Writes only the keyword, with no separator or line break after it.
            PdfTokenWriter.WriteText(stream, s_opCodes[m_type]);
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user.
        /// </summary>
        internal static PdfContentStreamOperatorType GetOperatorType(string opCode)
        {
            // Packs characters from right to left, with the last character in the low byte. For
            // "cm", 'm' gives 109 × 1 and 'c' gives 99 × 256 = 25344, for a total of 25453; an
            // empty string gives 0.
            int result = 0;
            int multiplier = 1;

            for (int i = opCode.Length - 1; i >= 0; i--)
            {
                result += opCode[i] * multiplier;
                // After four characters the multiplier reaches 2^32, which wraps to 0 in the
                // default unchecked int arithmetic, so characters before the last four add
                // nothing.
                multiplier *= 256;
            }

            // The cast accepts any int, so an unknown keyword yields a value that may not be a
            // table key, and later lookups with it throw.
            return (PdfContentStreamOperatorType)result;
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user.
        /// </summary>
        internal static string GetOpCode(PdfContentStreamOperatorType type)
        {
            // Same lookup as OpCode, for callers that hold only a type.
            return s_opCodes[type];
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user.
        /// </summary>
        internal static PdfContentStreamOperatorType GetOperatorTypeFromBytes(byte[] data, int length)
        {
            // Same packing as GetOperatorType but over raw bytes, so a token read from a stream and
            // the same token as a string map to the same value.
            int result = 0;
            int multiplier = 1;

            // Only the first length bytes are read, so length must not exceed data.Length, and the
            // low byte is data[length - 1]. For the bytes of "BT", 'T' gives 84 and 'B' gives 66 ×
            // 256 = 16896, for a total of 16980.
            for (int i = length - 1; i >= 0; i--)
            {
                result += data[i] * multiplier;
                // As in GetOperatorType, the multiplier wraps to 0 after four bytes, so only the
                // last four bytes count.
                multiplier *= 256;
            }

            return (PdfContentStreamOperatorType)result;
        }
    }
}
