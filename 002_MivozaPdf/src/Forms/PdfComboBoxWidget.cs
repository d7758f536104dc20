/*
 * Draws the normal appearance stream of a combo box widget, showing the text of its field's
 * selected item. BuildAppearance sizes the appearance from the widget rectangle and passes a
 * border-inset rectangle to DrawRectangle and ClipNonZero. It stops there when there is no font or
 * no selection. Otherwise it records the font in the DR and DA entries of ProcessActivity and in
 * the appearance resources. It then writes a marked-content text block that positions and shows
 * the selected item's name. The owning field is reached through BuildTreeNode, which casts Field
 * to PdfComboBoxField.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a combo box (drop-down list) form field widget.
    /// </summary>
    public class PdfComboBoxWidget : PdfFieldWidget
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfComboBoxWidget class.
        /// </summary>
        public PdfComboBoxWidget()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfComboBoxWidget class.
        /// </summary>
        internal PdfComboBoxWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        #endregion

        #region Properties - Internal

        /// <summary>
        /// Gets a parent field of this widget.
        /// </summary>
        internal PdfComboBoxField BuildTreeNode => Field as PdfComboBoxField;

        #endregion

        #region Methods - Internal

        /// <summary>
        /// Creates the normal appearance of the widget.
        /// </summary>
        internal override void BuildAppearance()
        {
            // An empty rectangle gets no new appearance, and the existing NormalAppearance is left
            // untouched.
            if (Rectangle.IsEmptyRectangle)
            {
                return;
            }

            PdfStandardRectangle rect = Rectangle;

            int rotation = Rotation;

            double width = rect.Width;
            double height = rect.Height;

            // Only quarter turns in either direction swap the sides. For example, a 100 by 20
            // rectangle at rotation 90 gives an appearance 20 wide and 100 high.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double t = width;
                    width = height;
                    height = t;
                    break;
            }

            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.ResetContent();
            var m = HideReference();

            appearance.ContentStreamContainer[PdfNames.Matrix] = m;
            LoadDirectory(appearance);

            // Indexes 0 and 2 are taken off the width and 1 and 3 off the height, with 0 and 1 as
            // the origin. For example, width 100 with all borders 1 gives a rectangle 98 wide
            // starting at 1,1.
            double[] borders = UpdateEventHandler(appearance, false);

            PdfContentStreamUtility.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, borders[0], borders[1],
                                      width - borders[0] - borders[2], height - borders[1] - borders[3], 0);
            PdfContentStreamUtility.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

            // BuildTreeNode is dereferenced here, so the widget's Field must be a
            // PdfComboBoxField.
            if (Font == null || BuildTreeNode.SelectedIndex == -1)
            {
                return;
            }

            var dr = ProcessActivity[PdfNames.DR] as PdfCosDictionary;

            if (dr == null)
            {
                dr = new PdfCosDictionary();
                ProcessActivity[PdfNames.DR] = dr;
            }

            // A new Font dictionary replaces any existing one in DR, so DR lists only this font
            // afterwards.
            var fonts = new PdfCosDictionary();
            dr[PdfNames.Font] = fonts;
            fonts[Font.UntaggedBaseFont] = Font.FontDictionary;

            var da = RegisterVector(Font, TextColor);

            ProcessActivity[PdfNames.DA] = new PdfCosString(da);

            // Unlike DR, the appearance resources and their font dictionary are created only when
            // missing, so existing font entries there are kept.
            var resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            var rfonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (rfonts == null)
            {
                rfonts = new PdfCosDictionary();
                resources[PdfNames.Font] = rfonts;
            }

            rfonts[Font.UntaggedBaseFont] = Font.FontDictionary;

            // The ProcSet array is rebuilt each time rather than merged.
            var procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);

            resources[PdfNames.ProcSet] = procSet;

            // /Tx BMC opens the variable-text marked-content section that EMC closes after the
            // text.
            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

            var dsz = RegisterVector(Font, TextColor);

            // A DA font size of 0 means auto size. The content stream instead gets the operators
            // built at 10 points, and Size is then set back to 0.
            if (Font.Size == 0)
            {
                Font.Size = 10;
                dsz = RegisterVector(Font, TextColor);
                Font.Size = 0;
            }

            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, dsz);
            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

            // Centres the text vertically. For example, height 20 and CapHeight 12 give ty 4; a
            // negative result is clamped to 1.
            var ty = (height - Font.CapHeight) / 2d;

            if (ty < 0)
            {
                ty = 1;
            }

            // The left inset is twice the left border width, but at least 2: a border of 1.5 gives
            // 3, and a border of 0 gives 2.
            var tx = System.Math.Max(borders[0] * 2d, 2d);

            PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, new double[] { tx, ty });
            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

            // Shows the item's Name, not its Value, encoded by the font as a string operand.
            var ts = Font.EncodeTextOperand(BuildTreeNode.SelectedItem.Name);

            appearance.Graphics.ContentStream.InternalStream.Write(ts, 0, ts.Length);

            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

            // Called last, once all content has been written to the stream.
            appearance.Graphics.CompressAndClose();
        }

        #endregion
    }
}
