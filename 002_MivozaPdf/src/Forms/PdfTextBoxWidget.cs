/*
 * Builds the normal appearance stream of a text-box form widget. Each rebuild creates a fresh
 * appearance sized to the widget rectangle, with width and height swapped for quarter-turn
 * rotations, and clips it to an inset rectangle. It registers the font in the widget's DR
 * dictionary and in the appearance's own resources, then writes a marked-content text block with
 * the text either laid out line by line or placed one character per comb cell. Align resolves the
 * Q entry up the Parent chain, and changing it triggers a rebuild. A font size of zero is
 * auto-sized for the duration of the build and then restored.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    public class PdfTextBoxWidget : PdfFieldWidget
    {
        public PdfTextBoxWidget() :
            base()
        {

        }

        internal PdfTextBoxWidget(PdfCosDictionary cosDictionary) :
            base(cosDictionary)
        {
        }

        /// <summary>
        /// Yields null when the owning field is not a PdfTextBoxField.
        /// </summary>
        internal PdfTextBoxField TextBoxField
        {
            get 
            {
                return Field as PdfTextBoxField;
            }

        }

        public PdfStringHorizontalAlign Align
        {
            get
            {
                PdfCosDictionary parent = CosDictionary[PdfNames.Parent] as PdfCosDictionary;
                // -1 is the "absent" marker: when the widget has no Q, each Parent dictionary is
                // tried in turn until one supplies it or the chain ends.
                int q = CosDictionary.GetKeyValueAsInt(PdfNames.Q, -1);
                while (q == -1 && parent != null)
                {
                    q = parent.GetKeyValueAsInt(PdfNames.Q, -1);
                    parent = parent[PdfNames.Parent] as PdfCosDictionary;
                }

                // With no Q anywhere in the chain, alignment falls back to 0, cast to the enum as
                // it stands.
                if (q == -1)
                {
                    q = 0;
                }

                return (PdfStringHorizontalAlign)q;
            }
            set
            {
                // Writing only on change avoids needless rebuilds; the value goes on the widget's
                // own dictionary, so it takes precedence over any Q inherited from a parent.
                if (value != this.Align)
                {
                    CosDictionary[PdfNames.Q] = new PdfCosNumber((int)value);
                    BuildAppearance();
                }
            }
        }

        internal override void BuildAppearance()
        {
            // When the appearance rectangle is empty, the existing appearance is kept
            // and nothing is regenerated.
            if (Rectangle.IsEmptyRectangle)
            {
                return;
            }

            PdfStandardRectangle rect = Rectangle;

            int rotation = Rotation;

            double width = rect.Width;
            double heigth = rect.Height;

            // For a quarter turn the appearance box is transposed, e.g. a 100 x 20 rectangle
            // rotated 90 gives an appearance 20 wide and 100 high.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                double h = width;
                width = heigth;
                heigth = h;
            }

            // Every call replaces the previous normal appearance; nothing from an earlier build is
            // reused.
            this.NormalAppearance = new PdfAnnotationAppearance(width, heigth);
            this.NormalAppearance.Graphics.ResetContent();

            PdfCosArray appearanceMatrix = HideReference();

            this.appearance.ContentStreamContainer[PdfNames.Matrix] = appearanceMatrix;

            LoadDirectory(this.appearance);

            // The rectangle below reads insets as left, bottom, right, top: on a 100 x 20 box with
            // all insets 1 the clip is x 1, y 1, 98 wide, 18 high.
            double[] insets = UpdateEventHandler(this.appearance, false);

            Pcl.PdfContentStreamUtility.DrawRectangle(this.appearance.Graphics.ContentStream.InternalStream, insets[0], insets[1], width - insets[0] - insets[2], heigth - insets[1] - insets[3], 0);
            // The non-zero clip confines every later mark, including the comb dividers and text,
            // to the inset rectangle.
            Pcl.PdfContentStreamUtility.ClipNonZero(this.appearance.Graphics.ContentStream.InternalStream);

            double charSpace = 0;

            if (this.TextBoxField.Comb)
            {
                // Comb cells split the full width evenly, e.g. width 100 and MaxLength 5 give
                // cells 20 wide.
                charSpace = width / TextBoxField.MaxLength;
                // Dividers are drawn only when the field dictionary has an /XFld entry and the
                // left inset is positive; with MaxLength 5 four vertical lines run at x 20, 40, 60
                // and 80 across the full height.
                if (this.TextBoxField.FieldDictionary["/XFld"] != null && insets[0] > 0)
                {
                    PdfPen pen = new PdfPen(this.BorderColor, 1);

                    for (int i = 1; i < TextBoxField.MaxLength; i++)
                    {
                        appearance.Graphics.DrawLine(pen, i * charSpace, 0, i * charSpace, heigth);
                    }
                }
            }

            // With no font the appearance keeps only the clip and any dividers.
            if (this.Font == null)
            {
                return;
            }

            PdfCosDictionary dr = this.CosDictionary[PdfNames.DR] as PdfCosDictionary;

            if (dr == null)
            {
                dr = new PdfCosDictionary();
                CosDictionary[PdfNames.DR] = dr;
            }

            // The DR font dictionary is replaced rather than merged, so it ends up holding only
            // this font, keyed by its UntaggedBaseFont.
            PdfCosDictionary drFont = new PdfCosDictionary();

            dr[PdfNames.Font] = drFont;

            drFont[Font.UntaggedBaseFont] = Font.FontDictionary;

            string drfont = RegisterVector(this.Font, this.TextColor);

            // DA is set from the string RegisterVector returns for the widget's own font and text
            // color.
            this.CosDictionary[PdfNames.DA] = new PdfCosString(drfont);

            string value = this.TextBoxField.Text ?? "";

            // A preset appearanceFont takes priority and is given the text's characters for its
            // subset; otherwise a TrueType font may be swapped for its composite form below.
            PdfFont fontToUse = this.appearanceFont;

            if (fontToUse == null)
            {
                fontToUse = this.Font;

                PdfTrueTypeFont ttf = this.Font as PdfTrueTypeFont;

                if (ttf != null)
                {
                    // Despite its name, this flag is true when some character is above 255, which
                    // sends the text to the font returned by ToCompositeFont.
                    bool textContainsOnlyBasePlaneCharacters = false;

                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] > 255)
                        {
                            textContainsOnlyBasePlaneCharacters = true;
                            break;
                        }
                    }

                    if (textContainsOnlyBasePlaneCharacters || !ttf.Encoding.CanEncode(value))
                    {
                        fontToUse = ttf.ToCompositeFont();
                        fontToUse.AddCharsToSubset(value);
                    }
                }
            }
            else
            {
                fontToUse.AddCharsToSubset(value);
            }

            // The appearance's Resources and Font dictionaries are created on demand, and the
            // chosen font is added under the same key used when registering it, so the font name
            // in the stream resolves.
            PdfCosDictionary asResources = this.appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (asResources == null)
            {
                asResources = new PdfCosDictionary();
                this.appearance.ContentStreamContainer[PdfNames.Resources] = asResources;
            }

            PdfCosDictionary asFont = asResources[PdfNames.Font] as PdfCosDictionary;

            if (asFont == null)
            {
                asFont = new PdfCosDictionary();
                asResources[PdfNames.Font] = asFont;
            }

            asFont[fontToUse.UntaggedBaseFont] = fontToUse.FontDictionary;

            // ProcSet is rebuilt and overwritten on every call.
            PdfCosArray procset = new PdfCosArray();

            procset.Add(PdfNames.PDF);
            procset.Add(PdfNames.Text);
            procset.Add(PdfNames.ImageC);
            procset.Add(PdfNames.ImageB);
            procset.Add(PdfNames.ImageI);

            asResources[PdfNames.ProcSet] = procset;

            // The /Tx BMC ... EMC marked-content pair wraps the BT ... ET text object; both are
            // closed together at the end.
            Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

            string drFontAndSize = RegisterVector(fontToUse, this.TextColor);

            // Size 0 means auto-size: start at 10; a non-empty single-line value is scaled to fit
            // width minus 4, e.g. width 104 with the text measuring 200 gives a scale of 0.5 and
            // size 5, with a floor of 4.
            bool fontWasAutoSized = (this.Font.Size == 0);

            if (fontWasAutoSized)
            {
                fontToUse.Size = 10;

                if (!this.TextBoxField.Multiline && value != "")
                {
                    double valueWidth = fontToUse.GetTextWidth(value);

                    double scale = (width - 4) / valueWidth;

                    fontToUse.Size *= scale;

                    if (fontToUse.Size < 4)
                    {
                        fontToUse.Size = 4;
                    }

                    // If the bounding-box height reaches the box height, the size is reduced to
                    // 80% of the box, e.g. a 1000-unit box at size 30 gives 30 against a height of
                    // 20, so the size becomes 30 * 16 / 30 = 16; this step can go below the floor
                    // of 4.
                    double valueHeight = (fontToUse.Metrics.BoundingBox.URY - fontToUse.Metrics.BoundingBox.LLY) * fontToUse.Size / 1000;

                    if (valueHeight >= heigth)
                    {
                        fontToUse.Size *= (0.8 * heigth) / valueHeight;
                    }
                }

                // The font is re-registered so the size written before the text matches the
                // computed one.
                drFontAndSize = RegisterVector(fontToUse, this.TextColor);
            }

            Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, drFontAndSize);
            Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "\n");

            // XFA presence only changes where the first multiline baseline sits.
            bool xfa = this.Field.Form != null ? !(this.Field.Form.AcroForm[PdfNames.XFA] == null) : false;

            List<string> linesToShow = null;

            double y = 0;

            double lineHeight = 1.2F;

            if (this.TextBoxField.Multiline)
            {
                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
                layoutOptions.Width = width - 4;
                layoutOptions.ForceLongWordsWrap = true;

                // Lines wrap to width minus 4, and words longer than a line are broken.
                linesToShow = Pcl.TextLayoutUtility.SplitLines(value, fontToUse, layoutOptions);

                if (!xfa)
                {
                    // First baseline sits one line height below the top with 2 units of margin,
                    // e.g. height 50 and size 10 give 50 - 2 - 12 = 36.
                    y = (heigth - 2) - fontToUse.Size * lineHeight;
                }
                else
                {
                    y = (heigth - 1) - fontToUse.CapHeight;
                }
            }
            else
            {
                linesToShow = new List<string>();
                linesToShow.Add(value);

                // A single line is centred on the cap height, e.g. height 20 and cap height 7 give
                // a baseline of 6.5.
                y = (heigth - fontToUse.CapHeight) / 2;
            }

            // A negative baseline, from a box shorter than the text, is pinned to 1.
            if (y < 0)
            {
                y = 1;
            }

            // This default is kept for any alignment the switch does not handle.
            double tx = insets[0] * 2;
            double lastPenPosition = 0;

            if (!this.TextBoxField.Comb)
            {
                // Td moves relative to the previous line start, so x is written as a difference
                // and y becomes -size * 1.2 after the first line; centred lines at x 30 and then
                // 40 emit Td 30 36 and then 10 -12.
                for (int i = 0; i < linesToShow.Count; i++)
                {
                    switch (this.Align)
                    {
                        case PdfStringHorizontalAlign.Left:
                        case PdfStringHorizontalAlign.Justified:
                            // Left and Justified start at twice the left inset, but never less
                            // than 2.
                            tx = Math.Max(insets[0] * 2, 2);
                            break;
                        case PdfStringHorizontalAlign.Center:
                            tx = (width - fontToUse.GetTextWidth(linesToShow[i])) / 2;
                            break;
                        case PdfStringHorizontalAlign.Right:
                            // Right leaves the right inset plus 2 units after the text.
                            tx = width - (insets[2] + 2) - fontToUse.GetTextWidth(linesToShow[i]);
                            break;
                        default:
                            break;
                    }

                    Pcl.PdfTokenWriter.WriteNumber(this.appearance.Graphics.ContentStream.InternalStream, new double[] { tx - lastPenPosition, y });
                    Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    // Trailing CR and LF are dropped so line breaks are not encoded as glyphs.
                    byte[] contents = fontToUse.EncodeTextOperand(linesToShow[i].TrimEnd('\r', '\n'));
                    this.appearance.Graphics.ContentStream.InternalStream.Write(contents, 0, contents.Length);

                    Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    lastPenPosition = tx;

                    y = -fontToUse.Size * lineHeight;
                }
            }
            else
            {
                int startIndex = 0;

                // Right alignment fills the last cells, e.g. MaxLength 5 and "abc" start at cell
                // 2; Center and other values start at cell 0.
                switch (this.Align)
                {
                    case PdfStringHorizontalAlign.Left:
                        startIndex = 0;
                        break;
                    case PdfStringHorizontalAlign.Right:
                        startIndex = TextBoxField.MaxLength - value.Length;
                        break;
                    default:
                        break;
                }

                double lastCharWidth = 0;
                for (int i = 0; i < value.Length; i++)
                {
                    string charText = TextBoxField.Text.Substring(i, 1);
                    double charWidth = fontToUse.GetTextWidth(charText);

                    // Each glyph is centred in its cell and Td is relative: with 20-unit cells and
                    // 8-unit glyphs, cell 0 sits at 6 and cell 1 at 26, written as 6 and then 20,
                    // while y is 0 after the first glyph so all glyphs stay on one baseline.
                    double newCharPos = (startIndex + i) * charSpace + ((charSpace - charWidth) / 2);
                    double charX = newCharPos - lastCharWidth;

                    Pcl.PdfTokenWriter.WriteNumber(this.appearance.Graphics.ContentStream.InternalStream, new double[] { charX, y });
                    Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    byte[] contents = fontToUse.EncodeTextOperand(value.Substring(i, 1));
                    this.appearance.Graphics.ContentStream.InternalStream.Write(contents, 0, contents.Length);

                    Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    lastCharWidth = newCharPos;
                    y = 0;
                }
            }

            // The auto-size marker is restored only when the widget's own font was resized; a
            // composite or preset appearance font keeps the computed size.
            if (fontWasAutoSized && this.Font == fontToUse)
            {
                this.Font.Size = 0;
            }

            Pcl.PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

            this.appearance.Graphics.CompressAndClose();
        }
    }
}
