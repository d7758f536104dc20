using System;
using System.Globalization;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents PDF COS Number type.
	/// </summary>
	public class PdfCosNumber : PdfCosObject
	{
		private double _value;

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCosNumber"/> class.
		/// </summary>
		public PdfCosNumber()
		{
			objectType = PdfCosObjectType.Number;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCosNumber"/> class.
		/// </summary>
		/// <param name="value">Number value.</param>
		public PdfCosNumber(double value)
			: this()
		{
			_value = value;
		}

		/// <summary>
		/// Gets or sets number value.
		/// </summary>
		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// Returns the number as string.
		/// </summary>
		/// <returns>Number as string.</returns>
		public override string ToString()
		{
			// Fixed-point with at most nine decimals and invariant culture, so the decimal
			// separator is always a dot and no exponent appears: 1.5E-10 prints as "0", 2.50
			// prints as "2.5".
			return this._value.ToString("0.#########", CultureInfo.InvariantCulture);
		}

		internal override void WriteTo(Mivoza.Pdf.Pcl.PdfWriteContext context, long objectNumber)
		{
			// Hands over the raw double, not ToString(), so the written form depends on
			// WriteNumber rather than the nine-decimal format above.
			Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumber(context.OutputStream, _value);
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosNumber numberObj = objectToMatch as PdfCosNumber;

			if (numberObj == null)
			{
				return false;
			}

			// Exact double equality: NaN never matches itself, and values differing only past the
			// ninth decimal do not match even though they print alike.
			var result = numberObj.Value == this.Value;

			return result;
		}

		/// <summary>
		/// Copies only the value; the copy shares nothing with this instance.
		/// </summary>
		internal override PdfCosObject Clone()
		{
			return new PdfCosNumber(_value);
		}

		/// <summary>
		/// Checks is number is equal to another number.
		/// </summary>
		/// <param name="obj">Number to compare with this number.</param>
		/// <returns>True if numbers are equal; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			PdfCosNumber pdfNumber = obj as PdfCosNumber;

			if (pdfNumber == null)
			{
				return false;
			}

			return _value == pdfNumber.Value;
		}

		/// <summary>
		/// Gets hash code for this number.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode()
		{
			// Consistent with Equals because both use the same double; 0.0 and -0.0 compare equal
			// here.
			return _value.GetHashCode();
		}
	}
}
