using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents CS.
	/// </summary>
	public class PdfSetStrokeColorSpaceOperator : PdfContentStreamOperator
	{
		private PdfCosName colorSpaceID;
		private bool registerColorSpace;
		private PdfColorSpace colorSpace;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorSpaceOperator" /> class.
		/// </summary>
		public PdfSetStrokeColorSpaceOperator()
			: base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorSpaceOperator" /> class.
		/// </summary>
		/// <param name="colorSpaceID">The color space resource ID.</param>
		public PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID)
			: base(PdfContentStreamOperatorType.SetStrokeColorSpace)
		{
			this.colorSpaceID = colorSpaceID;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorSpaceOperator" /> class.
		/// </summary>
		/// <param name="colorSpaceID">The color space resource ID.</param>
		/// <param name="colorSpace">The color space.</param>
		internal PdfSetStrokeColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace)
			: this(colorSpaceID)
		{
			// Assigning the field directly leaves the registration flag false, so a color space
			// given here is never written into the resources.
			this.colorSpace = colorSpace;
		}

		/// <summary>
		/// Gets or sets the color space resource ID.
		/// </summary>
		/// <value>The color space resource ID.</value>
		public PdfCosName ColorSpaceID
		{
			get { return colorSpaceID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorSpaceID");
				}

				colorSpaceID = value;
			}
		}

		/// <summary>
		/// Gets or sets the color space.
		/// </summary>
		/// <value>The color space.</value>
		public PdfColorSpace ColorSpace
		{
			get { return colorSpace; }
			set
			{
				// Registration is flagged only when a different instance is assigned; assigning
				// the same instance again leaves the previous flag as it was.
				registerColorSpace |= (value != colorSpace);
				colorSpace = value;
			}
		}


		/// <summary>
		/// Nothing is written when there is no ID. Otherwise the name and keyword are emitted, then
		/// the color space is stored under that ID in the resources.
		/// </summary>
		internal override void Write(Stream stream)
		{
			if (colorSpaceID != null)
			{
				PdfTokenWriter.WriteText(stream, colorSpaceID.Value);
				stream.WriteByte(0x20);

				base.Write(stream);
				// A missing Context means there is no container to register into, so in that case
				// only the operator text is written.
				if (registerColorSpace && (colorSpace != null) && (Context != null))
				{
					// Creates the Resources dictionary and its ColorSpace subdictionary when
					// missing. An entry already stored under the same ID is overwritten.
					PdfCosDictionary resourcesDictionary = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resourcesDictionary == null)
					{
						resourcesDictionary = new PdfCosDictionary();
						Context.ContentStreamContainer[PdfNames.Resources] = resourcesDictionary;
					}

					PdfCosDictionary colorSpaceResourcesDictionary = resourcesDictionary[PdfNames.ColorSpace] as PdfCosDictionary;
					if (colorSpaceResourcesDictionary == null)
					{
						colorSpaceResourcesDictionary = new PdfCosDictionary();
						resourcesDictionary[PdfNames.ColorSpace] = colorSpaceResourcesDictionary;
					}

					colorSpaceResourcesDictionary[colorSpaceID] = colorSpace.CosColorSpace;
				}
			}
		}
	}
}
