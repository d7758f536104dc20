using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	///<summary>
	/// Represents a check widget of the check box field.
	///</summary>
	public class PdfCheckBoxWidget : PdfCheckWidget
	{
		///<summary>
		/// Initializes a new instance of the <see cref="Mivoza.Pdf.Forms.PdfCheckBoxWidget"/> class.
		///</summary>
		public PdfCheckBoxWidget()
			: base()
		{
		}
		
		/// <summary>
		/// Opens an existing check box widget; the state and export value are read by the base
		/// constructor.
		/// </summary>
		internal PdfCheckBoxWidget( PdfCosDictionary dictionary )
			: base( dictionary )
		{
		}
		
		
		
	}
}
