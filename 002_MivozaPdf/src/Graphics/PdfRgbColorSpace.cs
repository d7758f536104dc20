using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF device RGB color space. 
    /// </summary>
    public class PdfRgbColorSpace : PdfColorSpace
    {
		/// <summary>
		/// Initializes a new instance of the PdfRgbColorSpace class.      
		/// </summary>
		public PdfRgbColorSpace() : base(PdfNames.DeviceRGB)
		{
			type = PdfColorSpaceType.Rgb;
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Every device RGB color space counts as equal to any other, because this space has no
			// parameters.
			PdfRgbColorSpace pdfRgbColorSpace = obj as PdfRgbColorSpace;
			return pdfRgbColorSpace != null;
		}

		///<summary>
		///Serves as a hash function for a particular type.
		///</summary>
		///<returns>
		///A hash code for the current Object.
		///</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal override string ResourceName
		{
			get { return "/DeviceRGB"; }
		}

		public override int ColorComponentCount
		{
			get { return 3; }
		}

		internal override PdfColorSpaceType BaseType
		{
			get { return PdfColorSpaceType.Rgb; }
		}

		/// <summary>
		/// This method is not intended to be used directly from your code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Adding 0.5 before the byte cast rounds to the nearest value, for example 0.5 * 255 +
			// 0.5 = 128.0, which gives 128.
			rgb[rgbOffset] = (byte)(color[colorOffset] * 255 + 0.5);
			rgb[rgbOffset + 1] = (byte)(color[colorOffset + 1] * 255 + 0.5);
			rgb[rgbOffset + 2] = (byte)(color[colorOffset + 2] * 255 + 0.5);
		}

		internal override void NormalizeComponents(double[] syncObjectAvailable, int outputLength, double[] namesEnabled, int parentFilter)
		{
			// Device RGB components pass through unchanged, three values from the input offset to
			// the output offset.
			namesEnabled[parentFilter] = syncObjectAvailable[outputLength];
			namesEnabled[parentFilter + 1] = syncObjectAvailable[outputLength + 1];
			namesEnabled[parentFilter + 2] = syncObjectAvailable[outputLength + 2];
		}

		internal override PdfColor CreateColor(double[] syncObjectAvailable)
		{
			// Only an array of exactly three components is converted; null or any other length
			// yields the default black color.
			PdfRgbColor pdfColor = syncObjectAvailable != null && syncObjectAvailable.Length == 3 ? new PdfRgbColor((byte) (255.0 * syncObjectAvailable[0] + 0.5), (byte) (255.0 * syncObjectAvailable[1]+ 0.5), (byte) (255.0 * syncObjectAvailable[2] + 0.5)) : new PdfRgbColor();
			return pdfColor;
		}
    }
}
