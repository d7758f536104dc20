/*
 * Limits a brush to pattern colors: the Color setter rejects null and any non-pattern color. An
 * uncolored tiling pattern takes its paint color from UncoloredPatternPaintColor, which cannot
 * itself be a pattern color.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPatternBrush : PdfBrush
	{
		public PdfPatternBrush(PdfPatternColor color)
			: base(color)
		{
		}

		public override PdfColor Color
		{
			get
			{
				return color;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Color", "Pattern color cannot be null.");   
				}

				PdfPatternColor patternColor = value as PdfPatternColor;
				if(patternColor == null)
				{
					throw new ArgumentException("Only a pattern color can be used with a pattern brush.");
				}

				color = value;
			}
		}

		public PdfColor UncoloredPatternPaintColor
		{
			get
			{
				return uncoloredPatternPaintColor;
			}
			set
			{
				// Null is accepted here, but ApplyBrush throws when it meets null with an
				// uncolored pattern.
				if(value is PdfPatternColor)
				{
					throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
				}

				uncoloredPatternPaintColor = value;
			}
		}

		PdfColor uncoloredPatternPaintColor;
	}
}
