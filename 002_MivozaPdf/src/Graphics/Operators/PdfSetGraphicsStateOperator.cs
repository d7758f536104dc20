using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents gs.
	/// </summary>
	public class PdfSetGraphicsStateOperator : PdfContentStreamOperator
	{
		private PdfCosName graphicsStateID;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGraphicsStateOperator" /> class.
		/// </summary>
		public PdfSetGraphicsStateOperator()
			: base(PdfContentStreamOperatorType.SetGraphicsState)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGraphicsStateOperator" /> class.
		/// </summary>
		/// <param name="graphicsStateID">The graphics state resource ID.</param>
		public PdfSetGraphicsStateOperator(PdfCosName graphicsStateID)
			: base(PdfContentStreamOperatorType.SetGraphicsState)
		{
			// The constructor skips the null check in the setter, which is why the write path
			// tests for null.
			this.graphicsStateID = graphicsStateID;
		}

		/// <summary>
		/// Gets or sets the graphics state resource ID.
		/// </summary>
		/// <value>The graphics state resource ID.</value>
		public PdfCosName GraphicsStateID
		{
			get { return graphicsStateID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("GraphicsStateID");
				}

				graphicsStateID = value;
			}
		}


		internal override void Write(Stream stream)
		{
			// When the ID is null the operator writes nothing at all, not even its keyword, so the
			// stream stays free of a bare gs.
			if (graphicsStateID != null)
			{
				PdfTokenWriter.WriteText(stream, graphicsStateID.Value);
				stream.WriteByte(0x20);
				base.Write(stream);
			}
		}
	}
}
