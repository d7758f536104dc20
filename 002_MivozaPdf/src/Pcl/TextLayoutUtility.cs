/*
 * Prepares text for drawing. It sorts a string's characters into a numeric script class, picks a
 * text rendering mode from the pen and brush, and shifts an anchor for alignment and rotation. It
 * also wraps a string into lines by font width and trims lines to a layout height while computing
 * the first line's offset. SplitLines produces the kind of list FitLines takes.
 */
using System;
using Mivoza.Pdf.Graphics;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class TextLayoutUtility
	{
		/// <summary>
		/// Returns 0 when every char is 255 or less, and 1 once any char is higher. A char in the
		/// three ranges below returns 2, and one in 12352-12543 returns 4, both at once. A char in
		/// 13312-40959 sets 3, which a later char of those kinds still overrides.
		/// </summary>
		internal static int GetScriptClass(string text)
		{
			int result = 0;

			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] > 255 && result == 0)
				{
					result = 1;
				}

				if ((text[i] >= 4352 && text[i] <= 4607) ||
					(text[i] >= 12592 && text[i] <= 12687) ||
					(text[i] >= 44032 && text[i] <= 55203))
				{
					result = 2;
					break;
				}

				if (text[i] >= 13312 && text[i] <= 40959)
				{
					result = 3;
				}

				if (text[i] >= 12352 && text[i] <= 12543)
				{
					result = 4;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Both pen and brush colours give 2, pen only gives 1, brush only gives 0, and neither
		/// gives 3, matching the PDF text rendering modes fill-and-stroke, stroke, fill and
		/// invisible.
		/// </summary>
		internal static int GetTextRenderingMode(PdfPen pen, PdfBrush brush)
		{
			int result = 3;

			if (pen != null && pen.Color != null && brush != null && brush.Color != null)
			{
				result = 2;
			}
			else if (pen != null && pen.Color != null)
			{
				result = 1;
			}
			else if (brush != null && brush.Color != null)
			{
				result = 0;
			}

			return result;
		}

		internal static void AlignText(string text, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double rotation)
		{
			var lengthInUnits = font.GetTextWidth(text);

			AlignAnchor(lengthInUnits, font, horizontalAlign, verticalAlign, ref x, ref y, rotation);
		}

		/// <summary>
		/// Shifts the anchor so the text is aligned there. Top moves down by the font's
		/// CapHeight height, Middle by half of it; Center and Right move left by half or all of
		/// the width.
		/// </summary>
		internal static void AlignAnchor(double textWidth, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double rotation)
		{
			double xtranslate = 0;
			double ytranslate = 0;

			if (verticalAlign == PdfStringVerticalAlign.Top)
			{
				ytranslate = font.CapHeight;
			}

			if (verticalAlign == PdfStringVerticalAlign.Middle)
			{
				ytranslate = font.CapHeight / 2;
			}

			if (verticalAlign == PdfStringVerticalAlign.Bottom)
			{
				ytranslate = 0.0;
			}

			if (horizontalAlign == PdfStringHorizontalAlign.Left)
			{
				xtranslate = 0.0;
			}

			if (horizontalAlign == PdfStringHorizontalAlign.Center)
			{
				xtranslate = textWidth / 2;
			}

			if (horizontalAlign == PdfStringHorizontalAlign.Right)
			{
				xtranslate = textWidth;
			}

			// A vertical align of Baseline is not tested above, so it leaves ytranslate at 0.
			TranslateAnchor(ref x, ref y, xtranslate, ytranslate, rotation);
		}

		internal static void TranslateAnchor(ref double x, ref double y, double xTranslate, double yTranslate, double rotation)
		{
			// xTranslate is subtracted from x and yTranslate added to y. RotatePoint then gets the
			// original anchor, the shifted point and the rotation, and its outputs overwrite x and
			// y.
			var xshear = x - xTranslate;
			var yshear = y + yTranslate;

			PdfContentStreamUtility.RotatePoint(x, y, xshear, yshear, rotation, out x, out y);
		}

		internal static List<string> SplitLines(string value, PdfFont font, PdfStringLayoutOptions layout)
		{
			var result = new List<string>();

			var textIndex = 0;
			double layoutWidth;

			var buffer = new System.Text.StringBuilder(value);
			buffer.Replace("\t", "    ");
			var text = buffer.ToString();

			while (true)
			{
				layoutWidth = layout.Width;

				// The width is widened by about 0.01, so a line measuring exactly the width still
				// fits. A negative count is used by its absolute value, and 0 ends splitting,
				// dropping any text that is left.
				textIndex = font.GetFittedTextLength(text, layoutWidth + 0.0099999997764825821, layout);

				if (textIndex == 0)
				{
					break;
				}

				if (textIndex < 0)
				{
					textIndex = -textIndex;
				}

				var textToFit = text.Substring(0, textIndex);

				result.Add(textToFit);

				if (textIndex == text.Length)
				{
					break;
				}

				text = text.Substring(textIndex);
			}

			return result;
		}

		/// <summary>
		/// Keeps the lines that fit layout.Height and sets firstLineOffset for the first kept line;
		/// a height of 0 or less keeps every line. Any other align value returns an empty list with
		/// firstLineOffset left at NaN.
		/// </summary>
		internal static List<string> FitLines(List<string> lines, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout, out double firstLineOffset)
		{
			firstLineOffset = double.NaN;

			var leading = appearance.Font.LineHeight;

			bool unbounded = layout.Height <= 0.0;

			List<string> result = new List<string>();

			// Baseline fills the height as Top does, with the first line's baseline on the layout's Y.
			if (layout.VerticalAlign == PdfStringVerticalAlign.Top || layout.VerticalAlign == PdfStringVerticalAlign.Baseline)
			{
				firstLineOffset = layout.VerticalAlign == PdfStringVerticalAlign.Baseline ? 0.0 : appearance.Font.CapHeight;

				double availableHeight = 0d;

				for (var i = 0; i < lines.Count; i++)
				{
					if (unbounded)
					{
						result.Add(lines[i]);
					}
					else
					{
						if (availableHeight + leading > layout.Height)
						{
							i = lines.Count;
							continue;
						}

						result.Add(lines[i]);

						availableHeight += leading;

						if (i > 0)
						{
							leading = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
						}
					}
				}
			}

			if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
			{
				// Here leading is still the plain LineHeight. With height 40, CapHeight 8,
				// LineHeight 12 and three lines, the block needs 8+24=32, so it starts 4 down and
				// the first offset is 4+8=12.
				double requiredHeight = appearance.Font.CapHeight + ((lines.Count - 1) * (leading + layout.LineSpacingAdjustment));

				var verticalShift = (layout.Height - requiredHeight) / 2;

				var currentLeading = leading;

				for (int i = 0; i < lines.Count; i++)
				{
					currentLeading = (i == 0) ? appearance.Font.CapHeight : leading;

					if (unbounded)
					{
						if (double.IsNaN(firstLineOffset))
						{
							firstLineOffset = verticalShift + appearance.Font.CapHeight;
						}

						result.Add(lines[i]);
					}
					else
					{
						// While verticalShift+leading is not above CapHeight, lines are skipped
						// but the shift still advances, so an overfull block loses lines at the
						// top. Lines are also dropped once the shift plus their step exceeds the
						// height.
						if ((verticalShift + leading) > appearance.Font.CapHeight)
						{
							if (double.IsNaN(firstLineOffset))
							{
								firstLineOffset = verticalShift + appearance.Font.CapHeight;
							}

							if (((verticalShift + currentLeading) > layout.Height))
							{
								i = lines.Count;
								continue;
							}

							result.Add(lines[i]);
						}

						verticalShift += currentLeading;

						if (i > 0)
						{
							leading = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
						}
					}
				}
			}

			if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
			{
				var offset = layout.Height;

				for (int i = lines.Count - 1; i >= 0; i--)
				{
					if (unbounded)
					{
						if (i == 0)
						{
							firstLineOffset = offset;
						}

						result.Insert(0, lines[i]);
						offset -= leading;
					}
					else
					{
						if (offset - appearance.Font.CapHeight > 0)
						{
							result.Insert(0, lines[i]);
							offset -= leading;

							if (i == 0)
							{
								firstLineOffset = offset + leading;
							}
						}
						else
						{
							firstLineOffset = offset + leading;
							i = -1;
							continue;
						}

						if (i > 0)
						{
							leading = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
						}
					}
				}
			}

			return result;
		}

		internal static int CountCharacter(string text, char character)
		{
			int result = 0;
			// A null string counts as 0.
			if (text != null)
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] == character)
					{
						result += 1;
					}
				}
			}

			return result;
		}
	}
}
