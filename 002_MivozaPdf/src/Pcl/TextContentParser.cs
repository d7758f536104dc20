/*
 * Walks a PDF content stream, tracks the graphics and text state, and turns each text-showing
 * operator into a fragment with decoded glyphs, a font size and glyph boxes mapped through the
 * CTM. For Tj, ', " and TJ, HandleOperator builds a fragment, styles it through the virtual
 * ApplyTextStyle, and lays it out with ComputeGlyphLayout when font metrics exist. Layout advances
 * the text line matrix so the next run continues after this one, can drop glyphs outside a
 * requested area, and inserts space glyphs at wide gaps. Form XObjects are parsed by a nested
 * StyledTextContentParser that shares the same TextExtractionContext, and its fragments are
 * appended here.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	internal class TextContentParser : PdfContentParser
	{
		/// <summary>
		/// Fragments in the order their operators appear; a form's fragments are added at the point
		/// of its Do operator.
		/// </summary>
		protected List<PdfTextFragment> textFragments;

		/// <summary>
		/// Set at the end of every operator that passes validation; it holds Stroke until the first
		/// one.
		/// </summary>
		private PdfContentStreamOperatorType lastOperator;

		public TextContentParser()
		{
			textFragments = new List<PdfTextFragment>();

			lastOperator = PdfContentStreamOperatorType.Stroke;
		}

		internal TextContentParser(PdfGraphicsState initialState)
			: base(initialState)
		{
			textFragments = new List<PdfTextFragment>();

			lastOperator = PdfContentStreamOperatorType.Stroke;
		}

		internal List<PdfTextFragment> TextFragments => textFragments;

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (!IsValidOperator(op, doubleOperands, objectOperands))
				return;

			TextExtractionContext extractionContext = context as TextExtractionContext;
			PdfGraphicsState state = graphicsState.Peek() as PdfGraphicsState;

			// q pushes a new state built from the current one, so changes up to the matching Q go
			// to that new state and are dropped when it is popped.
			if (op == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				graphicsState.Push(new PdfGraphicsState(state));
			}
			else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				graphicsState.Pop();
			}
			else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				HandleConcatenateMatrix(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.BeginText)
			{
				HandleBeginText(state);
			}
			else if (op == PdfContentStreamOperatorType.SetTextMatrix)
			{
				HandleSetTextMatrix(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPosition)
			{
				HandleMoveTextPosition(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
			{
				HandleMoveTextPositionSetLeading(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
			{
				HandleMoveStartNextTextLine(state);
			}
			else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
			{
				HandleSetCharacterSpacing(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetWordSpacing)
			{
				HandleSetWordSpacing(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
			{
				HandleSetTextHorizontalScaling(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextLeading)
			{
				HandleSetTextLeading(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRendering)
			{
				HandleSetTextRendering(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.SetTextRise)
			{
				HandleSetTextRise(state, doubleOperands);
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				HandleInlineImage(new PdfContentStreamContainer(extractionContext.Resources as PdfCosDictionaryContainer), null, false);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				// The name is looked up in the current resources, which are the form's own stream
				// while a form is being parsed.
				extractionContext = context as TextExtractionContext;
				PdfCosDictionary resources = extractionContext.Resources;

				PdfCosName xObjectName = objectOperands[0] as PdfCosName;

				PdfCosStream xObject = FindXObjectInResources(resources, xObjectName);
				if (xObject != null)
				{
					string subtype = xObject.GetString("/Subtype", "");
					// Add fails when this form is already being parsed further up the chain, which
					// stops a self-drawing form from recursing. XObjects that are not forms, such
					// as images, are skipped.
					if (subtype == "/Form" && extractionContext.ActiveForms.Add(xObject))
					{
						PdfCosArray matrixArray = xObject[PdfNames.Matrix] as PdfCosArray;
						// The state is copied before the form matrix is multiplied in, so the
						// caller's CTM is left unchanged.
						if (matrixArray != null)
						{
							PdfMatrix formMatrix = new PdfMatrix(matrixArray.ToDoubleArray());
							state = new PdfGraphicsState(state);
							state.CTM.Multiply(formMatrix);
						}

						StyledTextContentParser formParser = new StyledTextContentParser(state);

						// For the nested parse, the form stream serves as the resource dictionary,
						// with the caller's resources linked under Parent. Both links are undone
						// afterward, and the form leaves the active set.
						xObject[PdfNames.Parent] = resources;
						extractionContext.Resources = xObject;
						formParser.Context = extractionContext;
						formParser.ParseContent(xObject.DecodedStream, true, true);
						xObject[PdfNames.Parent] = null;
						extractionContext.Resources = resources;
						extractionContext.ActiveForms.Remove(xObject);

						for (int fragmentIndex = 0; fragmentIndex < formParser.TextFragments.Count; fragmentIndex++)
						{
							textFragments.Add(formParser.TextFragments[fragmentIndex]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
			{
				extractionContext = context as TextExtractionContext;
				// Tf operands are the font resource name, then the size. A missing name is
				// recorded as an empty identifier.
				state.FontSize = doubleOperands[1];
				PdfCosName fontName = objectOperands[0] as PdfCosName;

				state.FontDictionaryID = ((fontName != null) ? fontName.Value : "");
				state.FontDictionary = FindFontInResources(extractionContext.Resources, fontName);

				if (state.FontDictionary != null)
				{
					// Decoders and metrics are cached per font dictionary in the shared context,
					// so each font is set up once per extraction. Metrics that cannot be built are
					// not cached and are tried again at the next Tf.
					if (!extractionContext.FontDecoders.ContainsKey(state.FontDictionary))
					{
						extractionContext.FontDecoders[state.FontDictionary] = new PdfFontDecoder(state.FontDictionary, extractionContext.Encodings);
					}

					if (!extractionContext.FontMetrics.ContainsKey(state.FontDictionary))
					{
						PdfFontMetrics fontMetrics = PdfFontMetrics.FromFontDictionary(state.FontDictionary, extractionContext.FontDecoders[state.FontDictionary].Encoding);

						if (fontMetrics != null)
						{
							extractionContext.FontMetrics[state.FontDictionary] = fontMetrics;
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.ShowText)
			{
				PdfCosString cosText = objectOperands[0] as PdfCosString;
				AddTextFragment(state, context as TextExtractionContext, cosText, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText3)
			{
				HandleMoveStartNextTextLine(state);

				PdfCosString cosText = objectOperands[0] as PdfCosString;
				AddTextFragment(state, context as TextExtractionContext, cosText, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText4)
			{
				// The " operator sets word spacing, then character spacing, from its operands,
				// then behaves like '.
				state.WordSpacing = doubleOperands[0];

				state.CharacterSpacing = doubleOperands[1];

				HandleMoveStartNextTextLine(state);

				PdfCosString cosText = objectOperands[0] as PdfCosString;
				AddTextFragment(state, context as TextExtractionContext, cosText, op);
			}
			else if (op == PdfContentStreamOperatorType.ShowText2)
			{
				PdfCosArray cosText = objectOperands[0] as PdfCosArray;
				extractionContext = context as TextExtractionContext;
				// Without a decoder for the current font, TJ produces nothing and the text
				// position is not advanced.
				if (state.FontDictionary != null && extractionContext.FontDecoders.ContainsKey(state.FontDictionary))
				{
					List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
					PdfFontDecoder fontDecoder = extractionContext.FontDecoders[state.FontDictionary];
					// offset sums every number seen so far, in thousandths of text space, and is
					// stamped into each glyph's first corner X as a shift that ComputeGlyphLayout
					// subtracts. trailingOffset keeps only the numbers after the last string.
					double offset = 0.0;
					double trailingOffset = 0.0;
					for (int i = 0; i < cosText.Length; i++)
					{
						PdfCosString textItem = cosText[i] as PdfCosString;
						if (textItem != null)
						{
							List<PdfTextGlyph> itemGlyphs = fontDecoder.DecodeGlyphs(textItem.BinaryValue);
							for (int j = 0; j < itemGlyphs.Count; j++)
							{
								// Example: for [(A) 120 (B)] with widths of 500, A gets shift 0
								// and B gets 120, so B starts at 500 - 120 = 380.
								itemGlyphs[j].GlyphCorners[0].X = offset;
							}
							trailingOffset = 0.0;
							glyphs.AddRange(itemGlyphs);
						}
						else
						{
							PdfCosNumber adjustment = cosText[i] as PdfCosNumber;
							if (adjustment != null)
							{
								offset += adjustment.Value;
								trailingOffset += adjustment.Value;
							}
						}
					}

					PdfMatrix pdfMatrix = new PdfMatrix(state.CTM);
					pdfMatrix.Multiply(state.Tm);
					PdfPoint pdfPoint = pdfMatrix.GetAxisScale();
					PdfTextFragment item = new PdfTextFragment
					{
						FontSize = state.FontSize,
						TransformedFontSize = state.FontSize * pdfPoint.Y,
						PostScriptFontName = state.GetFontName(),
						FontDictionary = state.FontDictionary,
						Glyphs = new PdfTextGlyphCollection(glyphs)
					};
					textFragments.Add(item);

					ApplyTextStyle(item, state);

					if (extractionContext.FontMetrics.ContainsKey(state.FontDictionary))
					{
						PdfFontMetrics fontMetrics = extractionContext.FontMetrics[state.FontDictionary];
						ComputeGlyphLayout(item, state, fontMetrics, extractionContext.Options);
					}

					// Layout only advanced past the glyph widths, so the numbers after the last
					// string are applied here. For a trailing -200 at size 10 and scaling 1, the
					// line moves 2 units right.
					if (trailingOffset != 0.0)
					{
						state.Tlm.Translate(-trailingOffset * state.FontSize / 1000.0 * state.HorizontalScaling, 0.0);
					}
				}
			}

			lastOperator = op;
		}

		/// <summary>
		/// Builds a fragment for one string only when the current font has a decoder. The font size
		/// is scaled by the vertical axis scale of the CTM combined with the text matrix, and
		/// layout runs only if metrics were cached for the font.
		/// </summary>
		protected internal virtual void AddTextFragment(PdfGraphicsState state, TextExtractionContext extractionContext, PdfCosString text, PdfContentStreamOperatorType op)
		{
			byte[] binaryValue = text.BinaryValue;

			if (state.FontDictionary != null && extractionContext.FontDecoders.ContainsKey(state.FontDictionary))
			{
				PdfFontDecoder fontDecoder = extractionContext.FontDecoders[state.FontDictionary];
				List<PdfTextGlyph> glyphs = fontDecoder.DecodeGlyphs(binaryValue);
				PdfMatrix pdfMatrix = new PdfMatrix(state.CTM);
				pdfMatrix.Multiply(state.Tm);
				PdfPoint pdfPoint = pdfMatrix.GetAxisScale();
				PdfTextFragment item = new PdfTextFragment
				{
					FontSize = state.FontSize,
					TransformedFontSize = state.FontSize * pdfPoint.Y,
					PostScriptFontName = state.GetFontName(),
					FontDictionary = state.FontDictionary,
					Glyphs = new PdfTextGlyphCollection(glyphs)
				};
				textFragments.Add(item);

				ApplyTextStyle(item, state);

				if (extractionContext.FontMetrics.ContainsKey(state.FontDictionary))
				{
					PdfFontMetrics fontMetrics = extractionContext.FontMetrics[state.FontDictionary];
					ComputeGlyphLayout(item, state, fontMetrics, extractionContext.Options);
				}
			}
		}

		/// <summary>
		/// Hook called on each new fragment before layout; this parser adds no styling.
		/// </summary>
		protected virtual void ApplyTextStyle(PdfTextFragment fragment, PdfGraphicsState state)
		{
		}

		/// <summary>
		/// Works in thousandths of text space: each glyph's advance is its metric width plus
		/// character spacing, plus word spacing for a decoded space with code 32, with both
		/// spacings converted by 1000 / FontSize. layout holds a start and width pair per glyph.
		/// Each glyph's four corners form a box from the baseline up to the ascent, mapped through
		/// the CTM, the text line matrix and the text rise.
		/// </summary>
		protected void ComputeGlyphLayout(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics fontMetrics, PdfTextExtractionOptions options)
		{
			PdfTextGlyphCollection glyphs = fragment.Glyphs;

			double position = 0.0;
			double glyphWidth = 0.0;
			// Metrics reporting an ascent of 1 or less fall back to 750 thousandths, so the boxes
			// still have height.
			double ascent = fontMetrics.Ascent > 1.0 ? fontMetrics.Ascent : 750.0;
			double scale = state.FontSize / 1000.0;

			double[] layout = new double[glyphs.Count * 2];

			PdfMatrix transform = new PdfMatrix(state.CTM);
			transform.Multiply(state.Tlm);
			transform.Translate(0.0, state.TextRise);

			PdfPoint[] textGlyphCorners = null;
			for (int i = 0; i < glyphs.Count; i++)
			{
				textGlyphCorners = glyphs[i].GlyphCorners;
				// Example: width 500, Tc 0.5 and size 10 give 500 + 0.5 * 1000 / 10 = 550, which
				// becomes a box 5.5 units wide at scaling 1.
				glyphWidth = fontMetrics.GetWidth(glyphs[i].Code) + state.CharacterSpacing * 1000.0 / state.FontSize;
				if (glyphs[i].Code == 32 && glyphs[i].Text == " ")
				{
					glyphWidth += state.WordSpacing * 1000.0 / state.FontSize;
				}
				// For TJ, the first corner X holds the shift set from the array, so it is
				// subtracted here before the corner is overwritten.
				layout[2 * i] = position - textGlyphCorners[0].X;
				layout[2 * i + 1] = glyphWidth;

				textGlyphCorners[0].X = (position - textGlyphCorners[0].X) * scale * state.HorizontalScaling;
				textGlyphCorners[0].Y = 0.0;

				textGlyphCorners[1].X = textGlyphCorners[0].X + glyphWidth * scale * state.HorizontalScaling;
				textGlyphCorners[1].Y = 0.0;

				textGlyphCorners[2].X = textGlyphCorners[1].X;
				textGlyphCorners[2].Y = ascent * scale;

				textGlyphCorners[3].X = textGlyphCorners[0].X;
				textGlyphCorners[3].Y = ascent * scale;

				position += glyphWidth;

				transform.TransformPoints(textGlyphCorners);
			}

			double textWidth = 0.0;
			if (glyphs.Count > 0)
			{
				// The run's width is the last glyph's start plus its width, taken before any area
				// filter, so the line advances over the full run.
				textWidth = layout[layout.Length - 2] + layout[layout.Length - 1];
			}

			state.Tlm.Translate(textWidth * scale * state.HorizontalScaling, 0.0);
			if (options != null && options.StandardExtractionBounds != null)
			{
				layout = FilterGlyphsInArea(glyphs, options.StandardExtractionBounds, options.IncludePartialMatches, layout);
			}

			StringBuilder stringBuilder = new StringBuilder();
			List<int> spacePositions = new List<int>();
			for (int j = 0; j < layout.Length; j += 2)
			{
				// A space is added to the text when the gap between a glyph's start and the
				// previous glyph's end is over 170 thousandths and neither glyph is a space. A
				// glyph at 700 after one ending at 500 leaves 200, so a space is added.
				if (j != 0 && layout[j] - (layout[j - 2] + layout[j - 1]) > 170.0 && glyphs[j / 2].Text != " " && glyphs[(j - 2) / 2].Text != " ")
				{
					stringBuilder.Append(" ");
					spacePositions.Add(j / 2);
				}
				stringBuilder.Append(glyphs[j / 2].Text);
			}
			// Positions ascend, and each earlier insert shifts later glyphs right by one, so the
			// k-th position is offset by k.
			for (int k = 0; k < spacePositions.Count; k++)
			{
				InsertSpaceGlyph(glyphs, spacePositions[k] + k);
			}

			fragment.Text = stringBuilder.ToString();
		}

		/// <summary>
		/// The space's box runs from the previous glyph's right edge to the next glyph's left edge.
		/// At index 0 there is no previous glyph, so the left edge sits at X 0.
		/// </summary>
		private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
		{
			PdfTextGlyph pdfTextGlyph = new PdfTextGlyph
			{
				Text = " ",
				Code = 0,
				ByteCount = 1,
				GlyphCorners = new PdfPoint[4]
				{
					new PdfPoint(),
					new PdfPoint(),
					new PdfPoint(),
					new PdfPoint()
				}
			};
			if (index == 0)
			{
				pdfTextGlyph.GlyphCorners[0].X = 0.0;
				pdfTextGlyph.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;
				pdfTextGlyph.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
				pdfTextGlyph.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;
				pdfTextGlyph.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
				pdfTextGlyph.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;
				pdfTextGlyph.GlyphCorners[3].X = 0.0;
				pdfTextGlyph.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
			}
			else
			{
				pdfTextGlyph.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
				pdfTextGlyph.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;
				pdfTextGlyph.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
				pdfTextGlyph.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;
				pdfTextGlyph.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
				pdfTextGlyph.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;
				pdfTextGlyph.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;
				pdfTextGlyph.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
			}
			glyphs.Insert(index, pdfTextGlyph);
		}

		private double[] FilterGlyphsInArea(PdfTextGlyphCollection glyphs, PdfStandardRectangle area, bool includePartialMatches, double[] layout)
		{
			int glyphIndex;
			int cornersInside = 0;
			List<double> filteredLayout = new List<double>(layout.Length);
			// Walking backwards keeps RemoveAt from shifting glyphs not yet visited, and inserting
			// each kept pair at the front rebuilds the layout in its original order.
			for (glyphIndex = glyphs.Count - 1; glyphIndex >= 0; glyphIndex--)
			{
				cornersInside = 0;
				for (int cornerIndex = 0; cornerIndex < glyphs[glyphIndex].GlyphCorners.Length; cornerIndex++)
				{
					if (area.IsPointInRectangle(glyphs[glyphIndex].GlyphCorners[cornerIndex]))
					{
						cornersInside++;
						// With partial matches one corner inside is enough, so counting stops
						// there; otherwise all four corners must be inside.
						if (includePartialMatches)
						{
							break;
						}
					}
				}
				if (cornersInside == 4 || (cornersInside > 0 && includePartialMatches))
				{
					filteredLayout.Insert(0, layout[2 * glyphIndex]);
					filteredLayout.Insert(1, layout[2 * glyphIndex + 1]);
				}
				else
				{
					glyphs.RemoveAt(glyphIndex);
				}
			}
			layout = filteredLayout.ToArray();
			// Starts are rebased so the first kept glyph starts at 0; for example, starts 500 and
			// 1000 become 0 and 500. Gaps between glyphs stay the same.
			if (layout.Length > 0)
			{
				double start = layout[0];
				for (glyphIndex = 0; glyphIndex < layout.Length; glyphIndex += 2)
				{
					layout[glyphIndex] = layout[glyphIndex] - start;
				}
			}
			return layout;
		}
	}
}
