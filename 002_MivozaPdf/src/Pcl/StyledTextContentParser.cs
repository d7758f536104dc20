/*
 * Extends the text extraction parser so each text fragment also carries the fill and stroke paint
 * in force when it was shown. Color space, color, matrix and line operators are applied through
 * the inherited handlers to the state on top of the graphics state stack. All other operators go
 * to the base parser, which builds the fragments and calls ApplyTextStyle on each one. The base
 * parser always uses this class for nested form XObjects.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class StyledTextContentParser : TextContentParser
	{
		public StyledTextContentParser()
		{
		}

		/// <summary>
		/// Used for form XObjects, so nested content starts from the caller's graphics state,
		/// including any form matrix already multiplied in.
		/// </summary>
		internal StyledTextContentParser(PdfGraphicsState initialState)
			: base(initialState)
		{
		}

		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (!IsValidOperator(op, doubleOperands, objectOperands))
				return;

			TextExtractionContext extractionContext = context as TextExtractionContext;
			PdfGraphicsState state = graphicsState.Peek() as PdfGraphicsState;

			// Each of these branches returns right away, so the base handler never sees these
			// operators and the base's record of the last operator is not updated for them.
			if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
			{
				HandleSetStrokeColorSpace(state, extractionContext.Resources, objectOperands[0] as PdfCosName);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				HandleSetFillColorSpace(state, extractionContext.Resources, objectOperands[0] as PdfCosName);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetStrokeColor || op == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				HandleSetStrokeColor(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetFillColor || op == PdfContentStreamOperatorType.SetFillColorN)
			{
				HandleSetFillColor(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetRgbStroke)
			{
				HandleSetRgbStroke(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetRgbFill)
			{
				HandleSetRgbFill(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetCmykStroke)
			{
				HandleSetCmykStroke(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetCmykFill)
			{
				HandleSetCmykFill(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetGrayStroke)
			{
				HandleSetGrayStroke(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetGrayFill)
			{
				HandleSetGrayFill(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
			{
				HandleConcatenateMatrix(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetLineWidth)
			{
				HandleSetLineWidth(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetLineCap)
			{
				HandleSetLineCap(state, doubleOperands);
				return;
			}
			if (op == PdfContentStreamOperatorType.SetLineJoin)
			{
				HandleSetLineJoin(state, doubleOperands);
				return;
			}

			base.HandleOperator(op, doubleOperands, objectOperands);
		}

		/// <summary>
		/// Fill modes (fill, fill and clip, fill stroke, fill stroke and clip) set a brush, and
		/// stroke modes set a pen, so the two fill-stroke modes get both. Other modes, such as
		/// invisible or clip-only text, leave the fragment unstyled. Nothing is set while the color
		/// space or the color is still null.
		/// </summary>
		protected override void ApplyTextStyle(PdfTextFragment fragment, PdfGraphicsState state)
		{
			if (state.TextRenderingMode == PdfTextRenderingMode.FillText || state.TextRenderingMode == PdfTextRenderingMode.FillAndClipText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
			{
				if (state.FillColorSpace != null && state.FillColor != null)
				{
					// A pattern color space needs the pattern brush type, and any other space is
					// wrapped in a plain brush.
					if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						fragment.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
					}
					else
					{
						fragment.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
					}
				}
			}
			if (state.TextRenderingMode == PdfTextRenderingMode.StrokeText || state.TextRenderingMode == PdfTextRenderingMode.StrokeAndClipText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
			{
				if (state.StrokeColorSpace != null && state.StrokeColor != null)
				{
					if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
					{
						// The pen width comes from the current line width, and cap and join are
						// copied after either pen type is built.
						fragment.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
					}
					else
					{
						fragment.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
					}
					fragment.Pen.LineCap = state.LineCap;
					fragment.Pen.LineJoin = state.LineJoin;
				}
			}
		}
	}
}
