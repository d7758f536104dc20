using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents sh.
	/// </summary>
	public class PdfSetShadingOperator : PdfContentStreamOperator
	{
		private PdfCosDictionaryContainer shadingDictionary;
		private PdfCosName shadingID;
		private PdfShading shading;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetShadingOperator" /> class.
		/// </summary>
		public PdfSetShadingOperator()
			: base(PdfContentStreamOperatorType.SetShading)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetShadingOperator" /> class.
		/// </summary>
		/// <param name="shadingID">The shading ID.</param>
		public PdfSetShadingOperator(PdfCosName shadingID)
			: this(shadingID, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetShadingOperator" /> class.
		/// </summary>
		/// <param name="shadingID">The shading ID.</param>
		/// <param name="shading">The shading dictionary.</param>
		internal PdfSetShadingOperator(PdfCosName shadingID, PdfCosDictionaryContainer shading)
			: base(PdfContentStreamOperatorType.SetShading)
		{
			this.shadingID = shadingID;
			// The dictionary is kept only for reading the Shading property; writing never
			// registers it in the resources.
			shadingDictionary = shading;
		}

		/// <summary>
		/// Gets or sets the shading ID.
		/// </summary>
		/// <value>The shading ID.</value>
		public PdfCosName ShadingID
		{
			get { return shadingID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ShadingID");
				}

				shadingID = value;
			}
		}

		/// <summary>
		/// Gets the shading.
		/// </summary>
		/// <value>The shading.</value>
		public PdfShading Shading
		{
			get
			{
				// Built lazily from the dictionary on first read and then cached. The result stays
				// null when no dictionary was supplied.
				if ((shading == null) && (shadingDictionary != null))
				{
					shading = PdfShading.CreateShading(shadingDictionary);
				}

				return shading;
			}
		}


		internal override void Write(Stream stream)
		{
			// When the ID is null nothing is emitted. Otherwise the output is the name, a space,
			// then sh.
			if (shadingID != null)
			{
				PdfTokenWriter.WriteText(stream, shadingID.Value);
				stream.WriteByte(0x20);
				base.Write(stream);
			}
		}
	}
}
