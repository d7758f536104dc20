namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the textbox string apperance options.
    /// </summary>
    public class PdfStringAppearanceOptions
    {
        #region Fields

        private PdfFont m_Font;
        private PdfPen m_Pen;
        private PdfBrush m_Brush;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of PdfStringAppearanceOptions class with default values.
        /// </summary>
        public PdfStringAppearanceOptions()
        {
            m_Font = null;
            m_Pen = null;
            // By default there is no font and no pen, and the brush is black RGB (0, 0, 0).
            m_Brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
        }


        /// <summary>
        /// Initializes a new instance of PdfStringAppearanceOptions class with specified font, pen and brush.
        /// </summary>
        /// <param name="font">The string font</param>
        /// <param name="pen">The string pen.</param>
        /// <param name="brush">The string brush.</param>
        public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
        {
            // The values are stored as given, and nulls are accepted here.
            m_Font = font;
            m_Pen = pen;
            m_Brush = brush;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return m_Font;
            }

            set
            {
                m_Font = value;
            }
        }


        /// <summary>
        /// Gets or sets the pen.
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return m_Pen;
            }

            set
            {
                m_Pen = value;
            }
        }


        /// <summary>
        /// Gets or sets the brush.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return m_Brush;
            }

            set
            {
                m_Brush = value;
            }
        }

        #endregion
    }
}
