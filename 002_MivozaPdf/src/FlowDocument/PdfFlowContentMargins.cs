/*
 * Stores four side distances with no range checks, so negative values are kept as given.
 */
namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowContentMargins
	{
		#region Constructors

		public PdfFlowContentMargins()
			: this(0.0)
		{
		}

		public PdfFlowContentMargins(double margins)
			: this(margins, margins, margins, margins)
		{
		}

		/// <summary>
		/// The argument order is left, right, top, bottom: (1, 2, 3, 4) gives left 1, right 2, top
		/// 3, bottom 4.
		/// </summary>
		public PdfFlowContentMargins(double left, double right, double top, double bottom)
		{
			_left = left;
			_right = right;
			_top = top;
			_bottom = bottom;
		}

		/// <summary>
		/// Copies the four values, so later changes to either object leave the other unchanged; a
		/// null source throws.
		/// </summary>
		public PdfFlowContentMargins(PdfFlowContentMargins margins)
		{
			if(margins == null)
				throw new System.ArgumentNullException("margins");

			_left = margins._left;
			_right = margins._right;
			_top = margins._top;
			_bottom = margins._bottom;
		}

		#endregion

		public double Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
			}
		}

		public double Right
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
			}
		}

		public double Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
			}
		}

		public double Bottom
		{
			get
			{
				return _bottom;
			}
			set
			{
				_bottom = value;
			}
		}
		#region Private Fields

		private double _left;

		private double _right;
		
		private double _top;

		private double _bottom;

		#endregion
	}
}
