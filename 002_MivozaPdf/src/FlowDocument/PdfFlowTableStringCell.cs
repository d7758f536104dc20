/*
 * Holds one table cell's text together with its font, brush and wrapping switches, and lays that
 * text out for the flow table in three steps that use the same border and margin arithmetic.
 * GetCellHeight measures the cell for a given width and caches the result. GetCellParts splits the
 * cell in two at a page break. DrawCell calls DrawCellBrushAndBorders and then draws the text.
 * Single-line cells are measured as one font size tall and move across a break whole, while
 * multiline cells are wrapped by PdfTextEngine and can be cut between lines. Every clone and split
 * part is built by the copy constructor.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowTableStringCell : PdfFlowTableCell
    {
        /// <summary>
        /// Text to draw. When it is null or empty, GetCellHeight uses the base height. When it is
        /// null, DrawCell draws no text, but an empty string is still passed to DrawString.
        /// </summary>
        private string cellContent;
        private bool isMultiline;
        private bool forceWrap;
        /// <summary>
        /// A null brush makes DrawCell skip the text; DrawCellBrushAndBorders is still called.
        /// </summary>
        private PdfBrush contentBrush;
        /// <summary>
        /// A null font makes GetCellHeight use the base height and makes DrawCell skip the text.
        /// </summary>
        private PdfFont contentFont;
        /// <summary>
        /// Represents PDF flow table string cell (designed for alphabetical information content presentation).
        /// </summary>
        public PdfFlowTableStringCell()
            : this("")
        {
        }

        /// <summary>
        /// Represents PDF flow table string cell (designed for alphabetical information content presentation) with specified string content.
        /// </summary>
        public PdfFlowTableStringCell(string content)
            : this(content, false)
        {
        }

        /// <summary>
        /// Represents PDF flow table string cell (designed for alphabetical information content presentation) with specified string content and multi line flag.
        /// </summary>
        public PdfFlowTableStringCell(string content, bool multiline)
        {
            cellContent = content;
            isMultiline = multiline;
            // New cells start with 10-point Helvetica in black. The copy constructor does not
            // apply these defaults; it takes the source's font and brush instead.
            contentFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            contentBrush = new PdfBrush(PdfRgbColor.Black);
        }

        /// <summary>
        /// Copy PdfFlowTableStringCell object.
        /// </summary>
        /// <param name="source">Source object</param>
        public PdfFlowTableStringCell(PdfFlowTableStringCell source)
        {
            // Every clone and every split part is built here, so any setting that must survive
            // CloneCell or GetCellParts has to be copied in this constructor.
            cellContent = source.cellContent;
            isMultiline = source.isMultiline;
            forceWrap = source.forceWrap;
            this.Background = source.Background;
            contentBrush = source.contentBrush;
            contentFont = source.contentFont;
            // Margins and borders get new objects, so GetCellParts can zero a part's top or bottom
            // margin without changing the cell it was split from. When the source has no borders,
            // this constructor leaves Borders unset.
            this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            if (source.Borders != null)
            {
                this.Borders = new PdfFlowContentBorders(source.Borders);
            }
            this.PrintCondition = source.PrintCondition;
            this.HorizontalAlign = source.HorizontalAlign;
            // ShowAlways and Visible are not taken from the source: every copy starts with both
            // set to false.
            this.ShowAlways = false;
            this.VerticalAlign = source.VerticalAlign;
            this.Visible = false;
            this.ColSpan = source.ColSpan;
            this.RowSpan = source.RowSpan;
        }

        /// <summary>
        /// The string content which will be placed inside the cell
        /// </summary>
        public string Content
        {
            get
            {
                return cellContent;
            }
            set
            {
                cellContent = value;
            }
        }

        /// <summary>
        /// The flag indicates that content will be placed in multi lines
        /// when sufficient space available and it will be wrapped to next line
        /// when all available width is exhausted
        /// </summary>
        public bool Multiline
        {
            get
            {
                return isMultiline;
            }
            // Switches both layout paths. When false, the text is measured as one font size tall
            // and is never cut at a page break. When true, the text is wrapped to the cell width
            // and GetCellParts may split it between lines.
            set
            {
                isMultiline = value;
            }
        }

        /// <summary>
        /// If set to true - long words (without delimiters) will be wrapped on next line
        /// </summary>
        public bool ForceLongWordsWrap
        {
            get
            {
                return forceWrap;
            }
            // Passed to the text engine only when measuring, splitting and drawing multiline
            // cells; single-line cells ignore it.
            set
            {
                forceWrap = value;
            }
        }

        /// <summary>
        /// Gets or sets a color of the content.
        /// </summary>
        public PdfBrush Color
        {
            get
            {
                return contentBrush;
            }
            set
            {
                contentBrush = value;
            }
        }

        /// <summary>
        /// Gets or sets the font of the content.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return contentFont;
            }
            set
            {
                contentFont = value;
            }
        }

        internal override PdfFlowTableCell CloneCell()
        {
            return new PdfFlowTableStringCell(this);
        }

        /// <summary>
        /// Keeps the copy's style, margins, borders and spans but clears its text, so its measured
        /// height comes from the base class.
        /// </summary>
        internal override PdfFlowTableCell CloneCellWithoutContent()
        {
            PdfFlowTableStringCell cell = CloneCell() as PdfFlowTableStringCell;
            cell.cellContent = "";
            return cell;
        }

        /// <summary>
        /// Returns the height needed at the given width: the top and bottom margins, plus half of
        /// the top and bottom border pens, plus the text height.
        /// </summary>
        internal override double GetCellHeight(double available)
        {
            // The height is cached against the width it was measured for. A call with the same
            // width returns the stored value without measuring again, even if the content, font or
            // margins have changed since.
            if (widthForCellHeight != available)
            {
                widthForCellHeight = available;
                cellHeight = 0;

                // Each half-width is named after a different side than the pen it comes from:
                // leftBorder is from the top pen, topBorder from the right, rightBorder from the
                // bottom and bottomBorder from the left. DrawCell uses the same pairing.
                PdfPen leftBorderPen = GetTopBorder();
                double leftBorder = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;
                PdfPen topBorderPen = GetRightBorder();
                double topBorder = topBorderPen != null ? topBorderPen.Width / 2 : 0;
                PdfPen rightBorderPen = GetBottomBorder();
                double rightBorder = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;
                PdfPen bottomBorderPen = GetLeftBorder();
                double bottomBorder = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

                if (!String.IsNullOrEmpty(cellContent) && contentFont != null)
                {
                    // Vertical space adds the left and right half-widths, and the wrap width takes
                    // off the top and bottom ones. This pairing matches AssignNumber, so
                    // measuring and drawing stay in agreement.
                    cellHeight += InnerMargins.Top + InnerMargins.Bottom + leftBorder + rightBorder;
                    if (isMultiline)
                    {
                        // The wrap width is the given width less both side margins and the left
                        // and right half-widths. For example, 100 wide with margins of 3 and 3 and
                        // side pens 1 wide gives 100 - 3 - 3 - 0.5 - 0.5 = 93.
                        cellHeight += PdfTextEngine.GetStringHeight(cellContent, contentFont, available - InnerMargins.Left - InnerMargins.Right - bottomBorder - topBorder, forceWrap);
                    }
                    else
                    {
                        // A single line counts as exactly the font size. With margins of 2 and 2
                        // and top and bottom pens 1 wide, 10-point text gives 2 + 2 + 0.5 + 0.5 +
                        // 10 = 15.
                        cellHeight += contentFont.Size;
                    }
                }
                else
                {
                    // Empty text or a missing font: the height comes wholly from the base class,
                    // and it is cached like a measured value.
                    cellHeight = base.GetCellHeight(available);
                }
            }
            return cellHeight;
        }

        /// <summary>
        /// Splits the cell at a page break into two new copies, the first meant for availableHeight
        /// and the second holding the rest. The first copy has no bottom margin and the second no
        /// top margin, so the break adds no margin space.
        /// </summary>
        internal override PdfFlowTableCell[] GetCellParts(double available, double availableHeight)
        {
            PdfFlowTableStringCell newCell1 = null;
            PdfFlowTableStringCell newCell2 = this;
            if (isMultiline)
            {
                PdfPen leftBorderPen = GetTopBorder();
                double leftBorder = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;
                PdfPen topBorderPen = GetLeftBorder();
                double topBorder = topBorderPen != null ? topBorderPen.Width / 2 : 0;
                PdfPen rightBorderPen = GetRightBorder();
                double rightBorder = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;

                // The box height subtracts only the top margin and top half-width, because the
                // first part's bottom margin is set to 0 below. The returned string is used as the
                // leading part of the text.
                string substr = PdfTextEngine.GetStringInBox(cellContent, contentFont, available - InnerMargins.Left - InnerMargins.Right - topBorder - rightBorder, availableHeight - InnerMargins.Top - leftBorder, forceWrap);

                if (substr != "")
                {
                    newCell1 = new PdfFlowTableStringCell(this);
                    newCell1.cellContent = substr;
                    newCell1.InnerMargins.Bottom = 0;
                    newCell1.ColSpan = ColSpan;
                    newCell1.RowSpan = RowSpan;

                    newCell2 = new PdfFlowTableStringCell(this);
                    // The remainder starts right after the fitted prefix. For example, 40
                    // characters with 25 fitting leaves the last 15 for the second part.
                    newCell2.cellContent = cellContent.Substring(substr.Length);
                    newCell2.InnerMargins.Top = 0;
                    newCell2.ColSpan = ColSpan;
                    newCell2.RowSpan = RowSpan;
                }
                else
                {
                    // Nothing fits: the first part is an empty placeholder flagged IsInSplitMode,
                    // and the second part keeps the whole text.
                    newCell1 = new PdfFlowTableStringCell(this);
                    newCell1.cellContent = "";
                    newCell1.InnerMargins.Bottom = 0;
                    newCell1.ColSpan = ColSpan;
                    newCell1.RowSpan = RowSpan;
                    newCell1.IsInSplitMode = true;

                    newCell2 = new PdfFlowTableStringCell(this);
                    newCell2.InnerMargins.Top = 0;
                    newCell2.ColSpan = ColSpan;
                    newCell2.RowSpan = RowSpan;
                }
            }
            else
            {
                double cellheight;
                cellheight = GetCellHeight(available);
                // Single-line text is never cut. It stays in the first part only when its full
                // height is strictly less than the space left, so a cell 15 high with exactly 15
                // available moves to the second part.
                if (cellheight < availableHeight)
                {
                    newCell1 = new PdfFlowTableStringCell(this);
                    newCell1.InnerMargins.Bottom = 0;
                    newCell1.ColSpan = ColSpan;
                    newCell1.RowSpan = RowSpan;

                    newCell2 = new PdfFlowTableStringCell(this);
                    newCell2.cellContent = "";
                    newCell2.InnerMargins.Top = 0;
                    newCell2.ColSpan = ColSpan;
                    newCell2.RowSpan = RowSpan;
                    // The empty second part is flagged IsInSplitMode, just as the empty first part
                    // is in the other branches.
                    newCell2.IsInSplitMode = true;
                }
                else
                {
                    newCell1 = new PdfFlowTableStringCell(this);
                    newCell1.cellContent = "";
                    newCell1.InnerMargins.Bottom = 0;
                    newCell1.ColSpan = ColSpan;
                    newCell1.RowSpan = RowSpan;
                    newCell1.IsInSplitMode = true;

                    newCell2 = new PdfFlowTableStringCell(this);
                    newCell2.InnerMargins.Top = 0;
                    newCell2.ColSpan = ColSpan;
                    newCell2.RowSpan = RowSpan;
                }
            }
            return new PdfFlowTableCell[2] { newCell1, newCell2 };
        }

        /// <summary>
        /// Draws into the rectangle X, Y, width, height given by the table. The text is laid out
        /// inside the margins and border half-widths, using the effective alignment for the column.
        /// </summary>
        internal override void DrawCell(PdfGraphics graphics, int column, double X, double Y, double width, double height)
        {
            AddRealTimeStroke(graphics, column, X, Y, width, height);

            PdfPen leftBorderPen = GetTopBorder();
            double leftBorder = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;
            PdfPen topBorderPen = GetRightBorder();
            double topBorder = topBorderPen != null ? topBorderPen.Width / 2 : 0;
            PdfPen rightBorderPen = GetBottomBorder();
            double rightBorder = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;
            PdfPen bottomBorderPen = GetLeftBorder();
            double bottomBorder = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

            // Background and borders go first, so the text is drawn over them.
            DrawCellBrushAndBorders(graphics, leftBorderPen, topBorderPen, rightBorderPen, bottomBorderPen, X, Y, width, height);

            // Text, font and brush must all be set; if any of them is null, only the step above
            // runs.
            if (cellContent != null && contentFont != null && contentBrush != null)
            {
                PdfStringAppearanceOptions txtAppearance = new PdfStringAppearanceOptions();
                txtAppearance.Brush = contentBrush;
                txtAppearance.Font = contentFont;

                PdfStringLayoutOptions txtLayout = new PdfStringLayoutOptions();
                // The default anchor is the top-left inner corner: X plus the left margin plus the
                // left half-width, and Y plus the top margin plus the top half-width.
                txtLayout.X = X + InnerMargins.Left + bottomBorder;
                txtLayout.Y = Y + InnerMargins.Top + leftBorder;

                PdfGraphicAlign align = GetActualHorizontalAlign(column);
                switch (align)
                {
                    case PdfGraphicAlign.Near:
                        txtLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        break;

                    case PdfGraphicAlign.Center:
                        txtLayout.HorizontalAlign = PdfStringHorizontalAlign.Center;
                        if (!isMultiline)
                        {
                            // Centred single-line text is anchored at the cell's middle regardless
                            // of margins; for example, X = 50 and width = 100 give 100. Multiline
                            // text keeps the left anchor and is centred within the Width set
                            // below.
                            txtLayout.X = X + width / 2;
                        }
                        break;

                    case PdfGraphicAlign.Far:
                        txtLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                        if (!isMultiline)
                        {
                            // Right-aligned single-line text is anchored at the inner right edge.
                            // With X = 50, width = 100, a right margin of 3 and a right pen 1
                            // wide, the anchor is 50 + 100 - 3 - 0.5 = 146.5.
                            txtLayout.X = X + width - InnerMargins.Right - topBorder;
                        }
                        break;
                }

                align = GetActualVerticalAlign(column);
                switch (align)
                {
                    case PdfGraphicAlign.Near:
                        txtLayout.VerticalAlign = PdfStringVerticalAlign.Top;
                        break;

                    case PdfGraphicAlign.Center:
                        txtLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
                        if (!isMultiline)
                        {
                            // As with horizontal centring, the single-line anchor is the plain
                            // middle of the cell, Y + height / 2, and margins are ignored.
                            txtLayout.Y = Y + height / 2;
                        }
                        break;

                    case PdfGraphicAlign.Far:
                        txtLayout.VerticalAlign = PdfStringVerticalAlign.Bottom;
                        if (!isMultiline)
                        {
                            txtLayout.Y = Y + height - InnerMargins.Bottom - rightBorder;
                        }
                        break;
                }

                // Only multiline text gets a box: the cell size less the margins and all four
                // half-widths. Single-line layouts set no Width or Height and rely on the anchor
                // alone.
                if (isMultiline)
                {
                    txtLayout.Width = width - InnerMargins.Left - InnerMargins.Right - bottomBorder - topBorder;
                    txtLayout.Height = height - InnerMargins.Top - InnerMargins.Bottom - leftBorder - rightBorder;
                    txtLayout.ForceLongWordsWrap = forceWrap;
                }

                graphics.DrawString(cellContent, txtAppearance, txtLayout);
            }
        }
    }
}
