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
		private PdfCosDictionaryContainer parentValues;
		private PdfCosName activeManager;
		private PdfShading fontEnabled;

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
			activeManager = shadingID;
			// The dictionary is kept only for reading the Shading property; writing never
			// registers it in the resources.
			parentValues = shading;
		}

		/// <summary>
		/// Gets or sets the shading ID.
		/// </summary>
		/// <value>The shading ID.</value>
		public PdfCosName ShadingID
		{
			get { return activeManager; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ShadingID");
				}

				activeManager = value;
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
				if ((fontEnabled == null) && (parentValues != null))
				{
					fontEnabled = PdfShading.CreateShading(parentValues);
				}

				return fontEnabled;
			}
		}


		internal override void Write(Stream syncObjectAvailable)
		{
			// When the ID is null nothing is emitted. Otherwise the output is the name, a space,
			// then sh.
			if (activeManager != null)
			{
				PdfTokenWriter.WriteText(syncObjectAvailable, activeManager.Value);
				syncObjectAvailable.WriteByte(0x20);
				base.Write(syncObjectAvailable);
			}
		}
	}
}
