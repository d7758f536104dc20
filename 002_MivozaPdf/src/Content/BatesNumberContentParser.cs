/*
 * Collects Bates numbers from a content stream and, when asked, writes out the stream without
 * them. PdfContentParser calls HandleOperator for each operator it reads, and batesDepth follows
 * marked-content nesting so that everything from a matching BDC to its closing EMC counts as one
 * Bates sequence. Operators outside those sequences are copied byte for byte to OutputStream, but
 * only when RemoveBatesNumbers is set and an output is assigned. HandleEndParsing clears the depth
 * between streams. IsSelfContained uses a separate counting parser to check that a stream balances
 * its BDC/BMC and EMC operators.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Finds the Bates numbers in page content: the /Contents of the /Artifact marked-content
    /// sequences whose properties are a /Pagination /BatesN dictionary, as WriteBatesNumber draws
    /// them. With RemoveBatesNumbers set, the content is copied to OutputStream without those
    /// sequences. Context is the page's content stream container.
    /// </summary>
    internal class BatesNumberContentParser : PdfContentParser
    {
        /// <summary>
        /// Scratch buffer that copies an operator's source bytes in chunks of at most 16384 bytes.
        /// </summary>
        private readonly byte[] copyBuffer = new byte[16384];
        /// <summary>
        /// Holds one entry for each Bates sequence found, in stream order; the entry is empty when
        /// the properties have no /Contents string.
        /// </summary>
        private readonly List<string> batesNumbers = new List<string>();
        private PdfBlockStream outputStream;

        /// <summary>
        /// The marked-content nesting depth inside a Bates number sequence; 0 outside one.
        /// </summary>
        private int batesDepth;

        internal BatesNumberContentParser()
        {
        }

        internal List<string> BatesNumbers
        {
            get { return batesNumbers; }
        }

        internal bool RemoveBatesNumbers { get; set; }

        internal PdfBlockStream OutputStream
        {
            get { return outputStream; }
            set { outputStream = value; }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Any operator already inside a Bates sequence, nested marked content included, is
            // left out of the output.
            bool skip = batesDepth > 0;

            if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList || op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                // Nested BMC/BDC only deepens the count, so an inner EMC cannot end the sequence
                // early: BDC, BMC, EMC, EMC takes the depth through 1, 2, 1, 0.
                if (batesDepth > 0)
                {
                    batesDepth++;
                }
                else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList && objectOperands.Count >= 2)
                {
                    // The tag and the properties are the last two operands; a properties name is
                    // looked up through the resources that Context holds.
                    PdfCosName tag = objectOperands[objectOperands.Count - 2] as PdfCosName;
                    PdfCosDictionary properties = objectOperands[objectOperands.Count - 1] as PdfCosDictionary;
                    if (properties == null && objectOperands[objectOperands.Count - 1] is PdfCosName)
                    {
                        properties = FindPropertyInResources(context as PdfCosDictionary, (PdfCosName)objectOperands[objectOperands.Count - 1]);
                    }

                    if (tag != null && tag.Value == "/Artifact" && properties != null &&
                        properties.GetString("/Type", "") == "/Pagination" && properties.GetString("/Subtype", "") == "/BatesN")
                    {
                        PdfCosString number = properties[PdfNames.Contents] as PdfCosString;
                        batesNumbers.Add(number != null ? number.Value : "");
                        // Setting skip here leaves the opening BDC itself out of the output as
                        // well.
                        batesDepth = 1;
                        skip = true;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent && batesDepth > 0)
            {
                // The EMC that brings the depth back to 0 is still skipped, so the whole sequence
                // is removed, its markers included.
                batesDepth--;
                skip = true;
            }

            if (RemoveBatesNumbers && outputStream != null && !skip)
            {
                // The operator is copied as it stands in the source, with its operands.
                PdfStream source = objectParser.Stream;
                // The parser's read position is saved and restored so the copy does not disturb
                // the parsing of the operators that follow.
                long position = source.Position;
                source.Position = operatorStartIndex;
                long length = operatorEndIndex - operatorStartIndex;
                while (length > 0)
                {
                    int count = source.Read(copyBuffer, 0, (int)System.Math.Min(length, copyBuffer.Length));
                    // A read that returns nothing ends the copy instead of looping.
                    if (count <= 0)
                    {
                        break;
                    }
                    outputStream.Write(copyBuffer, 0, count);
                    length -= count;
                }
                source.Position = position;
            }
        }

        public override void HandleEndParsing()
        {
            // Without this reset, a sequence left open at the end of one stream would cause the
            // start of the next parse to be skipped.
            batesDepth = 0;
        }

        /// <summary>
        /// True when every marked-content sequence the stream begins also ends in it, so the
        /// stream can be parsed on its own.
        /// </summary>
        internal static bool IsSelfContained(PdfCosStream stream)
        {
            // The stream's internal position is saved and restored around the counting pass.
            long position = stream.InternalStream.Position;
            MarkedContentCounter counter = new MarkedContentCounter();
            counter.ParseContent(stream.DecodedStream, true, false);
            stream.InternalStream.Position = position;
            // A BDC/BMC that is never closed, or an EMC with nothing open, each fail the check:
            // BMC alone leaves Depth at 1, and EMC alone sets EndsUnopened.
            return counter.Depth == 0 && !counter.EndsUnopened;
        }

        private class MarkedContentCounter : PdfContentParser
        {
            internal int Depth;
            internal bool EndsUnopened;

            public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
            {
                if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList || op == PdfContentStreamOperatorType.BeginMarkedContent)
                {
                    Depth++;
                }
                else if (op == PdfContentStreamOperatorType.EndMarkedContent)
                {
                    // An unmatched EMC is recorded but never pushes Depth below zero, so later
                    // pairs still count correctly.
                    if (Depth == 0)
                    {
                        EndsUnopened = true;
                    }
                    else
                    {
                        Depth--;
                    }
                }
            }
        }
    }
}
