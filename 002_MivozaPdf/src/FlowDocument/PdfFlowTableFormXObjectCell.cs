/*
 * Sizes, splits and draws a PDF form XObject inside a flow table cell. GetCellHeight works out the
 * border half-widths and passes them to CalculateSize. CalculateSize fits the XObject into the
 * width left after margins and borders and stores the result in _size. The cell height is that
 * height plus margins and borders. GetCellParts uses the height to split the cell at a page break.
 * DrawCell paints the background and borders, then places the XObject at _size according to the
 * cell's alignment, so the cell must be measured before it is drawn.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowTableFormXObjectCell : PdfFlowTableCell
    {
        /// <summary>
        /// XObject to draw; when null the cell draws only its background and borders.
        /// </summary>
        private PdfFormXObject _content;
        /// <summary>
        /// Requested drawing size; 0 means not set, and CalculateSize then derives the missing side
        /// from the XObject's own aspect ratio.
        /// </summary>
        private double _width = 0;
        private double _height = 0;
        /// <summary>
        /// Size the XObject is drawn at, filled in by CalculateSize and read by GetCellHeight and
        /// DrawCell.
        /// </summary>
        PdfSize _size;

        /// <summary>
        /// Available width that _size was last computed for; it starts at 0, so measuring at width
        /// 0 never computes a size.
        /// </summary>
        private double _cellWidth;


        public PdfFlowTableFormXObjectCell()
            : this((PdfFormXObject)null)
        {
        }

        public PdfFlowTableFormXObjectCell(PdfFormXObject content)
        {
            _content = content;
            _size = new PdfSize();
        }

        /// <summary>
        /// Copy used by CloneCell and GetCellParts: it shares the content reference, builds new
        /// margins and borders objects, turns Visible and ShowAlways off, and starts with an empty
        /// _size and a _cellWidth of 0, so the copy measures itself again.
        /// </summary>
        public PdfFlowTableFormXObjectCell(PdfFlowTableFormXObjectCell source)
        {
            _content = source._content;
            _width = source._width;
            _height = source._height;

            Background = source.Background;
            InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            if (source.Borders != null)
            {
                Borders = new PdfFlowContentBorders(source.Borders);
            }
            PrintCondition = source.PrintCondition;
            HorizontalAlign = source.HorizontalAlign;
            ShowAlways = false;
            VerticalAlign = source.VerticalAlign;
            Visible = false;
            _size = new PdfSize();
            ColSpan = source.ColSpan;
            RowSpan = source.RowSpan;
        }

        /// <summary>
        /// Cells of this type add false to the row's ContainsFormXObjects check.
        /// </summary>
        internal override bool AddForm
        {
            get
            {
                return false;
            }
        }

        public PdfFormXObject Content
        {
            get { return _content; }
            set { _content = value; }
        }


        /// <summary>
        /// Negative values throw ArgumentOutOfRangeException; 0 leaves the width to be derived from
        /// the height and aspect ratio.
        /// </summary>
        public double FormXObjectWidth
        {
            get { return _width; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectWidth");
                }

                _width = value;
            }
        }


        public double FormXObjectHeight
        {
            get { return _height; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectHeight");
                }

                _height = value;
            }
        }

        /// <summary>
        /// Recomputes _size only when availableWidth changes, so a width, height or content set
        /// after a measurement at the same width is not picked up. The usable width is
        /// availableWidth minus the inner left and right margins and both border half-widths; the
        /// two border arguments are only summed, so their order does not matter. Example:
        /// availableWidth 200, margins 5 each and 1-point borders (0.5 each) leave 189.
        /// </summary>
        void CalculateSize(double availableWidth, double rightMargin, double leftMargin)
        {
            if (availableWidth != _cellWidth)
            {
                _cellWidth = availableWidth;
                double width = availableWidth - InnerMargins.Left - InnerMargins.Right - rightMargin - leftMargin;
                // Both sides set: the width is clamped and the height is kept as given, so the
                // aspect ratio can change; 300 by 50 becomes 189 by 50.
                if (_width > 0 && _height > 0)
                {
                    _size = new PdfSize(_width > width ? width : _width, _height);
                }
                else
                {
                    // With no content and at most one side set, _size keeps whatever value it had
                    // before.
                    if (_content != null)
                    {
                        double aspectRatio = _content.Width / _content.Height;
                        // Width only: clamp it, then derive the height; for a 400 by 200 XObject
                        // (ratio 2), a requested 300 becomes 189 by 94.5.
                        if (_width > 0)
                        {
                            _size = new PdfSize(_width > width ? width : _width, 0d);
                            _size.Height = _size.Width / aspectRatio;
                        }
                        else if (_height > 0)
                        {
                            // Height only: the width comes from the ratio, so 50 gives 100 by 50;
                            // if that is wider than the usable width, both sides shrink and the
                            // ratio is kept.
                            _size = new PdfSize(_height * aspectRatio, _height);
                            if (_size.Width > width)
                            {
                                _size.Width = width;
                                _size.Height = _size.Width / aspectRatio;
                            }
                        }
                        else
                        {
                            // Neither side set: fill the usable width, so 400 by 200 becomes 189
                            // by 94.5.
                            _size = new PdfSize(width, width / aspectRatio);
                        }
                    }
                }
            }
        }

        internal override PdfFlowTableCell CloneCell()
        {
            return new PdfFlowTableFormXObjectCell(this);
        }

        /// <summary>
        /// Same copy as CloneCell, but it draws nothing except background and borders.
        /// </summary>
        internal override PdfFlowTableCell CloneCellWithoutContent()
        {
            PdfFlowTableFormXObjectCell newCell = CloneCell() as PdfFlowTableFormXObjectCell;
            newCell._content = null;
            return newCell;
        }

        /// <summary>
        /// Cached per available width in the base fields widthForCellHeight and cellHeight. Height
        /// is _size.Height plus the top and bottom inner margins plus half the top and bottom
        /// border widths; 94.5 + 5 + 5 + 0.5 + 0.5 gives 105.5.
        /// </summary>
        internal override double GetCellHeight(double availableWidth)
        {
            if (widthForCellHeight != availableWidth)
            {
                widthForCellHeight = availableWidth;
                cellHeight = 0;

                PdfPen top = GetTopBorder();
                double topLineWidth = top != null ? top.Width / 2d : 0;
                PdfPen right = GetRightBorder();
                double rightBorderWidth = right != null ? right.Width / 2d : 0;
                PdfPen bottom = GetBottomBorder();
                double bottomBorderWidth = bottom != null ? bottom.Width / 2d : 0;
                PdfPen left = GetLeftBorder();
                double leftBorderWidth = left != null ? left.Width / 2d : 0;
                CalculateSize(availableWidth, leftBorderWidth, rightBorderWidth);
                cellHeight = _size.Height + InnerMargins.Top + InnerMargins.Bottom + topLineWidth + bottomBorderWidth;
            }
            return cellHeight;
        }

        /// <summary>
        /// Always returns two parts, top first. If the whole cell fits (strictly less than
        /// availableHeight), the top keeps the XObject and the bottom is an empty split-mode
        /// continuation. Otherwise the top is an empty split-mode placeholder and the XObject moves
        /// whole to the bottom, so it is never cut. The top drops its bottom margin and the bottom
        /// drops its top margin, so no extra space appears at the break.
        /// </summary>
        internal override PdfFlowTableCell[] GetCellParts(double availableWidth, double availableHeight)
        {
            PdfFlowTableFormXObjectCell topCell = null;
            PdfFlowTableFormXObjectCell bottomCell = this;
            double cellHeight = GetCellHeight(availableWidth);
            if (cellHeight < availableHeight)
            {
                topCell = new PdfFlowTableFormXObjectCell(this);
                topCell.InnerMargins.Bottom = 0;
                topCell.ColSpan = ColSpan;
                topCell.RowSpan = RowSpan;
                bottomCell = new PdfFlowTableFormXObjectCell(this);
                bottomCell._content = null;
                bottomCell.InnerMargins.Top = 0;
                bottomCell.ColSpan = ColSpan;
                bottomCell.RowSpan = RowSpan;
                bottomCell.IsInSplitMode = true;
            }
            else
            {
                topCell = new PdfFlowTableFormXObjectCell(this);
                topCell._content = null;
                topCell.InnerMargins.Bottom = 0;
                topCell.ColSpan = ColSpan;
                topCell.RowSpan = RowSpan;
                topCell.IsInSplitMode = true;
                bottomCell = new PdfFlowTableFormXObjectCell(this);
                bottomCell.InnerMargins.Top = 0;
                bottomCell.ColSpan = ColSpan;
                bottomCell.RowSpan = RowSpan;
            }
            PdfFlowTableCell[] parts = new PdfFlowTableCell[2];
            parts[0] = topCell;
            parts[1] = bottomCell;
            return parts;
        }

        /// <summary>
        /// Background and borders are drawn first so the XObject is painted over them. The default
        /// (near) position is offset by the left and top margins plus half the border width.
        /// </summary>
        internal override void DrawCell(PdfGraphics graphics, int pageNumber, double xOffset, double yOffset, double availableWidth, double availableHeight)
        {
            AddRealTimeStroke(graphics, pageNumber, xOffset, yOffset, availableWidth, availableHeight);

            PdfPen top = GetTopBorder();
            double topLineWidth = top != null ? top.Width / 2d : 0;
            PdfPen right = GetRightBorder();
            double rightBorderWidth = right != null ? right.Width / 2 : 0;
            PdfPen bottom = GetBottomBorder();
            double bottomBorderWidth = bottom != null ? bottom.Width / 2 : 0;
            PdfPen left = GetLeftBorder();
            double leftBorderWidth = left != null ? left.Width / 2 : 0;
            DrawCellBrushAndBorders(graphics, top, right, bottom, left, xOffset, yOffset, availableWidth, availableHeight);

            if (_content != null)
            {
                double x = xOffset + InnerMargins.Left + leftBorderWidth;
                double y = yOffset + InnerMargins.Top + topLineWidth;
                PdfGraphicAlign align = GetActualHorizontalAlign(pageNumber);
                switch (align)
                {
                    // Centering ignores margins and borders and uses the whole width: with xOffset
                    // 10, width 200 and a 189-wide XObject, x = 10 + 100 - 94.5 = 15.5.
                    case PdfGraphicAlign.Center:
                        x = xOffset + availableWidth / 2 - _size.Width / 2;
                        break;
                    // Far puts the right edge against the right margin and half border: 10 + 200 -
                    // 5 - 0.5 - 189 = 15.5.
                    case PdfGraphicAlign.Far:
                        x = xOffset + availableWidth - InnerMargins.Right - rightBorderWidth - _size.Width;
                        break;
                }
                align = GetActualVerticalAlign(pageNumber);
                switch (align)
                {
                    case PdfGraphicAlign.Center:
                        y = yOffset + availableHeight / 2 - _size.Height / 2;
                        break;
                    case PdfGraphicAlign.Far:
                        y = yOffset + availableHeight - InnerMargins.Bottom - bottomBorderWidth - _size.Height;
                        break;
                }
                graphics.DrawFormXObject(_content, x, y, _size.Width, _size.Height);
            }
        }
    }
}
