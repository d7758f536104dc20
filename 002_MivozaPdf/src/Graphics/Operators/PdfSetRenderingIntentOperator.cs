using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents ri.
	/// </summary>
	public class PdfSetRenderingIntentOperator : PdfContentStreamOperator
	{
		private PdfCosName renderingIntent;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRenderingIntentOperator" /> class.
		/// </summary>
		public PdfSetRenderingIntentOperator()
			: base(PdfContentStreamOperatorType.SetRenderingIntent)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRenderingIntentOperator" /> class.
		/// </summary>
		/// <param name="renderingIntent">The color rendering intent.</param>
		public PdfSetRenderingIntentOperator(PdfCosName renderingIntent)
			: base(PdfContentStreamOperatorType.SetRenderingIntent)
		{
			this.renderingIntent = renderingIntent;
		}

		

		/// <summary>
		/// Gets or sets the color rendering intent.
		/// </summary>
		/// <value>The color rendering intent.</value>
		public PdfCosName RenderingIntent
		{
			get { return renderingIntent; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("RenderingIntent");
				}

				renderingIntent = value;
			}
		}


		internal override void Write(Stream stream)
		{
			// When the intent is null nothing is emitted, keyword included. Null can only come
			// from the constructor, since the setter rejects it.
			if (renderingIntent != null)
			{
				PdfTokenWriter.WriteText(stream, renderingIntent.Value);
				// A space separates the intent name from the keyword that the base call writes
				// next.
				stream.WriteByte(0x20);
				base.Write(stream);
			}
		}
	}
}
