using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Text
{
	/// <summary>
	/// Represents a collection of text lines. 
	/// </summary>
	public class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
	{
		/// <summary>
		/// The collection wraps the given list rather than copying it, so the list must not be
		/// changed afterwards.
		/// </summary>
		internal PdfTextLineCollection(IList<PdfTextLine> lines)
			: base(lines)
		{
		}
	}
}
