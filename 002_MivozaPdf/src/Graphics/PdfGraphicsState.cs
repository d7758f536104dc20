/*
 * Tracks the graphics and text state a PDF content stream has reached, so drawing code writes only
 * the operators that change it. The default constructor sets starting values, and the copy
 * constructor builds a snapshot of another state. ApplyPen and ApplyBrush compare a pen or brush
 * with the cached stroke or fill values. They register color spaces and patterns with the
 * container to get resource names, write the operators that differ, then store the new values. The
 * cache must match what the stream has really set; if other code writes state operators without
 * updating these fields, later calls can skip operators that are needed.
 */
using System;
using System.IO;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfGraphicsState
	{
		/// <summary>
		/// Starting values are black in DeviceGray for stroke and fill, full alpha, width 1, flat
		/// caps, and miter joins with limit 10, with no dash pattern. fontSize, fontDictionaryID
		/// and fontDictionary are not assigned, so they stay 0 and null. ApplyPen writes only what
		/// differs from the cache, so a first pen of width 1 with flat caps and miter joins writes
		/// no width, cap or join operator.
		/// </summary>
		public PdfGraphicsState()
		{
			this.strokeColorSpace = new PdfGrayColorSpace();
            this.strokeColorSpaceID = "/DeviceGray";
            this.strokePatternColorID = ""; // empty stroke pattern means the stroke pattern is not set/initialized
			this.strokeColor = new double[] { 0.0 };
			this.fillColorSpace = new PdfGrayColorSpace();
			this.fillColorSpaceID = "/DeviceGray";
            this.fillPatternColorID = ""; // empty fill pattern means the fill pattern is not set/initialized
			this.fillColor = new double[] { 0.0 };
			this.strokeAlpha = 1.0;
			this.fillAlpha = 1.0;
			this.lineWidth = 1.0;
			this.lineCap = PdfLineCap.Flat;
			this.lineJoin = PdfLineJoin.Miter;
			this.dashPhase = 0.0;
			this.dashPattern = null;
			this.miterLimit = 10.0;
			this.CTM = new PdfMatrix();
			this.Tm = new PdfMatrix();
			this.Tlm = new PdfMatrix();
			this.characterSpacing = 0.0;
			this.wordSpacing = 0.0;
			this.horizontalScaling = 1.0;
			this.textLeading = 0.0;
			this.textRenderingMode = PdfTextRenderingMode.FillText;
			this.textRise = 0.0;
			this.clipDepth = 0;
			this.blendMode = PdfBlendMode.Normal;
			this.joinAddin = "";
			this.pathVisualObject = null;
		}

		/// <summary>
		/// The color and dash arrays are cloned, so editing their elements on the copy leaves the
		/// source unchanged. A null array in the source leaves the copied field null. The matrices
		/// go through the PdfMatrix copy constructor. Color spaces, the font dictionary and the
		/// path visual object are shared references.
		/// </summary>
		public PdfGraphicsState(PdfGraphicsState source)
		{
			this.strokeColorSpace = source.StrokeColorSpace;
			this.strokeColorSpaceID = source.StrokeColorSpaceID;
			this.strokePatternColorID = source.StrokePatternColorID;
			if(source.StrokeColor != null)
			{
				this.strokeColor = (double[])source.StrokeColor.Clone();
			}
			this.fillColorSpace = source.FillColorSpace;
			this.fillColorSpaceID = source.FillColorSpaceID;
			this.fillPatternColorID = source.FillPatternColorID;
			if(source.FillColor != null)
			{
				this.fillColor = (double[])source.FillColor.Clone();
			}
			this.strokeAlpha = source.StrokeAlpha;
			this.fillAlpha = source.FillAlpha;
			this.lineWidth = source.LineWidth;
			this.lineCap = source.LineCap;
			this.lineJoin = source.LineJoin;
			this.dashPhase = source.DashPhase;
			if(source.DashPattern != null)
			{
				this.dashPattern = (double[])source.DashPattern.Clone();
			}
			this.miterLimit = source.MiterLimit;
			this.CTM = new PdfMatrix(source.CTM);
			this.Tm = new PdfMatrix(source.Tm);
			this.Tlm = new PdfMatrix(source.Tlm);
			this.characterSpacing = source.CharacterSpacing;
			this.wordSpacing = source.WordSpacing;
			this.horizontalScaling = source.HorizontalScaling;
			this.textLeading = source.TextLeading;
			this.textRenderingMode = source.TextRenderingMode;
			this.textRise = source.TextRise;
			this.fontSize = source.FontSize;
			this.fontDictionaryID = source.FontDictionaryID;
			this.fontDictionary = source.FontDictionary;
			this.clipDepth = source.ClipDepth;
			this.blendMode = source.BlendMode;
			this.joinAddin = source.JoinAddin;
			this.pathVisualObject = source.pathVisualObject;
		} 

		internal PdfPathVisualObject PathVisualObject
		{ 
			set
			{
				this.pathVisualObject = value;
			}
			get
			{
				return this.pathVisualObject;
			}
		}

		internal string JoinAddin
		{ 
			set
			{
				this.joinAddin = value;
			}
			get
			{
				return this.joinAddin;
			}
		}
		
		/// <summary>
		/// Holds the components in the order of StrokeColorSpace. ApplyPen checks a pen's color
		/// against this array before it writes any color operator.
		/// </summary>
		public virtual double[] StrokeColor
		{
			get
			{
				return strokeColor;
			}
			set
			{
				strokeColor = value;
			}
		}

		public PdfColorSpace StrokeColorSpace
		{
			get
			{
				return strokeColorSpace;
			}
			set
			{
				strokeColorSpace = value;
			}
		}

        public string StrokePatternColorID
		{
			get
			{
				return strokePatternColorID;
			}
			set
			{
				strokePatternColorID = value;
			}
		}

        public string StrokeColorSpaceID
		{
			get
			{
				return strokeColorSpaceID;
			}
			set
			{
				strokeColorSpaceID = value;
			}
		}

		public virtual double[] FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				fillColor = value;
			}
		}

		public PdfColorSpace FillColorSpace
		{
			get
			{
				return fillColorSpace;
			}
			set
			{
				fillColorSpace = value;
			}
		}

        public string FillPatternColorID
		{
			get
			{
				return fillPatternColorID;
			}
			set
			{
				fillPatternColorID = value;
			}
		}

        public string FillColorSpaceID
		{
			get
			{
				return fillColorSpaceID;
			}
			set
			{
				fillColorSpaceID = value;
			}
		}

		public double LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				lineWidth = value;
			}
		}

		public double MiterLimit
		{
			get
			{
				return miterLimit;
			}
			set
			{
				miterLimit = value;
			}
		}

		public PdfLineCap LineCap
		{
			get
			{
				return lineCap;
			}
			set
			{
				lineCap = value;
			}
		}

		public PdfLineJoin LineJoin
		{
			get
			{
				return lineJoin;
			}
			set
			{
				lineJoin = value;
			}
		}

		public PdfBlendMode BlendMode
		{
			get
			{
				return blendMode;
			}
			set
			{
				blendMode = value;
			}
		}

		public double StrokeAlpha
		{
			get
			{
				return strokeAlpha;
			}
			set
			{
				strokeAlpha = value;
			}
		}

		public double FillAlpha
		{
			get
			{
				return fillAlpha;
			}
			set
			{
				fillAlpha = value;
			}
		}

		public double DashPhase
		{
			get
			{
				return dashPhase;
			}
			set
			{
				dashPhase = value;
			}
		}

		public double[] DashPattern
		{
			get
			{
				return dashPattern;
			}
			set
			{
				dashPattern = value;
			}
		}

		public PdfMatrix CTM
		{
			get
			{
				return ctm;
			}
			set
			{
				ctm = value;
			}
		}

        public PdfCosDictionary FontDictionary
		{
			get
			{
				return fontDictionary;
			}
			set
			{
				fontDictionary = value;
			}
		}

		public double FontSize
		{
			get
			{
				return fontSize;
			}
			set
			{
				fontSize = value;
			}
		}

        public string FontDictionaryID
		{
			get
			{
				return fontDictionaryID;
			}
			set
			{
				fontDictionaryID = value;
			}
		}

		public PdfMatrix Tm
		{
			get
			{
				return tm;
			}
			set
			{
				tm = value;
			}
		}

		public PdfMatrix Tlm
		{
			get
			{
				return tlm;
			}
			set
			{
				tlm = value;
			}
		}

		public double CharacterSpacing
		{
			get
			{
				return characterSpacing;
			}
			set
			{
				characterSpacing = value;
			}
		}

		public double WordSpacing
		{
			get
			{
				return wordSpacing;
			}
			set
			{
				wordSpacing = value;
			}
		}

		public double HorizontalScaling
		{
			get
			{
				return horizontalScaling;
			}
			set
			{
				horizontalScaling = value;
			}
		}

		public double TextLeading
		{
			get
			{
				return textLeading;
			}
			set
			{
				textLeading = value;
			}
		}

		public PdfTextRenderingMode TextRenderingMode
		{
			get
			{
				return textRenderingMode;
			}
			set
			{
				textRenderingMode = value;
			}
		}

		public double TextRise
		{
			get
			{
				return textRise;
			}
			set
			{
				textRise = value;
			}
		}

		public int ClipDepth
		{
			get
			{
				return clipDepth;
			}
			set
			{
				clipDepth = value;
			}
		}

		/// <summary>
		/// Brings the stroke state in line with the pen. Color, width, cap, join and dash are each
		/// compared with the cached value and written only when they differ, in that order. A null
		/// pen writes nothing, while a pen with a null color still has its line settings applied.
		/// Example: with cached width 1, a pen of width 2 writes SetLineWidth(2) and caches 2, so a
		/// second pen of width 2 writes nothing.
		/// </summary>
		internal void ApplyPen(Stream stream, PdfPen pen, PdfContentStreamContainer container)
		{
			if(pen == null)
			{
				return;
			}

			//emit pen color
			if(pen.Color != null)
			{
                string colorSpaceID = "";
                string patternID  = null;
                double[] patternPaintColor = null;

                // A pattern color needs two names: a color-space name for the stroke color space
                // operator and a pattern resource name for the color operator.
                if (pen.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					var pattern = (pen.Color.ColorSpace as PdfPatternColorSpace).Pattern;
					// An uncolored tiling pattern takes its paint color from the pen, which is
					// read as a PdfPatternPen; an ArgumentException is thrown when that color is
					// null. The paint color's space is registered, and its name is written into
					// element 1 of the pattern color space's array. That color space then refers
					// to the underlying space by resource name.
					if(pattern is PdfUncoloredTilingPattern)
					{
						var patternPen = pen as PdfPatternPen;
						if(patternPen.UncoloredPatternPaintColor == null)
						{
							throw new ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");
						}
						patternPaintColor = patternPen.UncoloredPatternPaintColor.Components;
						string paintColorSpaceID = container.RegisterColorSpace(patternPen.UncoloredPatternPaintColor.ColorSpace);
						colorSpaceID = container.RegisterColorSpace(pen.Color.ColorSpace);

						PdfPatternColorSpace patternColorSpace = pen.Color.ColorSpace as PdfPatternColorSpace;
						patternColorSpace.CosArray[1] = new PdfCosName(paintColorSpaceID);
					}
					else
					{
						// A colored pattern uses the plain /Pattern color space name.
						colorSpaceID = "/Pattern";
					}
					
					patternID = container.RegisterPattern(pattern);
				}
				else
				{
					colorSpaceID = container.RegisterColorSpace(pen.Color.ColorSpace);
				}

                
				// The color space operator is written only when the space itself differs, and it
				// goes before the color operator. The color operands are read in the current color
				// space.
				if(pen.Color.HasComponents(this.strokeColor) == false)
				{
					if(pen.Color.ColorSpace.Equals(this.strokeColorSpace) == false)
					{
						//set color space
						PdfContentStreamUtility.SetStrokeColorSpace(stream, colorSpaceID);
					}
					// The pen's values are cached first, so the color call below and later
					// comparisons both use them.
					this.strokeColor = pen.Color.Components;
					this.strokeColorSpace = pen.Color.ColorSpace;
                    // A non-pattern color writes its components. A pattern color writes the
                    // pattern name, plus the paint components only for an uncolored pattern.
                    if (patternID == null)
					{
                        PdfContentStreamUtility.SetStrokeColor(stream, this.strokeColorSpace, this.strokeColor, 0, this.strokeColor.Length);
					}
					else
                    {
                        if (patternPaintColor == null)
                        {
                            PdfContentStreamUtility.SetStrokeColorN(stream, this.strokeColorSpace, patternID, null, 0, 0);
                        }
                        else
                        {
                            PdfContentStreamUtility.SetStrokeColorN(stream, this.strokeColorSpace, patternID, patternPaintColor, 0, patternPaintColor.Length);
                        }
                    }
				}
			}

			//emit pen width
			if(pen.Width != this.lineWidth)
			{
				this.lineWidth = pen.Width;
				PdfContentStreamUtility.SetLineWidth(stream, this.lineWidth);
			}

			//emit line cap
			if(pen.LineCap != this.lineCap)
			{
				this.lineCap = pen.LineCap;
				PdfContentStreamUtility.SetLineCap(stream, (int)this.lineCap);
			}

			//emit line join
			if(pen.LineJoin != this.lineJoin)
			{
				this.lineJoin = pen.LineJoin;
				PdfContentStreamUtility.SetLineJoin(stream, (int)this.lineJoin);
			}

			//emit dash pattern
            if (pen.DashOffset != this.dashPhase || pen.DashPattern != this.dashPattern)
			{
				this.dashPhase = pen.DashOffset;
				this.dashPattern = pen.DashPattern != null ? (double[])pen.DashPattern.Clone() : null;
				PdfContentStreamUtility.SetDashPattern(stream, this.dashPattern, this.dashPhase);
			}
		}

		/// <summary>
		/// This is the fill counterpart of ApplyPen, with the same pattern handling, but it writes
		/// only the fill color space and fill color. A null brush or a null brush color writes
		/// nothing. For an uncolored tiling pattern the brush is read as a PdfPatternBrush, and
		/// ArgumentException is thrown if its UncoloredPatternPaintColor is null.
		/// </summary>
		internal void ApplyBrush(Stream stream, PdfBrush brush, PdfContentStreamContainer container)
		{
			if(brush == null || brush.Color == null)
			{
				return;
			}

			//emit brush color

            string colorSpaceID = "";
            string patternID = null;
            double[] patternPaintColor = null;

			if(brush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
			{
				var pattern = (brush.Color.ColorSpace as PdfPatternColorSpace).Pattern;
                if (pattern is PdfUncoloredTilingPattern)
                {
                    var patternBrush = brush as PdfPatternBrush;
                    if (patternBrush.UncoloredPatternPaintColor == null)
                    {
                        throw new ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");
                    }
                    patternPaintColor = patternBrush.UncoloredPatternPaintColor.Components;
                    string paintColorSpaceID = container.RegisterColorSpace(patternBrush.UncoloredPatternPaintColor.ColorSpace);
                    colorSpaceID = container.RegisterColorSpace(brush.Color.ColorSpace);

                    PdfPatternColorSpace patternColorSpace = brush.Color.ColorSpace as PdfPatternColorSpace;
                    patternColorSpace.CosArray[1] = new PdfCosName(paintColorSpaceID);
                }
                else
                {
                    colorSpaceID = "/Pattern";
                }

                patternID = container.RegisterPattern(pattern);			
			}
			else
			{
                colorSpaceID = container.RegisterColorSpace(brush.Color.ColorSpace);
			}

			// Example: the cached fill is DeviceGray {0.0} and a brush in another color space has
			// components {1, 0, 0}. The fill color space is written, then the three components,
			// and both become the cached fill.
			if(brush.Color.HasComponents(fillColor) == false)
			{
				if(brush.Color.ColorSpace.Equals(this.fillColorSpace) == false)
				{
					//set color space
                    PdfContentStreamUtility.SetFillColorSpace(stream, colorSpaceID);
				}
				this.fillColor = brush.Color.Components;
				this.fillColorSpace = brush.Color.ColorSpace;
                if (patternID == null)
				{
					PdfContentStreamUtility.SetFillColor(stream, this.fillColorSpace, this.fillColor, 0, this.fillColor.Length);
				}
				else
                {
                    if (patternPaintColor == null)
                    {
                        PdfContentStreamUtility.SetFillColorN(stream, this.fillColorSpace, patternID, null, 0, 0);
                    }
                    else
                    {
                        PdfContentStreamUtility.SetFillColorN(stream, this.fillColorSpace, patternID, patternPaintColor, 0, patternPaintColor.Length);
                    }
                }
			}
		}

		/// <summary>
		/// Returns the /BaseFont name without the prefix that ends in '+', or failing that without
		/// a leading '/'. Example: '/ABCDEF+Sans' gives 'Sans', because everything through the plus
		/// is cut, slash included; '/Sans' gives 'Sans'. Without a font dictionary the result is
		/// empty.
		/// </summary>
		internal string GetFontName()
		{
			string fontName = "";
			if(fontDictionary != null)
			{
				fontName = fontDictionary.GetString("/BaseFont", "");
				int plusIndex = fontName.IndexOf("+");
				if(plusIndex >= 0)
				{
					fontName = fontName.Substring(plusIndex + 1);
				}
				else if(fontName.StartsWith("/"))
				{
					fontName = fontName.Substring(1);
				}
			}

			return fontName;
		}  

		PdfPathVisualObject pathVisualObject;
		string joinAddin;
        /// <summary>
        /// This is the stroke state last written to the stream. ApplyPen updates the components and
        /// the color space together.
        /// </summary>
        double[] strokeColor;
		PdfColorSpace strokeColorSpace;
        string strokePatternColorID;
        string strokeColorSpaceID;
        /// <summary>
        /// This is the fill state last written to the stream. ApplyBrush updates the components and
        /// the color space together.
        /// </summary>
        double[] fillColor;
		PdfColorSpace fillColorSpace;
        string fillPatternColorID;
        string fillColorSpaceID;
        double lineWidth;
        double miterLimit;
        PdfLineCap lineCap;
        PdfLineJoin lineJoin;
        PdfBlendMode blendMode;
        double strokeAlpha;
        double fillAlpha;
        double dashPhase;
        double[] dashPattern;
		/// <summary>
		/// The setters store the matrix reference as given. Only the copy constructor builds
		/// separate matrices.
		/// </summary>
		PdfMatrix ctm;
        PdfCosDictionary fontDictionary;
        double fontSize;
        string fontDictionaryID;
		PdfMatrix tm;
		PdfMatrix tlm;
        double characterSpacing;
        double wordSpacing;
        double horizontalScaling;
        double textLeading;
		PdfTextRenderingMode textRenderingMode;
        double textRise;
		int clipDepth;
	}
}
