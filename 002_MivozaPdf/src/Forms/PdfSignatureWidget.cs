/*
 * Draws the visible text of a signature widget from the attached signature's contact info, reason,
 * location and signing date. BuildAppearance sizes a new normal appearance to the widget rectangle
 * and swaps the sides for quarter-turn rotations. It then lays the non-empty text lines into a
 * form XObject named /n2 and pairs it with an empty one named /n0. Both are nested in a 100 by 100
 * form, and that form is drawn across the whole appearance. PdfSignatureField.CreateAppearance
 * calls BuildAppearance when a signature is present.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System;
using System.Globalization;

namespace Mivoza.Pdf.Forms
{
    public class PdfSignatureWidget : PdfFieldWidget
    {
        public PdfSignatureWidget()
            : base()
        {
        }

        internal PdfSignatureWidget(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        { }

        /// <summary>
        /// This is null when Field is not a PdfSignatureField.
        /// </summary>
        internal PdfSignatureField SignatureField
        {
            get { return Field as PdfSignatureField; }
        }

        internal override void BuildAppearance()
        {
            if (SignatureField.Signature == null)
                return;

            var rect = Rectangle;
            var rotation = Rotation;
            var rectWidth = rect.Width;
            var rectHeight = rect.Height;

            // For ±90 and ±270 the box is built with width and height swapped. For example, a 200
            // by 50 rectangle rotated 90 gives a 50 by 200 appearance.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                var tempWidth = rectWidth;
                rectWidth = rectHeight;
                rectHeight = tempWidth;
            }

            NormalAppearance = new PdfAnnotationAppearance(rectWidth, rectHeight);
            // The array returned by HideReference becomes the /Matrix of the appearance stream.
            var corsArray = HideReference();
            appearance.ContentStreamContainer[PdfNames.Matrix] = corsArray;

            var font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

            var textBrush = new PdfBrush(TextColor == null ? new PdfRgbColor(0, 0, 0) : TextColor);

            // A null or empty part gives an empty string, and that string is later skipped without
            // taking a line.
            var subjectString = string.IsNullOrEmpty(SignatureField.Signature.ContactInfo) ? "" : "Digitally signed by " + SignatureField.Signature.ContactInfo;
            var reasonString = string.IsNullOrEmpty(SignatureField.Signature.Reason) ? "" : "Reason: " + SignatureField.Signature.Reason;
            var locationString = string.IsNullOrEmpty(SignatureField.Signature.Location) ? "" : "Location: " + SignatureField.Signature.Location;
            var dateString = "";
            
            // The date comes from the /M string in the signature dictionary. It is parsed and then
            // formatted with the invariant culture, so the text does not depend on the machine's
            // locale.
            var dateCosObject = SignatureField.Signature.DictionaryWrapper[PdfNames.M] as PdfCosString;

            if (dateCosObject != null)
                dateString = string.Format(CultureInfo.InvariantCulture, "{0}", PdfValueConverter.ParsePdfDate(dateCosObject.Value));

            var subjectStringLength = font.GetTextWidth(subjectString);
            var reasonStringLength = font.GetTextWidth(reasonString);
            var locationStringLength = font.GetTextWidth(locationString);
            var dateStringLength = font.GetTextWidth(dateString);

            // The block width is the widest line plus 2, leaving one unit on each side of text
            // drawn at x 1. For example, line widths 80, 60, 95 and 70 give 97.
            var textBlockLength = Math.Max(subjectStringLength, reasonStringLength);
            textBlockLength = Math.Max(textBlockLength, locationStringLength);
            textBlockLength = Math.Max(textBlockLength, dateStringLength) + 2;

            // Height 40 fits four lines spaced 10 units apart from y 1 (1, 11, 21, 31). Skipped
            // lines leave no gap, so the lines that are present pack together.
            var formObjPublicResourceName = new PdfFormXObject(textBlockLength, 40);
            formObjPublicResourceName.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n2");

            double currentYCoord = 1;

            if (subjectString != "")
            {
                formObjPublicResourceName.Graphics.DrawString(subjectString, font, textBrush, 1, currentYCoord);
                currentYCoord += 10;
            }

            if (reasonString != "")
            {
                formObjPublicResourceName.Graphics.DrawString(reasonString, font, textBrush, 1, currentYCoord);
                currentYCoord += 10;
            }

            if (locationString != "")
            {
                formObjPublicResourceName.Graphics.DrawString(locationString, font, textBrush, 1, currentYCoord);
                currentYCoord += 10;
            }

            if (dateString != "")
            {
                formObjPublicResourceName.Graphics.DrawString(dateString, font, textBrush, 1, currentYCoord);
                currentYCoord += 10;
            }

            // /n0 has the same size as /n2 but no content, and it is drawn first so /n2 lies over
            // it.
            var formObjPublicLogoName = new PdfFormXObject(textBlockLength, 40);
            formObjPublicLogoName.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n0");

            // Both forms are drawn into a 100 by 100 box, and that box is then drawn into the full
            // rectWidth by rectHeight appearance.
            var formObjEmbedded = new PdfFormXObject(100, 100);
            formObjEmbedded.Graphics.DrawFormXObject(formObjPublicLogoName, 0, 0, formObjEmbedded.Width, formObjEmbedded.Height);
            formObjEmbedded.Graphics.DrawFormXObject(formObjPublicResourceName, 0, 0, formObjEmbedded.Width, formObjEmbedded.Height);

            appearance.Graphics.DrawFormXObject(formObjEmbedded, 0, 0, rectWidth, rectHeight);
        }
    }
}
