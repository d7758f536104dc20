/*
 * Runs a content stream through the inherited parser and records three flags that stay true once
 * set: whether any operator selects device RGB, device CMYK or device gray colour. When the Do
 * operator invokes a form XObject, a fresh detector parses that form. It shares this detector's
 * set of forms in progress, and its flags are OR-ed into this one afterwards. Inline image data is
 * skipped byte by byte so it is not read as operators. Read the flags only after parsing has
 * finished.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Images;

namespace Mivoza.Pdf.Pcl
{
    class PdfColorSpaceDetector : PdfContentParser
    {
        /// <summary>
        /// Each flag only ever moves from false to true; nothing in this class clears it.
        /// </summary>
        private bool usesColor;
        private bool usesCMYK;
        private bool usesGray;
        /// <summary>
        /// Forms currently being parsed on this call chain. The set is passed by reference to every
        /// nested detector, so a form that draws itself, directly or through other forms, is
        /// entered only once.
        /// </summary>
        private HashSet<object> formsInProgress = new HashSet<object>();

        internal PdfColorSpaceDetector()
        {
        }

        /// <summary>
        /// The PDF white-space characters: NUL, tab, line feed, form feed, carriage return, space.
        /// </summary>
        private static bool IsWhiteSpace(int c)
        {
            return c == 0x00 || c == 0x09 || c == 0x0A || c == 0x0C || c == 0x0D || c == 0x20;
        }

        internal bool UsesColor
        {
            get
            {
                return usesColor;
            }
        }

        internal bool UsesCMYK
        {
            get
            {
                return usesCMYK;
            }
        }

        internal bool UsesGray
        {
            get
            {
                return usesGray;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                var xobjectName = objectOperands[0] as PdfCosName;
                var xobject = FindXObjectInResources(Context as PdfCosDictionary, xobjectName);
                if (xobject != null)
                {
                    var subtype = xobject.GetKeyValueAsString(PdfNames.Subtype, string.Empty);
                    // HashSet.Add returns false when the form is already on the chain, so a cycle
                    // is skipped instead of recursing without end. XObjects that are not forms set
                    // no flag.
                    if (subtype == PdfNames.Form.Value && formsInProgress.Add(xobject))
                    {
                        var c = new PdfColorSpaceDetector();
                        c.formsInProgress = formsInProgress;
                        // The form's Parent entry points at the calling context only for the
                        // length of the nested parse and is set back to null afterwards.
                        xobject[PdfNames.Parent] = Context as PdfCosDictionary;
                        c.Context = xobject;
                        // Any failure inside the nested form is swallowed, and the flags it set
                        // before failing are still merged below.
                        try
                        {
                            c.ParseContent(xobject.DecodedStream, true, false);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Removing the form once it is done lets a later Do of the same form,
                            // outside any cycle, be parsed again.
                            formsInProgress.Remove(xobject);
                        }
                        xobject[PdfNames.Parent] = null;

                        
                        this.usesColor = this.usesColor || c.UsesColor;
                        this.usesCMYK = this.usesCMYK || c.UsesCMYK;
                        this.usesGray = this.usesGray || c.UsesGray;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Reads the inline image dictionary, then consumes one separator byte, or a CR LF
                // pair, before the image data.
                objectParser.ReadDictionary(workBuffer, 0, 0);
                int b0 = objectParser.Stream.ReadByte();
                if (b0 == 0x0D && objectParser.Stream.Peek() == 0x0A)
                {
                    b0 = objectParser.Stream.ReadByte();
                }
                int b1 = 0;
                while (b0 != -1)
                {
                    if (b0 == 0x45) // E
                    {
                        b0 = objectParser.Stream.ReadByte();
                        if (b0 == 0x49) // I
                        {
                            var next = objectParser.Stream.Peek();
                            if (IsWhiteSpace(next)) // next character is whitespace
                            {
                                if (IsWhiteSpace(b1) || b1 == '>') // Check for '>EI' or 'EI' dictionary ends with '>EI' and inline image without dictionary starts with 'EI'. 
                                {
                                    return; // end of the inline image
                                }
                                else if (b1 == '~') // its not trully inline image but some other content 
                                {
                                    // A '~' before EI leaves the loop without the end test
                                    // succeeding, so the handler returns with the stream
                                    // positioned after that EI.
                                    break;
                                }
                            }
                        }
                    }

                    b1 = b0;
                    b0 = objectParser.Stream.ReadByte();
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                var csName = objectOperands[0] as PdfCosName;
                // Only the three device colour space names count here; any other name leaves all
                // flags unchanged.
                this.usesColor = this.usesColor || csName.Value == PdfNames.DeviceRGB.Value;
                this.usesCMYK = this.usesCMYK || csName.Value == PdfNames.DeviceCMYK.Value;
                this.usesGray = this.usesGray || csName.Value == PdfNames.DeviceGray.Value;
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                var csName = objectOperands[0] as PdfCosName;
                this.usesColor = this.usesColor || csName.Value == PdfNames.DeviceRGB.Value;
                this.usesCMYK = this.usesCMYK || csName.Value == PdfNames.DeviceCMYK.Value;
                this.usesGray = this.usesGray || csName.Value == PdfNames.DeviceGray.Value;
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke
                || op == PdfContentStreamOperatorType.SetRgbFill)
            {
                // Direct colour-setting operators raise their flag whatever colour space was
                // selected before.
                this.usesColor = true;
            }
            else if(op == PdfContentStreamOperatorType.SetCmykStroke
                || op == PdfContentStreamOperatorType.SetCmykFill)
            {
                this.usesCMYK = true;
            }
            else if(op == PdfContentStreamOperatorType.SetGrayStroke
                || op == PdfContentStreamOperatorType.SetGrayFill)
            {
                this.usesGray = true;
            }
        }
    }
}
