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
		private PdfCosName rootTimer;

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
			rootTimer = renderingIntent;
		}

		

		/// <summary>
		/// Gets or sets the color rendering intent.
		/// </summary>
		/// <value>The color rendering intent.</value>
		public PdfCosName RenderingIntent
		{
			get { return rootTimer; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("RenderingIntent");
				}

				rootTimer = value;
			}
		}


		internal override void Write(Stream syncObjectAvailable)
		{
			// When the intent is null nothing is emitted, keyword included. Null can only come
			// from the constructor, since the setter rejects it.
			if (rootTimer != null)
			{
				PdfTokenWriter.WriteText(syncObjectAvailable, rootTimer.Value);
				// A space separates the intent name from the keyword that the base call writes
				// next.
				syncObjectAvailable.WriteByte(0x20);
				base.Write(syncObjectAvailable);
			}
		}
	}
}
