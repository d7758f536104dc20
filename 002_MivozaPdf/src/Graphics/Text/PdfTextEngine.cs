using System;
using System.Collections.Generic;
using System.Text;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Text
{
	/// <summary>
	/// Provides static methods to manipulate text.
	/// </summary>
	public class PdfTextEngine
	{
		/// <summary>
		/// The constructor is internal and every member is static, so code outside the assembly
		/// never creates an instance.
		/// </summary>
		internal PdfTextEngine()
		{
		}

		/// <summary>
		/// Measures text.
		/// </summary>
		/// <param name="s">The string to measure.</param>
		/// <param name="font">The font.</param>
		public static PdfSize MeasureString(string s, PdfFont font)
		{
			if (s == null)
				throw new ArgumentNullException("s cannot be null.");

			if (font == null)
				throw new ArgumentNullException("font cannot be null.");

			PdfSize size = new PdfSize();
			// Height is always one LineHeight, whatever the content of s; use WrapString or
			// GetStringHeight for text that spans several lines.
			size.Width = font.GetTextWidth(s);
			size.Height = font.LineHeight;
			return size;
		}

		/// <summary>
		/// Wraps a specified string using the specified font and a specified width in order to obtain a collection of text lines. 
		/// </summary>
		/// <param name="s">The string to wrap.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		public static PdfTextLineCollection WrapString(string s, PdfFont font, double width)
		{
			return WrapString(s, font, width, false);
		}

		/// <summary>
		/// Wraps a specified string using the specified font and a specified width in order to obtain a collection of text lines. 
		/// </summary>
		/// <param name="s">The string to wrap.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		/// <param name="forceLongWordsWrap">Indicates if this flag is set to true, when a word is longer than the max width, to wrap it into several lines.</param>
		public static PdfTextLineCollection WrapString(string s, PdfFont font, double width, bool forceLongWordsWrap)
		{
			if (s == null)
				throw new ArgumentNullException("s cannot be null.");

			if (font == null)
				throw new ArgumentNullException("font cannot be null.");

			// Zero or negative widths are rejected before layout. Height is not checked here.
			if (width <= 0)
				throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");

			List<PdfTextLine> lines = new List<PdfTextLine>();

			PdfStringLayoutOptions options = new PdfStringLayoutOptions();
			options.Width = width;
			options.ForceLongWordsWrap = forceLongWordsWrap;
			List<string> linesCollection = TextLayoutUtility.SplitLines(s, font, options);
			for (int i = 0; i < linesCollection.Count; i++)
			{
				string ss = linesCollection[i];
				// Trailing spaces, tabs and line breaks are dropped, so both the stored text and
				// the measured width cover only the visible part of the line.
				string sss = ss.TrimEnd(new char[] { ' ', '\r', '\n', '\t' });
				// Every rectangle sits at the origin and is one LineHeight tall; callers position
				// the lines themselves.
				PdfTextLine l = new PdfTextLine(sss, new PdfVisualRectangle(0, 0, font.GetTextWidth(sss), font.LineHeight));
				lines.Add(l);
			}

			return new PdfTextLineCollection(lines);
		}

		/// <summary>
		/// Calculates the height of a wrapped text.
		/// </summary>
		/// <param name="s">The string.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		public static double GetStringHeight(string s, PdfFont font, double width)
		{
			return GetStringHeight(s, font, width, false);
		}

		/// <summary>
		/// Calculates the height of a wrapped text.
		/// </summary>
		/// <param name="s">The string.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		/// <param name="forceLongWordsWrap">Indicates if this flag is set to true, when a word is longer than the max width, to wrap it into several lines.</param>
		public static double GetStringHeight(string s, PdfFont font, double width, bool forceLongWordsWrap)
		{
			PdfTextLineCollection lines = PdfTextEngine.WrapString(s, font, width, forceLongWordsWrap);
			// Every wrapped line counts, empty ones included; for example, 3 lines at a LineHeight
			// of 12 give 36. Null or invalid arguments are rejected by WrapString.
			return lines.Count * font.LineHeight;
		}

		/// <summary>
		/// Returns the text that fit in a specified size.
		/// </summary>
		/// <param name="s">The string.</param>
		/// <param name="font">The font.</param>
		public static string GetStringInBox(string s, PdfFont font, double width, double height)
		{
			return GetStringInBox(s, font, width, height, false);
		}

		/// <summary>
		/// Returns the text that fit in a specified size.
		/// </summary>
		/// <param name="s">The string.</param>
		/// <param name="font">The font.</param>
		public static string GetStringInBox(string s, PdfFont font, double width, double height, bool forceLongWordsWrap)
		{
			if (s == null)
				throw new ArgumentNullException("s cannot be null.");

			if (font == null)
				throw new ArgumentNullException("font cannot be null.");

			if (width <= 0)
				throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
			PdfStringLayoutOptions options = new PdfStringLayoutOptions();
			options.Width = width;
			options.ForceLongWordsWrap = forceLongWordsWrap;
			List<string> lines = TextLayoutUtility.SplitLines(s, font, options);
			// Only whole lines that fit are kept; for example, a height of 50 with a LineHeight of
			// 12 keeps 4 lines. A height below one line, or a negative height, yields an empty
			// string.
			int max = Math.Min((int)(height / font.LineHeight), lines.Count);

			StringBuilder buf = new StringBuilder();
			for (int i = 0; i < max; i++)
			{
				// Lines are appended as SplitLines returned them, untrimmed and with no separator
				// added.
				buf.Append(lines[i]);
			}
			return buf.ToString();
		}
	}
}
