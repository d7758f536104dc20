namespace Mivoza.Pdf.Graphics.Text
{
	/// <summary>
	/// Represents a single text line.
	/// </summary>
	public class PdfTextLine
	{
		private string text;
		private PdfVisualRectangle rectangle;

		/// <summary>
		/// Only the library creates lines; the text is expected to be already trimmed and the
		/// rectangle to be measured with the same font.
		/// </summary>
		internal PdfTextLine(string text, PdfVisualRectangle rectangle)
		{
			this.text = text;
			this.rectangle = rectangle;
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}

			// The setters are internal, so the line is read-only to callers.
			internal set
			{
				text = value;
			}
		}

		/// <summary>
		/// Gets the rectangle.
		/// </summary>
		public PdfVisualRectangle Rectangle
		{
			get
			{
				return rectangle;
			}

			internal set
			{
				rectangle = value;
			}
		}
	}
}
