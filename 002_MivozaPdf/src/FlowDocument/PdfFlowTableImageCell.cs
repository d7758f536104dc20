/*
 * Sizes, splits and draws a raster image inside a flow table cell. GetCellHeight gets the border
 * half-widths and calls CalculateSize, which fits the image into the width left after margins and
 * borders and keeps the result in _size. The cell height is built from that size, GetCellParts
 * uses it to decide how the cell splits at a page break, and DrawCell places the image at _size
 * using the cell's alignment. DrawCell only reads _size, so a cell must be measured before it is
 * drawn.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowTableImageCell : PdfFlowTableCell
    {
        /// <summary>
        /// Image to draw; null leaves only the background and borders.
        /// </summary>
        private PdfImage _content;
        /// <summary>
        /// Requested size; 0 marks a side as unset, to be derived from the image's aspect ratio.
        /// </summary>
        private double _width = 0;
        private double _height = 0;
        /// <summary>
        /// Drawn size, written by CalculateSize.
        /// </summary>
        PdfSize _size;

        /// <summary>
        /// Width _size was last computed for; the initial 0 means a measurement at width 0 computes
        /// nothing.
        /// </summary>
        private double _cellWidth;


        public PdfFlowTableImageCell()
            : this((PdfImage)null)
        {
        }

        public PdfFlowTableImageCell(PdfImage content)
        {
            _content = content;
            _size = new PdfSize();
        }

        /// <summary>
        /// Copy used by CloneCell and GetCellParts: it shares the image reference, builds new
        /// margins and borders objects, turns Visible and ShowAlways off and carries over the
        /// computed _size, while _cellWidth restarts at 0 so the next measurement recomputes it.
        /// </summary>
        public PdfFlowTableImageCell(PdfFlowTableImageCell source)
        {
            _content = source._content;
            _width = source.ImageWidth;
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
            _size = new PdfSize(source._size.Width, source._size.Height);
            ColSpan = source.ColSpan;
            RowSpan = source.RowSpan;
        }

        /// <summary>
        /// This cell type adds false to the row's ContainsFormXObjects check.
        /// </summary>
        internal override bool AddForm
        {
            get
            {
                return false;
            }
        }

        public PdfImage Content
        {
            get { return _content; }
            set { _content = value; }
        }


        /// <summary>
        /// Negative values throw ArgumentOutOfRangeException; 0 means the width is derived.
        /// </summary>
        public double ImageWidth
        {
            get { return _width; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("ImageWidth");
                }

                _width = value;
            }
        }


        public double ImageHeight
        {
            get { return _height; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("ImageHeight");
                }

                _height = value;
            }
        }

        /// <summary>
        /// Recomputes only when availableWidth differs from the cached width, so a size or image
        /// changed afterwards at the same width keeps the old _size. The usable width subtracts
        /// both inner margins and both border half-widths; the border arguments are only summed, so
        /// their order is irrelevant. Example: availableWidth 300 with margins of 10 and no borders
        /// leaves 280.
        /// </summary>
        void CalculateSize(double availableWidth, double rightMargin, double leftMargin)
        {
            if (availableWidth != _cellWidth)
            {
                _cellWidth = availableWidth;
                double width = availableWidth - InnerMargins.Left - InnerMargins.Right - rightMargin - leftMargin;
                // Both sides set: the width is clamped and the height is kept, so 400 by 150
                // becomes 280 by 150 and the ratio is not kept.
                if (_width > 0 && _height > 0)
                {
                    _size = new PdfSize(_width > width ? width : _width, _height);
                }
                else
                {
                    // No image and at most one side set: _size keeps its previous value.
                    if (_content != null)
                    {
                        // Width over height; a 640 by 480 image gives about 1.333.
                        double aspectRatio = (double)_content.Width / (double)_content.Height;
                        if (_width > 0)
                        {
                            // Width only: a requested 400 is clamped to 280 and the height becomes
                            // 280 / 1.333 = 210.
                            _size = new PdfSize(_width > width ? width : _width, 0d);
                            _size.Height = _size.Width / aspectRatio;
                        }
                        else if (_height > 0)
                        {
                            // Height only: 150 gives a width of 200, which fits; 300 would give
                            // 400, so the image shrinks to 280 by 210.
                            _size = new PdfSize(_height * aspectRatio, _height);
                            if (_size.Width > width)
                            {
                                _size.Width = width;
                                _size.Height = _size.Width / aspectRatio;
                            }
                        }
                        else
                        {
                            // No size set: the image spans the usable width, 280 by 210.
                            _size = new PdfSize(width, width / aspectRatio);
                        }
                    }
                }
            }
        }

        internal override PdfFlowTableCell CloneCell()
        {
            return new PdfFlowTableImageCell(this);
        }

        /// <summary>
        /// Keeps layout, margins and borders but has no image to draw.
        /// </summary>
        internal override PdfFlowTableCell CloneCellWithoutContent()
        {
            PdfFlowTableImageCell newCell = CloneCell() as PdfFlowTableImageCell;
            newCell._content = null;
            return newCell;
        }

        /// <summary>
        /// Result is cached in the base fields widthForCellHeight and cellHeight. Height is the
        /// image height plus the top and bottom inner margins plus half the top and bottom borders,
        /// so 210 + 10 + 10 = 230.
        /// </summary>
        internal override double GetCellHeight(double availableWidth)
        {
            if (widthForCellHeight != availableWidth)
            {
                widthForCellHeight = availableWidth;
                cellHeight = 0;

                PdfPen top = GetTopBorder();
                double topLineWidth = top != null ? top.Width / 2 : 0;
                PdfPen right = GetRightBorder();
                double rightBorderWidth = right != null ? right.Width / 2 : 0;
                PdfPen bottom = GetBottomBorder();
                double bottomBorderWidth = bottom != null ? bottom.Width / 2 : 0;
                PdfPen left = GetLeftBorder();
                double leftBorderWidth = left != null ? left.Width / 2 : 0;

                CalculateSize(availableWidth, leftBorderWidth, rightBorderWidth);
                cellHeight = _size.Height + InnerMargins.Top + InnerMargins.Bottom + topLineWidth + bottomBorderWidth;
            }
            return cellHeight;
        }

        /// <summary>
        /// Returns exactly two parts, top then bottom. When the cell fits (strictly less than
        /// availableHeight), the top carries the image and the bottom is an empty split-mode
        /// remainder. Otherwise the top is an empty split-mode placeholder and the image goes whole
        /// into the bottom, so it is never sliced. The inner margins at the break are zeroed in
        /// each part.
        /// </summary>
        internal override PdfFlowTableCell[] GetCellParts(double availableWidth, double availableHeight)
        {
            PdfFlowTableImageCell topCell = null;
            PdfFlowTableImageCell bottomCell = this;
            double cellHeight = GetCellHeight(availableWidth);
            if (cellHeight < availableHeight)
            {
                topCell = new PdfFlowTableImageCell(this);
                topCell.InnerMargins.Bottom = 0;
                topCell.ColSpan = ColSpan;
                topCell.RowSpan = RowSpan;
                bottomCell = new PdfFlowTableImageCell(this);
                bottomCell._content = null;
                bottomCell.InnerMargins.Top = 0;
                bottomCell.ColSpan = ColSpan;
                bottomCell.RowSpan = RowSpan;
                bottomCell.IsInSplitMode = true;
            }
            else
            {
                topCell = new PdfFlowTableImageCell(this);
                topCell._content = null;
                topCell.InnerMargins.Bottom = 0;
                topCell.ColSpan = ColSpan;
                topCell.RowSpan = RowSpan;
                topCell.IsInSplitMode = true;
                bottomCell = new PdfFlowTableImageCell(this);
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
        /// Draws the background and borders first and the image over them. The default position
        /// sits inside the left and top margins plus half the border width.
        /// </summary>
        internal override void DrawCell(PdfGraphics graphics, int pageNumber, double xOffset, double yOffset, double availableWidth, double availableHeight)
        {
            AddRealTimeStroke(graphics, pageNumber, xOffset, yOffset, availableWidth, availableHeight);

            PdfPen top = GetTopBorder();
            double topLineWidth = top != null ? top.Width / 2 : 0;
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
                    // Centered over the whole width without margins: with xOffset 0, width 300 and
                    // a 280-wide image, x = 150 - 140 = 10.
                    case PdfGraphicAlign.Center:
                        x = xOffset + availableWidth / 2 - _size.Width / 2;
                        break;
                    // Far: right edge at the right margin and half border, so 300 - 10 - 0 - 280 =
                    // 10.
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
                graphics.DrawImage(_content, x, y, _size.Width, _size.Height);
            }
        }
    }
}
