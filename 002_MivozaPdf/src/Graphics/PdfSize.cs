using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents 2D size object.
    /// </summary>
    public class PdfSize
    {
        /// <summary>
        /// No range check is made, so negative widths and heights are kept as given.
        /// </summary>
        private double m_width;
        private double m_height;

        /// <summary>
        /// Initializes a new instance of the PdfSize class with zero width and height.
        /// </summary>
        public PdfSize()
        {
            m_width = 0.0d;
            m_height = 0.0d;
        }


        /// <summary>
        /// Initializes a new instance of the Size class from the specified dimensions.
        /// </summary>
        /// <param name="width">The width component of the new Size.</param>
        /// <param name="height"> The height component of the new Size.</param>
        public PdfSize(double width, double height)
        {
            m_width = width;
            m_height = height;
        }


        /// <summary>
        /// Gets or sets the horizontal component of this PdfSize.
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
        /// Gets or sets the vertical component of this PdfSize.
        /// </summary>
        public double Height
        {
            get
            {
                return m_height;
            }
            set
            {
                m_height = value;
            }
        }


        /// <summary>
        /// Converts the numeric value of the current object to its equivalent string representation.
        /// </summary>
        /// <returns>The string representation of the current object.</returns>
        public override string ToString()
        {
            // No culture is passed, so the decimal separator follows the current thread culture,
            // unlike PdfPoint.ToString.
            return String.Format("[{0:0.########}, {1:0.########}]", m_width, m_height);
        }

    }
}
