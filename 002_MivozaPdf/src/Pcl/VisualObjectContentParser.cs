/*
 * Turns a PDF content stream into a flat list of visual objects (paths, images, shadings, text
 * runs and optionally form groups), each carrying a snapshot of the CTM, alpha, clip and
 * graphics-state name in force when it was painted. HandleOperator is the single entry point. It
 * mutates the graphics state on top of the inherited stack and collects path segments in
 * currentPath until a painting or clipping operator converts them into a path visual. Text
 * operators go to a shared StyledTextContentParser, whose fragments become text visuals. Form
 * XObjects are parsed by a child parser whose results are merged back, with a shared openForms
 * list preventing a form from re-entering itself.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Content;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

using Mivoza.Pdf.Imaging;


namespace Mivoza.Pdf.Pcl {
/// <summary>
/// Content-stream consumer that collects PdfVisualObject instances into VisualObjects as operators
/// arrive; one instance parses one stream, and nested forms get their own child instance.
/// </summary>
internal class VisualObjectContentParser : PdfContentParser {
		
	/// <summary>
	/// Starts from a default graphics state, as used for a top-level page stream.
	/// </summary>
	internal VisualObjectContentParser()
		: this(new PdfGraphicsState()) {
	}

	/// <summary>
	/// The same state object seeds both the base parser's stack and the text parser. Forms pass in
	/// either a copy with the form Matrix applied or the caller's current state.
	/// </summary>
	internal VisualObjectContentParser(PdfGraphicsState state)
		: base(state) {
		visualObjects = new List<PdfVisualObject>();
		textParser = new StyledTextContentParser(state);
		currentPath = new List<PdfPathItem>();
		openForms = new List<PdfCosStream>();
	}

	/// <summary>
	/// Returns the live list rather than a copy. The form branch reads a child parser's results
	/// through this property after ParseContent returns.
	/// </summary>
	internal List<PdfVisualObject> VisualObjects {
		get {
			return visualObjects;
		}
	}


	/// <summary>
	///  Overridden from PdfContentParser class
	///  Handles operators
	///  PdfPath object is constructed
	///  There are several kinds of Path construction operators.
	///   m - start path construction
	///   l - adds new line to the path (last point is starting point)
	///   re - constructs rectangular path
	///   c - constructs curve path (bezier)
	///   v - constructs curve path (bezier) (first point is omitted)
	///   y - constructs curve path (bezier) (last point is omitted)
	///   h - close subpath (adds new point the path (using start position)
	/// </summary>
	public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands) {
		// The text parser is handed the same context on every operator, so it sees whatever
		// Resources the context holds at that moment, including a form's resources during nested
		// parsing.
		ContentExtractionContext ownerPage = context as ContentExtractionContext;
		textParser.Context = ownerPage;

		// Every setter below mutates this top-of-stack object in place; isolation between q and Q
		// comes only from the copy pushed on SaveGraphicsState.
		PdfGraphicsState graphicsState = this.graphicsState.Peek();
		if (op == PdfContentStreamOperatorType.SaveGraphicsState) {
			// q pushes a copy, so later changes land on the copy and are discarded by the matching
			// Q pop, which brings the earlier object back to the top.
			this.graphicsState.Push(new PdfGraphicsState(graphicsState));
			return;
		} else if (op == PdfContentStreamOperatorType.RestoreGraphicsState) {
			this.graphicsState.Pop();
			return;
		} else if (op == PdfContentStreamOperatorType.SetGraphicsState) {
			// The gs operand name is stored in JoinAddin; every visual created later copies it
			// into ExtGStateName, so it names the last applied ExtGState.
			PdfCosName name = objectOperands[0] as PdfCosName;
			graphicsState.JoinAddin = name.Value;
			PdfCosDictionary extendedGraphicsState = this.FindExtGStateInResources((context as ContentExtractionContext).Resources, name);
			if (extendedGraphicsState != null) {
				// Missing ca or CA keys fall back to the current alpha, so a partial ExtGState
				// leaves the other value unchanged.
				graphicsState.FillAlpha = extendedGraphicsState.GetKeyValueAsNumber(PdfNames.ca, graphicsState.FillAlpha); //ca - fill_alpha - source
				graphicsState.StrokeAlpha = extendedGraphicsState.GetKeyValueAsNumber(PdfNames.CA, graphicsState.StrokeAlpha); //CA - stroke_alpha - destination
				//do not fail because PdfBlendMode may not have all modes
				try {
					// The name is stored with its leading slash, which Substring(1) drops:
					// "/Multiply" becomes "Multiply" and is matched case-insensitively. Any parse
					// failure leaves the previous BlendMode in place.
					string blendMode = extendedGraphicsState.GetKeyValueAsString(PdfNames.BM, "/Normal");
					graphicsState.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), blendMode.Substring(1), true);
				}
				catch { }
			}
			return;
		} else if (op == PdfContentStreamOperatorType.ConcatenateMatrix) {
			HandleConcatenateMatrix(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetLineWidth) {
			HandleSetLineWidth(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetLineCap) {
			this.HandleSetLineCap(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetLineJoin) {
			this.HandleSetLineJoin(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetLineDashPattern) {
			HandleSetLineDashPattern(graphicsState, doubleOperands, objectOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.MoveTo || op == PdfContentStreamOperatorType.LineTo) {
			// Coordinates are read from operand indexes 1 and 2. Points stay in user space here;
			// they are mapped through the CTM only when the path is painted or clipped.
			PdfPathItem item = new PdfPathItem(op == PdfContentStreamOperatorType.MoveTo ? PdfPathItemType.MoveTo : PdfPathItemType.LineTo);
			item.Points = new PdfPoint[] {
						new PdfPoint(doubleOperands[1], doubleOperands[2])
					};
			currentPath.Add(item);
			return;
		} else if (op == PdfContentStreamOperatorType.CCurveTo) {
			// c carries two control points plus the end point, read from operand indexes 1 to 6.
			PdfPathItem item = new PdfPathItem(PdfPathItemType.CCurveTo);
			item.Points = new PdfPoint[] {
						new PdfPoint(doubleOperands[1], doubleOperands[2]),
						new PdfPoint(doubleOperands[3], doubleOperands[4]),
						new PdfPoint(doubleOperands[5], doubleOperands[6])
					};
			currentPath.Add(item);
			return;
		} else if (op == PdfContentStreamOperatorType.VCurveTo || op == PdfContentStreamOperatorType.YCurveTo) {
			// v and y carry only two points; the item type records which control point is implied.
			PdfPathItem item = new PdfPathItem(op == PdfContentStreamOperatorType.VCurveTo ? PdfPathItemType.VCurveTo : PdfPathItemType.YCurveTo);
			item.Points = new PdfPoint[] {
						new PdfPoint(doubleOperands[1], doubleOperands[2]),
						new PdfPoint(doubleOperands[3], doubleOperands[4])
					};
			currentPath.Add(item);
			return;
		} else if (op == PdfContentStreamOperatorType.Rectangle) {
			// re x y w h is stored as two opposite corners: operands 10 20 30 40 give (10,20) and
			// (40,60). A negative width or height puts the second corner below or left of the
			// first.
			PdfPathItem item = new PdfPathItem(PdfPathItemType.Rectangle);
			item.Points = new PdfPoint[] {
						new PdfPoint(doubleOperands[1], doubleOperands[2]),
						new PdfPoint(doubleOperands[1] + doubleOperands[3], doubleOperands[2] + doubleOperands[4])
					};
			currentPath.Add(item);
			return;
		} else if (op == PdfContentStreamOperatorType.CloseSubpath) {
			// h adds a point-less item; TransformCurrentPath skips items whose Points is null.
			PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);
			currentPath.Add(item);
			return;
		} else if (op == PdfContentStreamOperatorType.Stroke) {
			//PdfPath OP
			//stroke PdfPath
			this.StrokePath(graphicsState);
			return;
		} else if (op == PdfContentStreamOperatorType.CloseStroke) {
			//PdfPath OP
			PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);
			currentPath.Add(item);

			StrokePath(graphicsState);
			return;
		} else if (op == PdfContentStreamOperatorType.FillNonZero || op == PdfContentStreamOperatorType.FillNonZero2 || op == PdfContentStreamOperatorType.FillOddEven) {
			//PdfPath OP
			//fill PdfPath
			FillPath(graphicsState, op);
			return;
		} else if (op == PdfContentStreamOperatorType.FillNonZeroStroke || op == PdfContentStreamOperatorType.FillEvenOddStroke) {
			//PdfPath OP
			//fill and stroke PdfPath
			FillStrokePath(graphicsState, op);
			return;
		} else if (op == PdfContentStreamOperatorType.CloseFillNonZeroStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke) {
			//PdfPath OP
			PdfPathItem item = new PdfPathItem(PdfPathItemType.CloseSubpath);

			currentPath.Add(item);

			//fill and stroke PdfPath
			FillStrokePath(graphicsState, op);
			return;
		} else if (op == PdfContentStreamOperatorType.EndPath) {
			//PdfPath OP
			//clip PdfPath
			//does nothing visually

			this.EndPath(graphicsState);

			return;
		} else if (op == PdfContentStreamOperatorType.SetClipNonZero || op == PdfContentStreamOperatorType.SetClipEvenOdd) {
			// The clip visual is emitted now, but currentPath is kept so a following n or paint
			// operator can still consume it.
			ClipPath(graphicsState, op);
			return;
		} else if (op == PdfContentStreamOperatorType.DisplayXObject) {
			// Do resolves the name in the current resources. A missing entry or a non-stream
			// object falls past every branch and emits nothing.
			PdfCosName name = objectOperands[0] as PdfCosName;
			PdfCosStream xObject = this.FindXObjectInResources(ownerPage.Resources, name) as PdfCosStream;
			if (xObject != null) {
				string subType = xObject.GetKeyValueAsString(PdfNames.Subtype, "");
				if (subType == PdfNames.Image.Value) {
					// Pixel data is only decoded when the page's IncludeImageData flag is set.
					// Otherwise an empty image still records placement, size and colour space.
					PdfVisualImage image = ownerPage.IncludeImageData ? PdfImageDecoder.Decode(xObject, false, true, null) : new PdfVisualImage();

					// The resource name identifies the image so repeated placements of the same
					// XObject can be matched.
					image.ImageID = name.Value;

					// An image occupies the unit square of its own space; mapping these four
					// corners through the CTM gives its placed outline, which may be rotated or
					// skewed.
					PdfPoint[] imageCorners = new PdfPoint[] {
						new PdfPoint(0d, 0d),
						new PdfPoint(1d, 0d),
						new PdfPoint(1d, 1d),
						new PdfPoint(0d, 1d)
					};

					graphicsState.CTM.TransformPoints(imageCorners);
					image.ImageCorners = imageCorners;

					// Width and Height are pixel counts from the dictionary, defaulting to 0 when
					// absent.
					image.Width = xObject.GetKeyValueAsInt(PdfNames.Width, 0);
					image.Height = xObject.GetKeyValueAsInt(PdfNames.Height, 0);

					// Resolution counts 72 display units per inch: 600 pixels over a DisplayWidth
					// of 144 gives DpiX 300. A zero display size leaves the DPI unset instead of
					// dividing by zero.
					if (image.DisplayWidth != 0) {
						image.DpiX = (image.Width * 72) / image.DisplayWidth;
					}

					if (image.DisplayHeight != 0) {
						image.DpiY = (image.Height * 72) / image.DisplayHeight;
					}

					image.BitsPerComponent = xObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

					// ColorSpace is set only when the key is present, so images without it keep
					// whatever the decoded or empty image already holds.
					if (xObject[PdfNames.ColorSpace] != null) {
						image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(xObject[PdfNames.ColorSpace]);
					}

					PdfImageVisualObject imageVisual = new PdfImageVisualObject(image);
					// The CTM is copied so later cm operators on the live state do not move this
					// image.
					imageVisual.CTM = new PdfMatrix(graphicsState.CTM);
					imageVisual.GraphicsState = new PdfVisualObjectGraphicsState();
					imageVisual.GraphicsState.ClippingPath = graphicsState.PathVisualObject;
					imageVisual.GraphicsState.FillAlpha = graphicsState.FillAlpha;
					imageVisual.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
					imageVisual.GraphicsState.ExtGStateName = graphicsState.JoinAddin;

					visualObjects.Add(imageVisual);

					return;
				} else if (subType == PdfNames.Form.Value) {
					// A form already being parsed further up the chain is skipped, which stops a
					// form that draws itself, directly or through other forms, from recursing
					// forever. Matching is by object identity.
					if (IsFormOpen(xObject)) {
						return;
					}

					PdfCosArray matrix = xObject[PdfNames.Matrix] as PdfCosArray;
					if (matrix != null) {
						PdfMatrix formMatrix = new PdfMatrix((matrix).ToDoubleArray());
						// The caller's state is copied before the form's Matrix is multiplied in.
						// The outer CTM stays untouched for operators after the Do. Without a
						// Matrix entry the child parser copies the caller's state itself.
						graphicsState = new PdfGraphicsState(graphicsState);
						graphicsState.CTM.Multiply(formMatrix);
					}

					// The child shares this parser's openForms list instance, so the re-entry
					// check covers the whole nesting chain, not just one level.
					VisualObjectContentParser parser = new VisualObjectContentParser(graphicsState);
					parser.openForms = openForms;
					// During the child parse the form stream is linked to the enclosing resources
					// under Parent and made the context's current Resources; both are undone once
					// parsing returns.
					xObject[PdfNames.Parent] = ownerPage.Resources;

					PdfCosDictionary savedCurrentDisplayFunction = ownerPage.Resources;
					ownerPage.Resources = xObject;


					parser.Context = ownerPage;
					// The form is pushed before parsing and popped in finally, so the shared list
					// stays balanced even if parsing throws.
					openForms.Add(xObject);
					try {
						parser.ParseContent(xObject.DecodedStream, true, true);
					} finally {
						openForms.RemoveAt(openForms.Count - 1);
					}

					xObject[PdfNames.Parent] = null;
					ownerPage.Resources = savedCurrentDisplayFunction;

					// With KeepGraphicContainers set, the form's children are wrapped in one group visual
					// with its BBox corners in device space. Otherwise they are flattened into
					// this list. BBox values are ordered with min and max because the array's
					// corners may come in either order. With no BBox, the corners stay null and
					// the size is 0x0.
					if (ownerPage.KeepGraphicContainers) {
						PdfPoint[] xObjectCorners = null;
						double minX = 0;
						double minY = 0;
						double maxX = 0;
						double maxY = 0;

						PdfCosArray bBox = xObject[PdfNames.BBox] as PdfCosArray;
						if (bBox != null) {
							double[] values = bBox.ToDoubleArray();

							// Example: BBox [100 50 0 0] gives minX 0, minY 0, maxX 100, maxY 50,
							// so Width 100 and Height 50 regardless of corner order.
							minX = Math.Min(values[0], values[2]);
							minY = Math.Min(values[1], values[3]);

							maxX = Math.Max(values[0], values[2]);
							maxY = Math.Max(values[1], values[3]);

							xObjectCorners = new PdfPoint[] {
								new PdfPoint(minX, minY),
								new PdfPoint(maxX, minY),
								new PdfPoint(maxX, maxY),
								new PdfPoint(minX, maxY)
							};

							// The corners are mapped with the form's state, which includes the
							// form Matrix when one was present and is the caller's state object
							// otherwise.
							graphicsState.CTM.TransformPoints(xObjectCorners);
						}

						// The child's results are copied into a fresh list that becomes the
						// group's collection.
						List<PdfVisualObject> visualObjects = new List<PdfVisualObject>();
						for (int i = 0; i < parser.VisualObjects.Count; i++) {
							visualObjects.Add(parser.VisualObjects[i]);
						}

						PdfFormXObjectVisualObject formXObjectVisual = new PdfFormXObjectVisualObject();
						formXObjectVisual.FormXObjectID = name.Value;
						formXObjectVisual.VisualObjects = new PdfVisualObjectCollection(visualObjects);
						formXObjectVisual.CTM = new PdfMatrix(graphicsState.CTM);
						formXObjectVisual.GraphicsState = new PdfVisualObjectGraphicsState();
						formXObjectVisual.GraphicsState.FillAlpha = graphicsState.FillAlpha;
						formXObjectVisual.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
						formXObjectVisual.GraphicsState.ClippingPath = graphicsState.PathVisualObject;
						formXObjectVisual.GraphicsState.ExtGStateName = graphicsState.JoinAddin;
						formXObjectVisual.FormXObjectCorners = xObjectCorners;
						formXObjectVisual.Width = maxX - minX;
						formXObjectVisual.Height = maxY - minY;

						// A Group dictionary marks the form as a transparency group; it is
						// attached only in the grouped mode and dropped when flattening.
						PdfCosDictionary group = xObject[PdfNames.Group] as PdfCosDictionary;
						if (group != null) {
							formXObjectVisual.TransparencyGroup = PdfGroupXObject.CreateGroup(group);
						}

						this.visualObjects.Add(formXObjectVisual);
					} else {
						// Flattened children are appended in the order the child parser produced
						// them, so paint order is preserved.
						for (int i = 0; i < parser.VisualObjects.Count; i++) {
							this.visualObjects.Add(parser.VisualObjects[i]);
						}
					}
					return;
				}
			}
		} else if (op == PdfContentStreamOperatorType.BeginImage) {
			// The inline image dictionary is read from the parser's work buffer starting at offset
			// 0; it has no resource name, so ImageID is null.
			PdfCosDictionary imageDictionary = objectParser.ReadDictionary(this.workBuffer, 0, 0) as PdfCosDictionary;
			PdfVisualImage image = new PdfVisualImage();
			image.ImageID = null;

			PdfPoint[] imageCorners = new PdfPoint[] {
						new PdfPoint(0d, 0d),
						new PdfPoint(1d, 0d),
						new PdfPoint(1d, 1d),
						new PdfPoint(0d, 1d)
					};

			graphicsState.CTM.TransformPoints(imageCorners);
			image.ImageCorners = imageCorners;

			// Inline images may use the abbreviated W and H keys; they are consulted only when the
			// full key is missing or 0.
			image.Width = imageDictionary.GetKeyValueAsInt(PdfNames.Width, 0);
			if (image.Width == 0) {
				image.Width = imageDictionary.GetKeyValueAsInt(PdfNames.W, 0);
			}

			image.Height = imageDictionary.GetKeyValueAsInt(PdfNames.Height, 0);
			if (image.Height == 0) {
				image.Height = imageDictionary.GetKeyValueAsInt(PdfNames.H, 0);
			}

			if (image.DisplayWidth != 0) {
				image.DpiX = (image.Width * 72) / image.DisplayWidth;
			}

			if (image.DisplayHeight != 0) {
				image.DpiY = (image.Height * 72) / image.DisplayHeight;
			}

			// Pixel data, colour space and bit depth come from the inline image handler. If it
			// returns null, the image keeps only its size and placement.
			PdfVisualImage imageStream = HandleInlineImage(new PdfContentStreamContainer(ownerPage.Resources as PdfCosDictionaryContainer), imageDictionary, ownerPage.IncludeImageData);
			if (imageStream != null) {
				image.ImageStream = imageStream.ImageStream;

				image.ColorSpace = imageStream.ColorSpace;
				image.BitsPerComponent = imageStream.BitsPerComponent;
			}

			PdfVisualObject imageVisual = new PdfImageVisualObject(image);
			imageVisual.CTM = new PdfMatrix(graphicsState.CTM);
			imageVisual.GraphicsState = new PdfVisualObjectGraphicsState();
			imageVisual.GraphicsState.ClippingPath = graphicsState.PathVisualObject;
			imageVisual.GraphicsState.FillAlpha = graphicsState.FillAlpha;
			imageVisual.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
			imageVisual.GraphicsState.ExtGStateName = graphicsState.JoinAddin;

			visualObjects.Add(imageVisual);

			return;
		} else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace) {
			this.HandleSetStrokeColorSpace(graphicsState, ownerPage.Resources, objectOperands[0] as PdfCosName);
			return;
		} else if (op == PdfContentStreamOperatorType.SetFillColorSpace) {
			this.HandleSetFillColorSpace(graphicsState, ownerPage.Resources, objectOperands[0] as PdfCosName);
			return;
		} else if (op == PdfContentStreamOperatorType.SetStrokeColor) {
			HandleSetStrokeColor(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetStrokeColorN) {
			HandleSetStrokeColor(graphicsState, doubleOperands);

			// With a Pattern colour space, the name operand of SCN selects the pattern. The colour
			// space is replaced by a fresh pattern space whose only content is that resource name,
			// which SetPen later uses via CreateColor.
			if (objectOperands.Count > 0 && graphicsState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern) {
				PdfCosName patternColorId = objectOperands[0] as PdfCosName;
				graphicsState.StrokePatternColorID = patternColorId.Value;

				graphicsState.StrokeColorSpace = new PdfPatternColorSpace(null);
				graphicsState.StrokeColorSpace.ResourceName = patternColorId.Value;
			}
			return;
		} else if (op == PdfContentStreamOperatorType.SetFillColor) {
			HandleSetFillColor(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetFillColorN) {
			HandleSetFillColor(graphicsState, doubleOperands);

			// Same rule as stroking: for example, "/P1 scn" under a Pattern fill space records P1
			// as both the fill pattern ID and the colour space's resource name.
			if (objectOperands.Count > 0 && graphicsState.FillColorSpace.Type == PdfColorSpaceType.Pattern) {
				PdfCosName patternColorId = objectOperands[0] as PdfCosName;
				graphicsState.FillPatternColorID = patternColorId.Value;

				graphicsState.FillColorSpace = new PdfPatternColorSpace(null);
				graphicsState.FillColorSpace.ResourceName = patternColorId.Value;
			}

			return;
		} else if (op == PdfContentStreamOperatorType.SetRgbStroke) {
			HandleSetRgbStroke(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetRgbFill) {
			HandleSetRgbFill(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetCmykStroke) {
			HandleSetCmykStroke(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetCmykFill) {
			HandleSetCmykFill(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetGrayStroke) {
			HandleSetGrayStroke(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetGrayFill) {
			HandleSetGrayFill(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetShading) {
			// sh paints a shading directly, clipped by the current clip. A missing operand or
			// unresolved name emits nothing.
			if (objectOperands.Count > 0) {
				PdfCosName shadingName = objectOperands[0] as PdfCosName;
				PdfCosDictionaryContainer shading = FindShadingInResources(ownerPage.Resources, shadingName) as PdfCosDictionaryContainer;
				if (shading != null) {
					PdfShading graphicsShading = PdfShading.CreateShading(shading);

					PdfShadingVisualObject shadingVisual = new PdfShadingVisualObject();
					shadingVisual.Shading = graphicsShading;
					shadingVisual.ShadingID = shadingName.Value;
					shadingVisual.CTM = new PdfMatrix(graphicsState.CTM);
					shadingVisual.GraphicsState = new PdfVisualObjectGraphicsState();
					shadingVisual.GraphicsState.ClippingPath = graphicsState.PathVisualObject;
					shadingVisual.GraphicsState.FillAlpha = graphicsState.FillAlpha;
					shadingVisual.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
					shadingVisual.GraphicsState.ExtGStateName = graphicsState.JoinAddin;

					visualObjects.Add(shadingVisual);

					return;
				}
			}
			return;
		} else if (op == PdfContentStreamOperatorType.BeginText) {
			// Text positioning and spacing operators only update the graphics state; the values
			// are captured when text is shown.
			HandleBeginText(graphicsState);
			return;
		} else if (op == PdfContentStreamOperatorType.SetTextMatrix) {
			HandleSetTextMatrix(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.MoveTextPosition) {
			HandleMoveTextPosition(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading) {
			HandleMoveTextPositionSetLeading(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine) {
			HandleMoveStartNextTextLine(graphicsState);
			return;
		} else if (op == PdfContentStreamOperatorType.SetCharacterSpacing) {
			HandleSetCharacterSpacing(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetWordSpacing) {
			HandleSetWordSpacing(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling) {
			HandleSetTextHorizontalScaling(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetTextLeading) {
			HandleSetTextLeading(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetTextRendering) {
			HandleSetTextRendering(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetTextRise) {
			HandleSetTextRise(graphicsState, doubleOperands);
			return;
		} else if (op == PdfContentStreamOperatorType.SetTextFontAndSize) {
			// Tf is routed through the text parser after syncing it with the current state, so the
			// font selection is known to the parser that decodes later show operators.
			textParser.ResetGraphicsState(graphicsState);
			textParser.HandleOperator(op, doubleOperands, objectOperands);

			return;
		} else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2 || op == PdfContentStreamOperatorType.ShowText3 || op == PdfContentStreamOperatorType.ShowText4) {
			// The text parser may produce several fragments per show operator; each becomes a
			// separate visual carrying the CTM and text matrix as they stand after this operator.
			textParser.ResetGraphicsState(graphicsState);
			textParser.HandleOperator(op, doubleOperands, objectOperands);
			for (int i = 0; i < textParser.TextFragments.Count; i++) {
				PdfTextVisualObject textVisual = new PdfTextVisualObject(textParser.TextFragments[i]);
				textVisual.RenderingMode = graphicsState.TextRenderingMode;
				textVisual.CTM = new PdfMatrix(graphicsState.CTM);
				textVisual.TextMatrix = new PdfMatrix(graphicsState.Tm);
				textVisual.GraphicsState = new PdfVisualObjectGraphicsState();
				textVisual.GraphicsState.ClippingPath = graphicsState.PathVisualObject;
				textVisual.GraphicsState.FillAlpha = graphicsState.FillAlpha;
				textVisual.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
				textVisual.GraphicsState.ExtGStateName = graphicsState.JoinAddin;
				textVisual.CharacterSpacing = graphicsState.CharacterSpacing;
				textVisual.WordSpacing = graphicsState.WordSpacing;
				textVisual.HorizontalScaling = graphicsState.HorizontalScaling;
				textVisual.TextLeading = graphicsState.TextLeading;
				textVisual.TextRise = graphicsState.TextRise;
				// The font dictionary and its ID are copied by reference from the state, not
				// resolved per fragment.
				textVisual.Fonts = graphicsState.FontDictionary;
				textVisual.FormName = graphicsState.FontDictionaryID;
				visualObjects.Add(textVisual);
			}
			// Fragments are cleared after wrapping so the next show operator does not emit them a
			// second time. Operators not matched by any branch fall through and have no effect.
			textParser.TextFragments.Clear();
			return;
		}
	}

	/// <summary>
	/// Linear identity search over the forms currently being parsed; the list is only as long as
	/// the nesting depth.
	/// </summary>
	private bool IsFormOpen(PdfCosStream form) {
		for (int i = 0; i < openForms.Count; i++) {
			if (ReferenceEquals(openForms[i], form)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the stroke pen from the current stroke colour, width, cap, join and dash settings. A
	/// Pattern stroke space yields a PdfPatternPen around the pattern colour instead of a plain
	/// pen.
	/// </summary>
	private void SetPen(PdfGraphicsState state, PdfPathVisualObject pathVisual) {
		if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern) {
			pathVisual.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
		} else {
			pathVisual.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
		}

		pathVisual.Pen.LineCap = state.LineCap;
		pathVisual.Pen.LineJoin = state.LineJoin;
		pathVisual.Pen.DashPattern = state.DashPattern;
		pathVisual.Pen.DashOffset = state.DashPhase;
	}


	/// <summary>
	/// Returns a new list in which each item is rebuilt through PdfPathItem's copy constructor and
	/// its points replaced by CTM-mapped ones. The CTM used is the one in force at paint time, not
	/// when the segments were added.
	/// </summary>
	private List<PdfPathItem> TransformCurrentPath(PdfGraphicsState state) {
		List<PdfPathItem> path = new List<PdfPathItem>();

		for (int i = 0; i < currentPath.Count; i++) {
			PdfPathItem item = new PdfPathItem(currentPath[i]);
			if (item.Points != null) {
				for (int j = 0; j < item.Points.Length; j++) {
					item.Points[j] = state.CTM.TransformPoint(item.Points[j]);
				}
			}

			path.Add(item);
		}
		return path;
	}

	/// <summary>
	/// Emits a stroke-only path visual and then starts a new currentPath list, so the emitted
	/// visual keeps its own items.
	/// </summary>
	private void StrokePath(PdfGraphicsState state) {
		List<PdfPathItem> path = this.TransformCurrentPath(state);

		PdfPathVisualObject pathVisual = new PdfPathVisualObject();
		
		pathVisual.PathItems = new PdfPathItemCollection(path);

		this.SetPen(state, pathVisual);

		pathVisual.CTM = new PdfMatrix(state.CTM);
		pathVisual.GraphicsState = new PdfVisualObjectGraphicsState();
		pathVisual.GraphicsState.ClippingPath = state.PathVisualObject;
		pathVisual.GraphicsState.FillAlpha = state.FillAlpha;
		pathVisual.GraphicsState.StrokeAlpha = state.StrokeAlpha;
		pathVisual.GraphicsState.ExtGStateName = state.JoinAddin;

		visualObjects.Add(pathVisual);
		currentPath = new List<PdfPathItem>();
	}

	/// <summary>
	/// Fill-only path: FillOddEven selects even-odd, and the other fill operators routed here get
	/// nonzero winding. A Pattern fill space produces a PdfPatternBrush.
	/// </summary>
	private void FillPath(PdfGraphicsState state, PdfContentStreamOperatorType op) {
		List<PdfPathItem> path = this.TransformCurrentPath(state);

		PdfPathVisualObject pathVisual = new PdfPathVisualObject();
		pathVisual.PathItems = new PdfPathItemCollection(path);
		pathVisual.FillMode = op == PdfContentStreamOperatorType.FillOddEven ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;
		if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern) {
			pathVisual.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
		} else {
			pathVisual.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
		}

		pathVisual.CTM = new PdfMatrix(state.CTM);
		pathVisual.GraphicsState = new PdfVisualObjectGraphicsState();
		pathVisual.GraphicsState.ClippingPath = state.PathVisualObject;
		pathVisual.GraphicsState.FillAlpha = state.FillAlpha;
		pathVisual.GraphicsState.StrokeAlpha = state.StrokeAlpha;
		pathVisual.GraphicsState.ExtGStateName = state.JoinAddin;

		visualObjects.Add(pathVisual);
		currentPath = new List<PdfPathItem>();
	}

	/// <summary>
	/// Combined fill and stroke: one visual carries both a pen and a brush, so consumers draw it
	/// once with both.
	/// </summary>
	private void FillStrokePath(PdfGraphicsState state, PdfContentStreamOperatorType op) {
		List<PdfPathItem> path = this.TransformCurrentPath(state);

		PdfPathVisualObject pathVisual = new PdfPathVisualObject();
		pathVisual.PathItems = new PdfPathItemCollection(path);
		pathVisual.FillMode = op == PdfContentStreamOperatorType.FillEvenOddStroke ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;

		this.SetPen(state, pathVisual);

		if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern) {
			pathVisual.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
		} else {
			pathVisual.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
		}

		pathVisual.CTM = new PdfMatrix(state.CTM);
		pathVisual.GraphicsState = new PdfVisualObjectGraphicsState();
		pathVisual.GraphicsState.ClippingPath = state.PathVisualObject;
		pathVisual.GraphicsState.FillAlpha = state.FillAlpha;
		pathVisual.GraphicsState.StrokeAlpha = state.StrokeAlpha;
		pathVisual.GraphicsState.ExtGStateName = state.JoinAddin;

		visualObjects.Add(pathVisual);
		currentPath = new List<PdfPathItem>();
	}

	/// <summary>
	/// The new clip records the previous clip as its own ClippingPath and then replaces it in the
	/// state, so nested clips form a chain that Q undoes by popping the state.
	/// </summary>
	private void ClipPath(PdfGraphicsState state, PdfContentStreamOperatorType op) {
		List<PdfPathItem> path = this.TransformCurrentPath(state);

		PdfPathVisualObject pathVisual = new PdfPathVisualObject();
		pathVisual.PathItems = new PdfPathItemCollection(path);
		pathVisual.FillMode = op == PdfContentStreamOperatorType.SetClipEvenOdd ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;
		pathVisual.IsClippingPath = true;
		pathVisual.CTM = new PdfMatrix(state.CTM);
		pathVisual.GraphicsState = new PdfVisualObjectGraphicsState();
		pathVisual.GraphicsState.ClippingPath = state.PathVisualObject;
		pathVisual.GraphicsState.FillAlpha = state.FillAlpha;
		pathVisual.GraphicsState.StrokeAlpha = state.StrokeAlpha;
		pathVisual.GraphicsState.ExtGStateName = state.JoinAddin;

		visualObjects.Add(pathVisual);
		state.PathVisualObject = pathVisual;
	}

	/// <summary>
	/// An empty path does nothing. If the last emitted visual is a clipping path, the n is taken as
	/// the end of a W n pair and the path is simply dropped. Otherwise, a path with no pen or brush
	/// is emitted so its geometry is still recorded.
	/// </summary>
	private void EndPath(PdfGraphicsState state) {
		if (currentPath.Count == 0) {
			return;
		}

		PdfPathVisualObject pathVisual = null;
		if (visualObjects.Count > 0) {
			pathVisual = visualObjects[visualObjects.Count - 1] as PdfPathVisualObject;
			if (pathVisual != null && pathVisual.IsClippingPath) {
				currentPath = new List<PdfPathItem>();
				return;
			}
		}

		List<PdfPathItem> path = this.TransformCurrentPath(state);

		pathVisual = new PdfPathVisualObject();
		pathVisual.PathItems = new PdfPathItemCollection(path);
		pathVisual.CTM = new PdfMatrix(state.CTM);
		pathVisual.GraphicsState = new PdfVisualObjectGraphicsState();
		pathVisual.GraphicsState.ClippingPath = state.PathVisualObject;
		pathVisual.GraphicsState.FillAlpha = state.FillAlpha;
		pathVisual.GraphicsState.StrokeAlpha = state.StrokeAlpha;
		pathVisual.GraphicsState.ExtGStateName = state.JoinAddin;

		visualObjects.Add(pathVisual);
		currentPath = new List<PdfPathItem>();
	}

	/// <summary>
	/// Shared with every text operator; its TextFragments are drained after each show operator.
	/// </summary>
	private StyledTextContentParser textParser;
	/// <summary>
	/// Segments in user space since the last painting or n operator; replaced by a new list rather
	/// than cleared, because emitted visuals may hold earlier ones.
	/// </summary>
	private List<PdfPathItem> currentPath;
	private List<PdfVisualObject> visualObjects;
	/// <summary>
	/// Form streams currently being parsed, shared by reference with every child parser in the
	/// chain.
	/// </summary>
	private List<PdfCosStream> openForms;
}
}
