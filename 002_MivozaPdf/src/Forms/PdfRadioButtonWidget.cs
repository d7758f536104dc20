/*
 * Builds the drawing of a radio button widget. The default constructor fills a new widget
 * annotation dictionary with a 1 by 1 rectangle, an /AP entry and ZapfDingbats at size 1; the
 * internal constructor wraps a dictionary that already exists. LoadDirectory paints the background
 * into a given appearance and UpdateEventHandler strokes the border into it. Both choose an
 * ellipse for the Circle check style and a rectangle for any other style. UpdateEventHandler also
 * returns the space the border takes on each side.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the PDF radio button form field.
    /// </summary>
    public class PdfRadioButtonWidget : PdfCheckWidget
    {
        /// <summary>
        /// Creates new instance of the <see cref="PdfRadioButtonWidget"/> class.
        /// </summary>
        public PdfRadioButtonWidget()
        {
            // These entries make the dictionary a widget annotation that starts unselected (/AS
            // /Off); /F 4 is the Print annotation flag.
            ProcessActivity[PdfNames.Type] = PdfNames.Annot;
            ProcessActivity[PdfNames.Subtype] = PdfNames.Widget;
            ProcessActivity[PdfNames.H] = PdfNames.I;
            ProcessActivity[PdfNames.AS] = PdfNames.Off;
            ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            ProcessActivity[PdfNames.F] = new PdfCosNumber(4);
            // /AP gets an /N dictionary that holds only a /Yes entry set to the null object.
            var dAPCosDictionary = new PdfCosDictionary();
            dAPCosDictionary[PdfNames.Yes] = PdfCosNull.Instance;
            var nCosDictionary = new PdfCosDictionary();
            nCosDictionary[PdfNames.N] = dAPCosDictionary;
            ProcessActivity[PdfNames.AP] = nCosDictionary;

            // The 1 by 1 appearances and font size 1 match the initial 1 by 1 /Rect.
            Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1);
            TextColor = new PdfRgbColor(0, 0, 0);
            CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
            UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
        }

        internal PdfRadioButtonWidget(PdfCosDictionary ProcessActivity)
            : base(ProcessActivity)
        {
        }

        internal override void LoadDirectory(PdfAnnotationAppearance appearance)
        {
            var backgroundColor = BackgroundColor;

            // With no BackgroundColor nothing is drawn; otherwise the fill covers the whole
            // appearance from (0, 0) to its full width and height.
            if (backgroundColor != null)
            {
                var backgroundBrush = new PdfBrush(backgroundColor);

                if (CheckStyle == PdfCheckStyle.Circle)
                    appearance.Graphics.DrawEllipse(backgroundBrush, 0, 0, appearance.Width, appearance.Height);
                else
                    appearance.Graphics.DrawRectangle(backgroundBrush, 0, 0, appearance.Width, appearance.Height);
            }
        }

        internal override double[] UpdateEventHandler(PdfAnnotationAppearance appearance, bool checkedState)
        {
            var borderColor = BorderColor;
            var borderWidth = BorderWidth;

            // A color without a width gets a 1-unit border, and a width without a color gets a
            // black one. Only width 0 with no color draws no border and gives zero margins.
            if (borderWidth == 0 && borderColor != null)
                borderWidth = 1;

            if (borderWidth != 0 && borderColor == null)
                borderColor = new PdfRgbColor(0, 0, 0);

            var widgetMarginLeft = 0D;
            var widgetMarginTop = 0D;
            var widgetMarginRight = 0D;
            var widgetMarginBottom = 0D;

            if (borderColor != null)
            {
                var borderPen = new PdfPen(borderColor, borderWidth);

                // The path is inset by half the stroke width so the whole stroke stays inside the
                // box. For example, width 2 on a 20 by 20 appearance strokes an 18 by 18 shape at
                // (1, 1), which covers 0 to 20.
                if (CheckStyle == PdfCheckStyle.Circle)
                    appearance.Graphics.DrawEllipse(borderPen, borderWidth / 2, borderWidth / 2, appearance.Width - borderWidth, appearance.Height - borderWidth);
                else
                    appearance.Graphics.DrawRectangle(borderPen, borderWidth / 2, borderWidth / 2, appearance.Width - borderWidth, appearance.Height - borderWidth);

                var borderMarginDimesion = borderWidth;
                widgetMarginBottom = borderMarginDimesion;
                widgetMarginRight = borderMarginDimesion;
                widgetMarginTop = borderMarginDimesion;
                widgetMarginLeft = borderMarginDimesion;
            }
            // The order is left, top, right, bottom. With a border every entry equals the border
            // width, e.g. { 2, 2, 2, 2 }; without one all four are 0.
            var widgetMargin = new double[4] { widgetMarginLeft, widgetMarginTop, widgetMarginRight, widgetMarginBottom };
            return widgetMargin;
        }
    }
}
