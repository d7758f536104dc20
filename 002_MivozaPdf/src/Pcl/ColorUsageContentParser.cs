using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Scans a page's content for the PDF/A check: whether it paints in RGB (UsesRgb), in
    /// CMYK (UsesCmyk) or with tints of separation / DeviceN colour spaces (UsesSeparation),
    /// through colour operators, colour spaces and image XObjects. Context is the page.
    /// </summary>
    internal class ColorUsageContentParser : PdfContentParser
    {
        /// <summary>True when the content uses RGB colour.</summary>
        internal bool UsesRgb;

        /// <summary>True when the content uses CMYK colour.</summary>
        internal bool UsesCmyk;

        /// <summary>True when the content uses separation or DeviceN tints.</summary>
        internal bool UsesSeparation;

        internal ColorUsageContentParser()
        {
        }

        /// <summary>
        /// Resources are looked up on the page's content stream container, or on the context itself
        /// when that is a dictionary rather than a page.
        /// </summary>
        private PdfCosDictionary Container
        {
            get
            {
                PdfPage page = context as PdfPage;
                return page != null ? page.ContentStreamContainer : context as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Flags are only ever set, never cleared, so they accumulate over all content parsed with
        /// this instance.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            switch (op)
            {
                case PdfContentStreamOperatorType.SetRgbFill:
                case PdfContentStreamOperatorType.SetRgbStroke:
                    UsesRgb = true;
                    break;
                case PdfContentStreamOperatorType.SetCmykFill:
                case PdfContentStreamOperatorType.SetCmykStroke:
                    UsesCmyk = true;
                    break;
                case PdfContentStreamOperatorType.SetFillColorSpace:
                case PdfContentStreamOperatorType.SetStrokeColorSpace:
                    // The colour space name is the last operand. A name missing from the resources
                    // is classified as it stands, which covers device names such as /DeviceRGB.
                    if (objectOperands.Count > 0 && objectOperands[objectOperands.Count - 1] is PdfCosName)
                    {
                        PdfCosName name = (PdfCosName)objectOperands[objectOperands.Count - 1];
                        PdfCosObject colorSpace = FindColorSpaceInResources(Container, name);
                        Classify(colorSpace ?? name);
                    }
                    break;
                case PdfContentStreamOperatorType.DisplayXObject:
                    if (objectOperands.Count > 0 && objectOperands[objectOperands.Count - 1] is PdfCosName)
                    {
                        PdfCosStream xObject = FindXObjectInResources(Container, (PdfCosName)objectOperands[objectOperands.Count - 1]);
                        // Only images are classified here. Image masks are skipped because they
                        // have no colour space of their own.
                        if (xObject != null && xObject.GetString("/Subtype", "") == "/Image" && !xObject.GetBool("/ImageMask", false))
                        {
                            Classify(xObject[PdfNames.ColorSpace]);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the flags a colour space (a name or an array) stands for.
        /// </summary>
        private void Classify(PdfCosObject colorSpace)
        {
            PdfCosName name = colorSpace as PdfCosName;
            PdfCosArray array = colorSpace as PdfCosArray;
            // For an array, the first element names the colour space family.
            if (array != null && array.Length > 0)
            {
                name = array[0] as PdfCosName;
            }
            if (name == null)
            {
                return;
            }

            // Names not listed, such as /DeviceGray or /Lab, set no flag.
            switch (name.Value)
            {
                case "/DeviceRGB":
                // /RGB, /CMYK and /I are the inline-image abbreviations of /DeviceRGB, /DeviceCMYK
                // and /Indexed.
                case "/RGB":
                case "/CalRGB":
                    UsesRgb = true;
                    break;
                case "/DeviceCMYK":
                case "/CMYK":
                    UsesCmyk = true;
                    break;
                case "/Separation":
                case "/DeviceN":
                    UsesSeparation = true;
                    break;
                case "/ICCBased":
                    PdfCosStream profile = array != null && array.Length > 1 ? array[1] as PdfCosStream : null;
                    if (profile != null)
                    {
                        // The component count decides: 3 counts as RGB and 4 as CMYK. A count of 1
                        // or a missing /N sets nothing.
                        int components = profile.GetInt("/N", 0);
                        UsesRgb |= components == 3;
                        UsesCmyk |= components == 4;
                    }
                    break;
                case "/Indexed":
                case "/I":
                    if (array != null && array.Length > 1)
                    {
                        // An indexed space counts as its base space. A base given by name is
                        // looked up in the resources first.
                        PdfCosObject baseSpace = array[1];
                        if (baseSpace is PdfCosName)
                        {
                            PdfCosObject resolved = FindColorSpaceInResources(Container, (PdfCosName)baseSpace);
                            baseSpace = resolved ?? baseSpace;
                        }
                        Classify(baseSpace);
                    }
                    break;
            }
        }
    }
}
