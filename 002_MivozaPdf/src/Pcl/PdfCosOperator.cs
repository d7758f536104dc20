using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents PDF COS Operator.
	/// </summary>
	internal class PdfCosOperator : PdfCosObject
	{
		private string _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosOperator"/> class.		
		/// </summary>
		internal PdfCosOperator() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosOperator"/> class.		
		/// </summary>
		/// <param name="value">Operator value.</param>
		internal PdfCosOperator(string value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Gets or sets operator.
		/// </summary>
		internal string Value
		{
			get
			{
				return _value;
			}

			set
			{
				// Rejects both null and "" because an operator is written bare into the stream, so
				// an empty one would emit nothing and merge neighbouring tokens.
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Value property cannot be null or empty.");
				}

				_value = value;
			}
		}

		/// <summary>
		/// Returns the operator.
		/// </summary>
		/// <returns>Operator as string</returns>
		public override string ToString()
		{
			return _value;
		}

		/// <summary>
		/// Writes the operator text as is, with no delimiters or escaping, unlike strings;
		/// outputLength is not used here.
		/// </summary>
		internal override void WriteTo(PdfWriteContext context, long objectNumber)
		{
			PdfTokenWriter.WriteText(context.OutputStream, this.ToString());
		}

		/// <summary>
		/// Only another operator with the same text matches; ordinal comparison, so case differs.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosOperator name = objectToMatch as PdfCosOperator;

			if (name == null)
			{
				return false;
			}

			return name.Value == this.Value;
		}
	}
}
