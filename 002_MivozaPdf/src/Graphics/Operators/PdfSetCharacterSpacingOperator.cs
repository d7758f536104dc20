using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents Tc.
	/// </summary>
	public class PdfSetCharacterSpacingOperator : PdfContentStreamOperator
	{
		private double keywordsPosition;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetCharacterSpacingOperator" /> class.
		/// </summary>
		public PdfSetCharacterSpacingOperator()
			: base(PdfContentStreamOperatorType.SetCharacterSpacing)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetCharacterSpacingOperator" /> class.
		/// </summary>
		/// <param name="characterSpacing">The character spacing (tc).</param>
		public PdfSetCharacterSpacingOperator(double characterSpacing)
			: base(PdfContentStreamOperatorType.SetCharacterSpacing)
		{
			// The constructor stores the value unchanged; neither the constructor nor the property
			// clamps it, so negative spacing is allowed.
			this.keywordsPosition = characterSpacing;
		}

		/// <summary>
		/// Gets or sets the tc.
		/// </summary>
		/// <value>The character spacing (tc).</value>
		public double CharacterSpacing
		{
			get { return keywordsPosition; }
			set { keywordsPosition = value; }
		}


		internal override void Write(Stream stream)
		{
			// Writes the spacing operand before the base call, which appends the keyword, so the
			// emitted text reads as the value followed by Tc.
			PdfTokenWriter.WriteNumber(stream, keywordsPosition);
			base.Write(stream);
		}
	}
}
