/*
 * Bit flags that combine, so Italic | Bold gives 3; Regular is zero.
 */
using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf
{
	[FlagsAttribute()]
	public enum PdfOutlineItemVisualStyle : int
	{
		Regular = 0,
		Italic = 1,
		Bold = 2
	}
}
