/*
 * Lays out a grid of table cells for a flow document, breaks it across pages, and draws it onto
 * PDF graphics. InitializeArrange copies the rows into a working list and maps spanning cells.
 * Each Arrange call then places the rows that fit from where the last call stopped, and returns 1
 * when all rows fit, 0 when rows remain, or -1 when none fit. Draw paints only the rows chosen by
 * that last Arrange. Split and GetContentHeight each start a fresh InitializeArrange and Arrange.
 * When a row or a spanning cell is cut at a page break, Arrange edits the working rows, the row
 * heights, the occupancy map and the span records together.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument {
	/// <summary>
	/// A table owns a separate header table that shares its column array. The header is laid out
	/// and drawn above the body on every page.
	/// </summary>
	public class PdfFlowTableContent
		: PdfFlowContent {
		#region Implementation
		/// <summary>
		/// One record per spanning cell. It holds the cell's top-left grid position and how many
		/// rows and columns it covers, both clipped to the table's edges. It also holds the width
		/// and height last computed for drawing it.
		/// </summary>
		private class CellSpanInfo
		{
			internal PdfFlowTableCell cell;
			internal int rowIndex;
			internal int colIndex;
			internal int rowSpan;
			internal int colSpan;
			/// <summary>
			/// Set by FitRowHeightInWidth to the sum of the widths of the columns the cell covers.
			/// Draw and the split code use it in place of a single column width.
			/// </summary>
			internal double finalCellWidth;
			internal double finalRowHeight;
		}

		/// <summary>
		/// Orders span records by left column only. SpanMapDistribute relies on this to visit cut
		/// spans from left to right.
		/// </summary>
		private class CellSpanColumnComparer : IComparer<CellSpanInfo>
		{
			public int Compare(CellSpanInfo x, CellSpanInfo y)
			{
				if (x.colIndex < y.colIndex)
				{
					return -1;
				}

				if (x.colIndex > y.colIndex)
				{
					return 1;
				}

				return 0;
			}
		}
		#endregion

		/// <summary>
		/// The array is shared by reference with the header table and with the tables that Split
		/// creates.
		/// </summary>
		private PdfFlowTableColumn[] columns;
		/// <summary>
		/// A working copy of the Rows entries for the current layout. Row splits replace entries
		/// and insert new ones here without touching Rows itself.
		/// </summary>
		private PdfFlowTableRowCollection virtualRows;
		/// <summary>
		/// Point widths, recomputed on each Arrange from the column settings and the space
		/// available.
		/// </summary>
		private double[] columnWidths;
		/// <summary>
		/// Parallel to virtualRows. It holds the height of each working row and gains an entry
		/// whenever a row is split.
		/// </summary>
		private double[] virtualRowHeights;
		/// <summary>
		/// One byte array per working row, one byte per column. 0 marks a plain cell slot, 1 marks
		/// a slot covered by a span, and 2 marks a span's top-left anchor.
		/// </summary>
		private List<byte[]> tableMap;
		/// <summary>
		/// Keyed by the anchor cell of each span. GetTableCell checks it first to decide whether a
		/// grid slot is covered.
		/// </summary>
		private Dictionary<PdfFlowTableCell, CellSpanInfo> spanMap;
		private PdfFlowTableContent headerTable;
		private PdfFlowTableRowCollection rows;
		private double minRowHeight;
		private PdfFlowTableCell defaultCell;
		private PdfPen border;
		/// <summary>
		/// The number of Arrange calls since InitializeArrange that placed at least one row. Zero
		/// means the table's top margins still have to be laid out.
		/// </summary>
		private int pageCount;
		/// <summary>
		/// Counts consecutive Arrange calls that returned -1. A successful call resets it, and
		/// InitializeArrange leaves it unchanged.
		/// </summary>
		private int pageNonFittableCount;
		/// <summary>
		/// firstRowIndex and lastRowIndex bound the working rows placed by the last Arrange, both
		/// inclusive. A last index of -1 makes the next page start at row 0.
		/// </summary>
		private int firstRowIndex;
		private int lastRowIndex;

		/// <summary>
		/// The slack allowed when relative widths sum slightly past the table width, as rounded
		/// percentages can (3 columns of 33.333...%).
		/// </summary>
		private const double widthTolerance = 0.1d;

		/// <summary>
		/// Sets up the shared defaults only. Columns stay null, so the public constructors must
		/// supply them.
		/// </summary>
		protected PdfFlowTableContent()
		{
			rows = new PdfFlowTableRowCollection(this);
			spanMap = new Dictionary<PdfFlowTableCell, CellSpanInfo>();
			defaultCell = new PdfFlowTableStringCell();
			defaultCell.InnerMargins = new PdfFlowContentMargins(1d);
			pageCount = 0;
			pageNonFittableCount = 0;
		}

		/// <summary>
		/// Each column gets an equal share as a percentage of the table width. For 4 columns that
		/// is 25 each, and ComputeColumnWidths turns it into 25% of the content width.
		/// </summary>
		public PdfFlowTableContent(int columnCount)
			: this()
		{
			if (columnCount <= 0)
			{
				throw new ArgumentOutOfRangeException("columnCount");
			}

			this.columns = new PdfFlowTableColumn[columnCount];
			for (int index = 0; index < columnCount; ++index)
			{
				this.columns[index] = new PdfFlowTableColumn();
				this.columns[index].Width = 100d / columnCount;
				this.columns[index].WidthIsRelativeToTable = true;
			}

			this.columnWidths = new double[columnCount];
			// The header table is built with the header flag set, so it has no header of its own.
			this.headerTable = new PdfFlowTableContent(this.columns, true);
		}

		public PdfFlowTableContent(PdfFlowTableColumn[] columns)
			: this(columns, false)
		{
		}

		/// <summary>
		/// With isHeader true, headerTable stays null. Code that reaches a header's own header
		/// checks for null first.
		/// </summary>
		private PdfFlowTableContent(PdfFlowTableColumn[] columns, bool isHeader)
			: this()
		{
			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			if (columns.Length <= 0)
			{
				throw new ArgumentOutOfRangeException("columns.Length");
			}

			for (int index = 0; index < columns.Length; ++index)
			{
				if (columns[index] == null)
				{
					throw new ArgumentNullException("columns[" + index + "]");
				}
			}

			this.columns = columns;
			this.columnWidths = new double[columns.Length];
			if (isHeader == false)
			{
				this.headerTable = new PdfFlowTableContent(columns, true);
			}
		}

		#region Properties

		public PdfFlowTableColumn[] Columns
		{
			get { return this.columns; }
			internal set { this.columns = value; }
		}

		/// <summary>
		/// Returns the live width array, so a caller sees the widths from the most recent Arrange.
		/// </summary>
		internal double[] PrintReference
		{
			get { return this.columnWidths; }
		}

		/// <summary>
		/// Reads the header table's Rows. A table built as a header has no header table of its own.
		/// </summary>
		public PdfFlowTableRowCollection HeaderRows
		{
			get { return this.headerTable.Rows; }
		}

		public PdfFlowTableRowCollection Rows
		{
			get { return this.rows; }
		}

		public double MinRowHeight
		{
			get
			{
				return this.minRowHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("MinRowHeight");
				}
				this.minRowHeight = value;
			}
		}

		public PdfFlowTableCell DefaultCell
		{
			get
			{
				return this.defaultCell;
			}
			set
			{
				this.defaultCell = value;
			}
		}

		public PdfPen Border
		{
			get
			{
				return this.border;
			}
			set
			{
				this.border = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Builds a new cell of the same kind as DefaultCell, copying its settings. Content
		/// replaces the default content only when it suits the kind: any object's ToString for
		/// text, a PdfImage for image cells, a PdfFormXObject for form cells. Other content is
		/// ignored.
		/// </summary>
		public PdfFlowTableCell CreateCell(object cellContent)
		{
			if (this.defaultCell == null)
			{
				throw new NullReferenceException("A new cell cannot be created when DefaultCell is null.");
			}

			PdfFlowTableCell newCell = null;

			PdfFlowTableStringCell textCell = this.defaultCell as PdfFlowTableStringCell;
			if (textCell != null)
			{
				PdfFlowTableStringCell newTextCell = new PdfFlowTableStringCell();
				newTextCell.Background = textCell.Background;
				newTextCell.Color = textCell.Color;
				newTextCell.Content = textCell.Content;
				newTextCell.Font = textCell.Font;
				newTextCell.HorizontalAlign = textCell.HorizontalAlign;
				newTextCell.ShowAlways = textCell.ShowAlways;
				newTextCell.VerticalAlign = textCell.VerticalAlign;
				newTextCell.Visible = textCell.Visible;
				// A new margins object is made, so editing the new cell's margins leaves
				// DefaultCell unchanged.
				newTextCell.InnerMargins = new PdfFlowContentMargins(textCell.InnerMargins);
				newTextCell.Multiline = textCell.Multiline;

				// A null content leaves the content copied from DefaultCell in place.
				if (cellContent != null)
				{
					newTextCell.Content = cellContent.ToString();
				}

				newCell = newTextCell;
			}
			else
			{
				PdfFlowTableImageCell imageCell = this.defaultCell as PdfFlowTableImageCell;
				if (imageCell != null)
				{
					PdfFlowTableImageCell newImageCell = new PdfFlowTableImageCell(imageCell);

					PdfImage image = cellContent as PdfImage;
					if (image != null)
					{
						newImageCell.Content = image;
					}

					newCell = newImageCell;
				}
				else
				{
					PdfFlowTableFormXObjectCell formXObjectCell = this.defaultCell as PdfFlowTableFormXObjectCell;
					if (formXObjectCell != null)
					{
						PdfFlowTableFormXObjectCell newFormXObjectCell = new PdfFlowTableFormXObjectCell(formXObjectCell);

						PdfFormXObject formXObject = cellContent as PdfFormXObject;
						if (formXObject != null)
						{
							newFormXObjectCell.Content = formXObject;
						}

						newCell = newFormXObjectCell;
					}
				}
			}

			// The borders object is rebuilt rather than shared, so later border edits on one cell
			// do not reach the other.
			if (this.defaultCell.Borders != null)
			{
				newCell.Borders = new PdfFlowContentBorders();
				newCell.Borders.Top = this.defaultCell.Borders.Top;
				newCell.Borders.DrawTop = this.defaultCell.Borders.DrawTop;
				newCell.Borders.Bottom = this.defaultCell.Borders.Bottom;
				newCell.Borders.DrawBottom = this.defaultCell.Borders.DrawBottom;
				newCell.Borders.Left = this.defaultCell.Borders.Left;
				newCell.Borders.DrawLeft = this.defaultCell.Borders.DrawLeft;
				newCell.Borders.Right = this.defaultCell.Borders.Right;
				newCell.Borders.DrawRight = this.defaultCell.Borders.DrawRight;
			}

			return newCell;
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Measures the table by laying it out on one very tall page and taking the outer
		/// rectangle's height. The result is cached until a different width is asked for. Each new
		/// measurement calls InitializeArrange, which discards any layout state left by an earlier
		/// Arrange.
		/// </summary>
		public override double GetContentHeight(double width)
		{
			if (this.widthForContentHeight != width)
			{
				this.widthForContentHeight = width;

				double tempHeight = 0d;
				PdfVisualRectangle[] rectangles = { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

				this.InitializeArrange();
				this.Arrange(0d, 0d, width, 999999999d, rectangles, ref tempHeight);

				this.contentHeight = rectangles[2].Height;
			}

			return this.contentHeight;
		}

		/// <summary>
		/// Arranges the table from a fresh start in the given space. The result decides whether the
		/// table stays whole, moves whole to the next part, or is cut into two new tables at the
		/// last row that fit.
		/// </summary>
		internal override PdfFlowContent[] Split(double width, double height)
		{
			PdfFlowContent[] parts = new PdfFlowContent[2];
			double tempHeight = 0d;
			PdfVisualRectangle[] rectangles = { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
			this.InitializeArrange();
			int fitResult = this.Arrange(0d, 0d, width, height, rectangles, ref tempHeight);

			// -1 means not even the first row fit, so the whole table goes to the second part.
			if (fitResult == -1)
			{
				parts[0] = null;
				parts[1] = this;
			}
			else if (fitResult == 0)
			{
				// Split table
				PdfFlowTableContent tablePart1 = new PdfFlowTableContent(this.columns);
				// The first part drops its bottom margins and the second drops its top margins, so
				// no gap appears where the table is cut. Both share the column array and the
				// default cell.
				tablePart1.DefaultCell = this.defaultCell;
				tablePart1.Background = this.Background;
				tablePart1.Border = this.border;
				tablePart1.MinRowHeight = this.MinRowHeight;
				if (this.OuterMargins != null)
				{
					tablePart1.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
					tablePart1.OuterMargins.Bottom = 0;
				}
				if (this.InnerMargins != null)
				{
					tablePart1.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
					tablePart1.InnerMargins.Bottom = 0;
				}
				// virtualRows may hold the two halves of a row that Arrange split. The first half
				// ends part one and the second half starts part two.
				for (int index = 0; index <= this.lastRowIndex; ++index)
				{
					tablePart1.Rows.Add(this.virtualRows[index].CloneRow());
				}

				PdfFlowTableContent tablePart2 = new PdfFlowTableContent(this.columns);
				tablePart2.DefaultCell = this.defaultCell;
				tablePart2.Background = this.Background;
				tablePart2.Border = this.border;
				tablePart2.MinRowHeight = this.MinRowHeight;
				if (this.OuterMargins != null)
				{
					tablePart2.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
					tablePart2.OuterMargins.Top = 0;
				}
				if (this.InnerMargins != null)
				{
					tablePart2.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
					tablePart2.InnerMargins.Top = 0;
				}
				for (int index = this.lastRowIndex + 1; index < this.virtualRows.Count; ++index)
				{
					tablePart2.Rows.Add(this.virtualRows[index].CloneRow());
				}
				// Both parts take copies of the header rows, which are laid out at the top of each.
				for (int index = 0; index < this.HeaderRows.Count; ++index)
				{
					tablePart1.HeaderRows.Add(this.HeaderRows[index].CloneRow());
					tablePart2.HeaderRows.Add(this.HeaderRows[index].CloneRow());
				}

				parts[0] = tablePart1;
				parts[1] = tablePart2;
			}
			else
			{
				// Result 1: all rows fit, so the table is kept whole and nothing carries over.
				parts[0] = this;
				parts[1] = null;
			}


			return parts;
		}

		/// <summary>
		/// This must run before the first Arrange of a layout. It resets the page state so that
		/// Arrange starts at row 0, copies the rows into the working list, and rebuilds the span
		/// and occupancy maps from them.
		/// </summary>
		internal override void InitializeArrange()
		{
			// The header takes the table's background and border before its own layout is reset.
			if ((this.headerTable != null) && (this.headerTable.Rows.Count > 0))
			{
				this.headerTable.Background = this.Background;
				this.headerTable.Border = this.border;
				this.headerTable.InitializeArrange();
			}

			this.pageCount = 0;
			this.firstRowIndex = 0;
			this.lastRowIndex = -1;

			// Heights start at each row's minimum. FitRowHeightInWidth raises them once column
			// widths are known.
			this.virtualRowHeights = new double[this.rows.Count];
			for (int index = 0; index < this.virtualRowHeights.Length; ++index)
			{
				this.virtualRowHeights[index] = this.rows[index].MinHeight;
			}

			//update actual rows
			this.virtualRows = new PdfFlowTableRowCollection(this);
			// The same row objects are copied in. Arrange later swaps in split halves in this list
			// only.
			for (int virtualIndex = 0; virtualIndex < this.rows.Count; ++virtualIndex)
			{
				this.virtualRows.Add(this.rows[virtualIndex]);
			}

			this.BuildSpanMap();
		}

		/// <summary>
		/// Places rows from the row after the last placed one until the height runs out, splitting
		/// the row at the break when it allows that. It fills rectangles 0, 1 and 2 with the
		/// content box, the box including inner margins, and the box including outer margins. It
		/// returns 1, 0 or -1 as described for Split.
		/// </summary>
		internal override int Arrange(double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] rectangles, ref double finalHeight)
		{
			double headerHeight = 0d, actualAvailableHeight = availableHeight;

			// The header is laid out on every page. It takes this table's margins without the
			// bottom ones, and from the second page on without the top ones as well. Its outer
			// height is then taken from the space left for the body.
			if ((this.headerTable != null) && (this.headerTable.Rows.Count > 0))
			{
				this.headerTable.InitializeArrange();
				this.headerTable.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
				this.headerTable.OuterMargins.Bottom = 0;
				this.headerTable.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
				this.headerTable.InnerMargins.Bottom = 0;
				if (this.pageCount > 0)
				{
					this.headerTable.OuterMargins.Top = 0;
					this.headerTable.InnerMargins.Top = 0;
				}

				this.headerTable.Arrange(x, y, availableWidth, availableHeight, rectangles, ref finalHeight);
				actualAvailableHeight -= rectangles[2].Height;
				headerHeight = rectangles[2].Height;
			}

			// Continues after the rows placed by the previous call. After InitializeArrange, -1 +
			// 1 gives row 0.
			this.firstRowIndex = this.lastRowIndex + 1;

			double partWidth = availableWidth - (OuterMargins.Left + OuterMargins.Right);
			double contentWidth = partWidth - (InnerMargins.Left + InnerMargins.Right);
			double finalTableWidth = ComputeColumnWidths(contentWidth);

			// Column widths must be computed first, because cell heights depend on the widths.
			FitRowHeightInWidth(actualAvailableHeight);

			// The top margins count only on the first page with no header, because a header's
			// height already includes them.
			double totalHeight = OuterMargins.Top + InnerMargins.Top;
			if ((this.pageCount > 0) || ((this.headerTable != null) && (this.headerTable.Rows.Count > 0)))
			{
				totalHeight = 0;
			}

			int rowIndex = 0;
			double rowHeight = 0d;
			for (rowIndex = this.firstRowIndex; rowIndex < this.virtualRows.Count; ++rowIndex)
			{
				rowHeight = this.virtualRowHeights[rowIndex];

				if (totalHeight + rowHeight > actualAvailableHeight)
				{
					if (rowIndex == this.firstRowIndex)
					{
						// A first row that cannot be split is still tried on a fresh page. Once
						// the table has started, or after more than two consecutive -1 results,
						// the layout error is thrown.
						if ((this.virtualRows[rowIndex].ContainsFormXObjects == true) || (this.virtualRows[rowIndex].EnableRowSplit == false))
						{
							if ((this.pageCount > 0) || (this.pageNonFittableCount > 2))
							{
								throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because a row cannot be fitted in the available space.");
							}
						}
					}

					bool rowSplitted = false;
					// The height left on this page. The row is split only when this exceeds the
					// row's minimum height and the row allows splitting.
					double partRowHeight = actualAvailableHeight - totalHeight;

					if ((partRowHeight > this.virtualRows[rowIndex].MinHeight) && (this.virtualRows[rowIndex].EnableRowSplit == true))
					{
						PdfFlowTableRow[] partialRows = CopyRowPartially(this.virtualRows[rowIndex], partRowHeight);

						if (partialRows[0] != null)
						{
							// The first half fills the rest of the page. Its map row is duplicated
							// and a zero height is inserted, keeping tableMap and
							// virtualRowHeights in step with the inserted second half.
							this.virtualRowHeights[rowIndex] = partRowHeight;

							DuplicateTableMapRow(rowIndex);
							InsertRowHeight(rowIndex + 1, 0d);

							this.virtualRows[rowIndex] = partialRows[0];
							this.virtualRows.Insert(rowIndex + 1, partialRows[1]);

							totalHeight = actualAvailableHeight;
							rowSplitted = true;

							// Counts the first half as placed, so rowIndex - 1 below is the last
							// row on this page in both cases.
							++rowIndex;
						}
					}

					// Spans that cross the break are cut into a part for this page and a part for
					// the next.
					SpanMapDistribute(rowIndex - 1, rowSplitted);
					break;
				}

				totalHeight += rowHeight;
			}

			int result = 1;

			totalHeight += headerHeight;

			// No row was placed while rows remain, so the table reports -1 without advancing. An
			// empty table skips this and returns 1.
			if (rowIndex == this.firstRowIndex && rowIndex < this.virtualRows.Count)
			{
				this.pageNonFittableCount++;
				return -1;
			}

			finalHeight = totalHeight;

			// On the first page the boxes start below the margins above them. With outer 5 and
			// inner 3 top margins, the content box moves down by 8 and shrinks by 8.
			rectangles[0].Left = x + OuterMargins.Left + InnerMargins.Left;
			rectangles[0].Top = y;
			rectangles[0].Width = finalTableWidth;
			rectangles[0].Height = totalHeight;
			if (this.pageCount == 0)
			{
				rectangles[0].Top += OuterMargins.Top + InnerMargins.Top;
				rectangles[0].Height -= OuterMargins.Top + InnerMargins.Top;
			}

			rectangles[1].Left = x + OuterMargins.Left;
			rectangles[1].Top = y;
			rectangles[1].Width = finalTableWidth + (InnerMargins.Left + InnerMargins.Right);
			rectangles[1].Height = totalHeight;
			if (this.pageCount == 0)
			{
				rectangles[1].Top += OuterMargins.Top;
				rectangles[1].Height -= OuterMargins.Top;
			}

			rectangles[2].Left = x;
			rectangles[2].Top = y;
			rectangles[2].Width = finalTableWidth + (InnerMargins.Left + InnerMargins.Right) + (OuterMargins.Left + OuterMargins.Right);
			rectangles[2].Height = totalHeight;

			// Records this page as used and remembers the last placed row, which the next Arrange
			// continues from and Draw stops at.
			++this.pageCount;
			this.pageNonFittableCount = 0;
			this.lastRowIndex = rowIndex - 1;

			if (rowIndex < this.virtualRows.Count)
			{
				result = 0;
			}
			else
			{
				// Bottom margins are added only on the page that ends the table, and each box is
				// capped at the available height.
				rectangles[1].Height += InnerMargins.Bottom;
				if (rectangles[1].Height > availableHeight)
				{
					rectangles[1].Height = availableHeight;
				}

				rectangles[2].Height += InnerMargins.Bottom + OuterMargins.Bottom;
				if (rectangles[2].Height > availableHeight)
				{
					rectangles[2].Height = availableHeight;
				}

				finalHeight = rectangles[2].Height;
			}

			return result;
		}

		/// <summary>
		/// Draws the background, then the header, then the body rows from the last Arrange. The
		/// rectangles must be the ones that Arrange filled.
		/// </summary>
		internal override void Draw(PdfGraphics graphics, double availableHeight, double availableWidth, double xOffset, double yOffset, PdfVisualRectangle[] rectangles)
		{
			if (this.Background != null)
			{
				graphics.DrawRectangle(this.Background, rectangles[1].Left,
															rectangles[1].Top,
															rectangles[1].Width,
															rectangles[1].Height);
			}

			double headerHeight = 0;

			if ((this.headerTable != null) && (this.headerTable.Rows.Count > 0))
			{
				this.headerTable.Draw(graphics, availableHeight, availableWidth, xOffset, yOffset, rectangles);
				headerHeight = this.headerTable.GetContentHeight(xOffset);
				headerHeight = headerHeight - this.headerTable.OuterMargins.Top - this.headerTable.OuterMargins.Bottom - this.headerTable.InnerMargins.Top - this.headerTable.InnerMargins.Bottom;
			}

			PdfFlowTableCell cell = null;
			int index = 0;

			// Body rows start below the header's height without its margins, measured from the top
			// of the content box.
			double height = rectangles[0].Top + headerHeight;

			double actualRowHeight = 0;

			for (int rowIndex = this.firstRowIndex; rowIndex <= this.lastRowIndex; rowIndex++)
			{
				double width = rectangles[0].Left;
				actualRowHeight = this.virtualRowHeights[rowIndex];

				for (index = 0; index < this.columns.Length; index++)
				{
					cell = GetTableCell(rowIndex, index);

					if (cell != null)
					{
						// Span anchors draw across their combined width and height. Covered slots
						// return null and draw nothing.
						double partcellWidth = this.columnWidths[index];
						double partRowHeight = actualRowHeight;
						CellSpanInfo cellInfo;
						if (this.spanMap.TryGetValue(cell, out cellInfo) == true)
						{
							partcellWidth = cellInfo.finalCellWidth;
							partRowHeight = cellInfo.finalRowHeight;
						}

						cell.DrawCell(graphics, index, width, height, partcellWidth, partRowHeight);
					}

					// x moves by every column's width, covered or not, so later cells stay on
					// their columns.
					width += this.columnWidths[index];
				}

				height += actualRowHeight;
			}
		}

		#endregion

		#region PartMethods
		/// <summary>
		/// Rebuilds tableMap and spanMap from the working rows. Each spanning cell's logical
		/// position in its row is turned into a grid column by skipping covered slots. Its
		/// rectangle is clipped to the table, and if that rectangle is free, the cell is marked and
		/// recorded.
		/// </summary>
		private void BuildSpanMap()
		{
			this.spanMap.Clear();
			this.tableMap = new List<byte[]>();
			for (int rowIndex = 0; rowIndex < this.virtualRows.Count; ++rowIndex)
			{
				this.tableMap.Add(new byte[this.columns.Length]);
			}

			int r, c, r2, c2, c4;
			PdfFlowTableRow row;
			PdfFlowTableCell cell;
			bool spanMapError = false;

			for (r = 0; r < this.virtualRows.Count; ++r)
			{
				row = this.virtualRows[r];
				for (c = 0; c < row.Cells.Count; c++)
				{
					cell = row.Cells[c];
					if ((cell.ColSpan > 1) || (cell.RowSpan > 1))
					{
						c2 = -1;
						int baseC2 = -1;

						// Finds the c-th slot in this row that is not covered by an earlier span.
						// For a row mapped [1,1,0,0], logical cell 0 lands in column 2.
						for (int column2 = 0; column2 < this.columns.Length; column2++)
						{
							if (this.tableMap[r][column2] != 1)
							{
								++baseC2;
								if (baseC2 == c)
								{
									c2 = column2;
									break;
								}

							}
						}

						// A cell with no free slot left stops the scan of the rest of this row.
						if (c2 < 0)
						{
							break;
						}

						int r3 = Math.Min(this.virtualRows.Count, r + (int)cell.RowSpan);
						int c3 = Math.Min(this.columns.Length, c2 + (int)cell.ColSpan);

						// A span clipped down to one slot is not recorded and is treated as a
						// plain cell.
						if ((r3 - r > 1) || (c3 - c2 > 1))
						{
							for (r2 = r; r2 < r3 && !spanMapError; ++r2)
							{
								for (c4 = c2; c4 < c3 && !spanMapError; ++c4)
								{
									// Any occupied slot in the rectangle sets the error flag. No
									// span is recorded while the flag is set.
									spanMapError = (this.tableMap[r2][c4] != 0);
								}
							}

							if (spanMapError == false)
							{
								for (r2 = r; r2 < r3; ++r2)
								{
									for (c4 = c2; c4 < c3; ++c4)
									{
										this.tableMap[r2][c4] = 1;
									}
								}

								// The top-left slot changes from covered to anchor, which counts
								// it as a cell position in later lookups.
								this.tableMap[r][c2] = 2;

								CellSpanInfo info = new CellSpanInfo();
								info.cell = cell;
								info.rowIndex = r;
								info.colIndex = c2;
								info.rowSpan = r3 - info.rowIndex;
								info.colSpan = c3 - c2;

								spanMap[cell] = info;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes point widths for the columns and returns the total of fixed and relative
		/// widths. Fixed widths are points and relative ones are percentages of the given width.
		/// Columns with Width 0 share what remains. For width 500, fixed 100, relative 50 and one
		/// zero column: 100 + 250 = 350 is returned, and the zero column gets 150.
		/// </summary>
		private double ComputeColumnWidths(double width)
		{
			double overallWidth = 0d;
			double unsetWidthCount = 0d;

			int index;
			for (index = 0; index < this.columns.Length; ++index)
			{
				if (this.columns[index].WidthIsRelativeToTable == false)
				{
					this.columnWidths[index] = this.columns[index].Width;
					overallWidth += this.columnWidths[index];
				}

				// A zero width counts as unset whether fixed or relative. Such a column gets 0
				// below, then a share of the remainder.
				if (this.columns[index].Width == 0)
				{
					unsetWidthCount++;
				}
			}

			// Fixed widths alone must fit. Relative widths are then checked against the tolerance.
			if (overallWidth > width)
			{
				throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
			}

			double finalWidth = overallWidth;

			for (int columnIndex = 0; columnIndex < this.columns.Length; ++columnIndex)
			{

				if (this.columns[columnIndex].WidthIsRelativeToTable)
				{
					this.columnWidths[columnIndex] = width * this.columns[columnIndex].Width / 100;
					finalWidth += this.columnWidths[columnIndex];
				}
			}

			if (finalWidth - width > widthTolerance)
			{
				throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
			}

			if (unsetWidthCount > 0)
			{
				double remainder = (width - finalWidth) / unsetWidthCount;

				for (int columnIndex = 0; columnIndex < this.columns.Length; ++columnIndex)
				{
					if (this.columns[columnIndex].Width == 0)
					{
						this.columnWidths[columnIndex] = remainder;
					}
				}
			}
			// The shares given to unset columns are not included in the returned total.
			return finalWidth;
		}

		/// <summary>
		/// Recomputes heights for the rows not yet placed. Each row becomes as tall as its tallest
		/// single-row cell at the cell's column width. A spanning cell's needed height is then
		/// spread by adding any shortfall to the last row it covers.
		/// </summary>
		private void FitRowHeightInWidth(double height)
		{
			double rowHeight = 0d;
			double cellHeight = 0d;

			double cellWidth = 0d;

			int rowIndex, columnIndex, columnEndIndex;
			PdfFlowTableCell cell;
			CellSpanInfo cellInfo = null;

			for (rowIndex = this.firstRowIndex; rowIndex < this.virtualRows.Count; ++rowIndex)
			{
				// Only rows from firstRowIndex on are reset. Rows placed on earlier pages keep
				// their heights.
				this.virtualRowHeights[rowIndex] = this.virtualRows[rowIndex].MinHeight;
			}

			for (rowIndex = this.firstRowIndex; rowIndex < this.virtualRows.Count; ++rowIndex)
			{
				rowHeight = this.virtualRowHeights[rowIndex];
				cellHeight = 0d;

				for (columnIndex = 0; columnIndex < this.columns.Length; ++columnIndex)
				{
					cell = GetTableCell(rowIndex, columnIndex);
					if (cell != null)
					{
						cellWidth = 0;
						// The width is summed over all columns the cell spans, clipped at the
						// table edge.
						columnEndIndex = Math.Min(columnIndex + (int)cell.ColSpan, this.columns.Length);
						for (int index = columnIndex; index < columnEndIndex; ++index)
						{
							cellWidth += this.columnWidths[index];
						}

						cellHeight = cell.GetCellHeight(cellWidth);

						// Records the span's width and its height so far. Rows below still have
						// their starting heights at this point, so the height is revisited in the
						// pass after this loop.
						if (this.spanMap.TryGetValue(cell, out cellInfo) == true)
						{
							cellInfo.finalCellWidth = cellWidth;
							cellInfo.finalRowHeight = 0;

							columnEndIndex = Math.Min(rowIndex + (int)cell.RowSpan, this.virtualRows.Count);
							for (int index = rowIndex; index < columnEndIndex; ++index)
							{
								cellInfo.finalRowHeight += this.virtualRowHeights[index];
							}

							if (cellInfo.finalRowHeight < cellHeight)
							{
								cellInfo.finalRowHeight = cellHeight;
							}

							// A cell spanning rows does not stretch its first row. Its height is
							// handled by the pass below.
							if (cellInfo.rowSpan > 1)
							{
								cellHeight = 0;
							}
						}
					}

					if (cellHeight > rowHeight)
					{
						rowHeight = cellHeight;
					}
				}

				if (rowHeight > this.virtualRowHeights[rowIndex])
				{
					this.virtualRowHeights[rowIndex] = rowHeight;
				}
			}

			double cellFinalHeight = 0d;
			// For a span over two rows of 20 needing 50, the last row grows by 10 to 30. A span
			// needing less is stretched to the rows' total instead.
			foreach (KeyValuePair<PdfFlowTableCell, CellSpanInfo> pair in this.spanMap)
			{
				cellInfo = pair.Value;
				cellFinalHeight = 0d;

				rowIndex = cellInfo.rowIndex;
				for (; rowIndex < cellInfo.rowIndex + cellInfo.rowSpan; ++rowIndex)
				{
					cellFinalHeight += this.virtualRowHeights[rowIndex];
				}

				if (cellInfo.finalRowHeight < cellFinalHeight)
				{
					cellInfo.finalRowHeight = cellFinalHeight;
				}
				else
				{
					this.virtualRowHeights[cellInfo.rowIndex + cellInfo.rowSpan - 1] += cellInfo.finalRowHeight - cellFinalHeight;
				}
			}
		}

		/// <summary>
		/// Inserts one height at rowIndex and shifts the later entries down, keeping the array the
		/// same length as virtualRows after a row split.
		/// </summary>
		private void InsertRowHeight(int rowIndex, double rowHeight)
		{
			double[] newRowList = new double[this.virtualRowHeights.Length + 1];
			Array.Copy(this.virtualRowHeights, 0, newRowList, 0, rowIndex);
			Array.Copy(this.virtualRowHeights, rowIndex, newRowList, rowIndex + 1, this.virtualRowHeights.Length - rowIndex);
			newRowList[rowIndex] = rowHeight;
			this.virtualRowHeights = newRowList;
		}

		/// <summary>
		/// Gives the inserted second half of a split row the same occupancy as the row it came
		/// from.
		/// </summary>
		private void DuplicateTableMapRow(int rowIndex)
		{
			byte[] row = new byte[this.columns.Length];
			Array.Copy(this.tableMap[rowIndex], row, row.Length);
			this.tableMap.Insert(rowIndex + 1, row);
		}

		/// <summary>
		/// Makes covered runs in the row after rowIndex start with an anchor. In each run of
		/// non-zero slots, a leading 1 becomes 2, so [0,1,1,0,1] becomes [0,2,1,0,2]. A run that
		/// already starts with 2 is left as it is.
		/// </summary>
		private void SetVerticalMergedCells(int rowIndex)
		{
			byte[] row = this.tableMap[rowIndex + 1];
			bool empty = true;
			for (int i = 0; i < row.Length; ++i)
			{
				if (row[i] == 2)
				{
					empty = false;
				}

				if (row[i] == 1)
				{
					if (empty == true)
					{
						row[i] = 2;
						empty = false;
					}
				}
				if (row[i] == 0)
				{
					empty = true;
				}
			}
		}

		/// <summary>
		/// Handles spans at a page break after row rowIndex. A span ending exactly there with no
		/// row split is kept whole. Spans below the break move down one row when a row was split.
		/// Each span that crosses the break is cut into a part ending at rowIndex and a part
		/// starting on the next row, and the next row gets the continuation cell.
		/// </summary>
		private void SpanMapDistribute(int rowIndex, bool rowSplitted)
		{
			Dictionary<PdfFlowTableCell, CellSpanInfo> newSpanMap = new Dictionary<PdfFlowTableCell, CellSpanInfo>();
			List<CellSpanInfo> spanMapList = new List<CellSpanInfo>();

			CellSpanInfo info;
			double rowHeight;
			int r, c;

			foreach (KeyValuePair<PdfFlowTableCell, CellSpanInfo> pair in this.spanMap)
			{
				info = pair.Value;

				if ((info.rowIndex <= rowIndex) && (rowIndex < info.rowIndex + info.rowSpan))
				{
					if ((rowIndex == (info.rowIndex + info.rowSpan - 1)) && (rowSplitted == false))
					{
						newSpanMap[pair.Key] = pair.Value;
					}
					else
					{
						spanMapList.Add(info);
					}
				}
				else
				{
					// The inserted second half of a split row pushes later spans down by one.
					if (info.rowIndex > rowIndex)
					{
						if (rowSplitted == true)
						{
							++info.rowIndex;
						}
					}
					newSpanMap[pair.Key] = pair.Value;
				}
			}

			// The position of each span in this sorted list is matched below against the order of
			// anchors in the next row's map, so both go left to right.
			spanMapList.Sort(new CellSpanColumnComparer());

			for (int index = 0; index < spanMapList.Count; ++index)
			{
				info = spanMapList[index];
				if ((info.rowIndex <= rowIndex) && (rowIndex < info.rowIndex + info.rowSpan))
				{
					// The first part covers the rows from the span's start to the break and gets
					// their summed height.
					rowHeight = 0d;
					for (r = info.rowIndex; r <= rowIndex; ++r)
					{
						rowHeight += this.virtualRowHeights[r];
					}

					// A cell that yields no first part is replaced with an empty copy, so the
					// span's frame is still drawn on this page.
					PdfFlowTableCell[] newCells = info.cell.GetCellParts(info.finalCellWidth, rowHeight);
					if (newCells[0] == null)
					{
						newCells[0] = info.cell.CloneCellWithoutContent();
					}

					CellSpanInfo newInfo = new CellSpanInfo();
					newInfo.cell = newCells[0];
					newInfo.rowIndex = info.rowIndex;
					newInfo.colIndex = info.colIndex;
					newInfo.colSpan = info.colSpan;
					newInfo.rowSpan = rowIndex - info.rowIndex + 1;
					newInfo.finalCellWidth = info.finalCellWidth;
					newInfo.finalRowHeight = rowHeight;

					newInfo.cell.ColSpan = (uint)newInfo.colSpan;
					newInfo.cell.RowSpan = (uint)newInfo.rowSpan;


					CellSpanInfo newInfo2 = new CellSpanInfo();
					newInfo2.cell = newCells[1];
					newInfo2.rowIndex = rowIndex + 1;
					newInfo2.colIndex = info.colIndex;
					newInfo2.colSpan = info.colSpan;
					// For a span from row 3 over 4 rows cut after row 4, the second part starts at
					// row 5 with 2 rows. If row 4 was split, an extra row exists, so the second
					// part gets 3 rows.
					newInfo2.rowSpan = info.rowSpan - newInfo.rowSpan;
					if (rowSplitted == true)
					{
						++newInfo2.rowSpan;
					}

					newInfo2.finalCellWidth = info.finalCellWidth;
					newInfo2.finalRowHeight = info.finalRowHeight - rowHeight;

					newInfo2.cell.ColSpan = (uint)newInfo2.colSpan;
					newInfo2.cell.RowSpan = (uint)newInfo2.rowSpan;

					newSpanMap[newCells[0]] = newInfo;
					newSpanMap[newCells[1]] = newInfo2;

					SetVerticalMergedCells(rowIndex);
					byte[] rowBytes = this.tableMap[rowIndex + 1];
					int cellIndex = -1;
					int mergeCellIndex = 0;
					bool userFinalCell;

					// cellIndex counts cell positions (slots marked 2 or 0) in the next row. The
					// continuation goes in at the position of this span's anchor, padded with
					// nulls if the row is shorter.
					for (c = 0; c < rowBytes.Length; ++c)
					{
						if (rowBytes[c] == 2)
						{
							++cellIndex;
							++mergeCellIndex;
							userFinalCell = (index == mergeCellIndex - 1);

							if (userFinalCell)
							{
								while (cellIndex > this.virtualRows[rowIndex + 1].Cells.Count)
								{
									this.virtualRows[rowIndex + 1].Cells.Add(null);
								}

								this.virtualRows[rowIndex + 1].Cells.Insert(cellIndex, newInfo2.cell);
							}
						}

						if (rowBytes[c] == 0)
						{
							++cellIndex;
						}
					}


					// A span starting above the break has its row cloned before the cell is
					// swapped. The row shared with Rows keeps the original cell.
					if (info.rowIndex != rowIndex)
					{
						PdfFlowTableRow newRow = this.virtualRows[info.rowIndex].CloneRow();
						int cellFinalIndex = this.virtualRows[info.rowIndex].Cells.IndexOf(info.cell);
						this.virtualRows[info.rowIndex] = newRow;
						newRow.Cells[cellFinalIndex] = newInfo.cell;
					}
					else
					{
						int cellFinalIndex = this.virtualRows[rowIndex].Cells.IndexOf(info.cell);
						this.virtualRows[rowIndex].Cells[cellFinalIndex] = newInfo.cell;
					}
				}
			}

			this.spanMap = newSpanMap;
		}

		/// <summary>
		/// Returns the cell drawn at a grid slot. A span anchor is returned at its top-left slot,
		/// and null is returned for slots the span covers. Otherwise the column is turned into an
		/// index in the row's Cells by counting the uncovered slots up to it.
		/// </summary>
		private PdfFlowTableCell GetTableCell(int rowIndex, int columnIndex)
		{
			PdfFlowTableCell cell = null;

			// The first span that contains the slot decides the result: its cell at the anchor
			// slot, null anywhere else in it.
			foreach (KeyValuePair<PdfFlowTableCell, CellSpanInfo> pair in this.spanMap)
			{
				if (rowIndex < pair.Value.rowIndex)
					continue;

				if (rowIndex >= pair.Value.rowIndex + pair.Value.rowSpan)
					continue;

				if (columnIndex < pair.Value.colIndex)
					continue;

				if (columnIndex >= pair.Value.colIndex + pair.Value.colSpan)
					continue;

				if ((rowIndex == pair.Value.rowIndex) && (columnIndex == pair.Value.colIndex))
				{
					return pair.Key;
				}

				return null;
			}

			if ((rowIndex >= this.virtualRows.Count) || (columnIndex >= this.columns.Length))
			{
				return null;
			}

			// In a row mapped [2,1,0], column 2 counts slots 0 and 2, so the result is Cells[1].
			int newColumnIndex = -1;
			for (int index = 0; index <= columnIndex; ++index)
			{
				if (this.tableMap[rowIndex][index] != 1)
				{
					++newColumnIndex;
				}
			}

			if ((newColumnIndex >= 0) && (newColumnIndex < this.virtualRows[rowIndex].Cells.Count))
			{
				cell = this.virtualRows[rowIndex].Cells[newColumnIndex];
			}

			return cell;
		}

		/// <summary>
		/// Returns the cell's index in its row's Cells when the row's map has at least that many
		/// uncovered slots, else -1. The cell's row must be one of the current working rows,
		/// because its index selects the map row.
		/// </summary>
		internal int FindRealCellIndex(PdfFlowTableCell cell)
		{
			int newColumnIndex = -1;
			int rowIndex = this.virtualRows.IndexOf(cell.Row);
			int columnIndex = cell.Row.Cells.IndexOf(cell);

			// Slots marked 2 or 0 are counted until the count reaches the cell's own index.
			for (int index = 0; index < this.columns.Length; ++index)
			{
				if ((this.tableMap[rowIndex][index] == 2) || (this.tableMap[rowIndex][index] == 0))
				{
					++newColumnIndex;
				}

				if (newColumnIndex == columnIndex)
				{
					break;
				}

			}

			if (newColumnIndex != columnIndex)
			{
				newColumnIndex = -1;
			}

			return newColumnIndex;
		}

		/// <summary>
		/// Cuts a working row at partHeight. Plain cells are split with GetCellParts, and each half
		/// loses the border along the cut. A spanning cell stays whole in the first half and is
		/// left out of the second, where SpanMapDistribute places its continuation.
		/// </summary>
		internal PdfFlowTableRow[] CopyRowPartially(PdfFlowTableRow row, double partHeight)
		{
			PdfFlowTableRow firstPart = new PdfFlowTableRow();
			PdfFlowTableRow secondPart = new PdfFlowTableRow();

			firstPart.Background = secondPart.Background = row.Background;

			int rowIndex = row.Table.virtualRows.IndexOf(row);
			bool rowIsEmpty = false;
			PdfFlowTableCell[] newCells = null;

			int columnIndex;
			PdfFlowTableCell cell;
			CellSpanInfo cellInfo;
			double width;
			int actualCellIndex;

			// Walks the grid columns so that covered slots, which GetTableCell reports as null,
			// add no cell to either half.
			for (columnIndex = 0; columnIndex < this.columns.Length; ++columnIndex)
			{
				cell = GetTableCell(rowIndex, columnIndex);
				if (cell != null)
				{
					cellInfo = null;
					width = this.columnWidths[columnIndex];
					if (this.spanMap.TryGetValue(cell, out cellInfo) == true)
					{
						width = cellInfo.finalCellWidth;
					}

					actualCellIndex = this.virtualRows[rowIndex].Cells.IndexOf(cell);

					// Spanning cells are not split here, so they get an empty pair of parts.
					if ((row.Cells[actualCellIndex] != null) && (cellInfo == null))
					{
						newCells = row.Cells[actualCellIndex].GetCellParts(width, partHeight);
					}
					else
					{
						newCells = new PdfFlowTableCell[2];
					}

					if ((newCells[0] != null) && (newCells[0].Borders != null) && (newCells[0].Borders.Bottom != null))
					{
						newCells[0].Borders.Bottom = null;
						newCells[0].Borders.DrawBottom = false;
					}

					if ((newCells[1] != null) && (newCells[1].Borders != null) && (newCells[1].Borders.Top != null))
					{
						newCells[1].Borders.Top = null;
						newCells[1].Borders.DrawTop = false;
					}

					if (newCells[0] != null)
					{
						rowIsEmpty = rowIsEmpty || (newCells[0].IsInSplitMode == false);
					}

					// The span's own cell stays in the first half, and its rows below are cut
					// separately.
					if (cellInfo != null)
					{
						newCells[0] = cellInfo.cell;
					}

					firstPart.Cells.Add(newCells[0]);

					if (cellInfo == null)
					{
						secondPart.Cells.Add(newCells[1]);
					}
				}
			}

			PdfFlowTableRow[] parts = new PdfFlowTableRow[2];
			// If no first-part cell has IsInSplitMode false, no split is made. The original row is
			// returned whole and its cells are pointed back at it.
			if (rowIsEmpty)
			{
				parts[0] = firstPart;
				parts[1] = secondPart;
			}
			else
			{
				parts[0] = null;
				parts[1] = row;

				// The original row goes on whole, so its cells are pointed back at it in case
				// splitting attempts changed their Row.
				for (columnIndex = 0; columnIndex < row.Cells.Count; ++columnIndex)
				{
					if (row.Cells[columnIndex] != null)
					{
						row.Cells[columnIndex].Row = row;
					}
				}
			}

			return parts;
		}
		#endregion
	}
}
