using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the pen pattern used when drawing lines, curves and outlines of rectangles, polygons, ellipses, pies and etc. objects with pattern.
    /// </summary>
    public class PdfPatternPen : PdfPen
    {
        #region Fields

        /// <summary>
        /// Uncolored patterns carry no color of their own, so this supplies the paint color; a
        /// pattern color is not allowed here.
        /// </summary>
        private PdfColor m_UncoloredPatternPaintColor;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the PdfPatternPen class with the specified color and width.
        /// </summary>
        /// <param name="color">The pattern color of the new PdfPatternPen.</param>
        /// <param name="width">The width of the new pen.</param>
        public PdfPatternPen(PdfPatternColor color, double width)
            : base(color, width)
        {
        }


        /// <summary>
        /// Initializes a new instance of the PdfPatternPen class.
        /// </summary>
        /// <param name="pen">The pattern pen.</param>
        public PdfPatternPen(PdfPatternPen pen)
            : base(pen)
        {
        }

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the pattern color of this PdfPatternPen.
        /// </summary>
        public override PdfColor Color
        {
            get
            {
                return color;
            }
            set
            {
                // Unlike the base pen, a pattern pen never allows a null color, and only a
                // PdfPatternColor is accepted.
                if (value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }

                PdfPatternColor patColor = value as PdfPatternColor;

                if (patColor == null)
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern pen.");
                }

                color = value;
            }
        }


        /// <summary>
        /// Gets or sets the the color for an "uncolored" pattern with this PdfPatternPen.
        /// </summary>
        public PdfColor UncoloredPatternPaintColor
        {
            get
            {
                return m_UncoloredPatternPaintColor;
            }

            set
            {
                // A null value passes this check and clears the paint color.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }

                m_UncoloredPatternPaintColor = value;
            }
        }

        #endregion
    }
}
