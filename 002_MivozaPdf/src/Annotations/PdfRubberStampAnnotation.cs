/*
 * Gives a stamp annotation its properties and builds its appearance stream from them. The stamp
 * name, opacity, color and rectangle are stored in the annotation dictionary reached through
 * ProcessActivity. The setters write there first and then call BuildAppearance, which reads those
 * values back. BuildAppearance draws the upper-cased name into a small text form and wraps that
 * form in an outer form sized to the rectangle, with optional opacity state, a stroked path and
 * the scaled text. Name and opacity changes rebuild only for the standard names in
 * PdfRubberStampAnnotationName, while color and rectangle changes always rebuild.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Annotations
{

	public class PdfRubberStampAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// New stamps start with the name Draft, a 1 by 1 rectangle and the color array 1,0,0,
		/// which the Color getter reads back as RGB 255,0,0.
		/// </summary>
		public PdfRubberStampAnnotation() : base()
		{
			this.ProcessActivity[PdfNames.Subtype] = PdfNames.Stamp;
			this.ProcessActivity[PdfNames.Name] = PdfNames.Draft;
			this.ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			this.ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			this.annotationType = PdfAnnotationType.RubberStamp;
		}

		/// <summary>
		/// Wraps a loaded dictionary as is, so its stored name, color and appearance stay until a
		/// setter rebuilds.
		/// </summary>
		internal PdfRubberStampAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
		{
			this.annotationType = PdfAnnotationType.RubberStamp;
		}

		internal override void BuildAppearance()
		{
			// A null name falls back to a single space, so the width measurement and drawing below
			// always get a string. The text is upper-cased, so a Draft stamp shows DRAFT.
			string stampText = (this.StampName ?? " ").ToUpper();

			PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);

			// The text form is exactly as wide as the text in 10-point Helvetica Bold and as high
			// as the font size, so the half-width and half-height point below is its middle.
			PdfFormXObject formXObject = new PdfFormXObject(font.GetTextWidth(stampText), font.Size);

			PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions();
			stringAppearanceOptions.Font = font;
			stringAppearanceOptions.Brush = new PdfBrush(this.Color);

			PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
			stringLayoutOptions.X = formXObject.Width * 0.5;
			stringLayoutOptions.Y = formXObject.Height * 0.5;
			stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
			stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;
			formXObject.Graphics.DrawString(stampText, stringAppearanceOptions, stringLayoutOptions);

			// Finishes the text form's content before it is referenced as /StampText below.
			formXObject.Graphics.CompressAndClose();

			PdfCosStream form = new PdfCosStream();
			form[PdfNames.Type] = PdfNames.XObject;
			form[PdfNames.Subtype] = PdfNames.Form;
			form[PdfNames.FormType] = new PdfCosNumber(1);


			PdfCosDictionary cosXObjectDictionary = new PdfCosDictionary();
			// DrawSymbol refers to the text form by this resource name, so the two strings must
			// match.
			cosXObjectDictionary["/StampText"] = formXObject.ContentStreamContainer;

			PdfCosArray cosProcSetArray = new PdfCosArray();
			cosProcSetArray.Add(PdfNames.PDF);

			PdfCosDictionary cosResources = new PdfCosDictionary();
			cosResources[PdfNames.ProcSet] = cosProcSetArray;
			cosResources[PdfNames.XObject] = cosXObjectDictionary;

			string opacityCommand = string.Empty;

			// Only opacity from 0 up to but not including 1 adds a graphics state. A value of 1,
			// or any value outside that range, writes no gs command. For 0.5, both CA and ca
			// become 0.5.
			if (this.Opacity < 1 && this.Opacity >= 0)
			{
				PdfCosDictionaryContainer cosExtGStateContainer = new PdfCosDictionaryContainer();
				cosExtGStateContainer[PdfNames.Type] = PdfNames.ExtGState;
				cosExtGStateContainer[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				cosExtGStateContainer[PdfNames.ca] = new PdfCosNumber(this.Opacity);

				PdfCosDictionary cosExtGStateDictionary = new PdfCosDictionary();
				cosExtGStateDictionary["/Opacity"] = cosExtGStateContainer;

				cosResources[PdfNames.ExtGState] = cosExtGStateDictionary;

				opacityCommand = "/Opacity gs\r\n";
			}

			form[PdfNames.Resources] = cosResources;
			form.InternalStream = new PdfBlockStream();
			// The gs command, if any, is written first so it applies to everything drawn after it
			// in this stream.
			PdfTokenWriter.WriteText(form.InternalStream, opacityCommand);

			// calculate attributes for box array
			double[] bookmarkList = this.Rectangle.ConvertToDoubleArray();
			// The box keeps only the rectangle's size. A rectangle from 100,200 to 250,240 gives
			// 0,0,150,40, and Abs keeps the size positive if the corners are reversed.
			double[] boxArray = new double[] { 0, 0, System.Math.Abs(bookmarkList[2] - bookmarkList[0]), System.Math.Abs(bookmarkList[3] - bookmarkList[1]) };


			// Only quarter turns swap the sides: with rotation 90 the box above becomes
			// 0,0,40,150, while 180 or any other angle leaves it as is.
			if (this.Rotation == 90 || this.Rotation == -90 || this.Rotation == 270 || this.Rotation == -270)
			{
				// swap width and height
				double width = boxArray[2];
				boxArray[2] = boxArray[3];
				boxArray[3] = width;
			}

			form[PdfNames.BBox] = new PdfCosArray(boxArray);

			// The matrix is computed from the already swapped box.
			double[] matrixArray = PdfContentStreamUtility.GetRotationMatrix(boxArray, this.Rotation);
			form[PdfNames.Matrix] = new PdfCosArray(matrixArray);

			// draw stamp frame and text, then compress content
			if (this.Color != null)
			{
				// GetComponents fills the shared doubleBuffer and returns how many values it
				// wrote. Only that many are passed to the stroke and fill color calls.
				int colorValueCount = this.Color.GetComponents(this.doubleBuffer, 0);

				PdfContentStreamUtility.SetStrokeColorSpace(form.InternalStream, this.Color.ColorSpace.ResourceName);
				PdfContentStreamUtility.SetStrokeColor(form.InternalStream, this.Color.ColorSpace, this.doubleBuffer, 0, colorValueCount);
				PdfContentStreamUtility.SetFillColorSpace(form.InternalStream, this.Color.ColorSpace.ResourceName);

				PdfContentStreamUtility.SetFillColor(form.InternalStream, this.Color.ColorSpace, this.doubleBuffer, 0, colorValueCount);
				PdfContentStreamUtility.SetLineWidth(form.InternalStream, 1);

				PdfContentStreamUtility.CopyEmulator(form.InternalStream, 1, 1, boxArray[2] - 2, boxArray[3] - 2, 5, 5, 0);
				PdfContentStreamUtility.StrokePath(form.InternalStream);

				// This matrix is concatenated after the stroke, so it affects only the text form
				// drawing that follows.
				PdfContentStreamUtility.ConcatMatrix(form.InternalStream, 1, 0, 0, -1, 0, 10);
				// The last ratios compare the box with the text form: a 150 by 40 box and a 50 by
				// 10 text form give (150-8)/50 = 2.84 and 40/10 = 4.
				PdfContentStreamUtility.DrawSymbol(form.InternalStream, "/StampText", 4, 0, formXObject.Width, formXObject.Height, 0, ((boxArray[2] - 8) / formXObject.Width), boxArray[3] / formXObject.Height, 1, 1);


				// Compression and the Filter entry are set together and only in this branch. With
				// no color, the stream stays uncompressed and carries no Filter.
				form.InternalStream = StreamFilters.FlateEncode(form.InternalStream);
				form[PdfNames.Filter] = PdfNames.FlateDecode;
			}

			PdfCosDictionary cosAppearanceDictionary = new PdfCosDictionary();
			cosAppearanceDictionary[PdfNames.N] = form;

			// The outer form is placed in a new dictionary under PdfNames.AP and is also kept in
			// the appearance field.
			this.ProcessActivity[PdfNames.AP] = cosAppearanceDictionary;

			// set appearance property
			this.appearance = new PdfAnnotationAppearance(form);
		}

		public string StampName
		{
			get
			{
				// A missing name defaults to "/", so stripping the leading slash leaves an empty
				// string to unescape.
				string name = this.ProcessActivity.GetString("/Name", "/").Substring(1);
				return PdfByteUtility.UnescapeName(name);
			}
			set
			{
				// Null or empty is rejected. Setting the current name again changes nothing and
				// does not rebuild.
				if (value == null || value == string.Empty)
				{
					throw new ArgumentNullException("StampName cannot be null or empty.");
				}
				else if (value != this.StampName)
				{
					// Only the fourteen standard names regenerate the appearance; any other name
					// is stored after passing through PdfByteUtility.EscapeName, and the
					// existing appearance is kept.
					if (PdfRubberStampAnnotationName.RebuildQueue(value))
					{
						this.ProcessActivity[PdfNames.Name] = PdfNames.GetMatchingName("/" + value);
						this.BuildAppearance();
					}
					else
					{
						this.ProcessActivity[PdfNames.Name] = PdfNames.GetMatchingName("/" + PdfByteUtility.EscapeName(value));
					}
				}
			}
		}

		public override double Opacity
		{
			get
			{
				return base.Opacity;
			}
			set
			{
				// Equal values return early. Otherwise the base value is stored before
				// BuildAppearance reads it back.
				if (this.Opacity != value)
				{
					base.Opacity = value;
					if (PdfRubberStampAnnotationName.RebuildQueue(this.StampName))
					{
						this.BuildAppearance();
					}
				}
			}
		}

		public PdfColor Color
		{
			get
			{
				PdfColor color = null;
				PdfCosArray colorArray = this.ProcessActivity[PdfNames.C] as PdfCosArray;
				if (colorArray != null)
				{
					double[] c = colorArray.ToDoubleArray();
					switch (c.Length)
					{
						case 1:
							color = new PdfGrayColor(c[0]);
							break;
						case 3:
							// Each RGB component is scaled to 0 to 255 and rounded, so 0.5 gives
							// 255*0.5+0.5 = 128. Arrays of any other length, including empty ones,
							// yield null.
							color = new PdfRgbColor((byte)(255 * c[0] + 0.5), (byte)(255 * c[1] + 0.5), (byte)(255 * c[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(c[0], c[1], c[2], c[3]);
							break;
					}
				}
				return color;
			}
			set
			{
				// Only gray, RGB and CMYK pass this check. Null is allowed and removes the color
				// array, after which BuildAppearance skips the colored drawing.
				if (value != null && value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
				{
					throw new ArgumentOutOfRangeException("Color", "Color must be Gray, RGB or CMYK.");
				}

				if (value != null)
				{
					double[] c = value.Components;
					this.ProcessActivity[PdfNames.C] = new PdfCosArray(c);
				}
				else
				{
					this.ProcessActivity[PdfNames.C] = null;
				}
				// Rebuilds on every assignment, even when the color is unchanged.
				this.BuildAppearance();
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
				// The rectangle must be stored before rebuilding, because BuildAppearance reads the
				// box size from it.
				base.Rectangle = value;
				this.BuildAppearance();
			}
		}
	}
}
