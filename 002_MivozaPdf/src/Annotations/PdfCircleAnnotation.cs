/*
 * A circle or ellipse annotation. Its border color (/C), interior color (/IC), border width (/BS
 * /W), rectangle and opacity are kept in the annotation dictionary. Every setter except a no-op
 * change regenerates the normal appearance through BuildAppearance. That method writes a
 * Flate-compressed form stream with an optional opacity graphics state, a bbox sized to the
 * rectangle, a rotation matrix, colors, line width and four Bezier arcs. It stores the stream as
 * /AP /N and wraps it in a PdfAnnotationAppearance.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	public class PdfCircleAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// A new circle gets a 1x1 placeholder rectangle and a red border, and it is drawn at once
		/// so it has an appearance from the start.
		/// </summary>
		public PdfCircleAnnotation()
		{
			this.ProcessActivity[PdfNames.Subtype] = PdfNames.Circle;
			this.ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			this.ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			this.annotationType = PdfAnnotationType.Circle;

			BuildAppearance();
		}

		/// <summary>
		/// An annotation loaded from a dictionary keeps its existing appearance; nothing is rebuilt
		/// here.
		/// </summary>
		internal PdfCircleAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.Circle;
		}

		#region properties

		public PdfColor InteriorColor
		{
			get
			{
				PdfColor value = null;
				var icArr = this.ProcessActivity[PdfNames.IC] as PdfCosArray;
				if (icArr != null)
				{
					var ic = icArr.ToDoubleArray();
					// The number of components chooses the color space: 1 is gray, 3 is RGB and 4
					// is CMYK. Any other count yields null.
					switch (ic.Length)
					{
						case 1:
							value = new PdfGrayColor(ic[0]);
							break;
						case 3:
							// Components in the range 0..1 are scaled to bytes with rounding. For
							// example, 0.5 gives 127.5 + 0.5 = 128.
							value = new PdfRgbColor((byte)(255 * ic[0] + 0.5), (byte)(255 * ic[1] + 0.5), (byte)(255 * ic[2] + 0.5));
							break;
						case 4:
							value = new PdfCmykColor(ic[0], ic[1], ic[2], ic[3]);
							break;
					}
				}
				return value;
			}
			set
			{
				if (this.InteriorColor != value)
				{
					if (value != null)
					{
						// Only gray, RGB and CMYK colors can be stored. Any other color space
						// throws before the dictionary is touched.
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
							value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
							value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
						}
						double[] ic = value.Components;
						this.ProcessActivity[PdfNames.IC] = new PdfCosArray(ic);
					}
					else
					{
						// Removing /IC means the appearance is drawn without a fill.
						this.ProcessActivity[PdfNames.IC] = null;
					}

					this.BuildAppearance();
				}
			}
		}

		public PdfColor BorderColor
		{
			get
			{
				PdfColor value = null;
				var cArr = this.ProcessActivity[PdfNames.C] as PdfCosArray;
				if (cArr != null)
				{
					var c = cArr.ToDoubleArray();
					switch (c.Length)
					{
						case 1:
							value = new PdfGrayColor(c[0]);
							break;
						case 3:
							value = new PdfRgbColor((byte)(255 * c[0] + 0.5), (byte)(255 * c[1] + 0.5), (byte)(255 * c[2] + 0.5));
							break;
						case 4:
							value = new PdfCmykColor(c[0], c[1], c[2], c[3]);
							break;
					}
				}
				return value;
			}
			set
			{
				// Unlike InteriorColor, this setter has no equality check, so it rebuilds the
				// appearance even when the value is unchanged.
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}
					double[] ic = value.Components;
					this.ProcessActivity[PdfNames.C] = new PdfCosArray(ic);
				}
				else
				{
					this.ProcessActivity[PdfNames.C] = null;
				}

				this.BuildAppearance();
			}
		}

		public double BorderWidth
		{
			get
			{
				// default value is 1.0f
				double borderWidth = 1.0F;
				PdfCosDictionary bs = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					// The width defaults to 1 both when /BS is missing and when /BS has no /W.
					borderWidth = bs.GetNumber("/W", 1.0F);
				}
				return borderWidth;
			}
			set
			{
				// Zero is allowed. BuildAppearance then writes neither a stroke nor a line width.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}
				if (value != this.BorderWidth)
				{
					PdfCosDictionary bs = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
					// /BS is created only when it is needed, with its style set to /S.
					if (bs == null)
					{
						bs = new PdfCosDictionary();
						this.ProcessActivity[PdfNames.BS] = bs;
						// add default border style (solid)
						bs[PdfNames.S] = PdfNames.S;
					}
					
					bs[PdfNames.W] = new PdfCosNumber(value); ;

					this.BuildAppearance();
				}
			}
		}

		internal override PdfStandardRectangle Rectangle
		{
			get
			{
				return base.Rectangle;
			}
			set
			{
				base.Rectangle = value;
				// The appearance is rebuilt on every rectangle change so its bbox keeps matching
				// the rectangle size.
				this.BuildAppearance();
			}
		}
			      

		#endregion
		#region overrides

		internal override void BuildAppearance()
		{
			#region initialize appearance

			PdfCosStream ap_n = new PdfCosStream();

			ap_n[PdfNames.Type] = PdfNames.XObject;
			ap_n[PdfNames.Subtype] = PdfNames.Form;
			// this shold be always 1
			ap_n[PdfNames.FormType] = new PdfCosNumber(1);

			var procSetArr = new PdfCosArray();
			procSetArr.Add(PdfNames.PDF);

			var resDict = new PdfCosDictionary();
			resDict[PdfNames.ProcSet] = procSetArr;
			// let's add some minimal resources so e.g. Adobe Acrobat Reader will not ignore the appearance.

			string resourceFormat = "";

			// set of graphic state params
			if (this.Opacity < 1 && this.Opacity >= 0)
			{
				// The graphics state is only added for an opacity below 1. It is named /Opacity
				// and sets both the stroking and the non-stroking alpha, and the content stream
				// then opens by invoking it with gs.
				var extGState = new PdfCosDictionaryContainer();
				extGState[PdfNames.Type] = PdfNames.ExtGState;
				extGState[PdfNames.CA] = new PdfCosNumber(this.Opacity); // stroking alpha constant (annotations data)
				extGState[PdfNames.ca] = new PdfCosNumber(this.Opacity); // non-stroking alpha constant (annotations data)

				var extGStateDict = new PdfCosDictionary();
				extGStateDict["/Opacity"] = extGState;

				resDict[PdfNames.ExtGState] = extGStateDict;

				// resource invocation
				resourceFormat = "/Opacity gs\r\n";
			}

			ap_n[PdfNames.Resources] = resDict;

			// transform annotations rectangle to ap bbox
			var listFunction = this.Rectangle;
			double width = listFunction.Width;
			double height = listFunction.Height;

			// get page rotation
			var rotation = this.Rotation;
			// swap width & height if needed
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = listFunction.Height;
				height = listFunction.Width;
			}

			var bboxArr = new double[] { 0, 0, width, height };

			ap_n[PdfNames.BBox] = new PdfCosArray(bboxArr);
			
			// apply appearance matrix /Matrix to match annotation rotation
			double[] matrix = PdfContentStreamUtility.GetRotationMatrix(bboxArr, rotation);
			ap_n[PdfNames.Matrix] = new PdfCosArray(matrix);
			
			// write content stream
			ap_n.InternalStream = new PdfBlockStream();
			PdfTokenWriter.WriteText(ap_n.InternalStream, resourceFormat);

			#endregion

			#region appearance content stream

			// border
			var borderWidth = this.BorderWidth;

			// This table is indexed by a fill type: 0 writes no operator, 1 fills (f), 2 strokes
			// (S) and 3 fills and strokes (B).
			var appearanceStreamMethods = new string[]
			{
				"", // PdfFillType.None
				"f", // PdfFillType.Fill
				"S", // PdfFillType.Stroke;
				"B" // PdfFillType.FillStroke
			};

			// default
			int appearanceStreamIndex = 0;

			// A visible border selects 2, and an interior color then adds 1. So border alone gives
			// S, fill alone gives f, and both give B. Each color's components pass through
			// doubleBuffer before being written as a color operator.
			if (this.BorderColor != null && borderWidth > 0)
			{
				// stroking operator
				int bufferLength5 = this.BorderColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(ap_n.InternalStream, doubleBuffer, 0, bufferLength5, true);

				appearanceStreamIndex = 2; // PdfFillType.Stroke
			}

			// create fill path
			if (this.InteriorColor != null)
			{
				// non-stroking operator
				int bufferLength = this.InteriorColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(ap_n.InternalStream, doubleBuffer, 0, bufferLength, false);

				// fill, stroke or both
				appearanceStreamIndex++;
			}

			if (borderWidth > 0)
			{
				// set line width
				PdfTokenWriter.WriteNumber(ap_n.InternalStream, new double[] { borderWidth });
				PdfTokenWriter.WriteText(ap_n.InternalStream, "w\n");
			}

			// origin of coordinate system - center
			const double kappa = 0.5522999763488770f; // control point distance factor for a quarter-ellipse Bezier curve

			double center1 = width / 2;
			double center2 = height / 2;

			// The semi-axes are inset by half the border width plus 1 so the stroke stays inside
			// the bbox. For example, width 100 and border 2 give center 50 and semi-axis 48, so
			// the path spans 2..98 and the stroke covers 1..99.
			double semiaxis1 = (width - borderWidth) / 2 - 1;
			double semiaxis2 = (height - borderWidth) / 2 - 1;

			// begin first arc
			// move to first point
			PdfTokenWriter.WriteNumber(ap_n.InternalStream, new double[] { center1 + semiaxis1, center2 });
			PdfTokenWriter.WriteText(ap_n.InternalStream, "m\n");

			// curves defined by four points: the current point plus three specified in the operands x1 y1 x2 y2 x3 y3
			PdfTokenWriter.WriteNumber(ap_n.InternalStream, new double[] { center1 + semiaxis1, center2 + semiaxis2 * kappa,
				center1 + semiaxis1 * kappa, center2 + semiaxis2, center1, center2 + semiaxis2 });
			PdfTokenWriter.WriteText(ap_n.InternalStream, "c\n");

			PdfTokenWriter.WriteNumber(ap_n.InternalStream, new double[] { center1 - semiaxis1 * kappa, center2 + semiaxis2,
				center1 - semiaxis1, center2 + semiaxis2 * kappa, center1 - semiaxis1, center2 });
			PdfTokenWriter.WriteText(ap_n.InternalStream, "c\n");
			// end of first arc

			// begin of second arc
			PdfTokenWriter.WriteNumber(ap_n.InternalStream, new double[] { center1 - semiaxis1, center2 - semiaxis2 * kappa,
				center1 - semiaxis1 * kappa, center2 - semiaxis2, center1, center2 - semiaxis2 });
			PdfTokenWriter.WriteText(ap_n.InternalStream, "c\n");

			PdfTokenWriter.WriteNumber(ap_n.InternalStream, new double[] { center1 + semiaxis1 * kappa, center2 - semiaxis2,
				center1 + semiaxis1, center2 - semiaxis2 * kappa, center1 + semiaxis1, center2 });
			PdfTokenWriter.WriteText(ap_n.InternalStream, "c\n");
			// end of second arc

			PdfTokenWriter.WriteText(ap_n.InternalStream, appearanceStreamMethods[appearanceStreamIndex] + "\n");
			#endregion

			// compress the appearance stream
			ap_n.InternalStream = StreamFilters.FlateEncode(ap_n.InternalStream);
			// Compression happens after all content is written, and /Filter must be set to match
			// it so readers decode the stream.
			ap_n[PdfNames.Filter] = PdfNames.FlateDecode;

			// A fresh /AP dictionary holding only /N replaces any earlier appearances. The
			// appearance field wraps the same stream object.
			var ap = new PdfCosDictionary();
			ap[PdfNames.N] = ap_n; // appearance state (normally always in normal state)
			this.ProcessActivity[PdfNames.AP] = ap;

			this.appearance = new PdfAnnotationAppearance(ap_n);
		}
		#endregion

	}
	
}
