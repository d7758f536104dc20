using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents an Separation color.
	/// </summary>
	public class PdfSeparationColor : PdfColor
	{
		double tint = 1.0;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSeparationColor" /> class.
		/// </summary>
		/// <param name="colorSpace">The color space.</param>
		public PdfSeparationColor(PdfSeparationColorSpace colorSpace)
			: base(colorSpace)
		{
		}

		/// <summary>
		/// Gets or Sets a single value in the range 0.0 to 1.0, where 0.0 corresponds to the Minimum value and 
		/// 1.0 to the Maximum value of the range.
		/// </summary>
		/// <value>
		/// The tint.
		/// </value>
		public double Tint
		{
			// Out-of-range values are clamped, not rejected, so tint always stays in [0,1]. For
			// example, 1.7 becomes 1 and -0.2 becomes 0.
			get { return tint;} set {tint = value; if (tint < 0) tint = 0; if (tint > 1) tint = 1;}
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			PdfSeparationColor color = obj as PdfSeparationColor;
			if (color == null)
			{
				return false;
			}

			// Colour spaces are compared by reference, so two equal but separate space objects
			// make the colours unequal.
			if (ColorSpace != color.ColorSpace)
			{
				return false;
			}

			return (color.Tint == Tint);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			// Only the tint is hashed, which is consistent with Equals: equal colours always share
			// a tint.
			return tint.GetHashCode(); 
		}

		internal override int GetComponents(double[] values, int offset)
		{
			values[offset] = tint;
			// A separation colour writes exactly one component, and the caller advances its offset
			// by the returned count.
			return 1;
		}

		/// <summary>
		/// Creates new copy of this color.
		/// </summary>
		/// <returns></returns>
		public override PdfColor Copy()
		{
			PdfSeparationColor color = new PdfSeparationColor(ColorSpace as PdfSeparationColorSpace);

			// This goes through the setter, but the value is already clamped, so the copy keeps
			// the same tint and the same colour space instance.
			color.Tint = Tint;

			return color;
		}
	}
}
