using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents Bates number appearance.
    /// </summary>
    public class PdfBatesNumberAppearance
    {
        /// <summary>
        /// Font for Bates number.
        /// </summary>
        private PdfFont font;

        /// <summary>
        /// Brush for Bates number.
        /// </summary>
        private PdfBrush brush;

        /// <summary>
        /// Location of Bates number on page.
        /// </summary>
        private PdfPoint location;

        /// <summary>
        /// Horizontal alignment of number.
        /// </summary>
        private PdfStringHorizontalAlign horizontalAlign;

        /// <summary>
        /// Vertical alignment of number.
        /// </summary>
        private PdfStringVerticalAlign verticalAlign;


        /// <summary>
        /// Constructs new instance of <see cref="PdfBatesNumberAppearance"/> class.
        /// </summary>
        public PdfBatesNumberAppearance()
        {
            // The constructor gives every reference field a value, and the setters refuse null, so
            // Font, Brush and Location are never null on any instance and readers need not check
            // them.
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            // The color comes from the parameterless PdfRgbColor constructor, so the default fill
            // is whatever that constructor produces.
            brush = new PdfBrush(new PdfRgbColor());
            // The default position is the page origin; callers that want the number elsewhere must
            // set Location.
            location = new PdfPoint(0, 0);
        }

        /// <summary>
        /// Gets or sets the font for Bates number.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                // A null font is rejected here rather than when the number is drawn, so the
                // previous font stays in place after the exception.
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }
                font = value;
            }
        }

        /// <summary>
        /// Gets or sets the brush with which Bates number will be drawn.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return brush;
            }
            set
            {
                // A rejected brush leaves the current brush unchanged.
                if (value == null)
                {
                    throw new ArgumentNullException("Brush");
                }
                brush = value;
            }
        }

        /// <summary>
        /// Gets or sets the location of Bates number.
        /// This value specifies location of Bates number area edge.
        /// Default value is [0, 0].
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                return location;
            }
            set
            {
                // A rejected location leaves the current location unchanged.
                if (value == null)
                {
                    throw new ArgumentNullException("Location");
                }
                location = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of Bates number.
        /// This value specifies horizontal alignment of number beginning.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return horizontalAlign;
            }
            // Any value is accepted. The constructor does not set this field, so it starts at the
            // enum's default value.
            set
            {
                horizontalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of Bates number.
        /// This value specifies vertical alignment of number.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get
            {
                return verticalAlign;
            }
            // Any value is accepted. This field also starts at the enum's default value.
            set
            {
                verticalAlign = value;
            }
        }
    }
}
