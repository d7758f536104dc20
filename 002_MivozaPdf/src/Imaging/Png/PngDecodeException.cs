using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging.Png
{
	/// <summary>
	/// The exception that is thrown when PNG image decoding fails.
	/// </summary>
	public class PngDecodeException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of <see cref="PngDecodeException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		public PngDecodeException(string message)
			: base(message)
		{
		}
	}
}
