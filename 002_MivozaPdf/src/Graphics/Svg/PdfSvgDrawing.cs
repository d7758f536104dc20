/*
 * Loads an SVG document from a stream and draws it into this form XObject as PDF graphics.
 * RenderSvgDrawing runs once: RenderRoot sizes the form from the root's width, height and viewBox,
 * and RenderNode then walks the tree depth-first. For each known element name it calls a Begin
 * step, then a Draw step, then renders the children, then calls an End step. Begin steps push
 * graphics state for transforms and clip paths and End steps pop it, and savedStateNodes carries
 * that decision from Begin to End for leaf shapes. Shapes read their geometry through SvgHelper
 * using the cached attribute names. Text uses the four default fonts, whose size is changed for
 * each run and set back afterwards.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Pcl;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.Graphics.Svg
{
	public class PdfSvgDrawing : PdfFormXObject
	{
		/// <summary>
		/// Parsed once in Initialize, where its root is checked to be an svg element before any
		/// rendering can happen.
		/// </summary>
		private XmlDocument svgDocument;

		/// <summary>
		/// Supplies the name objects used as keys for every attribute and style lookup in this
		/// class.
		/// </summary>
		private XmlNameCache nameCache;

		/// <summary>
		/// Set before rendering begins, so RenderSvgDrawing draws the document at most once.
		/// </summary>
		private bool rendered;

		/// <summary>
		/// Holds each leaf element for which BeginElement pushed a graphics state, so that
		/// EndElement pops only for those. Each entry is removed again on End, so the map is empty
		/// after a balanced walk.
		/// </summary>
		private Dictionary<XmlNode, bool> savedStateNodes;

		/// <summary>
		/// The four default fonts are shared by every text run. RenderTextSpan changes their size
		/// and decoration for the duration of one run, so a font set through a property affects all
		/// later text of that style.
		/// </summary>
		private PdfFont regularFont;

		private PdfFont boldFont;

		private PdfFont italicFont;

		private PdfFont boldItalicFont;

		/// <summary>
		/// True once RenderSvgDrawing has been called, even when the root turned out to have no
		/// drawable size.
		/// </summary>
		internal bool AddDatabase
		{
			get
			{
				return this.rendered;
			}
		}

		/// <summary>
		/// Used for text with neither bold nor italic style. Initialize sets Helvetica at size 10,
		/// and each run overwrites the size from its font-size for the duration of that run.
		/// </summary>
		public PdfFont DefaultRegularFont
		{
			get
			{
				return this.regularFont;
			}
			set
			{
				this.regularFont = value;
			}
		}

		public PdfFont DefaultBoldFont
		{
			get
			{
				return this.boldFont;
			}
			set
			{
				this.boldFont = value;
			}
		}

		public PdfFont DefaultItalicFont
		{
			get
			{
				return this.italicFont;
			}
			set
			{
				this.italicFont = value;
			}
		}

		public PdfFont DefaultBoldItalicFont
		{
			get
			{
				return this.boldItalicFont;
			}
			set
			{
				this.boldItalicFont = value;
			}
		}

		/// <summary>
		/// Loads and checks the document immediately, but drawing waits until RenderSvgDrawing.
		/// RenderRoot later overwrites the BBox entry with the size it computes.
		/// </summary>
		public PdfSvgDrawing(Stream stream) : base(1.0, 1.0)
		{
			this.Initialize(stream);
		}

		/// <summary>
		/// Exceptions from Load propagate unchanged. A document whose root is absent or not named
		/// svg raises ArgumentException after loading.
		/// </summary>
		private void Initialize(Stream stream)
		{
			this.regularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this.boldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
			this.italicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 10);
			this.boldItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 10);
			this.rendered = false;
			this.svgDocument = new XmlDocument();
			this.svgDocument.Load(stream);
			this.nameCache = new XmlNameCache();
			this.savedStateNodes = new Dictionary<XmlNode, bool>();
			if (this.svgDocument.Root == null || this.svgDocument.Root.Name.LocalName != "svg")
			{
				throw new ArgumentException("<svg> root node is missing.");
			}
		}

		/// <summary>
		/// The flag is set before RenderRoot runs, so a second call returns at once, even if the
		/// first drew nothing.
		/// </summary>
		public void RenderSvgDrawing()
		{
			if (!this.rendered)
			{
				this.rendered = true;
				this.RenderRoot(this.svgDocument.Root);
			}
		}

		/// <summary>
		/// Sizes the form and sets up coordinates for the root's children. A missing or
		/// non-positive width or height falls back to the viewBox extent, and a percentage is taken
		/// of that extent. For width="50%", no height and viewBox "0 0 200 100", the width is 100
		/// and the height 100. The scale is then min(100/200, 100/100) = 0.5, so the 200 by 100
		/// nested form occupies 100 by 50.
		/// </summary>
		private void RenderRoot(XmlNode root)
		{
			double viewBoxMinX = 0;
			double viewBoxMaxY = 0;
			double viewBoxMaxX = 0;
			double viewBoxMinY = 0;
			bool widthIsPercent = false;
			bool heightIsPercent = false;
			double width = SvgHelper.GetLengthOrPercentage(root, this.nameCache.GetName("width"), 0, out widthIsPercent);
			double height = SvgHelper.GetLengthOrPercentage(root, this.nameCache.GetName("height"), 0, out heightIsPercent);
			// When no viewBox is read, all extents stay 0, so only explicit width and height
			// attributes can give the form a size.
			string viewBox = "";
			root.Attributes.TryGetValue(this.nameCache.GetName("viewBox"), out viewBox);
			if (viewBox != null)
			{
				string[] parts = viewBox.Split(new char[]
				{
					' ',
					','
				});
				// Fewer than four values leaves all extents at 0, as if no viewBox were given. A
				// value that fails to parse counts as 0.
				if (parts.Length >= 4)
				{
					double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out viewBoxMinX);
					double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out viewBoxMinY);
					// The third and fourth values are the viewBox width and height. Adding the
					// min values gives max coordinates, and the extents come from subtracting the
					// min values. For example, "10 20 100 50" gives a width of 100 and a height of 50.
					double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out viewBoxMaxX);
					double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out viewBoxMaxY);
					viewBoxMaxX += viewBoxMinX;
					viewBoxMaxY += viewBoxMinY;
				}
			}
			if (width <= 0)
			{
				width = viewBoxMaxX - viewBoxMinX;
			}
			else if (widthIsPercent)
			{
				width = width * (viewBoxMaxX - viewBoxMinX) / 100;
			}
			if (height <= 0)
			{
				height = viewBoxMaxY - viewBoxMinY;
			}
			else if (heightIsPercent)
			{
				height = height * (viewBoxMaxY - viewBoxMinY) / 100;
			}
			// Without a usable size the form gets no BBox and nothing is drawn. A percentage with
			// no viewBox also ends here, because it is multiplied by a zero extent.
			if (width <= 0 || height <= 0)
			{
				return;
			}
			// The BBox is [0 0 width height], in the same units as the computed width and height.
			double[] boundingBox = new double[]
			{
				0,
				0,
				0,
				0
			};
			boundingBox[2] = width;
			boundingBox[3] = height;
			PdfCosArray boundingBoxArray = new PdfCosArray(boundingBox);
			this.contentStreamContainer[Mivoza.Pdf.Core.PdfNames.BBox] = boundingBoxArray;
			// A new block stream is assigned as the content stream, so the drawing below goes into
			// that stream object.
			this.Graphics.ContentStream.InternalStream = new PdfBlockStream();
			// The freshly replaced internal stream is handed to WriteRotation with the full form
			// rectangle before any drawing.
			PdfContentStreamUtility.WriteRotation(this.Graphics.ContentStream.InternalStream, 0, 0, width, height, 0);
			PdfGraphics graphics = this.Graphics;
			// Children are drawn into a nested form only when the viewBox has a positive extent;
			// otherwise they draw straight into this form at unit scale. The scale is uniform and
			// is the smaller of the two ratios, and the nested form sits at 0,0, so a viewBox
			// whose aspect differs from width and height leaves unused space along one axis.
			if (viewBoxMaxX - viewBoxMinX > 0 && viewBoxMaxY - viewBoxMinY > 0)
			{
				// The viewBox min offsets are applied as a translation on the nested form, so the
				// viewBox origin maps to 0,0 of the nested form.
				double scale = Math.Min(width / (viewBoxMaxX - viewBoxMinX), height / (viewBoxMaxY - viewBoxMinY));
				this.Graphics.ScaleTransform(scale, scale);
				PdfFormXObject content = new PdfFormXObject(viewBoxMaxX - viewBoxMinX, viewBoxMaxY - viewBoxMinY);
				this.Graphics.DrawFormXObject(content, 0, 0, content.Width, content.Height);
				graphics = content.Graphics;
				graphics.TranslateTransform(-viewBoxMinX, -viewBoxMinY);
			}
			// Children draw into whichever graphics object was chosen above, which is the nested
			// form's when a viewBox applied.
			for (int i = 0; i < root.ChildNodes.Count; i++)
			{
				this.RenderNode(graphics, root.ChildNodes[i]);
			}
		}

		/// <summary>
		/// Renders one node and its subtree. Begin runs first, then Draw, then the children, then
		/// End, so state pushed in Begin stays in force for the children and is popped by End.
		/// Elements with no case in the switches draw nothing themselves, but their children are
		/// still visited.
		/// </summary>
		private void RenderNode(PdfGraphics graphics, XmlNode node)
		{
			if (node.Type == XmlNodeType.Text)
			{
				return;
			}
			// Content under defs and clipPath is reached only through use or a clip-path
			// reference, so those subtrees are skipped here.
			if (node.Name.Value == "defs" || node.Name.Value == "clipPath")
			{
				return;
			}
			// The use element is replaced by the node it references, and only that node's
			// attributes are read. When no definition is found, the node becomes null and nothing
			// is drawn.
			if (node.Name.Value == "use")
			{
				node = SvgHelper.FindDefinition(node, this.nameCache.GetName("xlink:href"));
			}
			if (node != null)
			{
				this.BeginNode(graphics, node);
				this.DrawNode(graphics, node);
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					this.RenderNode(graphics, node.ChildNodes[i]);
				}
				this.EndNode(graphics, node);
			}
		}

		/// <summary>
		/// BeginNode and EndNode list the same names, so that every state pushed in a Begin method
		/// is popped by its matching End method.
		/// </summary>
		private void BeginNode(PdfGraphics graphics, XmlNode node)
		{
			string localName = node.Name.LocalName;
			switch (localName)
			{
			case "svg":
				this.BeginSvg(graphics, node);
				return;
			case "g":
				this.BeginGroup(graphics, node);
				return;
			case "rect":
				this.BeginRectangle(graphics, node);
				return;
			case "circle":
				this.BeginCircle(graphics, node);
				return;
			case "ellipse":
				this.BeginEllipse(graphics, node);
				return;
			case "line":
				this.BeginLine(graphics, node);
				return;
			case "polyline":
			case "polygon":
				this.BeginPolyline(graphics, node);
				return;
			case "path":
				this.BeginPath(graphics, node);
				return;
			case "text":
				this.BeginText(graphics, node);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Draws the element's own geometry. For svg this step sets up the nested viewport instead
		/// of drawing.
		/// </summary>
		private void DrawNode(PdfGraphics graphics, XmlNode node)
		{
			string localName = node.Name.LocalName;
			switch (localName)
			{
			case "svg":
				this.ApplySvgViewport(graphics, node);
				return;
			case "rect":
				this.RenderRectangle(graphics, node);
				return;
			case "circle":
				this.RenderCircle(graphics, node);
				return;
			case "ellipse":
				this.RenderEllipse(graphics, node);
				return;
			case "line":
				this.RenderLine(graphics, node);
				return;
			case "polyline":
				this.RenderPolyline(graphics, node, false);
				return;
			case "polygon":
				this.RenderPolyline(graphics, node, true);
				return;
			case "path":
				this.RenderPath(graphics, node);
				return;
			case "text":
				this.RenderText(graphics, node);
				return;
			default:
				return;
			}
		}

		private void EndNode(PdfGraphics graphics, XmlNode node)
		{
			string localName = node.Name.LocalName;
			switch (localName)
			{
			case "svg":
				this.EndSvg(graphics, node);
				return;
			case "g":
				this.EndGroup(graphics, node);
				return;
			case "rect":
				this.EndRectangle(graphics, node);
				return;
			case "circle":
				this.EndCircle(graphics, node);
				return;
			case "ellipse":
				this.EndEllipse(graphics, node);
				return;
			case "line":
				this.EndLine(graphics, node);
				return;
			case "polyline":
			case "polygon":
				this.EndPolyline(graphics, node);
				return;
			case "path":
				this.EndPath(graphics, node);
				return;
			case "text":
				this.EndText(graphics, node);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Groups always push a state, unlike leaf elements, so EndGroup can pop without checking.
		/// The transform is multiplied before the clip is set, so the clip path coordinates are in
		/// the group's transformed space.
		/// </summary>
		private void BeginGroup(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();
			PdfMatrix transform = SvgHelper.GetTransform(node, this.nameCache.GetName("transform"));
			if (transform != null)
			{
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);
			}
			XmlNode clipPathNode = SvgHelper.FindClipPath(node, this.nameCache.GetName("clip-path"));
			if (clipPathNode != null)
			{
				this.ApplyClipPath(graphics, node, clipPathNode);
			}
		}

		private void EndGroup(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}

		/// <summary>
		/// Pushes the state that ApplySvgViewport's translation, clip and scaling then modify.
		/// EndSvg pops it after the children, which undoes all of them at once.
		/// </summary>
		private void BeginSvg(PdfGraphics graphics, XmlNode node)
		{
			graphics.SaveGraphicsState();
			XmlNode clipPathNode = SvgHelper.FindClipPath(node, this.nameCache.GetName("clip-path"));
			if (clipPathNode != null)
			{
				this.ApplyClipPath(graphics, node, clipPathNode);
			}
		}

		/// <summary>
		/// Maps a nested svg's viewport in three steps: translate to x,y, clip to width by height,
		/// then map the viewBox into that area. The viewBox is stretched separately on each axis
		/// unless preserveAspectRatio gives an alignment other than none. In that case one uniform
		/// scale is used and the leftover space is placed according to the alignment.
		/// </summary>
		private void ApplySvgViewport(PdfGraphics graphics, XmlNode node)
		{
			double width = SvgHelper.GetLength(node, this.nameCache.GetName("width"), 0);
			double height = SvgHelper.GetLength(node, this.nameCache.GetName("height"), 0);
			double x = SvgHelper.GetLength(node, this.nameCache.GetName("x"), 0);
			double y = SvgHelper.GetLength(node, this.nameCache.GetName("y"), 0);
			// The translation comes first, so the clip rectangle and every later transform are
			// relative to the viewport's x,y.
			graphics.TranslateTransform(x, y);
			PdfPath clipPath = new PdfPath();
			clipPath.AddRectangle(0, 0, width, height);
			graphics.SetClip(clipPath);
			string viewBox = "";
			node.Attributes.TryGetValue(this.nameCache.GetName("viewBox"), out viewBox);
			if (viewBox != null)
			{
				string[] parts = viewBox.Split(new char[]
				{
					' ',
					','
				});
				double minX = 0;
				double minY = 0;
				double maxX = 0;
				double maxY = 0;
				if (parts.Length >= 4)
				{
					double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out minX);
					double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out minY);
					double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out maxX);
					double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out maxY);
					maxX += minX;
					maxY += minY;
				}
				if (maxX - minX > 0 && maxY - minY > 0)
				{
					double viewBoxWidth = maxX - minX;
					double viewBoxHeight = maxY - minY;
					bool stretch = true;
					string aspectRatio = "";
					node.Attributes.TryGetValue(this.nameCache.GetName("preserveAspectRatio"), out aspectRatio);
					// When preserveAspectRatio is absent, stretch stays true and each axis is
					// scaled separately. For example, a 50 by 50 viewBox in a 200 by 100 viewport
					// is scaled 4 by 2.
					if (aspectRatio != null)
					{
						string[] aspectParts = aspectRatio.Split(new char[]
						{
							' '
						});
						string align = "none";
						string meetOrSlice = "meet";
						// With three tokens the first is taken as defer and ignored. With two, a
						// leading defer makes the second the alignment; otherwise the two are the
						// alignment and meet-or-slice. Any meet-or-slice value other than "meet"
						// is treated as slice.
						if (aspectParts.Length >= 3)
						{
							align = aspectParts[1].Trim();
							meetOrSlice = aspectParts[2].Trim();
						}
						else if (aspectParts.Length == 2)
						{
							if (aspectParts[0].Trim() == "defer")
							{
								align = aspectParts[1].Trim();
							}
							else
							{
								align = aspectParts[0].Trim();
								meetOrSlice = aspectParts[1].Trim();
							}
						}
						else if (aspectParts.Length == 1)
						{
							align = aspectParts[0].Trim();
						}
						if (align != "none" && align != "")
						{
							stretch = false;
							double viewportRatio = width / height;
							double viewBoxRatio = viewBoxWidth / viewBoxHeight;
							double scaleX = width / viewBoxWidth;
							double scaleY = height / viewBoxHeight;
							// A wider viewBox under meet leaves vertical space, so only the Y part
							// of the alignment matters. Under slice it overflows horizontally, so
							// only the X part matters. The branches after this one handle a taller
							// or equal viewBox the other way round.
							if (viewBoxRatio > viewportRatio)
							{
								if (meetOrSlice == "meet")
								{
									double scale = Math.Min(scaleX, scaleY);
									if (align != "xMinYMin" && align != "xMidYMin" && align != "xMaxYMin")
									{
										if (align == "xMinYMid" || align == "xMidYMid" || align == "xMaxYMid")
										{
											// The translation is applied before the scale, so it
											// is in viewport units: half the unused height for
											// YMid, all of it for YMax and none for YMin.
											graphics.TranslateTransform(0, (height - scale * viewBoxHeight) / 2);
										}
										else if (align == "xMinYMax" || align == "xMidYMax" || align == "xMaxYMax")
										{
											graphics.TranslateTransform(0, height - scale * viewBoxHeight);
										}
									}
									graphics.ScaleTransform(scale, scale);
								}
								else
								{
									double scale = Math.Max(scaleX, scaleY);
									if (align != "xMinYMin" && align != "xMinYMid" && align != "xMinYMax")
									{
										if (align == "xMidYMin" || align == "xMidYMid" || align == "xMidYMax")
										{
											graphics.TranslateTransform((width - scale * viewBoxWidth) / 2, 0);
										}
										else if (align == "xMaxYMin" || align == "xMaxYMid" || align == "xMaxYMax")
										{
											graphics.TranslateTransform(width - scale * viewBoxWidth, 0);
										}
									}
									graphics.ScaleTransform(scale, scale);
								}
							}
							else if (meetOrSlice == "meet")
							{
								// For a 200 by 100 viewport and a 100 by 100 viewBox with xMidYMid
								// meet, the scale is min(2, 1) = 1 and the content moves right by
								// (200 - 100) / 2 = 50.
								double scale = Math.Min(scaleX, scaleY);
								if (align != "xMinYMin" && align != "xMinYMid" && align != "xMinYMax")
								{
									if (align == "xMidYMin" || align == "xMidYMid" || align == "xMidYMax")
									{
										graphics.TranslateTransform((width - scale * viewBoxWidth) / 2, 0);
									}
									else if (align == "xMaxYMin" || align == "xMaxYMid" || align == "xMaxYMax")
									{
										graphics.TranslateTransform(width - scale * viewBoxWidth, 0);
									}
								}
								graphics.ScaleTransform(scale, scale);
							}
							else
							{
								// Slice on a taller or equal viewBox fits the width, so the scaled
								// height is at least the viewport height. The Y shift computed
								// below is therefore zero or negative.
								double scale = Math.Max(scaleX, scaleY);
								if (align != "xMinYMin" && align != "xMidYMin" && align != "xMaxYMin")
								{
									if (align == "xMinYMid" || align == "xMidYMid" || align == "xMaxYMid")
									{
										graphics.TranslateTransform(0, (height - scale * viewBoxHeight) / 2);
									}
									else if (align == "xMinYMax" || align == "xMidYMax" || align == "xMaxYMax")
									{
										graphics.TranslateTransform(0, height - scale * viewBoxHeight);
									}
								}
								graphics.ScaleTransform(scale, scale);
							}
						}
					}
					if (stretch)
					{
						graphics.ScaleTransform(width / (maxX - minX), height / (maxY - minY));
					}
					// The viewBox origin is moved to the viewport origin last. Because it follows
					// the scale, it is given in viewBox units.
					graphics.TranslateTransform(-minX, -minY);
				}
			}
		}

		private void EndSvg(PdfGraphics graphics, XmlNode node)
		{
			graphics.RestoreGraphicsState();
		}

		private void BeginRectangle(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// Pen and brush are looked up with the shape's bounding box, before the size check runs. A
		/// zero or negative width or height draws nothing. When only one corner radius is given it
		/// is used for both, and each is capped at half its side. Width 40, height 10 and rx 30
		/// give rx 20 and ry 5, which are passed doubled as 40 and 10.
		/// </summary>
		private void RenderRectangle(PdfGraphics graphics, XmlNode node)
		{
			double x = SvgHelper.GetLength(node, this.nameCache.GetName("x"), 0);
			double y = SvgHelper.GetLength(node, this.nameCache.GetName("y"), 0);
			double width = SvgHelper.GetLength(node, this.nameCache.GetName("width"), 0);
			double height = SvgHelper.GetLength(node, this.nameCache.GetName("height"), 0);
			double rx = SvgHelper.GetLength(node, this.nameCache.GetName("rx"), 0);
			double ry = SvgHelper.GetLength(node, this.nameCache.GetName("ry"), 0);
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), new PdfVisualRectangle(x, y, width, height), out pen, out brush);
			if (width <= 0 || height <= 0)
			{
				return;
			}
			if (rx > 0 || ry > 0)
			{
				if (rx <= 0)
				{
					rx = ry;
				}
				if (ry <= 0)
				{
					ry = rx;
				}
				if (rx > width / 2)
				{
					rx = width / 2;
				}
				if (ry > height / 2)
				{
					ry = height / 2;
				}
				graphics.DrawRoundRectangle(pen, brush, x, y, width, height, rx * 2, ry * 2);
				return;
			}
			graphics.DrawRectangle(pen, brush, x, y, width, height);
		}

		private void EndRectangle(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		private void BeginCircle(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// The circle is drawn as an ellipse in its bounding square, from cx - r, cy - r with side
		/// 2r. A radius of 0 or less draws nothing.
		/// </summary>
		private void RenderCircle(PdfGraphics graphics, XmlNode node)
		{
			double x = SvgHelper.GetLength(node, this.nameCache.GetName("cx"), 0);
			double y = SvgHelper.GetLength(node, this.nameCache.GetName("cy"), 0);
			double radius = SvgHelper.GetLength(node, this.nameCache.GetName("r"), 0);
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), new PdfVisualRectangle(x - radius, y - radius, 2 * radius, 2 * radius), out pen, out brush);
			if (radius > 0)
			{
				graphics.DrawEllipse(pen, brush, x - radius, y - radius, 2 * radius, 2 * radius);
			}
		}

		private void EndCircle(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		private void BeginEllipse(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// Only rx is tested before drawing. The bounding box spans cx ± rx by cy ± ry.
		/// </summary>
		private void RenderEllipse(PdfGraphics graphics, XmlNode node)
		{
			double x = SvgHelper.GetLength(node, this.nameCache.GetName("cx"), 0);
			double y = SvgHelper.GetLength(node, this.nameCache.GetName("cy"), 0);
			double rx = SvgHelper.GetLength(node, this.nameCache.GetName("rx"), 0);
			double ry = SvgHelper.GetLength(node, this.nameCache.GetName("ry"), 0);
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), new PdfVisualRectangle(x - rx, y - ry, 2 * rx, 2 * ry), out pen, out brush);
			if (rx > 0)
			{
				graphics.DrawEllipse(pen, brush, x - rx, y - ry, 2 * rx, 2 * ry);
			}
		}

		private void EndEllipse(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		private void BeginLine(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// The bounding box spans the two endpoints in either order. Only the pen is passed to
		/// DrawLine.
		/// </summary>
		private void RenderLine(PdfGraphics graphics, XmlNode node)
		{
			double x1 = SvgHelper.GetLength(node, this.nameCache.GetName("x1"), 0);
			double y1 = SvgHelper.GetLength(node, this.nameCache.GetName("y1"), 0);
			double x2 = SvgHelper.GetLength(node, this.nameCache.GetName("x2"), 0);
			double y2 = SvgHelper.GetLength(node, this.nameCache.GetName("y2"), 0);
			double left = Math.Min(x1, x2);
			double right = Math.Max(x1, x2);
			double top = Math.Min(y1, y2);
			double bottom = Math.Max(y1, y2);
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), new PdfVisualRectangle(left, top, right - left, bottom - top), out pen, out brush);
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		private void EndLine(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		private void BeginPolyline(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// Builds one subpath from the points attribute: the first pair starts it and each later
		/// pair adds a line, and polygon closes it back to the start. An odd number of values gives
		/// a last point with y 0, so "10 20 30" yields (10,20) and (30,0).
		/// </summary>
		private void RenderPolyline(PdfGraphics graphics, XmlNode node, bool closed)
		{
			PdfPath path = new PdfPath();
			string points = "";
			if (node.Attributes.ContainsKey(this.nameCache.GetName("points")))
			{
				points = node.Attributes[this.nameCache.GetName("points")];
			}
			// Points are split on whitespace and commas, and the values are taken in pairs, so
			// "10,20 30,40" and "10 20 30 40" both give two points.
			string[] pairs = points.Split(new char[]
			{
				' ',
				',',
				'\t',
				'\r',
				'\n'
			}, StringSplitOptions.RemoveEmptyEntries);
			bool first = true;
			for (int i = 0; i < pairs.Length; i += 2)
			{
				double x = 0;
				// A value that fails to parse contributes 0 rather than being skipped, so the
				// number of vertices is always half the number of values, rounded up.
				double.TryParse(pairs[i], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
				double y = 0;
				if (i + 1 < pairs.Length)
				{
					double.TryParse(pairs[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
				}
				if (first)
				{
					path.StartSubpath(x, y);
					first = false;
				}
				else
				{
					path.AddLineTo(x, y);
				}
			}
			if (closed)
			{
				path.CloseSubpath();
			}
			PdfPen pen = null;
			PdfBrush brush = null;
			// The path's own bounds serve as the box for pen and brush lookup, so they are read
			// after all points are added.
			SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), path.Bounds, out pen, out brush);
			graphics.DrawPath(pen, brush, path);
		}

		private void EndPolyline(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		private void BeginPath(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// A missing or empty d attribute draws nothing. Otherwise the whole data string becomes
		/// one PdfPath, which may hold several subpaths.
		/// </summary>
		private void RenderPath(PdfGraphics graphics, XmlNode node)
		{
			string data = "";
			if (node.Attributes.ContainsKey(this.nameCache.GetName("d")))
			{
				data = node.Attributes[this.nameCache.GetName("d")];
			}
			if (data.Length == 0)
			{
				return;
			}
			PdfPath path = new PdfPath();
			this.ParsePathData(path, data);
			PdfPen pen = null;
			PdfBrush brush = null;
			SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), path.Bounds, out pen, out brush);
			graphics.DrawPath(pen, brush, path);
		}

		/// <summary>
		/// Scans the data by hand. Digits accumulate into number, and divisor counts the digits
		/// after the point. A separator, sign, command letter, second point or the end of input
		/// completes the number and stores it in values. When a command letter arrives, the values
		/// gathered so far are applied to the previous command, so each command runs only once all
		/// its arguments are read. The starting command is '\0', which ApplyPathCommand ignores.
		/// </summary>
		private void ParsePathData(PdfPath path, string data)
		{
			char command = '\0';
			double[] values = new double[1024];
			int count = 0;
			bool inNumber = false;
			bool hasExponent = false;
			double mantissa = 0;
			double number = 0;
			int sign = 1;
			double divisor = 1;
			bool hasDecimalPoint = false;
			// At most one value is stored per character, so growing the buffer at the top of each
			// iteration keeps every store in range.
			for (int i = 0; i < data.Length; i++)
			{
				if (count >= values.Length)
				{
					Array.Resize(ref values, values.Length * 2);
				}
				if (data[i] == 'M' || data[i] == 'm' || data[i] == 'L' || data[i] == 'l' || data[i] == 'H' || data[i] == 'h' || data[i] == 'V' || data[i] == 'v' || data[i] == 'C' || data[i] == 'c' || data[i] == 'S' || data[i] == 's' || data[i] == 'Q' || data[i] == 'q' || data[i] == 'T' || data[i] == 't' || data[i] == 'A' || data[i] == 'a')
				{
					if (inNumber)
					{
						number = sign * number / divisor;
						if (hasExponent)
						{
							number = mantissa * Math.Pow(10, number);
						}
						values[count] = number;
						count++;
						number = 0;
						sign = 1;
						divisor = 1;
						hasDecimalPoint = false;
					}
					inNumber = false;
					hasExponent = false;
					this.ApplyPathCommand(path, command, values, count);
					command = data[i];
					count = 0;
				}
				// Z does not become the pending command. After closing, the command is '\0', so
				// numbers that follow without a new letter are collected and then dropped by
				// ApplyPathCommand.
				if (data[i] == 'Z' || data[i] == 'z')
				{
					if (inNumber)
					{
						number = sign * number / divisor;
						if (hasExponent)
						{
							number = mantissa * Math.Pow(10, number);
						}
						values[count] = number;
						count++;
						number = 0;
						sign = 1;
						divisor = 1;
						hasDecimalPoint = false;
					}
					inNumber = false;
					hasExponent = false;
					this.ApplyPathCommand(path, command, values, count);
					count = 0;
					command = '\0';
					path.CloseSubpath();
				}
				if (data[i] == ' ' || data[i] == ',' || data[i] == '\t' || data[i] == '\n' || data[i] == '\r')
				{
					if (inNumber)
					{
						number = sign * number / divisor;
						if (hasExponent)
						{
							number = mantissa * Math.Pow(10, number);
						}
						values[count] = number;
						count++;
						number = 0;
						sign = 1;
						divisor = 1;
						hasDecimalPoint = false;
					}
					inNumber = false;
					hasExponent = false;
				}
				if (data[i] >= '0' && data[i] <= '9')
				{
					inNumber = true;
					number = number * 10 + (data[i] - '0');
					if (hasDecimalPoint)
					{
						divisor *= 10.0;
					}
				}
				// A minus inside a number ends it and starts a negative one, so "10-5" gives 10
				// and -5. After 'e' the minus only sets the sign of the exponent.
				if (data[i] == '-')
				{
					if (inNumber && !hasExponent)
					{
						values[count] = sign * number / divisor;
						count++;
						number = 0;
						sign = 1;
						divisor = 1;
						hasDecimalPoint = false;
					}
					inNumber = false;
					sign = -1;
				}
				// Exponents work through mantissa. For "1e-5", 'e' moves 1 into mantissa, '-' sets
				// the sign, and completing -5 gives 1 * 10^-5.
				if (data[i] == 'e')
				{
					if (inNumber)
					{
						mantissa = sign * number / divisor;
						number = 0;
						sign = 1;
						divisor = 1;
						hasDecimalPoint = false;
					}
					inNumber = false;
					hasExponent = true;
				}
				// A second '.' ends the current number and starts a new one, so "0.5.5" is read
				// as 0.5 and 0.5.
				if (data[i] == '.')
				{
					if (inNumber && hasDecimalPoint)
					{
						number = sign * number / divisor;
						if (hasExponent)
						{
							number = mantissa * Math.Pow(10, number);
						}
						values[count] = number;
						count++;
						number = 0;
						sign = 1;
						divisor = 1;
						inNumber = false;
						hasExponent = false;
					}
					hasDecimalPoint = true;
				}
			}
			// Data that ends inside a number stores that number here. The last command is applied
			// only if it received at least one value, so a trailing "L 10 20" is applied but a
			// bare trailing "L" is not.
			if (inNumber)
			{
				number = sign * number / divisor;
				if (hasExponent)
				{
					number = mantissa * Math.Pow(10, number);
				}
				if (count >= values.Length)
				{
					Array.Resize(ref values, values.Length * 2);
				}
				values[count] = number;
				count++;
			}
			if (count > 0)
			{
				this.ApplyPathCommand(path, command, values, count);
			}
		}

		/// <summary>
		/// Applies one command letter to a flat list of arguments, repeating it for every complete
		/// group and ignoring a trailing partial group. For example, "M 1 2 3 4 5" starts at (1,2),
		/// adds a line to (3,4) and drops 5. Upper case letters take absolute coordinates and lower
		/// case letters call the relative PdfPath methods. Any other letter, including '\0', does
		/// nothing.
		/// </summary>
		private void ApplyPathCommand(PdfPath path, char command, double[] values, int count)
		{
			switch (command)
			{
			case 'M':
				// Pairs after the first one in a move command become lines, because this loop
				// starts at index 2.
				if (count > 1)
				{
					path.StartSubpath(values[0], values[1]);
				}
				for (int i = 2; i < count - 1; i += 2)
				{
					path.AddLineTo(values[i], values[i + 1]);
				}
				break;
			case 'm':
				if (count > 1)
				{
					path.StartSubpathRelative(values[0], values[1]);
				}
				for (int i = 2; i < count - 1; i += 2)
				{
					path.AddLineToRelative(values[i], values[i + 1]);
				}
				break;
			case 'L':
				for (int i = 0; i < count - 1; i += 2)
				{
					path.AddLineTo(values[i], values[i + 1]);
				}
				break;
			case 'l':
				for (int i = 0; i < count - 1; i += 2)
				{
					path.AddLineToRelative(values[i], values[i + 1]);
				}
				break;
			case 'H':
				// H and V keep the other coordinate from the current point, which is read again
				// for each value.
				for (int i = 0; i < count; i++)
				{
					path.AddLineTo(values[i], path.CurrentPoint.Y);
				}
				break;
			case 'h':
				for (int i = 0; i < count; i++)
				{
					path.AddLineToRelative(values[i], 0);
				}
				break;
			case 'V':
				for (int i = 0; i < count; i++)
				{
					path.AddLineTo(path.CurrentPoint.X, values[i]);
				}
				break;
			case 'v':
				for (int i = 0; i < count; i++)
				{
					path.AddLineToRelative(0, values[i]);
				}
				break;
			case 'C':
				for (int i = 0; i < count - 5; i += 6)
				{
					path.AddBezierTo(values[i], values[i + 1], values[i + 2], values[i + 3], values[i + 4], values[i + 5]);
				}
				break;
			case 'c':
				for (int i = 0; i < count - 5; i += 6)
				{
					path.AddBezierToRelative(values[i], values[i + 1], values[i + 2], values[i + 3], values[i + 4], values[i + 5]);
				}
				break;
			case 'S':
				for (int i = 0; i < count - 3; i += 4)
				{
					path.AddSmoothBezierTo(values[i], values[i + 1], values[i + 2], values[i + 3]);
				}
				break;
			case 's':
				for (int i = 0; i < count - 3; i += 4)
				{
					path.AddSmoothBezierToRelative(values[i], values[i + 1], values[i + 2], values[i + 3]);
				}
				break;
			case 'Q':
				for (int i = 0; i < count - 3; i += 4)
				{
					path.AddQuadraticBezierTo(values[i], values[i + 1], values[i + 2], values[i + 3]);
				}
				break;
			case 'q':
				for (int i = 0; i < count - 3; i += 4)
				{
					path.AddQuadraticBezierToRelative(values[i], values[i + 1], values[i + 2], values[i + 3]);
				}
				break;
			case 'T':
				for (int i = 0; i < count - 1; i += 2)
				{
					path.AddSmoothQuadraticBezierTo(values[i], values[i + 1]);
				}
				break;
			case 't':
				for (int i = 0; i < count - 1; i += 2)
				{
					path.AddSmoothQuadraticBezierToRelative(values[i], values[i + 1]);
				}
				break;
			case 'A':
			case 'a':
				// Each arc takes seven values: the two radii, the x-axis rotation, the large-arc
				// and sweep flags (any non-zero value counts as set) and the end point. For
				// example, 15 values give 2 arcs and the last value is dropped.
				int arcCount = count / 7;
				for (int i = 0; i < arcCount; i++)
				{
					double rx = values[7 * i];
					double ry = values[7 * i + 1];
					double angle = values[7 * i + 2];
					bool largeArc = values[7 * i + 3] != 0;
					bool sweep = values[7 * i + 4] != 0;
					double x = values[7 * i + 5];
					double y = values[7 * i + 6];
					// A zero radius turns the arc into a straight line to the end values.
					if (rx == 0 || ry == 0)
					{
						path.AddLineTo(x, y);
					}
					else
					{
						PdfPoint endPoint = new PdfPoint(x, y);
						// A relative arc's end point is made absolute before conversion, since the
						// conversion works from the absolute current point.
						if (command == 'a')
						{
							endPoint.X = path.CurrentPoint.X + endPoint.X;
							endPoint.Y = path.CurrentPoint.Y + endPoint.Y;
						}
						// The result is used as follows: elements 0 and 1 are half the ellipse
						// width and height, elements 2 and 3 are the point the curves are rotated
						// about, and elements 4 and 5, negated, are the start and sweep angles
						// passed to GetArcCurves.
						double[] arc = SvgHelper.ConvertArcToCenter(path.CurrentPoint, endPoint, rx, ry, angle, largeArc, sweep);
						double offsetX = arc[2] - arc[0];
						double offsetY = arc[3] - arc[1];
						double width = arc[0] * 2;
						double height = arc[1] * 2;
						double startAngle = -arc[4];
						double sweepAngle = -arc[5];
						double[] curves = PdfContentStreamUtility.GetArcCurves(offsetX, offsetY, width, height, startAngle, sweepAngle);
						// The three matrices rotate the unrotated curve points by angle about
						// (arc[2], arc[3]): first that point is moved to the origin, then the
						// points are rotated, then the point is moved back.
						PdfMatrix matrix = new PdfMatrix();
						matrix.Translate(-arc[2], -arc[3]);
						matrix.TransformPoints(curves);
						matrix = new PdfMatrix();
						matrix.Rotate(angle);
						matrix.TransformPoints(curves);
						matrix = new PdfMatrix();
						matrix.Translate(arc[2], arc[3]);
						matrix.TransformPoints(curves);
						// The curves come in groups of eight values: a start point followed by
						// three Bezier points. The line to each start point joins every segment to
						// the current point.
						for (int j = 0; j < curves.Length; j += 8)
						{
							path.AddLineTo(curves[j], curves[j + 1]);
							path.AddBezierTo(curves[j + 2], curves[j + 3], curves[j + 4], curves[j + 5], curves[j + 6], curves[j + 7]);
						}
					}
				}
				break;
			}
		}

		private void EndPath(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		private void BeginText(PdfGraphics graphics, XmlNode node)
		{
			this.BeginElement(graphics, node);
		}

		/// <summary>
		/// Draws each child as a run and chains their positions. A child's own x or y overrides the
		/// running position, and the next run starts at that position plus the offset
		/// RenderTextSpan returns. With x 10 and a first run 30 wide that has no x of its own, the
		/// second run starts at x 40. RenderNode later recurses into these children too, but text
		/// nodes are skipped there and names without a case draw nothing.
		/// </summary>
		private void RenderText(PdfGraphics graphics, XmlNode node)
		{
			double x = SvgHelper.GetLength(node, this.nameCache.GetName("x"), 0);
			double y = SvgHelper.GetLength(node, this.nameCache.GetName("y"), 0);
			PdfSize offset = new PdfSize(0, 0);
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				double spanX = SvgHelper.GetLength(node.ChildNodes[i], this.nameCache.GetName("x"), x);
				double spanY = SvgHelper.GetLength(node.ChildNodes[i], this.nameCache.GetName("y"), y);
				offset = this.RenderTextSpan(graphics, node.ChildNodes[i], x, y);
				x = spanX + offset.Width;
				y = spanY + offset.Height;
			}
		}

		private void EndText(PdfGraphics graphics, XmlNode node)
		{
			this.EndElement(graphics, node);
		}

		/// <summary>
		/// Draws one run and returns where the next run should start relative to this run's x,y: dx
		/// plus the width of the text with its trailing space horizontally, and dy vertically. A
		/// missing or non-positive font-size draws nothing and returns 0 by 0.
		/// </summary>
		private PdfSize RenderTextSpan(PdfGraphics graphics, XmlNode node, double x, double y)
		{
			PdfMatrix transform = SvgHelper.GetTransform(node, this.nameCache.GetName("transform"));
			if (transform != null)
			{
				graphics.SaveGraphicsState();
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);
			}
			PdfSize result = new PdfSize(0, 0);
			// Explicit x and y on the run replace the positions passed in, and dx and dy then
			// shift them.
			x = SvgHelper.GetLength(node, this.nameCache.GetName("x"), x);
			y = SvgHelper.GetLength(node, this.nameCache.GetName("y"), y);
			double dx = SvgHelper.GetLength(node, this.nameCache.GetName("dx"), 0);
			double dy = SvgHelper.GetLength(node, this.nameCache.GetName("dy"), 0);
			x += dx;
			y += dy;
			string fontSizeText = SvgHelper.GetStyleValue(node, this.nameCache.GetName("font-size"));
			double fontSize = 0;
			if (fontSizeText.Length > 0)
			{
				fontSize = SvgHelper.ParseLength(fontSizeText, fontSize);
			}
			if (fontSize > 0)
			{
				PdfStringHorizontalAlign align = PdfStringHorizontalAlign.Left;
				PdfStringVerticalAlign verticalAlign = PdfStringVerticalAlign.Bottom;
				string anchor = SvgHelper.GetStyleValue(node, this.nameCache.GetName("text-anchor"));
				switch (anchor)
				{
				case "start":
					align = PdfStringHorizontalAlign.Left;
					break;
				case "middle":
					align = PdfStringHorizontalAlign.Center;
					break;
				case "end":
					align = PdfStringHorizontalAlign.Right;
					break;
				}
				// Weights bold, bolder and 600 to 900 select bold, and italic or oblique select
				// italic. When both apply, the bold italic font is used.
				PdfFont font = this.regularFont;
				string fontStyle = SvgHelper.GetStyleValue(node, this.nameCache.GetName("font-style"));
				bool italic = fontStyle == "italic" || fontStyle == "oblique";
				string fontWeight = SvgHelper.GetStyleValue(node, this.nameCache.GetName("font-weight"));
				bool bold = fontWeight == "bold" || fontWeight == "bolder" || fontWeight == "600" || fontWeight == "700" || fontWeight == "800" || fontWeight == "900";
				if (bold && italic)
				{
					font = this.boldItalicFont;
				}
				else if (bold)
				{
					font = this.boldFont;
				}
				else if (italic)
				{
					font = this.italicFont;
				}
				// The chosen font object is shared, so its size is set for this run and restored
				// below. Underline and strikethrough are cleared afterwards rather than restored
				// to earlier values.
				double previousSize = font.Size;
				font.Size = fontSize;
				string decoration = SvgHelper.GetStyleValue(node, this.nameCache.GetName("text-decoration"));
				switch (decoration)
				{
				case "underline":
					font.Underline = true;
					break;
				case "line-through":
					font.Strikethrough = true;
					break;
				}
				PdfPen pen = null;
				PdfBrush brush = null;
				// Pen and brush are looked up with a box that starts at x,y, is as wide as the
				// text and is as tall as the font size.
				SvgHelper.GetPenAndBrush(node, this.nameCache.GetName("stroke"), this.nameCache.GetName("fill"), new PdfVisualRectangle(x, y, font.GetTextWidth(node.Content), fontSize), out pen, out brush);
				PdfStringLayoutOptions layout = new PdfStringLayoutOptions
				{
					X = x,
					Y = y,
					HorizontalAlign = align,
					VerticalAlign = verticalAlign
				};
				PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions
				{
					Font = font,
					Brush = brush,
					Pen = pen
				};
				// A space is appended both when drawing and when measuring, so consecutive runs
				// are separated by one space width at this font size.
				graphics.DrawString(node.Content + " ", appearance, layout);
				double textWidth = font.GetTextWidth(node.Content + " ");
				result.Width = dx + textWidth;
				result.Height = dy;
				font.Size = previousSize;
				font.Underline = false;
				font.Strikethrough = false;
			}
			if (node.Attributes.ContainsKey(this.nameCache.GetName("transform")))
			{
				graphics.RestoreGraphicsState();
			}
			return result;
		}

		/// <summary>
		/// Pushes a state only when the element has a transform or a clip path, and records the
		/// node so that EndElement, called after the children, pops that same state. Elements with
		/// neither leave the stack unchanged and get no entry.
		/// </summary>
		private void BeginElement(PdfGraphics graphics, XmlNode node)
		{
			PdfMatrix transform = SvgHelper.GetTransform(node, this.nameCache.GetName("transform"));
			XmlNode clipPathNode = SvgHelper.FindClipPath(node, this.nameCache.GetName("clip-path"));
			if (transform != null || clipPathNode != null)
			{
				graphics.SaveGraphicsState();
				this.savedStateNodes[node] = true;
			}
			if (transform != null)
			{
				// As in groups, the transform is applied before the clip, so the clip is in the
				// element's own coordinates.
				graphics.MultiplyTransform(transform.M11, transform.M12, transform.M21, transform.M22, transform.TX, transform.TY);
			}
			if (clipPathNode != null)
			{
				this.ApplyClipPath(graphics, node, clipPathNode);
			}
		}

		/// <summary>
		/// Removing the entry lets the same node be begun again, as happens when several use
		/// elements reference it.
		/// </summary>
		private void EndElement(PdfGraphics graphics, XmlNode node)
		{
			if (this.savedStateNodes.ContainsKey(node))
			{
				graphics.RestoreGraphicsState();
				this.savedStateNodes.Remove(node);
			}
		}

		/// <summary>
		/// Collects the path and rect children of the referenced clipPath into one PdfPath. Path
		/// data goes through the same scanner as drawn paths, and rects are rounded by the same
		/// rules as RenderRectangle; other child types add nothing. A clip-rule attribute on the
		/// clipPath element takes priority, otherwise the referencing node's style value is used.
		/// Only "evenodd" selects even-odd filling, and anything else gives nonzero winding.
		/// </summary>
		private void ApplyClipPath(PdfGraphics graphics, XmlNode node, XmlNode clipPathNode)
		{
			XmlNode child = null;
			PdfPath path = new PdfPath();
			for (int i = 0; i < clipPathNode.ChildNodes.Count; i++)
			{
				child = clipPathNode.ChildNodes[i];
				if (child.Name.Value == "path")
				{
					string data = null;
					child.Attributes.TryGetValue(this.nameCache.GetName("d"), out data);
					if (data != null)
					{
						this.ParsePathData(path, data);
					}
				}
				if (child.Name.Value == "rect")
				{
					double x = SvgHelper.GetLength(child, this.nameCache.GetName("x"), 0);
					double y = SvgHelper.GetLength(child, this.nameCache.GetName("y"), 0);
					double width = SvgHelper.GetLength(child, this.nameCache.GetName("width"), 0);
					double height = SvgHelper.GetLength(child, this.nameCache.GetName("height"), 0);
					double rx = SvgHelper.GetLength(child, this.nameCache.GetName("rx"), 0);
					double ry = SvgHelper.GetLength(child, this.nameCache.GetName("ry"), 0);
					// Rects with zero or negative width or height are left out of the clip path.
					if (width > 0 && height > 0)
					{
						if (rx > 0 || ry > 0)
						{
							if (rx <= 0)
							{
								rx = ry;
							}
							if (ry <= 0)
							{
								ry = rx;
							}
							if (rx > width / 2)
							{
								rx = width / 2;
							}
							if (ry > height / 2)
							{
								ry = height / 2;
							}
							path.AddRoundRectangle(x, y, width, height, rx * 2, ry * 2);
						}
						else
						{
							path.AddRectangle(x, y, width, height);
						}
					}
				}
			}
			string clipRule = null;
			clipPathNode.Attributes.TryGetValue(this.nameCache.GetName("clip-rule"), out clipRule);
			if (clipRule == null)
			{
				clipRule = SvgHelper.GetStyleValue(node, this.nameCache.GetName("clip-rule"));
			}
			graphics.SetClip(path, (clipRule == "evenodd") ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding);
		}
	}
}
