using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents 2D point object.
    /// </summary>
    public class PdfPoint
    {
        /// <summary>
        /// These fields are internal so PdfMatrix can read and write them without going through the
        /// properties.
        /// </summary>
        internal double m_x;
        internal double m_y;


        /// <summary>
        /// Initializes a new instance of the PdfPoint class at the origin.
        /// </summary>
        public PdfPoint()
        {
            m_x = 0.0d;
            m_y = 0.0d;
        }


        /// <summary>
        /// Initializes a new instance of the PdfPoint class using the specified coordinates.
        /// </summary>
        /// <param name="x">The horizontal position of the point.</param>
        /// <param name="y">The vertical position of the point.</param>
        public PdfPoint(double x, double y)
        {
            m_x = x;
            m_y = y;
        }


        /// <summary>
        /// Initializes a new instance of the PdfPoint class.
        /// </summary>
        /// <param name="point">The point.</param>
        public PdfPoint(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }

            m_x = point.m_x;
            m_y = point.m_y;
        }


        /// <summary>
        /// Gets or sets the x-coordinate of this PdfPoint.
        /// </summary>
        public double X
        {
            get
            {
                return m_x;
            }
            set
            {
                m_x = value;
            }
        }


        /// <summary>
        /// Gets or sets the y-coordinate of this PdfPoint.
        /// </summary>
        public double Y
        {
            get
            {
                return m_y;
            }
            set
            {
                m_y = value;
            }
        }

        /// <summary>
        /// Converts the numeric value of the current object to its equivalent string representation.
        /// </summary>
        /// <returns>The string representation of the current object.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the decimal point as '.' whatever the thread culture; up to
            // 8 decimal places are shown and trailing zeros are dropped.
            return string.Format(CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", m_x, m_y);
        }
    }
}
