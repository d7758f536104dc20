/*
 * Models a redaction annotation stored as a Redact dictionary in ProcessActivity, exposing its
 * interior color (IC), border color (C), border width (BS/W) and overlay form (RO) as typed
 * properties. The color, border width and rectangle setters write their entry and then call
 * BuildAppearance, which replaces AP with a normal appearance N that draws the bordered rectangle.
 * AP also gets one stream from FormatTextFile, used for both R and D, that draws either the
 * overlay form scaled to the box or a rectangle filled with the interior color. Both streams share
 * the same BBox and rotation matrix, with width and height swapped at quarter turns. Setting
 * OverlayAppearance and loading from a dictionary do not rebuild, so AP picks up an overlay change
 * only at the next rebuilding setter.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{

	public class PdfRedactionAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Form XObject wrapping the RO stream; FormatTextFile draws it for R and D, and when it is
		/// null a filled rectangle is drawn instead.
		/// </summary>
		private PdfFormXObject overlayAppearance;
		public PdfRedactionAnnotation()
		{
			ProcessActivity[PdfNames.Subtype] = PdfNames.Redact;

			// A unit rectangle gives BuildAppearance a size to work with before the caller sets
			// Rectangle.
			ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

			// Three zeros read back as black RGB, for both the border (C) and the interior (IC).
			ProcessActivity[PdfNames.C] = new PdfCosArray(new double[3]);

			ProcessActivity[PdfNames.IC] = new PdfCosArray(new double[3]);

			annotationType = PdfAnnotationType.Redaction;

			// Runs last because it reads the Rect, C, IC and BS entries set above.
			BuildAppearance();
		}

		/// <summary>
		/// Unlike the public constructor, this does not call BuildAppearance, so an AP already in
		/// the dictionary stays until a rebuilding setter runs.
		/// </summary>
		internal PdfRedactionAnnotation(PdfCosDictionary p):
			base(p)
		{
			annotationType = PdfAnnotationType.Redaction;

			PdfCosStream outlineStream = p[PdfNames.RO] as PdfCosStream;

			if (outlineStream != null)
			{
				overlayAppearance = new PdfFormXObject(outlineStream);
			}
		}

		public PdfRgbColor OverlayInteriorColor 
		{ 
			get 
			{
				PdfRgbColor color = null;
				
				PdfCosArray ICArray = ProcessActivity[PdfNames.IC] as PdfCosArray;

				if (ICArray != null)
				{
					double[] o = ICArray.ToDoubleArray();

					// The component count picks the mapping, and each 0..1 value is scaled to a
					// byte with +0.5 rounding: gray 0.5 gives 127.5 + 0.5 = 128 for all three
					// channels. Lengths not listed, such as 0 or 2, give null.
					switch(o.Length)
					{
						case 1:
							color = new PdfRgbColor((byte)(255.0 * o[0] + 0.5), (byte)(255.0 * o[0] + 0.5), (byte)(255.0 * o[0] + 0.5));
							break;
						case 3:
							color = new PdfRgbColor((byte)(255.0 * o[0] + 0.5), (byte)(255.0 * o[1] + 0.5), (byte)(255.0 * o[2] + 0.5));
							break;
						case 4:
							color = new PdfRgbColor((byte)(255.0 * o[0] + 0.5), (byte)(255.0 * o[1] + 0.5), (byte)(255.0 * o[2] + 0.5));
							break;
					}
				}

				return color;
			}
			set
			{
				// When the value compares equal to the current color, both the write and the
				// rebuild are skipped.
				if ( OverlayInteriorColor != value)
				{
					if (value != null)
					{
						double[] ICArray = value.Components;

						ProcessActivity[PdfNames.IC] = new PdfCosArray(ICArray);
					}
					else
					{
						// With IC cleared, FormatTextFile gets a null interior color and emits the
						// rectangle path with no painting operator.
						ProcessActivity[PdfNames.IC] = null;
					}

					BuildAppearance();
				}
			}
		}

		public PdfColor BorderColor
		{
			get
			{
				PdfColor color = null;
				
				PdfCosArray CArray = ProcessActivity[PdfNames.C] as PdfCosArray;

				if (CArray != null)
				{
					double[] o = CArray.ToDoubleArray();

					// Gray keeps its double, RGB becomes bytes with the same rounding as
					// OverlayInteriorColor, and CMYK keeps four doubles.
					switch(o.Length)
					{
						case 1:
							color = new PdfGrayColor(o[0]);
							break;
						case 3:
							color = new PdfRgbColor((byte)(255.0 * o[0] + 0.5), (byte)(255.0 * o[1] + 0.5), (byte)(255.0 * o[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(o[0], o[1], o[2], o[3]);
							break;
					}
				}

				return color;
			}
			set
			{
				if (value != null)
				{
					// The getter can only rebuild gray, RGB or CMYK from the number of components,
					// so any other color space throws ArgumentOutOfRangeException.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}

					double[] CArray = value.Components;

					ProcessActivity[PdfNames.C] = new PdfCosArray(CArray);
				}
				else
				{
					ProcessActivity[PdfNames.C] = null;
				}

				// Unlike the other setters, this one rebuilds even when the color is unchanged.
				BuildAppearance();
			}
		}

		public double BorderWidth
		{ 
			get 
			{
				// 1.0 is returned when there is no BS dictionary or it has no W entry.
				double size = 1.0;
				PdfCosDictionary borderStyle = ProcessActivity[PdfNames.BS] as PdfCosDictionary;

				if (borderStyle != null)
				{
					size = borderStyle.GetNumber("/W", 1.0);
				}

				return size;
			}
			set 
			{
				// Zero is accepted, and BuildAppearance then emits no stroke color and no line
				// width.
				if (value < 0.0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				if (value != BorderWidth)
				{
					PdfCosDictionary borderStyle = ProcessActivity[PdfNames.BS] as PdfCosDictionary;

					// The BS dictionary is created on first use, so the width has somewhere to be
					// stored.
					if (borderStyle == null)
					{
						borderStyle = new PdfCosDictionary();
						ProcessActivity[PdfNames.BS] = borderStyle;
						borderStyle[PdfNames.S] = PdfNames.S;
					}

					borderStyle[PdfNames.W] = new PdfCosNumber(value);

					BuildAppearance();
				}
			}
		}

		public PdfFormXObject OverlayAppearance
		{
			get
			{
				return overlayAppearance;
			}
			set
			{
				// Only the field and RO are updated, and AP is not rebuilt here.
				overlayAppearance = value;

				if (overlayAppearance != null)
				{
					ProcessActivity[PdfNames.RO] = overlayAppearance.ContentStreamContainer;          
				}
				else
				{
					ProcessActivity[PdfNames.RO] = null;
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
                // Rebuilding after the base update makes the appearance box follow the new size.
                base.Rectangle = value;
                BuildAppearance();
            }
        }

		/// <summary>
		/// Replaces AP with a fresh dictionary on each call and points the appearance field at the
		/// new N stream.
		/// </summary>
		internal override void BuildAppearance()
		{
			PdfCosStream appearanceStream = new PdfCosStream();
			appearanceStream[PdfNames.Type] = PdfNames.XObject;
			appearanceStream[PdfNames.Subtype] = PdfNames.Form;
			appearanceStream[PdfNames.FormType] = new PdfCosNumber(1.0);
			
			PdfCosArray procs = new PdfCosArray();
			procs.Add(PdfNames.PDF);
																		   
			PdfCosDictionary resourceContainer = new PdfCosDictionary();
			resourceContainer[PdfNames.ProcSet] = procs;

			string setGS = "";

			// Only an opacity in [0, 1) adds an ExtGState named /Opacity, which sets both stroking
			// (CA) and non-stroking (ca) alpha. setGS writes it first in the stream, and full
			// opacity writes nothing.
			if ((this.Opacity < 1.0) && (this.Opacity >= 0.0))
			{
				PdfCosDictionaryContainer gsStateContainer = new PdfCosDictionaryContainer();
				gsStateContainer[PdfNames.Type] = PdfNames.ExtGState;
				gsStateContainer[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				gsStateContainer[PdfNames.ca] = new PdfCosNumber(this.Opacity);
				PdfCosDictionary resourcesDictionary = new PdfCosDictionary();
				resourcesDictionary["/Opacity"] = gsStateContainer;
				resourceContainer[PdfNames.ExtGState] = resourcesDictionary;
				setGS = "/Opacity gs\r\n";
			}

			appearanceStream[PdfNames.Resources] = resourceContainer;

			PdfStandardRectangle rect = Rectangle;
			double width = rect.Width, height = rect.Height;

			int rotation = this.Rotation;

			// At quarter turns the box is laid out unrotated: a 200 x 50 rectangle at rotation 90
			// gives BBox 0 0 50 200, and GetRotationMatrix turns it back onto the page.
			if ((rotation == 90) || (rotation == -90) || (rotation == 270) || (rotation == -270))
			{
				width = rect.Height;
				height = rect.Width;
			}

			double [] box = 
			{
				0,
				0, 
				width, 
				height
			};

			appearanceStream[PdfNames.BBox] = new PdfCosArray(box);

			double[] matrix = PdfContentStreamUtility.GetRotationMatrix(box, rotation);

			appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

			appearanceStream.InternalStream = new PdfBlockStream();
			PdfTokenWriter.WriteText(appearanceStream.InternalStream, setGS);

			double wid = this.BorderWidth;

			// Index 0 emits no painting operator, 1 fills, 2 strokes and 3 fills and strokes; this
			// method only reaches 0 or 2.
			string[] drawCmd = { "", "f", "S", "B" }; //Path painting command

			int drawPos = 0;

			// A border is stroked only when it has both a color and a positive width. cPos is the
			// number of components GetComponents put into doubleBuffer.
			if ((this.BorderColor != null) && (wid > 0.0))
			{
				int cPos = this.BorderColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, cPos, true);
				drawPos = 2;
			}

			if (wid > 0.0)
			{
				PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { wid }); //Set the line width to the appropriate width
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");
			}

			// The rectangle is inset by half the line width so the stroke stays inside the BBox:
			// width 2 in a 100 x 40 box gives 1 1 98 38.
			PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { wid / 2.0, wid / 2.0, width - wid, height - wid }); // rect
			PdfTokenWriter.WriteText(appearanceStream.InternalStream, "re\n"); //append rectangle

			PdfTokenWriter.WriteText(appearanceStream.InternalStream, drawCmd[drawPos] + "\n"); //adds draw command
			
			// The stream is compressed only after all content is written, and the Filter entry is
			// set to match.
			appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
			
			appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = appearanceStream;

			// R and D refer to the same stream object.
			PdfCosStream textStream = FormatTextFile();
			appearanceDictionary[PdfNames.R] = textStream;
			appearanceDictionary[PdfNames.D] = textStream;
            
			ProcessActivity[PdfNames.AP] = appearanceDictionary;

			appearance = new PdfAnnotationAppearance(appearanceStream);
		}

		/// <summary>
		/// Builds the stream used for R and D, with the same BBox and matrix rules as
		/// BuildAppearance.
		/// </summary>
		internal PdfCosStream FormatTextFile()
		{
			PdfCosStream appearanceStream = new PdfCosStream();
			appearanceStream[PdfNames.Type] = PdfNames.XObject;
			appearanceStream[PdfNames.Subtype] = PdfNames.Form;
			appearanceStream[PdfNames.FormType] = new PdfCosNumber(1.0);

			PdfCosArray procs = new PdfCosArray();
			procs.Add(PdfNames.PDF);

			PdfCosDictionary resourceContainer = new PdfCosDictionary();
			resourceContainer[PdfNames.ProcSet] = procs;

			appearanceStream[PdfNames.Resources] = resourceContainer;

			PdfStandardRectangle rect = Rectangle;
			double width = rect.Width, height = rect.Height;

			int rotation = this.Rotation;

			if ((rotation == 90) || (rotation == -90) || (rotation == 270) || (rotation == -270))
			{
				width = rect.Height;
				height = rect.Width;
			}

			double[] box = 
			{
				0.0,
				0.0, 
				width, 
				height
			};

			appearanceStream[PdfNames.BBox] = new PdfCosArray(box);

			double[] matrix = PdfContentStreamUtility.GetRotationMatrix(box, rotation);

			appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

			appearanceStream.InternalStream = new PdfBlockStream();

			if (overlayAppearance != null)
			{
				PdfCosDictionary xObjectContainer = new PdfCosDictionary();
				resourceContainer[PdfNames.XObject] = xObjectContainer;
				xObjectContainer["/OverlayAppearance"] = overlayAppearance.ContentStreamContainer;

				// cm scales the overlay form to the box: a 50 x 50 form in a 100 x 20 box gives 2
				// 0 0 0.4 0 0.
				PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { width / overlayAppearance.Width, 0.0, 0.0, height / overlayAppearance.Height, 0.0, 0.0 }); // scale
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, " cm\n/OverlayAppearance Do");
			}
			else
			{
				// With zero width the rectangle covers the whole box, 0 0 width height.
				double wid = 0.0;

				string[] drawCmd = { "", "f", "S", "B" }; //Path painting command

				int drawPos = 0;
				// An interior color selects f (fill). Without one, drawPos stays 0 and the path is
				// left unpainted.
				if (this.OverlayInteriorColor != null)
				{
					int cPos = this.OverlayInteriorColor.GetComponents(doubleBuffer, 0);
					PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, cPos, false);
					drawPos++;
				}

				PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { wid / 2.0, wid / 2.0, width - wid, height - wid }); // rect
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, "re\n"); //append rectangle
				
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, drawCmd[drawPos] + "\n"); //adds draw command
			}

			appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
			
			appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

			return appearanceStream;
		}
	}
}
