/*
 * Builds a typed operator object for each operator the content-stream parser reports and hands it
 * to the owning PdfPageTransform, which rewrites and serializes it. PdfPageTransform.Apply creates
 * one instance per container, sets its Context, feeds it every content stream and then calls
 * HandleEndParsing. HandleOperator is called back once per operator, in stream order. Numeric
 * operands arrive in doubleOperands with the operand count in slot 0 and the values from slot 1
 * on; names, strings and arrays arrive in objectOperands. Operator types without a case here build
 * no object and are not forwarded, so they do not appear in the rewritten stream.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.Pcl
{

	/// <summary>
	/// The resource lookups below cast the inherited Context to PdfContentStreamContainer, so it
	/// must be set to the container whose streams are being parsed.
	/// </summary>
	internal class TransformContentParser : PdfContentParser
	{

		/// <summary>
		/// Receives every operator built here; it is fixed at construction.
		/// </summary>
		private PdfPageTransform transform;
        /// <summary>
        /// Replaced on each font selection and set to null when that font resource cannot be
        /// resolved; it is null until the first font operator.
        /// </summary>
        private PdfFontDecoder fontDecoder;

		internal TransformContentParser(PdfPageTransform transform)
		{
			this.transform = transform;
		}

		/// <summary>
		/// Each case reads operands by fixed position, so a case that reads doubleOperands[n] needs
		/// at least n parsed numbers; for example "1 0 0 1 50 80 cm" arrives as {6, 1, 0, 0, 1, 50,
		/// 80} and becomes a matrix with translation 50, 80.
		/// </summary>
		public override void HandleOperator(PdfContentStreamOperatorType operatorType, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			PdfContentStreamOperator op = null;
			switch (operatorType)
			{
				case PdfContentStreamOperatorType.BeginText:
				case PdfContentStreamOperatorType.FillNonZero:
				case PdfContentStreamOperatorType.FillNonZero2:
				case PdfContentStreamOperatorType.FillOddEven:
				case PdfContentStreamOperatorType.FillNonZeroStroke:
				case PdfContentStreamOperatorType.FillEvenOddStroke:
				case PdfContentStreamOperatorType.EndText:
				case PdfContentStreamOperatorType.CloseSubpath:
				case PdfContentStreamOperatorType.EndPath:
				case PdfContentStreamOperatorType.SaveGraphicsState:
				case PdfContentStreamOperatorType.RestoreGraphicsState:
				case PdfContentStreamOperatorType.Stroke:
				case PdfContentStreamOperatorType.CloseStroke:
				case PdfContentStreamOperatorType.CloseFillNonZeroStroke:
				case PdfContentStreamOperatorType.CloseFillEvenOddStroke:
				case PdfContentStreamOperatorType.MoveStartNextTextLine:
				case PdfContentStreamOperatorType.SetClipNonZero:
				case PdfContentStreamOperatorType.SetClipEvenOdd:
				case PdfContentStreamOperatorType.BeginCompatibilitySection:
				case PdfContentStreamOperatorType.EndCompatibilitySection:
				case PdfContentStreamOperatorType.EndMarkedContent:
					// These operators take no operands, so only the type is recorded.
					op = new PdfContentStreamOperator(operatorType);
					break;
				case PdfContentStreamOperatorType.CCurveTo:
					op = new PdfCCurveToOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
					break;
				case PdfContentStreamOperatorType.ConcatenateMatrix:
					op = new PdfConcatenateMatrixOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
					break;
				case PdfContentStreamOperatorType.SetType3GlyphWidth:
					op = new PdfSetType3GlyphWidthOperator(doubleOperands[1], doubleOperands[2]);
					break;
				case PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox:
					op = new PdfSetType3GlyphWidthAndBoundingBoxOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
					break;
				case PdfContentStreamOperatorType.SetGrayFill:
					op = new PdfSetGrayFillOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetGrayStroke:
					op = new PdfSetGrayStrokeOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetRgbFill:
					op = new PdfSetRgbFillOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3]);
					break;
				case PdfContentStreamOperatorType.SetRgbStroke:
					op = new PdfSetRgbStrokeOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3]);
					break;
				case PdfContentStreamOperatorType.SetCmykFill:
					op = new PdfSetCmykFillOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				case PdfContentStreamOperatorType.SetCmykStroke:
					op = new PdfSetCmykStrokeOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				case PdfContentStreamOperatorType.SetFlatnessTolerance:
					op = new PdfSetFlatnessToleranceOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetLineJoin:
					// The operand is truncated to an integer and cast to the enum with no range
					// check, so 1.0 becomes the member with value 1.
					op = new PdfSetLineJoinOperator((PdfLineJoin)doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetLineCap:
					op = new PdfSetLineCapOperator((PdfLineCap)doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.LineTo:
					op = new PdfLineToOperator(doubleOperands[1], doubleOperands[2]);
					break;
				case PdfContentStreamOperatorType.MoveTo:
					op = new PdfMoveToOperator(doubleOperands[1], doubleOperands[2]);
					break;
				case PdfContentStreamOperatorType.SetMiterLimit:
					op = new PdfSetMiterLimitOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.Rectangle:
					op = new PdfRectangleOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				case PdfContentStreamOperatorType.SetFillColor:
					{
						// Slot 0 gives how many components follow: operands {3, 0.2, 0.4, 0.6}
						// give the component array {0.2, 0.4, 0.6}.
						double[] llvalues = new double[(int)doubleOperands[0]];
						Array.Copy(doubleOperands, 1, llvalues, 0, llvalues.Length);
						op = new PdfSetFillColorOperator(llvalues);
					}
					break;
				case PdfContentStreamOperatorType.SetStrokeColor:
					{
						double[] llvalues = new double[(int)doubleOperands[0]];
						Array.Copy(doubleOperands, 1, llvalues, 0, llvalues.Length);
						op = new PdfSetStrokeColorOperator(llvalues);
					}
					break;
				case PdfContentStreamOperatorType.SetFillColorN:
					{
						double[] llvalues = null;
						// A pattern color may have no numeric components, and then the array stays
						// null rather than empty; {3, 0.5, 0.2, 0.1} with the name /P1 gives three
						// components plus the pattern name.
						if (doubleOperands[0] > 0)
						{
							llvalues = new double[(int)doubleOperands[0]];
							Array.Copy(doubleOperands, 1, llvalues, 0, llvalues.Length);
						}
						PdfCosName llpatternName = null;
						if (objectOperands.Count > 0)
						{
							// A first object operand that is not a name gives a null pattern name
							// instead of throwing.
							llpatternName = objectOperands[0] as PdfCosName;
						}
						op = new PdfSetFillColorNOperator(llvalues, llpatternName);
					}
					break;
				case PdfContentStreamOperatorType.SetStrokeColorN:
					{
						double[] llvalues = null;
						if (doubleOperands[0] > 0)
						{
							llvalues = new double[(int)doubleOperands[0]];
							Array.Copy(doubleOperands, 1, llvalues, 0, llvalues.Length);
						}
						PdfCosName llpatternName = null;
						if (objectOperands.Count > 0)
						{
							llpatternName = objectOperands[0] as PdfCosName;
						}
						op = new PdfSetStrokeColorNOperator(llvalues, llpatternName);
					}
					break;
				case PdfContentStreamOperatorType.SetCharacterSpacing:
					op = new PdfSetCharacterSpacingOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.MoveTextPosition:
					op = new PdfMoveTextPositionOperator(doubleOperands[1], doubleOperands[2]);
					break;
				case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
					op = new PdfMoveTextPositionSetLeadingOperator(doubleOperands[1], doubleOperands[2]);
					break;
				case PdfContentStreamOperatorType.SetTextLeading:
					op = new PdfSetTextLeadingOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetTextMatrix:
					op = new PdfSetTextMatrixOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
					break;
				case PdfContentStreamOperatorType.SetTextRendering:
					op = new PdfSetTextRenderingOperator((int)doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetTextRise:
					op = new PdfSetTextRiseOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetWordSpacing:
					op = new PdfSetWordSpacingOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.SetTextHorizontalScaling:
					op = new PdfSetTextHorizontalScalingOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.VCurveTo:
					op = new PdfVCurveToOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				case PdfContentStreamOperatorType.SetLineWidth:
					op = new PdfSetLineWidthOperator(doubleOperands[1]);
					break;
				case PdfContentStreamOperatorType.YCurveTo:
					op = new PdfYCurveToOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				case PdfContentStreamOperatorType.SetFillColorSpace:
					{
						PdfCosName lname = null;
						PdfCosObject lres = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
							PdfContentStreamContainer llcontainer = context as PdfContentStreamContainer;
							// The name is resolved against the container's color space resources;
							// when nothing is found, the name itself becomes the color space
							// object, which covers device spaces such as /DeviceRGB that are
							// written directly by name.
							lres = llcontainer.GetColorSpaceResource(lname);
							if (lres == null)
							{
								lres = lname;
							}
						}
						op = new PdfSetFillColorSpaceOperator(lname, PdfColorSpace.CreateFromCosColorSpace(lres));
						op.Context = context as PdfContentStreamContainer;
					}
					break;
				case PdfContentStreamOperatorType.SetStrokeColorSpace:
					{
						PdfCosName lname = null;
						PdfCosObject lres = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
							PdfContentStreamContainer llcontainer = context as PdfContentStreamContainer;
							// Same lookup and name fallback as the fill color space case.
							lres = llcontainer.GetColorSpaceResource(lname);
							if (lres == null)
							{
								lres = lname;
							}
						}
						op = new PdfSetStrokeColorSpaceOperator(lname, PdfColorSpace.CreateFromCosColorSpace(lres));
						op.Context = context as PdfContentStreamContainer;
					}
					break;
				case PdfContentStreamOperatorType.SetGraphicsState:
					{
						PdfCosName lname = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
						}
						op = new PdfSetGraphicsStateOperator(lname);
					}
					break;
				case PdfContentStreamOperatorType.SetShading:
					{
						PdfCosName lname = null;
						PdfCosDictionaryContainer lres = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
							PdfContentStreamContainer llcontainer = context as PdfContentStreamContainer;
							// A shading resource that is not a dictionary container becomes null,
							// but the name is still kept.
							lres = llcontainer.GetShadingResource(lname) as PdfCosDictionaryContainer;
						}
						op = new PdfSetShadingOperator(lname, lres);
					}
					break;
				case PdfContentStreamOperatorType.SetRenderingIntent:
					{
						PdfCosName lname = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
						}
						op = new PdfSetRenderingIntentOperator(lname);
					}
					break;
				case PdfContentStreamOperatorType.BeginMarkedContentPropertyList:
					{
						PdfCosName lname = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
						}
						// objectOperands[1] is read without a count check, so this operator needs
						// both the tag and its property operand.
						op = new PdfBeginMarkedContentPropertyListOperator(lname, objectOperands[1]);
					}
					break;
				case PdfContentStreamOperatorType.BeginMarkedContent:
					{
						PdfCosName lname = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
						}
						op = new PdfBeginMarkedContentOperator(lname);
					}
					break;
				case PdfContentStreamOperatorType.DefineMarkedContentPropertyList:
					{
						PdfCosName lname = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
						}
						// Same two-operand requirement as the property-list begin case.
						op = new PdfDefineMarkedContentPropertyListOperator(lname, objectOperands[1]);
					}
					break;
				case PdfContentStreamOperatorType.DefineMarkedContent:
					{
						PdfCosName lname = null;
						if (objectOperands.Count > 0)
						{
							lname = objectOperands[0] as PdfCosName;
						}
						op = new PdfDefineMarkedContentOperator(lname);
					}
					break;
				case PdfContentStreamOperatorType.SetLineDashPattern:
					{
						PdfCosArray larray = null;
						if (objectOperands.Count > 0)
						{
							larray = objectOperands[0] as PdfCosArray;
						}
						// The dash array is an object operand, so the phase is the only numeric
						// one: "[3 2] 0 d" gives values {3, 2} and phase 0, and a missing or
						// non-array operand passes null values.
						double[] lvalues = larray == null ? null : larray.ToDoubleArray();
						op = new PdfSetLineDashPatternOperator(lvalues, doubleOperands[1]);
					}
					break;
				case PdfContentStreamOperatorType.DisplayXObject:
					{
						string ltype = null;
						// The name is read without a count check. Only the /Image subtype gets the
						// image operator with its stream; forms, other subtypes and names that
						// have no resource all become the form operator.
						PdfCosName lname = objectOperands[0] as PdfCosName;
						PdfContentStreamContainer llcontainer = context as PdfContentStreamContainer;
						PdfCosStream lres = llcontainer.GetXObjectResource(lname);
						if (lres != null)
						{
							ltype = lres.GetString("/Subtype", null);
						}
						if (ltype == "/Image")
						{
							op = new PdfDisplayImageXObjectOperator(objectOperands[0] as PdfCosName, lres);
						}
						else
						{
							op = new PdfDisplayFormXObjectOperator(objectOperands[0] as PdfCosName);
						}
						op.Context = llcontainer;
					}
					break;
				case PdfContentStreamOperatorType.SetTextFontAndSize:
				{
					PdfCosName liname = null;
					PdfFont fres = null;
					// With no name, or no matching font resource, the operator gets a null font
					// and the decoder is cleared.
					if (objectOperands.Count > 0)
					{
						liname = objectOperands[0] as PdfCosName;
						var assemblyCheck = context as PdfContentStreamContainer;
						var connectorProps = assemblyCheck.GetFontResource(liname);
						if (connectorProps != null)
						{
							fres = PdfFont.FromDictionary(connectorProps);
						}
					}
					// The font size is the single numeric operand.
					var result = new PdfSetTextFontAndSizeOperator(liname, doubleOperands[1], fres);
					result.Context = context as PdfContentStreamContainer;
					if (fres != null)
					{
						fontDecoder = new PdfFontDecoder(fres.FontDictionary, null);
					}
					else
					{
						fontDecoder = null;
					}
					op = result;
					}
					break;
				case PdfContentStreamOperatorType.ShowText:
					{
						PdfCosString liname = null;
						if (objectOperands.Count > 0)
						{
							liname = objectOperands[0] as PdfCosString;
						}
						op = new PdfShowTextOperator(liname);
					}
					break;
				case PdfContentStreamOperatorType.ShowText2:
					{
						// The single operand is taken as an array; anything else becomes null.
						PdfCosArray liname = null;
						if (objectOperands.Count > 0)
						{
							liname = objectOperands[0] as PdfCosArray;
						}
						op = new PdfShowText2Operator(liname);
					}
					break;
				case PdfContentStreamOperatorType.ShowText3:
					{
						PdfCosString liname = null;
						if (objectOperands.Count > 0)
						{
							liname = objectOperands[0] as PdfCosString;
						}
						op = new PdfShowText3Operator(liname);
					}
					break;
				case PdfContentStreamOperatorType.ShowText4:
					{
						PdfCosString liname = null;
						if (objectOperands.Count > 0)
						{
							liname = objectOperands[0] as PdfCosString;
						}
						// Besides the string, this reads two numeric operands from slots 1 and 2.
						op = new PdfShowText4Operator(liname, doubleOperands[1], doubleOperands[2]);
					}
					break;
				case PdfContentStreamOperatorType.BeginImage:
					{
						// The inline image header dictionary is read from workBuffer, and
						// HandleInlineImage builds the image whose stream supplies the bytes.
						PdfCosDictionary lrawHeaders = objectParser.ReadDictionary(workBuffer, 0L, 0);
						PdfVisualImage lxobject = HandleInlineImage(context as PdfContentStreamContainer, lrawHeaders, true);
						// The array is sized to the stream length, and the MemoryStream wraps it
						// at a fixed size, so WriteTo fills it exactly.
						byte[] lbytes = new byte[lxobject.ImageStream.Length];
						System.IO.MemoryStream lms = new System.IO.MemoryStream(lbytes);
						lxobject.ImageStream.WriteTo(lms);
						if (lxobject.IsImageMask)
						{
							// For image masks every byte is bitwise complemented, which flips each
							// mask bit; 0x0F becomes 0xF0.
							for (int i = 0; i < lbytes.Length; i++)
							{
								lbytes[i] = (byte)~lbytes[i];
							}
						}
						// The filter entry is cleared before the header is paired with the bytes
						// copied out of the image stream.
						lrawHeaders[PdfNames.Filter] = null;
						op = new PdfBeginImageDataOperator(lrawHeaders, lbytes);
					}
					break;
			}
			// Only built operators reach the transform; the rest are dropped here.
			if (op != null)
			{
				transform.ProcessOperator(op);
			}
		}
	}
}
