using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Base of the cells of a flow table: the formatting every cell shares (margins, borders,
	/// background, alignment, spans) and the slots each kind of cell fills to measure, split and
	/// draw itself.
	/// </summary>
	public abstract class PdfFlowTableCell
	{
		/// <summary>
		/// The height measured for widthForCellHeight; a cell measures again only for another width.
		/// </summary>
		internal double cellHeight;

		internal double widthForCellHeight = -1;

		private PdfFlowTableRow row;
		private PdfFlowContentMargins innerMargins = new PdfFlowContentMargins();
		private PdfFlowContentBorders borders;
		private PdfBrush background;
		private PdfGraphicAlign horizontalAlign = PdfGraphicAlign.Near;
		private PdfGraphicAlign verticalAlign = PdfGraphicAlign.Near;
		private uint colSpan = 1;
		private uint rowSpan = 1;

		protected PdfFlowTableCell()
		{
		}

		/// <summary>
		/// Gets the row that holds the cell.
		/// </summary>
		public PdfFlowTableRow Row
		{
			get { return row; }
			internal set { row = value; }
		}

		/// <summary>
		/// Gets or sets the space between the cell's borders and its content.
		/// </summary>
		public PdfFlowContentMargins InnerMargins
		{
			get { return innerMargins; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("InnerMargins");
				}
				innerMargins = value;
			}
		}

		/// <summary>
		/// Gets or sets the cell's borders; null means the table's border pen on every side.
		/// </summary>
		public PdfFlowContentBorders Borders
		{
			get { return borders; }
			set { borders = value; }
		}

		/// <summary>
		/// Gets or sets the brush that fills the cell.
		/// </summary>
		public PdfBrush Background
		{
			get { return background; }
			set { background = value; }
		}

		public PdfGraphicAlign HorizontalAlign
		{
			get { return horizontalAlign; }
			set { horizontalAlign = value; }
		}

		public PdfGraphicAlign VerticalAlign
		{
			get { return verticalAlign; }
			set { verticalAlign = value; }
		}

		/// <summary>
		/// Gets or sets the number of columns the cell spans (at least 1).
		/// </summary>
		public uint ColSpan
		{
			get { return colSpan; }
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("ColSpan");
				}
				colSpan = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of rows the cell spans (at least 1).
		/// </summary>
		public uint RowSpan
		{
			get { return rowSpan; }
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("RowSpan");
				}
				rowSpan = value;
			}
		}

		internal bool Visible { get; set; }

		internal bool ShowAlways { get; set; }

		internal bool PrintCondition { get; set; }

		/// <summary>
		/// True for the part of a split cell that holds none of the content.
		/// </summary>
		internal bool IsInSplitMode { get; set; }

		/// <summary>
		/// True when the cell draws a form XObject.
		/// </summary>
		internal virtual bool AddForm
		{
			get { return false; }
		}

		internal abstract PdfFlowTableCell CloneCell();

		internal abstract PdfFlowTableCell CloneCellWithoutContent();

		/// <summary>
		/// The height of an empty cell: its vertical margins and half of its top and bottom border
		/// widths (a stroke is centred on the edge).
		/// </summary>
		internal virtual double GetCellHeight(double availableWidth)
		{
			PdfPen top = GetTopBorder();
			PdfPen bottom = GetBottomBorder();
			return InnerMargins.Top + InnerMargins.Bottom + (top != null ? top.Width / 2 : 0) + (bottom != null ? bottom.Width / 2 : 0);
		}

		/// <summary>
		/// Splits the cell at availableHeight: the part that fits and the rest.
		/// </summary>
		internal abstract PdfFlowTableCell[] GetCellParts(double availableWidth, double availableHeight);

		internal abstract void DrawCell(PdfGraphics graphics, int column, double x, double y, double availableWidth, double availableHeight);

		internal PdfPen GetTopBorder()
		{
			return borders != null ? (borders.DrawTop ? borders.Top : null) : TableBorder;
		}

		internal PdfPen GetRightBorder()
		{
			return borders != null ? (borders.DrawRight ? borders.Right : null) : TableBorder;
		}

		internal PdfPen GetBottomBorder()
		{
			return borders != null ? (borders.DrawBottom ? borders.Bottom : null) : TableBorder;
		}

		internal PdfPen GetLeftBorder()
		{
			return borders != null ? (borders.DrawLeft ? borders.Left : null) : TableBorder;
		}

		private PdfPen TableBorder
		{
			get { return row != null && row.Table != null ? row.Table.Border : null; }
		}

		internal PdfGraphicAlign GetActualHorizontalAlign(int column)
		{
			return horizontalAlign;
		}

		internal PdfGraphicAlign GetActualVerticalAlign(int column)
		{
			return verticalAlign;
		}

		/// <summary>
		/// Fills the row's background under the cell, so a row brush shows through cells without
		/// a background of their own.
		/// </summary>
		internal void AddRealTimeStroke(PdfGraphics graphics, int column, double x, double y, double width, double height)
		{
			if (row != null && row.Background != null)
			{
				graphics.DrawRectangle(row.Background, x, y, width, height);
			}
		}

		/// <summary>
		/// Fills the cell's background and strokes each border that has a pen.
		/// </summary>
		internal void DrawCellBrushAndBorders(PdfGraphics graphics, PdfPen top, PdfPen right, PdfPen bottom, PdfPen left, double x, double y, double width, double height)
		{
			if (background != null)
			{
				graphics.DrawRectangle(background, x, y, width, height);
			}
			if (top != null)
			{
				graphics.DrawLine(top, x, y, x + width, y);
			}
			if (right != null)
			{
				graphics.DrawLine(right, x + width, y, x + width, y + height);
			}
			if (bottom != null)
			{
				graphics.DrawLine(bottom, x, y + height, x + width, y + height);
			}
			if (left != null)
			{
				graphics.DrawLine(left, x, y, x, y + height);
			}
		}
	}

	/// <summary>
	/// The cells of a flow table row; a cell added here belongs to the row.
	/// </summary>
	public class PdfFlowTableCellCollection : Collection<PdfFlowTableCell>
	{
		private PdfFlowTableRow row;

		internal PdfFlowTableCellCollection(PdfFlowTableRow row)
		{
			this.row = row;
		}

		protected override void InsertItem(int index, PdfFlowTableCell item)
		{
			if (item != null)
			{
				item.Row = row;
			}
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, PdfFlowTableCell item)
		{
			if (item != null)
			{
				item.Row = row;
			}
			base.SetItem(index, item);
		}
	}

	/// <summary>
	/// A column of a flow table: its width in points, or in percent of the table width.
	/// </summary>
	public class PdfFlowTableColumn
	{
		private double width;

		public PdfFlowTableColumn()
		{
		}

		public PdfFlowTableColumn(double width)
		{
			Width = width;
		}

		public double Width
		{
			get { return width; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}
				width = value;
			}
		}

		/// <summary>
		/// Gets or sets whether Width is a percentage of the table width.
		/// </summary>
		public bool WidthIsRelativeToTable { get; set; }
	}
}
