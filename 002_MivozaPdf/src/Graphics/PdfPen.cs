using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the pen used when drawing lines, curves and outlines of rectangles, polygons, ellipses, pies and etc. object.
    /// </summary>
    public class PdfPen
    {
        #region Fields

        private PdfLineJoin m_LineJoin;
        private PdfLineCap m_LineCap;
        private double m_DashOffset;
        protected PdfColor color;
        private double m_width;
        private double[] m_dashPattern;

        #endregion
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the PdfPen class with the specified color and width.
        /// </summary>
        /// <param name="color">The color of the new pen.</param>
        /// <param name="width">The width of the new pen.</param>
        public PdfPen(PdfColor color, double width)
        {
            // Assignment goes through the properties so that the virtual Color setter can run its
            // checks. A pattern color passed here is rejected unless a subclass overrides Color.
            Color = color;
            Width = width;
            LineJoin = PdfLineJoin.Miter;
            LineCap = PdfLineCap.Flat;
            DashOffset = 0.0d;
            // Setting DashPattern to null also resets the offset, so this assignment comes after
            // DashOffset.
            DashPattern = null;
        }


        /// <summary>
        /// Initializes a new instance of the PdfPen class with the default color and a width of 1.
        /// </summary>
        public PdfPen()
            : this(new PdfRgbColor(), 1.0d)
        {
        }


        /// <summary>
        /// Initializes a new instance of the PdfPen class.
        /// </summary>
        /// <param name="pen">The pen.</param>
        public PdfPen(PdfPen pen)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }

            // A plain pen cannot be created from a pattern pen because its color is a pattern, and
            // the Color setter of a plain pen does not allow a pattern color.
            if (pen is PdfPatternPen && !(this is PdfPatternPen))
            {
                throw new ArgumentException("A pen cannot created from a pattern pen.");
            }

            // The fields are written directly, bypassing the virtual setters; this lets
            // PdfPatternPen reuse this constructor with its pattern color. The color and dash
            // array are copied so the two pens do not share mutable state.
            if (pen.Color != null)
            {
                color = pen.Color.Copy();
            }

            m_width = pen.Width;
            m_LineJoin = pen.LineJoin;
            m_LineCap = pen.LineCap;

            if (pen.DashPattern != null)
            {
                m_dashPattern = (double[])pen.DashPattern.Clone();
            }

            m_DashOffset = pen.DashOffset;
        }

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the color of this pen.
        /// </summary>
        public virtual PdfColor Color
        {
            get
            {
                return color;
            }
            set
            {
                PdfPatternColor patColor = value as PdfPatternColor;

                if (patColor != null)
                {
                    throw new ArgumentException("A pattern color can be used only with a pattern pen.");
                }

                color = value;
            }
        }


        /// <summary>
        /// Gets or sets the width of this pen.
        /// </summary>
        public double Width
        {
            get
            {
                return m_width;
            }

            set
            {
                m_width = value;
            }
        }


        /// <summary>
        /// Gets or sets the line join value used by the pen.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get
            {
                return m_LineJoin;
            }

            set
            {
                m_LineJoin = value;
            }
        }


        /// <summary>
        /// Gets or sets the line cap value used by the pen.
        /// </summary>
        public PdfLineCap LineCap
        {
            get
            {
                return m_LineCap;
            }

            set
            {
                m_LineCap = value;
            }
        }


        /// <summary>
        /// Gets or sets the dash offset value used by the pen.
        /// </summary>
        public double DashOffset
        {
            get
            {
                return m_DashOffset;
            }

            set
            {
                m_DashOffset = value;
            }
        }


        /// <summary>
        /// Gets or sets the dash pattern value used by the pen.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                return m_dashPattern;
            }

            set
            {
                // The array is stored by reference, so if the caller changes it later, this pen
                // changes too.
                m_dashPattern = value;

                // Without a dash pattern an offset means nothing, so it is reset to 0.
                if (m_dashPattern == null)
                {
                    m_DashOffset = 0;
                }
            }
        }


        #endregion
    }
}
