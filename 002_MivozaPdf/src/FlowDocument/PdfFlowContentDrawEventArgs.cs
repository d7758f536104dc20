using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Provides data for the Draw event.
	/// </summary>
	public class PdfFlowContentDrawEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfFlowContentDrawEventArgs class.
		/// </summary>
		/// <param name="page">PDF Page.</param>
		/// <param name="content">Flow content.</param>
		internal PdfFlowContentDrawEventArgs(PdfPage page, PdfFlowContent content)
		{
			_page = page;
			_content = content;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets page reference.
		/// </summary>
		public PdfPage Page
		{
			get
			{
				return _page;
			}
		}

		/// <summary>
		/// Gets content reference.
		/// </summary>
		public PdfFlowContent Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Gets or sets the content bounds.
		/// </summary>
		public PdfVisualRectangle ContentBounds
		{
			get
			{
				return _contentBounds;
			}
			internal set
			{
				_contentBounds = value;
			}
		}

		/// <summary>
		/// Gets or sets the content inner bounds.
		/// </summary>
		public PdfVisualRectangle ContentInnerBounds
		{
			get
			{
				return _contentInnerBounds;
			}
			internal set
			{
				_contentInnerBounds = value;
			}
		}

		/// <summary>
		/// Gets or sets the content outer bounds. 
		/// </summary>
		public PdfVisualRectangle ContentOuterBounds
		{
			get
			{
				return _contentOuterBounds;
			}
			internal set
			{
				_contentOuterBounds = value;
			}
		}

		#endregion

		#region Private Fields

		private PdfPage _page;

		private PdfFlowContent _content;

		private PdfVisualRectangle _contentBounds;

		private PdfVisualRectangle _contentInnerBounds;

		private PdfVisualRectangle _contentOuterBounds;
		#endregion
	}
}
