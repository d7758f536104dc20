using System;
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Formatted text in a flow document. The text is wrapped to the available width and laid out
	/// line by line; what does not fit on a page goes on to the next one.
	/// </summary>
	public class PdfFlowTextContent : PdfFlowContent
	{
		private PdfFormattedContent _content;

		/// <summary>
		/// The lines still to be laid out in the current pass.
		/// </summary>
		private PdfFormattedContent _remaining;

		/// <summary>
		/// The lines placed by the last Arrange, drawn by Draw.
		/// </summary>
		private PdfFormattedContent _part;

		private int _arrangeCount;

		public PdfFlowTextContent(string text)
			: this(new PdfFormattedContent(text))
		{
		}

		public PdfFlowTextContent(PdfFormattedContent content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}

			_content = content;
		}

		/// <summary>
		/// Gets the formatted text.
		/// </summary>
		public PdfFormattedContent Content
		{
			get { return _content; }
		}

		private double HorizontalMargins
		{
			get { return InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right; }
		}

		private double VerticalMargins
		{
			get { return InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom; }
		}

		/// <summary>
		/// A copy of the text to lay out. Content cut from other content (the parts of a split)
		/// carries only its lines, so it is used as it is.
		/// </summary>
		private PdfFormattedContent CopyContent()
		{
			return _content.ParentsContent ? _content : new PdfFormattedContent(_content);
		}

		public override double GetContentHeight(double width)
		{
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;

				PdfFormattedContent copy = CopyContent();
				copy.Wrap(Math.Max(0.001, width - HorizontalMargins));
				contentHeight = copy.Height + VerticalMargins;
			}

			return contentHeight;
		}

		internal override PdfFlowContent[] Split(double availableWidth, double availableHeight)
		{
			PdfFlowContent[] parts = new PdfFlowContent[2];

			PdfFormattedContent rest = CopyContent();
			PdfFormattedContent first = rest.SplitByBox(Math.Max(0.001, availableWidth - HorizontalMargins), availableHeight - VerticalMargins, true);

			if (first == null || first.WrapLines.Count == 0)
			{
				parts[1] = this;
				return parts;
			}

			parts[0] = CopyFormatting(new PdfFlowTextContent(first));
			if (rest.WrapLines.Count > 0)
			{
				parts[1] = CopyFormatting(new PdfFlowTextContent(rest));
			}

			return parts;
		}

		private PdfFlowTextContent CopyFormatting(PdfFlowTextContent part)
		{
			part.InnerMargins = new PdfFlowContentMargins(InnerMargins);
			part.OuterMargins = new PdfFlowContentMargins(OuterMargins);
			part.Background = Background;
			return part;
		}

		internal override void InitializeArrange()
		{
			_remaining = CopyContent();
			_part = null;
			_arrangeCount = 0;
		}

		internal override int Arrange(double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds, ref double nextConstraintY)
		{
			if (_remaining == null)
			{
				InitializeArrange();
			}

			_arrangeCount++;

			double textWidth = Math.Max(0.001, availableWidth - HorizontalMargins);
			double textHeight = availableHeight - VerticalMargins;

			_part = _remaining.SplitByBox(textWidth, textHeight, true);

			int result;
			if (_part == null)
			{
				// Nothing (left) to lay out.
				result = 1;
			}
			else if (_part.WrapLines.Count == 0)
			{
				if (_arrangeCount == 1)
				{
					// Not even one line fits: the text starts on the next page.
					_part = null;
					result = -1;
				}
				else
				{
					// Not one line fits on a fresh page either: the rest is placed anyway, so the
					// layout does not go on for ever.
					_part = _remaining.SplitByBox(textWidth, double.MaxValue, true);
					result = 1;
				}
			}
			else
			{
				result = _remaining.WrapLines.Count == 0 ? 1 : 0;
			}

			double partHeight = (_part != null && _part.WrapLines.Count > 0) ? _part.Height : 0;

			// Bounds 0 is the text, 1 adds the inner margins, 2 adds the outer margins as well.
			contentBounds[0].Left = x + OuterMargins.Left + InnerMargins.Left;
			contentBounds[0].Top = y + OuterMargins.Top + InnerMargins.Top;
			contentBounds[0].Width = textWidth;
			contentBounds[0].Height = partHeight;

			contentBounds[1].Left = x + OuterMargins.Left;
			contentBounds[1].Top = y + OuterMargins.Top;
			contentBounds[1].Width = textWidth + InnerMargins.Left + InnerMargins.Right;
			contentBounds[1].Height = partHeight + InnerMargins.Top + InnerMargins.Bottom;

			contentBounds[2].Left = x;
			contentBounds[2].Top = y;
			contentBounds[2].Width = availableWidth;
			contentBounds[2].Height = result == -1 ? 0 : partHeight + VerticalMargins;

			nextConstraintY = contentBounds[2].Height;

			return result;
		}

		internal override void Draw(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds)
		{
			if (_part == null || _part.WrapLines.Count == 0)
			{
				return;
			}

			if (Background != null)
			{
				graphics.DrawRectangle(Background, contentBounds[1].Left, contentBounds[1].Top, contentBounds[1].Width, contentBounds[1].Height);
			}

			graphics.DrawFormattedContent(_part, contentBounds[0].Left, contentBounds[0].Top, contentBounds[0].Width, contentBounds[0].Height);
		}
	}

	/// <summary>
	/// A heading in a flow document: text with a level (1 is the top). Headings make the document
	/// outline and the contents page; auto-numbered headings get a number path such as 1.2.3.
	/// </summary>
	public class PdfFlowHeadingContent : PdfFlowTextContent
	{
		private int _level;
		private bool _autoNumber;
		private int[] _numberDetail;
		private PdfFlowHeadingContent _parent;
		private PdfPage _page;

		public PdfFlowHeadingContent(string text, int level)
			: this(new PdfFormattedContent(text), level)
		{
		}

		public PdfFlowHeadingContent(PdfFormattedContent paragraph, int level)
			: base(paragraph)
		{
			Level = level;
		}

		/// <summary>
		/// A copy that draws the same heading; the original keeps the registered page and numbering.
		/// </summary>
		public PdfFlowHeadingContent(PdfFlowHeadingContent source)
			: base(source.Paragraph)
		{
			_level = source._level;
			_autoNumber = source._autoNumber;
			_numberDetail = source._numberDetail;
			_parent = source._parent;
			_page = source._page;
			InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
			OuterMargins = new PdfFlowContentMargins(source.OuterMargins);
			Background = source.Background;
			DestinationName = source.DestinationName;
		}

		/// <summary>
		/// Gets the heading text.
		/// </summary>
		public PdfFormattedContent Paragraph
		{
			get { return Content; }
		}

		/// <summary>
		/// Gets or sets the heading level, 1 or more.
		/// </summary>
		public int Level
		{
			get { return _level; }
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("Level");
				}
				_level = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the heading is numbered from the headings before it.
		/// </summary>
		public bool AutoNumber
		{
			get { return _autoNumber; }
			set { _autoNumber = value; }
		}

		internal int[] NumberDetail
		{
			get { return _numberDetail; }
			set { _numberDetail = value; }
		}

		/// <summary>
		/// Gets the number path, such as "1.2.3"; empty when the heading is not numbered.
		/// </summary>
		public string HeadingNumberString
		{
			get
			{
				if (_numberDetail == null)
				{
					return "";
				}

				StringBuilder number = new StringBuilder();
				for (int i = 0; i < _numberDetail.Length; i++)
				{
					if (i > 0)
					{
						number.Append('.');
					}
					number.Append(_numberDetail[i]);
				}
				return number.ToString();
			}
		}

		/// <summary>
		/// Gets the nearest earlier heading of a lower level.
		/// </summary>
		public PdfFlowHeadingContent Parent
		{
			get { return _parent; }
			internal set { _parent = value; }
		}

		/// <summary>
		/// Gets the page the heading starts on.
		/// </summary>
		public PdfPage Page
		{
			get { return _page; }
			internal set { _page = value; }
		}

		public override string ToString()
		{
			return Paragraph.ToString();
		}
	}

	/// <summary>
	/// The page number of a contents page entry, led by the filler character (such as dots)
	/// between the entry text and the number.
	/// </summary>
	internal class ContentsPageNumberBlock : PdfFormattedTextBlock
	{
		private string _pageNumber;
		private char _filler;

		internal ContentsPageNumberBlock(string pageNumber, PdfFont font)
			: base(" " + pageNumber, font)
		{
			_pageNumber = pageNumber;
		}

		/// <summary>
		/// Gets or sets the filler character; '\0' for none.
		/// </summary>
		internal char Filler
		{
			get { return _filler; }
			set
			{
				_filler = value;
				Text = (_filler != '\0' ? " " + new string(_filler, 10) : "") + " " + _pageNumber;
			}
		}
	}
}
