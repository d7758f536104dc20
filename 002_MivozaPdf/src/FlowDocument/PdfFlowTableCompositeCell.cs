/*
 * A table cell that holds an ordered list of flow content items, stacks them top to bottom, and
 * can measure, split and draw them. GetCellHeight adds item heights to the margins and half border
 * widths, and caches the sum for the last width asked for. GetCellParts walks the items against an
 * available height and returns a two-element array: the part that fits, then the remainder.
 * DrawCell paints the background and borders, then arranges and draws each item, moving down by
 * the offset each Arrange reports. The copy constructor builds a new content collection filled
 * with the source's items.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowTableCompositeCell : PdfFlowTableCell
    {
        /// <summary>
        /// Holds the cell's content items and is exposed as Content; the constructors create it, so
        /// it is not null afterwards.
        /// </summary>
        private PdfFlowContentCollection parentSession;

        public PdfFlowTableCompositeCell()
        {
            this.parentSession = new PdfFlowContentCollection();
        }

        // Create a copy of PdfFlowTableCompositeCell instance
        public PdfFlowTableCompositeCell(PdfFlowTableCompositeCell source) : this()
        {
            this.Background = source.Background;
            // Margins are rebuilt from the source, while Borders are copied only when the source
            // has them, so a copy of a borderless cell keeps whatever Borders the new instance
            // starts with.
            this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

            if (source.Borders != null)
            {
                this.Borders = new PdfFlowContentBorders(source.Borders);
            }
            this.PrintCondition = source.PrintCondition;

            this.HorizontalAlign = source.HorizontalAlign;
            // ShowAlways and Visible are set to false in every copy rather than taken from the
            // source.
            this.ShowAlways = false;
            this.VerticalAlign = source.VerticalAlign;
            this.Visible = false;
            this.ColSpan = source.ColSpan;
            this.RowSpan = source.RowSpan;

            // Items are added in the source's order, which keeps the stacking order used for
            // measuring and drawing.
            for (int i = 0; i < source.parentSession.Count; i++)
                this.parentSession.Add(source.parentSession[i]);
        }

        public PdfFlowContentCollection Content => parentSession;

        internal override PdfFlowTableCell CloneCell()
        {
            return new PdfFlowTableCompositeCell(this);
        }

        internal override PdfFlowTableCell CloneCellWithoutContent()
        {
            // CloneCell fills the new cell's own collection, so clearing it leaves this cell's
            // content untouched.
            PdfFlowTableCompositeCell cell = CloneCell() as PdfFlowTableCompositeCell;
            cell.parentSession.Clear();
            return cell;
        }

        internal override double GetCellHeight(double syncObjectAvailable)
        {
            // The height is recomputed only when the width differs from the last width measured;
            // otherwise the cached cellHeight is returned.
            if (widthForCellHeight != syncObjectAvailable)
            {
                widthForCellHeight = syncObjectAvailable;
                cellHeight = 0;

                PdfPen leftBorder = GetTopBorder();
                // Each border contributes half of its pen width, or zero when the getter returns
                // no pen.
                double leftBorderHeight = leftBorder != null ? leftBorder.Width / 2 : 0;

                PdfPen rightBorder = GetRightBorder();
                double rightBorderHeight = rightBorder != null ? rightBorder.Width / 2 : 0;

                PdfPen topBorder = GetBottomBorder();
                double topBorderHeight = topBorder != null ? topBorder.Width / 2 : 0;

                PdfPen bottomBorder = GetLeftBorder();
                double bottomBorderHeight = bottomBorder != null ? bottomBorder.Width / 2 : 0;

                // Example: margins top 2 and bottom 2, a top pen of width 1 (0.5) and a bottom pen
                // of width 2 (1) give a starting height of 5.5 before item heights are added.
                cellHeight = InnerMargins.Top + InnerMargins.Bottom + leftBorderHeight + topBorderHeight;
                // Example: width 100, left and right margins of 3, and left and right pens of
                // width 1 leave 100 - 6 - 0.5 - 0.5 = 93 for the items.
                double availableWidthLocal = syncObjectAvailable - InnerMargins.Left - InnerMargins.Right - bottomBorderHeight - rightBorderHeight;

                for (int i = 0; i < parentSession.Count; i++)
                {
                    // InitializeArrange is called on each item before it is measured, and again in the
                    // drawing loop before layout. Keep that order if either loop is changed.
                    parentSession[i].InitializeArrange();
                    cellHeight += parentSession[i].GetContentHeight(availableWidthLocal);
                }
            }

            return cellHeight;
        }

        /// <summary>
        /// Returns {fitting part, remainder}. A null or empty first part with this cell as the
        /// remainder means nothing fits here.
        /// </summary>
        internal override PdfFlowTableCell[] GetCellParts(double syncObjectAvailable, double outputLength)
        {
            PdfFlowTableCompositeCell cell0 = null;
            PdfFlowTableCompositeCell cell1 = this;

            PdfPen leftBorder = GetTopBorder();
            double leftBorderHeight = leftBorder != null ? leftBorder.Width / 2 : 0;

            PdfPen topBorder = GetBottomBorder();
            double topBorderHeight = topBorder != null ? topBorder.Width / 2 : 0;

            PdfPen bottomBorder = GetLeftBorder();
            double bottomBorderHeight = bottomBorder != null ? bottomBorder.Width / 2 : 0;

            PdfPen rightBorder = GetRightBorder();
            double rightBorderHeight = rightBorder != null ? rightBorder.Width / 2 : 0;

            double availableWidthLocal = syncObjectAvailable - InnerMargins.Left - InnerMargins.Right - bottomBorderHeight - rightBorderHeight;
            // Only the top margin is subtracted here, and the first part's bottom margin is set to
            // zero below.
            double availableHeightLocal = outputLength - InnerMargins.Top - leftBorderHeight - topBorderHeight;
            double heightSum = 0;
            double contentHeight = 0;

            int elemIndex = 0;
            // Stops at the first item that would overflow; if all items fit, elemIndex ends equal
            // to Count. Example: available 50 and items of 20, 25 and 10 stop at index 2 with
            // heightSum 45.
            for (elemIndex = 0; elemIndex < parentSession.Count; elemIndex++)
            {
                contentHeight = parentSession[elemIndex].GetContentHeight(availableWidthLocal);

                if (heightSum + contentHeight > availableHeightLocal)
                    break;

                heightSum += contentHeight;
            }

            // With no room at all, the first part is an empty split-mode copy and the whole cell
            // is carried over unchanged.
            if (availableHeightLocal < 0)
            {
                cell0 = (PdfFlowTableCompositeCell)CloneCellWithoutContent();
                cell0.IsInSplitMode = true;

                cell1 = this;
            }
            else if (elemIndex < parentSession.Count)
            {
                // Split returns two portions. Index 0 is what fits in the leftover height and
                // index 1 is the remainder, and either may be null.
                PdfFlowContent[] contentPortions = parentSession[elemIndex].Split(availableWidthLocal, availableHeightLocal - heightSum);

                // If even the first item yields no fitting portion, the result matches the no-room
                // case.
                if (contentPortions[0] == null && elemIndex == 0)
                {
                    cell0 = (PdfFlowTableCompositeCell)CloneCellWithoutContent();
                    cell0.IsInSplitMode = true;

                    cell1 = this;
                }
                else
                {
                    // Both parts are fresh copies. Zeroing the first part's bottom margin and the
                    // second part's top margin removes the margin gap where they meet.
                    cell0 = (PdfFlowTableCompositeCell)CloneCellWithoutContent();
                    cell0.InnerMargins.Bottom = 0;

                    cell1 = (PdfFlowTableCompositeCell)CloneCellWithoutContent();
                    cell1.InnerMargins.Top = 0;

                    // Items before the break go whole into the first part. The split item's
                    // portions go to either side, and the items after it go to the remainder; in
                    // the example above, index 2 is split with 5 units of height left.
                    for (int i = 0; i < elemIndex; i++)
                        cell0.Content.Add(parentSession[i]);

                    if (contentPortions[0] != null)
                        cell0.Content.Add(contentPortions[0]);

                    if (contentPortions[1] != null)
                        cell1.Content.Add(contentPortions[1]);

                    for (int i = elemIndex + 1; i < parentSession.Count; i++)
                        cell1.Content.Add(parentSession[i]);
                }
            }
            else
            {
                // Everything fits, so the first part holds all the content and the remainder is an
                // empty copy that is not marked as in split mode.
                cell0 = (PdfFlowTableCompositeCell)CloneCell();
                cell0.InnerMargins.Bottom = 0;

                cell1 = (PdfFlowTableCompositeCell)CloneCellWithoutContent();
            }

            return new PdfFlowTableCell[2] { cell0, cell1 };
        }

        /// <summary>
        /// From their use below, namesEnabled and parentFilter are the cell's left and top, and
        /// values and previousVariable are its width and height.
        /// </summary>
        internal override void DrawCell(PdfGraphics syncObjectAvailable, int outputLength, double namesEnabled, double parentFilter, double values, double previousVariable)
        {
            AddRealTimeStroke(syncObjectAvailable, outputLength, namesEnabled, parentFilter, values, previousVariable);

            PdfPen leftBorder = GetTopBorder();
            double leftBorderHeight = leftBorder != null ? leftBorder.Width / 2 : 0;

            PdfPen rightBorder = GetRightBorder();
            double rightBorderHeight = rightBorder != null ? rightBorder.Width / 2 : 0;

            PdfPen topBorder = GetBottomBorder();
            double topBorderHeight = topBorder != null ? topBorder.Width / 2 : 0;

            PdfPen bottomBorder = GetLeftBorder();
            double bottomBorderHeight = bottomBorder != null ? bottomBorder.Width / 2 : 0;

            double availableWidthLocal = values - InnerMargins.Left - InnerMargins.Right - bottomBorderHeight - rightBorderHeight;
            // Unlike GetCellParts, both top and bottom margins are subtracted here.
            double availableHeightLocal = previousVariable - InnerMargins.Top - InnerMargins.Bottom - leftBorderHeight - topBorderHeight;

            DrawCellBrushAndBorders(syncObjectAvailable, leftBorder, rightBorder, topBorder, bottomBorder, namesEnabled, parentFilter, values, previousVariable);

            double left = namesEnabled + InnerMargins.Left + bottomBorderHeight;
            double top = parentFilter + InnerMargins.Top + leftBorderHeight;

            // Near keeps top at the inner edge. Example for Center: cell height 100 and content
            // height 60 move the content down by 20.
            switch (VerticalAlign)
            {
                case PdfGraphicAlign.Center:
                    top = parentFilter + (previousVariable - GetCellHeight(values)) / 2 + InnerMargins.Top + leftBorderHeight;
                    break;
                case PdfGraphicAlign.Far:
                    top = parentFilter + previousVariable - GetCellHeight(values) + InnerMargins.Top + leftBorderHeight;
                    break;
            }

            double nextPosition = 0;

            // Three bound rectangles; the first starts at the cell's corner with zero size.
            // Arrange and Draw receive them to update and read.
            PdfVisualRectangle[] prevBounds = new PdfVisualRectangle[3] { new PdfVisualRectangle(namesEnabled, parentFilter, 0, 0), new PdfVisualRectangle(), new PdfVisualRectangle() };

            for (int i = 0; i < parentSession.Count; i++)
            {
                // left is reset for each item so one item's horizontal shift does not carry over
                // to the next.
                left = namesEnabled + InnerMargins.Left + bottomBorderHeight;

                parentSession[i].InitializeArrange();
                parentSession[i].Arrange(left, top, availableWidthLocal, availableHeightLocal, prevBounds, ref nextPosition);

                // Only items that report Near alignment are moved by the cell's horizontal
                // alignment. Other items keep the position set by Arrange.
                if (parentSession[i].GetGraphicAlign() == PdfGraphicAlign.Near)
                {
                    switch (HorizontalAlign)
                    {
                        case PdfGraphicAlign.Center:
                            // The shift uses the width of the previous bounds at index 2, which
                            // Arrange has just filled for this item.
                            left = namesEnabled + (values - prevBounds[2].Width) / 2;
                            break;
                        case PdfGraphicAlign.Far:
                            // Example: width 200 and bounds width 50 put left at namesEnabled +
                            // 150.
                            left = namesEnabled + values - prevBounds[2].Width;
                            break;
                    }

                    // All three rectangles are moved to the shifted left, offset by the item's
                    // outer margin and then its inner margin, so Draw sees bounds that match the
                    // new position.
                    prevBounds[0].Left = left + parentSession[i].OuterMargins.Left;
                    prevBounds[1].Left = left + parentSession[i].OuterMargins.Left + parentSession[i].InnerMargins.Left;
                    prevBounds[2].Left = left;
                }

                parentSession[i].Draw(syncObjectAvailable, left, top, availableWidthLocal, availableHeightLocal, prevBounds);

                // nextPosition, set by Arrange through ref, moves the next item down. Items are
                // therefore stacked vertically in collection order.
                top += nextPosition;
            }
        }
    }
}
