using System;
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Components are stored as bytes 0..255 and default to 0, so a color built with the
    /// parameterless constructor is black in a new device RGB color space.
    /// </summary>
    public class PdfRgbColor : PdfColor
    {
		#region fields
		byte r, g, b;
		#endregion

		/// <summary>
		/// Initializes a new instance of the PdfRgbColor class.      
		/// </summary>
		public PdfRgbColor() : base(new PdfRgbColorSpace())
		{
		}

		/// <summary>      
		/// Initializes a new instance of the PdfRgbColor class.  
		/// </summary>  
		/// <param name="r">The red value of the pdf rgb color.</param> 
		/// <param name="g">The green value of the pdf rgb color.</param>  
		/// <param name="b">The blue value of the pdf rgb color.</param>
		public PdfRgbColor(byte r, byte g, byte b) : this()
		{
			this.r = r;
			this.g = g;
			this.b = b;
		}

		/// <summary>
		/// Gets or sets a red component of the rgb color .
		/// </summary>
		public byte R
		{
			get { return r; }
			set { r = value; }
		}

		/// <summary>
		/// Gets or sets a green component of the rgb color .
		/// </summary>
		public byte G
		{
			get { return g; }
			set { g = value; }
		}

		/// <summary>
		/// Gets or sets a blue component of the rgb color .
		/// </summary>
		public byte B
		{
			get { return b; }
			set { b = value; }
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object. 
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			PdfRgbColor rgbColor = obj as PdfRgbColor;
			if (rgbColor == null)
			{
				return false;
			}
			// Equality compares only the three components, so two colors with equal R, G and B are
			// equal even when created separately.
			return rgbColor.R == this.r && rgbColor.G == this.g && rgbColor.B == this.b;
		}

		///<summary>
		///Serves as a hash function for a particular type.
		///</summary>
		///<returns>
		///A hash code for the current Object.
		///</returns>
		public override int GetHashCode()
		{
			// Packs the components into 24 bits, for example (240, 248, 255) gives 0xF0F8FF =
			// 15792383. The sum is at most 0xFFFFFF, so it cannot overflow and distinct colors get
			// distinct hashes.
			return ((r << 16) + (g << 8) + b).GetHashCode();
		}

		///<summary>
		///Creates a new Object that is a copy of the current instance.
		///</summary>
		///<returns>
		///A new Object that is a copy of this instance.
		///</returns>
		public override PdfColor Copy()
		{
			// The copy has its own fields, so changing R, G or B on it leaves this instance
			// unchanged.
			PdfRgbColor pdfColor = new PdfRgbColor(r, g, b);
			return pdfColor;
		}

		/// <summary>
		/// Gets the representation of the current color in the RGB color space. 
		/// </summary>
		/// <returns>The representation of the current color in the RGB color space.</returns>
		public override PdfRgbColor ToRgbColor()
		{
			// Returns this same instance rather than a copy, so setting R, G or B on the result
			// changes this color too.
			return this;
		}

		/// <summary>
		/// Writes three components scaled to 0..1 starting at resultOffset, for example 128 becomes
		/// 128 / 255 ≈ 0.502. The array needs three free slots from the offset, and the return
		/// value is the number of slots written.
		/// </summary>
		internal override int GetComponents(double[] result, int resultOffset)
		{
			result[resultOffset] = (double)r / 255;
			result[resultOffset + 1] = (double)g / 255;
			result[resultOffset + 2] = (double)b / 255;
			return 3;
		}

		/// <summary>
		/// RGB color with (Red = 240, Green = 248, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor AliceBlue
		{
			// Each named color getter builds a new instance, so changing a returned color never
			// affects later calls.
			get { return new PdfRgbColor(240, 248, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 250, Green = 235, Blue = 215) values.
		/// </summary>
		public static PdfRgbColor AntiqueWhite
		{
			get { return new PdfRgbColor(250, 235, 215); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 255, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor Aqua
		{
			get { return new PdfRgbColor(0, 255, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 127, Green = 255, Blue = 212) values.
		/// </summary>
		public static PdfRgbColor Aquamarine
		{
			get { return new PdfRgbColor(127, 255, 212); }
		}

		/// <summary>
		/// RGB color with (Red = 240, Green = 255, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor Azure
		{
			get { return new PdfRgbColor(240, 255, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 245, Green = 245, Blue = 220) values.
		/// </summary>
		public static PdfRgbColor Beige
		{
			get { return new PdfRgbColor(245, 245, 220); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 228, Blue = 196) values.
		/// </summary>
		public static PdfRgbColor Bisque
		{
			get { return new PdfRgbColor(255, 228, 196); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 0, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Black
		{
			get { return new PdfRgbColor(0, 0, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 235, Blue = 205) values.
		/// </summary>
		public static PdfRgbColor BlanchedAlmond
		{
			get { return new PdfRgbColor(255, 235, 205); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 0, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor Blue
		{
			get { return new PdfRgbColor(0, 0, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 138, Green = 43, Blue = 226) values.
		/// </summary>
		public static PdfRgbColor BlueViolet
		{
			get { return new PdfRgbColor(138, 43, 226); }
		}

		/// <summary>
		/// RGB color with (Red = 165, Green = 42, Blue = 42) values.
		/// </summary>
		public static PdfRgbColor Brown
		{
			get { return new PdfRgbColor(165, 42, 42); }
		}

		/// <summary>
		/// RGB color with (Red = 222, Green = 184, Blue = 135) values.
		/// </summary>
		public static PdfRgbColor BurlyWood
		{
			get { return new PdfRgbColor(222, 184, 135); }
		}

		/// <summary>
		/// RGB color with (Red = 95, Green = 158, Blue = 160) values.
		/// </summary>
		public static PdfRgbColor CadetBlue
		{
			get { return new PdfRgbColor(95, 158, 160); }
		}

		/// <summary>
		/// RGB color with (Red = 127, Green = 255, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Chartreuse
		{
			get { return new PdfRgbColor(127, 255, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 210, Green = 105, Blue = 30) values.
		/// </summary>
		public static PdfRgbColor Chocolate
		{
			get { return new PdfRgbColor(210, 105, 30); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 127, Blue = 80) values.
		/// </summary>
		public static PdfRgbColor Coral
		{
			get { return new PdfRgbColor(255, 127, 80); }
		}

		/// <summary>
		/// RGB color with (Red = 100, Green = 149, Blue = 237) values.
		/// </summary>
		public static PdfRgbColor CornflowerBlue
		{
			get { return new PdfRgbColor(100, 149, 237); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 248, Blue = 220) values.
		/// </summary>
		public static PdfRgbColor Cornsilk
		{
			get { return new PdfRgbColor(255, 248, 220); }
		}

		/// <summary>
		/// RGB color with (Red = 220, Green = 20, Blue = 60) values.
		/// </summary>
		public static PdfRgbColor Crimson
		{
			get { return new PdfRgbColor(220, 20, 60); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 255, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor Cyan
		{
			// Same components as Aqua, so Equals treats Cyan and Aqua as the same color.
			get { return new PdfRgbColor(0, 255, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 0, Blue = 139) values.
		/// </summary>
		public static PdfRgbColor DarkBlue
		{
			get { return new PdfRgbColor(0, 0, 139); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 139, Blue = 139) values.
		/// </summary>
		public static PdfRgbColor DarkCyan
		{
			get { return new PdfRgbColor(0, 139, 139); }
		}

		/// <summary>
		/// RGB color with (Red = 184, Green = 134, Blue = 11) values.
		/// </summary>
		public static PdfRgbColor DarkGoldenrod
		{
			get { return new PdfRgbColor(184, 134, 11); }
		}

		/// <summary>
		/// RGB color with (Red = 169, Green = 169, Blue = 169) values.
		/// </summary>
		public static PdfRgbColor DarkGray
		{
			get { return new PdfRgbColor(169, 169, 169); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 100, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor DarkGreen
		{
			get { return new PdfRgbColor(0, 100, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 189, Green = 183, Blue = 107) values.
		/// </summary>
		public static PdfRgbColor DarkKhaki
		{
			get { return new PdfRgbColor(189, 183, 107); }
		}

		/// <summary>
		/// RGB color with (Red = 139, Green = 0, Blue = 139) values.
		/// </summary>
		public static PdfRgbColor DarkMagenta
		{
			get { return new PdfRgbColor(139, 0, 139); }
		}

		/// <summary>
		/// RGB color with (Red = 85, Green = 107, Blue = 47) values.
		/// </summary>
		public static PdfRgbColor DarkOliveGreen
		{
			get { return new PdfRgbColor(85, 107, 47); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 140, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor DarkOrange
		{
			get { return new PdfRgbColor(255, 140, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 153, Green = 50, Blue = 204) values.
		/// </summary>
		public static PdfRgbColor DarkOrchid
		{
			get { return new PdfRgbColor(153, 50, 204); }
		}

		/// <summary>
		/// RGB color with (Red = 139, Green = 0, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor DarkRed
		{
			get { return new PdfRgbColor(139, 0, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 233, Green = 150, Blue = 122) values.
		/// </summary>
		public static PdfRgbColor DarkSalmon
		{
			get { return new PdfRgbColor(233, 150, 122); }
		}

		/// <summary>
		/// RGB color with (Red = 143, Green = 188, Blue = 139) values.
		/// </summary>
		public static PdfRgbColor DarkSeaGreen
		{
			get { return new PdfRgbColor(143, 188, 139); }
		}

		/// <summary>
		/// RGB color with (Red = 72, Green = 61, Blue = 139) values.
		/// </summary>
		public static PdfRgbColor DarkSlateBlue
		{
			get { return new PdfRgbColor(72, 61, 139); }
		}

		/// <summary>
		/// RGB color with (Red = 47, Green = 79, Blue = 79) values.
		/// </summary>
		public static PdfRgbColor DarkSlateGray
		{
			get { return new PdfRgbColor(47, 79, 79); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 206, Blue = 209) values.
		/// </summary>
		public static PdfRgbColor DarkTurquoise
		{
			get { return new PdfRgbColor(0, 206, 209); }
		}

		/// <summary>
		/// RGB color with (Red = 148, Green = 0, Blue = 211) values.
		/// </summary>
		public static PdfRgbColor DarkViolet
		{
			get { return new PdfRgbColor(148, 0, 211); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 20, Blue = 147) values.
		/// </summary>
		public static PdfRgbColor DeepPink
		{
			get { return new PdfRgbColor(255, 20, 147); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 191, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor DeepSkyBlue
		{
			get { return new PdfRgbColor(0, 191, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 105, Green = 105, Blue = 105) values.
		/// </summary>
		public static PdfRgbColor DimGray
		{
			get { return new PdfRgbColor(105, 105, 105); }
		}

		/// <summary>
		/// RGB color with (Red = 30, Green = 144, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor DodgerBlue
		{
			get { return new PdfRgbColor(30, 144, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 178, Green = 34, Blue = 34) values.
		/// </summary>
		public static PdfRgbColor Firebrick
		{
			get { return new PdfRgbColor(178, 34, 34); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 250, Blue = 240) values.
		/// </summary>
		public static PdfRgbColor FloralWhite
		{
			get { return new PdfRgbColor(255, 250, 240); }
		}

		/// <summary>
		/// RGB color with (Red = 34, Green = 139, Blue = 34) values.
		/// </summary>
		public static PdfRgbColor ForestGreen
		{
			get { return new PdfRgbColor(34, 139, 34); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 0, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor Fuchsia
		{
			get { return new PdfRgbColor(255, 0, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 220, Green = 220, Blue = 220) values.
		/// </summary>
		public static PdfRgbColor Gainsboro
		{
			get { return new PdfRgbColor(220, 220, 220); }
		}

		/// <summary>
		/// RGB color with (Red = 248, Green = 248, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor GhostWhite
		{
			get { return new PdfRgbColor(248, 248, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 215, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Gold
		{
			get { return new PdfRgbColor(255, 215, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 218, Green = 165, Blue = 32) values.
		/// </summary>
		public static PdfRgbColor Goldenrod
		{
			get { return new PdfRgbColor(218, 165, 32); }
		}

		/// <summary>
		/// RGB color with (Red = 128, Green = 128, Blue = 128) values.
		/// </summary>
		public static PdfRgbColor Gray
		{
			get { return new PdfRgbColor(128, 128, 128); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 128, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Green
		{
			get { return new PdfRgbColor(0, 128, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 173, Green = 255, Blue = 47) values.
		/// </summary>
		public static PdfRgbColor GreenYellow
		{
			get { return new PdfRgbColor(173, 255, 47); }
		}

		/// <summary>
		/// RGB color with (Red = 240, Green = 255, Blue = 240) values.
		/// </summary>
		public static PdfRgbColor Honeydew
		{
			get { return new PdfRgbColor(240, 255, 240); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 105, Blue = 180) values.
		/// </summary>
		public static PdfRgbColor HotPink
		{
			get { return new PdfRgbColor(255, 105, 180); }
		}

		/// <summary>
		/// RGB color with (Red = 205, Green = 92, Blue = 92) values.
		/// </summary>
		public static PdfRgbColor IndianRed
		{
			get { return new PdfRgbColor(205, 92, 92); }
		}

		/// <summary>
		/// RGB color with (Red = 75, Green = 0, Blue = 130) values.
		/// </summary>
		public static PdfRgbColor Indigo
		{
			get { return new PdfRgbColor(75, 0, 130); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 255, Blue = 240) values.
		/// </summary>
		public static PdfRgbColor Ivory
		{
			get { return new PdfRgbColor(255, 255, 240); }
		}

		/// <summary>
		/// RGB color with (Red = 240, Green = 230, Blue = 140) values.
		/// </summary>
		public static PdfRgbColor Khaki
		{
			get { return new PdfRgbColor(240, 230, 140); }
		}

		/// <summary>
		/// RGB color with (Red = 230, Green = 230, Blue = 250) values.
		/// </summary>
		public static PdfRgbColor Lavender
		{
			get { return new PdfRgbColor(230, 230, 250); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 240, Blue = 245) values.
		/// </summary>
		public static PdfRgbColor LavenderBlush
		{
			get { return new PdfRgbColor(255, 240, 245); }
		}

		/// <summary>
		/// RGB color with (Red = 124, Green = 252, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor LawnGreen
		{
			get { return new PdfRgbColor(124, 252, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 250, Blue = 205) values.
		/// </summary>
		public static PdfRgbColor LemonChiffon
		{
			get { return new PdfRgbColor(255, 250, 205); }
		}

		/// <summary>
		/// RGB color with (Red = 173, Green = 216, Blue = 230) values.
		/// </summary>
		public static PdfRgbColor LightBlue
		{
			get { return new PdfRgbColor(173, 216, 230); }
		}

		/// <summary>
		/// RGB color with (Red = 240, Green = 128, Blue = 128) values.
		/// </summary>
		public static PdfRgbColor LightCoral
		{
			get { return new PdfRgbColor(240, 128, 128); }
		}

		/// <summary>
		/// RGB color with (Red = 224, Green = 255, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor LightCyan
		{
			get { return new PdfRgbColor(224, 255, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 250, Green = 250, Blue = 210) values.
		/// </summary>
		public static PdfRgbColor LightGoldenrodYellow
		{
			get { return new PdfRgbColor(250, 250, 210); }
		}

		/// <summary>
		/// RGB color with (Red = 144, Green = 238, Blue = 144) values.
		/// </summary>
		public static PdfRgbColor LightGreen
		{
			get { return new PdfRgbColor(144, 238, 144); }
		}

		/// <summary>
		/// RGB color with (Red = 211, Green = 211, Blue = 211) values.
		/// </summary>
		public static PdfRgbColor LightGray
		{
			get { return new PdfRgbColor(211, 211, 211); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 182, Blue = 193) values.
		/// </summary>
		public static PdfRgbColor LightPink
		{
			get { return new PdfRgbColor(255, 182, 193); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 160, Blue = 122) values.
		/// </summary>
		public static PdfRgbColor LightSalmon
		{
			get { return new PdfRgbColor(255, 160, 122); }
		}

		/// <summary>
		/// RGB color with (Red = 32, Green = 178, Blue = 170) values.
		/// </summary>
		public static PdfRgbColor LightSeaGreen
		{
			get { return new PdfRgbColor(32, 178, 170); }
		}

		/// <summary>
		/// RGB color with (Red = 135, Green = 206, Blue = 250) values.
		/// </summary>
		public static PdfRgbColor LightSkyBlue
		{
			get { return new PdfRgbColor(135, 206, 250); }
		}

		/// <summary>
		/// RGB color with (Red = 119, Green = 136, Blue = 153) values.
		/// </summary>
		public static PdfRgbColor LightSlateGray
		{
			get { return new PdfRgbColor(119, 136, 153); }
		}

		/// <summary>
		/// RGB color with (Red = 176, Green = 196, Blue = 222) values.
		/// </summary>
		public static PdfRgbColor LightSteelBlue
		{
			get { return new PdfRgbColor(176, 196, 222); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 255, Blue = 224) values.
		/// </summary>
		public static PdfRgbColor LightYellow
		{
			get { return new PdfRgbColor(255, 255, 224); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 255, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Lime
		{
			get { return new PdfRgbColor(0, 255, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 50, Green = 205, Blue = 50) values.
		/// </summary>
		public static PdfRgbColor LimeGreen
		{
			get { return new PdfRgbColor(50, 205, 50); }
		}

		/// <summary>
		/// RGB color with (Red = 250, Green = 240, Blue = 230) values.
		/// </summary>
		public static PdfRgbColor Linen
		{
			get { return new PdfRgbColor(250, 240, 230); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 0, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor Magenta
		{
			// Same components as Fuchsia, so Equals treats the two as the same color.
			get { return new PdfRgbColor(255, 0, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 128, Green = 0, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Maroon
		{
			get { return new PdfRgbColor(128, 0, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 102, Green = 205, Blue = 170) values.
		/// </summary>
		public static PdfRgbColor MediumAquamarine
		{
			get { return new PdfRgbColor(102, 205, 170); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 0, Blue = 205) values.
		/// </summary>
		public static PdfRgbColor MediumBlue
		{
			get { return new PdfRgbColor(0, 0, 205); }
		}

		/// <summary>
		/// RGB color with (Red = 186, Green = 85, Blue = 211) values.
		/// </summary>
		public static PdfRgbColor MediumOrchid
		{
			get { return new PdfRgbColor(186, 85, 211); }
		}

		/// <summary>
		/// RGB color with (Red = 147, Green = 112, Blue = 219) values.
		/// </summary>
		public static PdfRgbColor MediumPurple
		{
			get { return new PdfRgbColor(147, 112, 219); }
		}

		/// <summary>
		/// RGB color with (Red = 60, Green = 179, Blue = 113) values.
		/// </summary>
		public static PdfRgbColor MediumSeaGreen
		{
			get { return new PdfRgbColor(60, 179, 113); }
		}

		/// <summary>
		/// RGB color with (Red = 123, Green = 104, Blue = 238) values.
		/// </summary>
		public static PdfRgbColor MediumSlateBlue
		{
			get { return new PdfRgbColor(123, 104, 238); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 250, Blue = 154) values.
		/// </summary>
		public static PdfRgbColor MediumSpringGreen
		{
			get { return new PdfRgbColor(0, 250, 154); }
		}

		/// <summary>
		/// RGB color with (Red = 72, Green = 209, Blue = 204) values.
		/// </summary>
		public static PdfRgbColor MediumTurquoise
		{
			get { return new PdfRgbColor(72, 209, 204); }
		}

		/// <summary>
		/// RGB color with (Red = 199, Green = 21, Blue = 133) values.
		/// </summary>
		public static PdfRgbColor MediumVioletRed
		{
			get { return new PdfRgbColor(199, 21, 133); }
		}

		/// <summary>
		/// RGB color with (Red = 25, Green = 25, Blue = 112) values.
		/// </summary>
		public static PdfRgbColor MidnightBlue
		{
			get { return new PdfRgbColor(25, 25, 112); }
		}

		/// <summary>
		/// RGB color with (Red = 245, Green = 255, Blue = 250) values.
		/// </summary>
		public static PdfRgbColor MintCream
		{
			get { return new PdfRgbColor(245, 255, 250); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 228, Blue = 225) values.
		/// </summary>
		public static PdfRgbColor MistyRose
		{
			get { return new PdfRgbColor(255, 228, 225); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 228, Blue = 181) values.
		/// </summary>
		public static PdfRgbColor Moccasin
		{
			get { return new PdfRgbColor(255, 228, 181); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 222, Blue = 173) values.
		/// </summary>
		public static PdfRgbColor NavajoWhite
		{
			get { return new PdfRgbColor(255, 222, 173); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 0, Blue = 128) values.
		/// </summary>
		public static PdfRgbColor Navy
		{
			get { return new PdfRgbColor(0, 0, 128); }
		}

		/// <summary>
		/// RGB color with (Red = 253, Green = 245, Blue = 230) values.
		/// </summary>
		public static PdfRgbColor OldLace
		{
			get { return new PdfRgbColor(253, 245, 230); }
		}

		/// <summary>
		/// RGB color with (Red = 128, Green = 128, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Olive
		{
			get { return new PdfRgbColor(128, 128, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 107, Green = 142, Blue = 35) values.
		/// </summary>
		public static PdfRgbColor OliveDrab
		{
			get { return new PdfRgbColor(107, 142, 35); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 165, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Orange
		{
			get { return new PdfRgbColor(255, 165, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 69, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor OrangeRed
		{
			get { return new PdfRgbColor(255, 69, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 218, Green = 112, Blue = 214) values.
		/// </summary>
		public static PdfRgbColor Orchid
		{
			get { return new PdfRgbColor(218, 112, 214); }
		}

		/// <summary>
		/// RGB color with (Red = 238, Green = 232, Blue = 170) values.
		/// </summary>
		public static PdfRgbColor PaleGoldenrod
		{
			get { return new PdfRgbColor(238, 232, 170); }
		}

		/// <summary>
		/// RGB color with (Red = 152, Green = 251, Blue = 152) values.
		/// </summary>
		public static PdfRgbColor PaleGreen
		{
			get { return new PdfRgbColor(152, 251, 152); }
		}

		/// <summary>
		/// RGB color with (Red = 175, Green = 238, Blue = 238) values.
		/// </summary>
		public static PdfRgbColor PaleTurquoise
		{
			get { return new PdfRgbColor(175, 238, 238); }
		}

		/// <summary>
		/// RGB color with (Red = 219, Green = 112, Blue = 147) values.
		/// </summary>
		public static PdfRgbColor PaleVioletRed
		{
			get { return new PdfRgbColor(219, 112, 147); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 239, Blue = 213) values.
		/// </summary>
		public static PdfRgbColor PapayaWhip
		{
			get { return new PdfRgbColor(255, 239, 213); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 218, Blue = 185) values.
		/// </summary>
		public static PdfRgbColor PeachPuff
		{
			get { return new PdfRgbColor(255, 218, 185); }
		}

		/// <summary>
		/// RGB color with (Red = 205, Green = 133, Blue = 63) values.
		/// </summary>
		public static PdfRgbColor Peru
		{
			get { return new PdfRgbColor(205, 133, 63); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 192, Blue = 203) values.
		/// </summary>
		public static PdfRgbColor Pink
		{
			get { return new PdfRgbColor(255, 192, 203); }
		}

		/// <summary>
		/// RGB color with (Red = 221, Green = 160, Blue = 221) values.
		/// </summary>
		public static PdfRgbColor Plum
		{
			get { return new PdfRgbColor(221, 160, 221); }
		}

		/// <summary>
		/// RGB color with (Red = 176, Green = 224, Blue = 230) values.
		/// </summary>
		public static PdfRgbColor PowderBlue
		{
			get { return new PdfRgbColor(176, 224, 230); }
		}

		/// <summary>
		/// RGB color with (Red = 128, Green = 0, Blue = 128) values.
		/// </summary>
		public static PdfRgbColor Purple
		{
			get { return new PdfRgbColor(128, 0, 128); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 0, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Red
		{
			get { return new PdfRgbColor(255, 0, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 188, Green = 143, Blue = 143) values.
		/// </summary>
		public static PdfRgbColor RosyBrown
		{
			get { return new PdfRgbColor(188, 143, 143); }
		}

		/// <summary>
		/// RGB color with (Red = 65, Green = 105, Blue = 225) values.
		/// </summary>
		public static PdfRgbColor RoyalBlue
		{
			get { return new PdfRgbColor(65, 105, 225); }
		}

		/// <summary>
		/// RGB color with (Red = 139, Green = 69, Blue = 19) values.
		/// </summary>
		public static PdfRgbColor SaddleBrown
		{
			get { return new PdfRgbColor(139, 69, 19); }
		}

		/// <summary>
		/// RGB color with (Red = 250, Green = 128, Blue = 114) values.
		/// </summary>
		public static PdfRgbColor Salmon
		{
			get { return new PdfRgbColor(250, 128, 114); }
		}

		/// <summary>
		/// RGB color with (Red = 244, Green = 164, Blue = 96) values.
		/// </summary>
		public static PdfRgbColor SandyBrown
		{
			get { return new PdfRgbColor(244, 164, 96); }
		}

		/// <summary>
		/// RGB color with (Red = 46, Green = 139, Blue = 87) values.
		/// </summary>
		public static PdfRgbColor SeaGreen
		{
			get { return new PdfRgbColor(46, 139, 87); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 245, Blue = 238) values.
		/// </summary>
		public static PdfRgbColor SeaShell
		{
			get { return new PdfRgbColor(255, 245, 238); }
		}

		/// <summary>
		/// RGB color with (Red = 160, Green = 82, Blue = 45) values.
		/// </summary>
		public static PdfRgbColor Sienna
		{
			get { return new PdfRgbColor(160, 82, 45); }
		}

		/// <summary>
		/// RGB color with (Red = 192, Green = 192, Blue = 192) values.
		/// </summary>
		public static PdfRgbColor Silver
		{
			get { return new PdfRgbColor(192, 192, 192); }
		}

		/// <summary>
		/// RGB color with (Red = 135, Green = 206, Blue = 235) values.
		/// </summary>
		public static PdfRgbColor SkyBlue
		{
			get { return new PdfRgbColor(135, 206, 235); }
		}

		/// <summary>
		/// RGB color with (Red = 106, Green = 90, Blue = 205) values.
		/// </summary>
		public static PdfRgbColor SlateBlue
		{
			get { return new PdfRgbColor(106, 90, 205); }
		}

		/// <summary>
		/// RGB color with (Red = 112, Green = 128, Blue = 144) values.
		/// </summary>
		public static PdfRgbColor SlateGray
		{
			get { return new PdfRgbColor(112, 128, 144); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 250, Blue = 250) values.
		/// </summary>
		public static PdfRgbColor Snow
		{
			get { return new PdfRgbColor(255, 250, 250); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 255, Blue = 127) values.
		/// </summary>
		public static PdfRgbColor SpringGreen
		{
			get { return new PdfRgbColor(0, 255, 127); }
		}

		/// <summary>
		/// RGB color with (Red = 70, Green = 130, Blue = 180) values.
		/// </summary>
		public static PdfRgbColor SteelBlue
		{
			get { return new PdfRgbColor(70, 130, 180); }
		}

		/// <summary>
		/// RGB color with (Red = 210, Green = 180, Blue = 140) values.
		/// </summary>
		public static PdfRgbColor Tan
		{
			get { return new PdfRgbColor(210, 180, 140); }
		}

		/// <summary>
		/// RGB color with (Red = 0, Green = 128, Blue = 128) values.
		/// </summary>
		public static PdfRgbColor Teal
		{
			get { return new PdfRgbColor(0, 128, 128); }
		}

		/// <summary>
		/// RGB color with (Red = 216, Green = 191, Blue = 216) values.
		/// </summary>
		public static PdfRgbColor Thistle
		{
			get { return new PdfRgbColor(216, 191, 216); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 99, Blue = 71) values.
		/// </summary>
		public static PdfRgbColor Tomato
		{
			get { return new PdfRgbColor(255, 99, 71); }
		}

		/// <summary>
		/// RGB color with (Red = 64, Green = 224, Blue = 208) values.
		/// </summary>
		public static PdfRgbColor Turquoise
		{
			get { return new PdfRgbColor(64, 224, 208); }
		}

		/// <summary>
		/// RGB color with (Red = 238, Green = 130, Blue = 238) values.
		/// </summary>
		public static PdfRgbColor Violet
		{
			get { return new PdfRgbColor(238, 130, 238); }
		}

		/// <summary>
		/// RGB color with (Red = 245, Green = 222, Blue = 179) values.
		/// </summary>
		public static PdfRgbColor Wheat
		{
			get { return new PdfRgbColor(245, 222, 179); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 255, Blue = 255) values.
		/// </summary>
		public static PdfRgbColor White
		{
			get { return new PdfRgbColor(255, 255, 255); }
		}

		/// <summary>
		/// RGB color with (Red = 245, Green = 245, Blue = 245) values.
		/// </summary>
		public static PdfRgbColor WhiteSmoke
		{
			get { return new PdfRgbColor(245, 245, 245); }
		}

		/// <summary>
		/// RGB color with (Red = 255, Green = 255, Blue = 0) values.
		/// </summary>
		public static PdfRgbColor Yellow
		{
			get { return new PdfRgbColor(255, 255, 0); }
		}

		/// <summary>
		/// RGB color with (Red = 154, Green = 205, Blue = 50) values.
		/// </summary>
		public static PdfRgbColor YellowGreen
		{
			get { return new PdfRgbColor(154, 205, 50); }
		}
    }
}
