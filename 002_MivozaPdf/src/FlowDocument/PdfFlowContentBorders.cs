/*
 * Holds an optional pen for each side of a block and a flag saying whether that side is drawn.
 * Assigning a pen through a public setter turns that side's flag on. The internal Draw flags can
 * later switch a side off without dropping its pen.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowContentBorders
	{
		#region Constructors

		/// <summary>
		/// All pens are null and all four sides are off.
		/// </summary>
		public PdfFlowContentBorders()
		{
		}

		/// <summary>
		/// Copies each pen reference and each flag as they stand, so a side switched off in source
		/// stays off here.
		/// </summary>
		public PdfFlowContentBorders(PdfFlowContentBorders source)
		{
			_top = source._top ;
			_drawTop = source._drawTop ;

			_bottom = source._bottom;
			_drawBottom = source._drawBottom;

			_left = source._left;
			_drawLeft = source._drawLeft;

			_right = source._right;
			_drawRight = source._drawRight;
		}

		/// <summary>
		/// Puts the same pen on all four sides, which turns all four flags on even when border is
		/// null.
		/// </summary>
		public PdfFlowContentBorders(PdfPen border)
		{
			this.Top = border;
			this.Right = border;
			this.Bottom = border;
			this.Left = border;
		}
		#endregion

		#region Public Properties

		public PdfPen Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
				_drawTop = true;
			}
		}

		internal bool DrawTop
		{
			get
			{
				return _drawTop;
			}
			set
			{
				_drawTop = value;
			}
		}

		public PdfPen Right
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
				_drawRight = true;
			}
		}

		internal bool DrawRight
		{
			get
			{
				return _drawRight;
			}
			set
			{
				_drawRight = value;
			}
		}

		public PdfPen Bottom
		{
			get
			{
				return _bottom;
			}
			set
			{
				_bottom = value;
				_drawBottom = true;
			}
		}

		internal bool DrawBottom
		{
			get
			{
				return _drawBottom;
			}
			set
			{
				_drawBottom = value;
			}
		}

		public PdfPen Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
				_drawLeft = true;
			}
		}

		internal bool DrawLeft
		{
			get
			{
				return _drawLeft;
			}
			set
			{
				_drawLeft = value;
			}
		}
		#endregion

		#region Private Fields

		private PdfPen _top;

		private bool _drawTop;

		private PdfPen _right;

		private bool _drawRight;

		private PdfPen _bottom;

		private bool _drawBottom;

		private PdfPen _left;

		private bool _drawLeft;

		#endregion
	}
}
