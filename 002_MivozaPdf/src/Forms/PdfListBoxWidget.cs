/*
 * Builds the normal appearance stream of a list box widget: it sizes the form to the widget
 * rectangle, clips to a padded inner box, and writes the field's items as text lines. When a font
 * is set, it also registers that font in the DR and DA entries of ProcessActivity and in the
 * form's own resources. It picks a window of items that fits the box, keeping the selected item
 * visible, and draws a highlight bar behind the selected item. The text is wrapped in a /Tx
 * marked-content block.
 */
using System;
using System.Linq;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the form field's widget underlying <see cref="PdfListBoxField"/>.
    /// </summary>
    public class PdfListBoxWidget : PdfFieldWidget
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfListBoxWidget"/> class.
        /// </summary>
        public PdfListBoxWidget()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfListBoxWidget"/> class with the specified COS widget dictionary.
        /// </summary>
        /// <param name="cosWidget">The underlying low level COS widget dictionary wrapped by the <see cref="PdfListBoxWidget"/> object.</param>
        internal PdfListBoxWidget(Core.Cos.PdfCosDictionary cosWidget)
            : base(cosWidget)
        {
        }

        #region Internal Properties

        /// <summary>
        /// Is null when Field is not a PdfListBoxField. BuildAppearance reads Items and
        /// SelectedIndex from it without a null check.
        /// </summary>
        internal PdfListBoxField AllocateClient
        {
            get { return Field as PdfListBoxField; }
        }

        #endregion

        #region Internal Methods

        internal override void BuildAppearance()
        {
            // No appearance is built for an empty rectangle.
            if (Rectangle.IsEmptyRectangle) return;

            var rect = Rectangle;

            var rotation = Rotation;

            var width = rect.Width;
            var height = rect.Height;

            // At a quarter or three-quarter turn, the form is drawn in unrotated space, so its
            // width and height are the rectangle's height and width.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                // swap width and height
                var temp = width;
                width = height;
                height = temp;
            }

            NormalAppearance = new Annotations.PdfAnnotationAppearance(width, height);

            NormalAppearance.Graphics.ResetContent();

            // The matrix is stored as the form's Matrix entry, so the content below is written in
            // unrotated width-by-height coordinates.
            var matrix = HideReference();

            // set form matrix
            appearance.ContentStreamContainer[Core.PdfNames.Matrix] = matrix;


            LoadDirectory(appearance);

            // The code reads padding[0] as the left inset, padding[1] as the bottom inset,
            // padding[2] as the right inset and padding[3] as the top inset.
            double[] padding = UpdateEventHandler(appearance, false);

            Pcl.PdfContentStreamUtility.DrawRectangle(appearance.Graphics.ContentStream.InternalStream,
                padding[0],
                padding[1],
                width - padding[0] - padding[2],
                height - padding[1] - padding[3], 0);

            // Clips everything drawn after this to the inset rectangle.
            Pcl.PdfContentStreamUtility.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

            if (Font != null)
            {
                var drDict = ProcessActivity[Core.PdfNames.DR] as Core.Cos.PdfCosDictionary;

                if (drDict == null)
                {
                    drDict = new Core.Cos.PdfCosDictionary();

                    ProcessActivity[Core.PdfNames.DR] = drDict;
                }

                var fontDict = new Core.Cos.PdfCosDictionary();

                // Replaces any existing Font sub-dictionary of DR with one that holds only this
                // font.
                drDict[Core.PdfNames.Font] = fontDict;

                fontDict[Font.UntaggedBaseFont] = Font.FontDictionary;


                string daString = RegisterVector(Font, TextColor);

                ProcessActivity[Core.PdfNames.DA] = new Core.Cos.PdfCosString(daString);

                var resourcesDict = appearance.ContentStreamContainer[Core.PdfNames.Resources] as Core.Cos.PdfCosDictionary;

                if (resourcesDict == null)
                {
                    resourcesDict = new Core.Cos.PdfCosDictionary();

                    appearance.ContentStreamContainer[Core.PdfNames.Resources] = resourcesDict;
                }

                var aFontDict = resourcesDict[Core.PdfNames.Font] as Core.Cos.PdfCosDictionary;

                if (aFontDict == null)
                {
                    aFontDict = new Core.Cos.PdfCosDictionary();

                    resourcesDict[Core.PdfNames.Font] = aFontDict;
                }

                // The font is added to the form resources under the same key used in DR, so the
                // font name in the DA string resolves in both places.
                aFontDict[Font.UntaggedBaseFont] = Font.FontDictionary;

                var procSetArray = new Core.Cos.PdfCosArray();

                procSetArray.Add(Core.PdfNames.PDF);
                procSetArray.Add(Core.PdfNames.Text);
                procSetArray.Add(Core.PdfNames.ImageC);
                procSetArray.Add(Core.PdfNames.ImageB);
                procSetArray.Add(Core.PdfNames.ImageI);

                resourcesDict[Core.PdfNames.ProcSet] = procSetArray;

                double lineSpacing = 1.2f;

                double lineHeight = Font.Size * lineSpacing;

                // Puts the first baseline one font size below the top inset. If that falls below
                // zero, it is set to 1.
                var y = height - padding[3] - Font.Size;

                if (y < 0)
                {
                    y = 1;
                }

                // count lines that can be displayed
                int linesCount = (int) ((height - padding[1] - padding[3]) / lineHeight);

                // get start and end index
                int startIndex = 0;
                int endIndex = AllocateClient.Items.Count - 1;

                // With 10 items and 3 lines, selecting index 5 shows items 3 to 5. Selecting index
                // 1, or nothing, shows items 0 to 2.
                if (linesCount < AllocateClient.Items.Count)
                {
                    if (AllocateClient.SelectedIndex != -1 && AllocateClient.SelectedIndex >= linesCount)
                    {
                        endIndex = AllocateClient.SelectedIndex;
                        startIndex = endIndex - linesCount + 1;
                    }
                    else
                    {
                        endIndex = linesCount - 1;
                    }
                }

                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\n");

                // draw highlight if selected
                if (AllocateClient.SelectedIndex != -1)
                {
                    // The highlight row is counted from the first visible item.
                    var index = AllocateClient.SelectedIndex - startIndex;

                    var highlightY = height - padding[3] * 2 - lineHeight;

                    // Continuing that example, highlightY is 50-4-12 = 34, so row 2 gets its
                    // bottom at 34-24 = 10. The bar spans the full form width.
                    var highlightTop = highlightY - index * lineHeight;

                    var brush = new Graphics.PdfBrush(new Graphics.PdfRgbColor(0, 0, 224));

                    appearance.Graphics.DrawRectangle(brush, 0, highlightTop, width, lineHeight);
                }

                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "BT\n");

                // The same DA string is written inside BT to set the font and color for the text.
                var tc1 = RegisterVector(Font, TextColor);

                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, tc1);

                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

                // The first line starts at twice the left inset, but never less than 2.
                double offset = Math.Max((double) (padding[0]*2), 2);

                for (int i = startIndex; i <= endIndex; i++)
                {
                    Pcl.PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, offset, y);

                    Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    // The encoded bytes are written raw, so the encoder must emit a complete
                    // string operand for Tj.
                    var utf8Bytes = Font.EncodeTextOperand(AllocateClient.Items[i].Name);

                    appearance.Graphics.ContentStream.InternalStream.Write(utf8Bytes, 0, utf8Bytes.Length);

                    Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    // Td moves relative to the start of the previous line. After the first line,
                    // each item therefore starts at the same x and one line height lower.
                    offset = 0;
                    y = -Font.Size * lineSpacing;
                }

                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

                appearance.Graphics.CompressAndClose();
            }
        }

        #endregion
    }
}
