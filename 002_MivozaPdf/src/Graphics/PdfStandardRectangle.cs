using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents 2D rectangle object.
    /// </summary>
    public class PdfStandardRectangle
    {
        /// <summary>
        /// The coordinates are held as a COS array ordered [llx, lly, urx, ury], which can be
        /// written straight to the PDF.
        /// </summary>
        private PdfCosArray m_arr;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class with all coordinates set to zero.
        /// </summary>
        public PdfStandardRectangle()
        {
            // The four zeros make an empty rectangle in the sense of IsEmptyRectangle.
            m_arr = new PdfCosArray(new double[4]);
        }


        /// <summary>
        /// Initializes a new instance of the Rectangle class with the specified location and size.
        /// </summary>
        /// <param name="llx">The rectangle lower beginning x-value.</param>
        /// <param name="lly">The rectangle lower beginning y-value.</param>
        /// <param name="urx">The rectangle upper ending x-value.</param>
        /// <param name="ury">The rectangle upper ending y-value.</param>
        public PdfStandardRectangle(double llx, double lly, double urx, double ury)
            : this(new double[] { llx, lly, urx, ury })
        {
        }


        /// <summary>
        /// Initializes a new instance of the Rectangle class with the specified location and size.
        /// </summary>
        /// <param name="ll">The lower-left point that represents the lower-left corner of the rectangle.</param>
        /// <param name="ur">The upper-right point that represents the upper-right corner of the rectangle.</param>
        public PdfStandardRectangle(PdfPoint ll, PdfPoint ur)
            : this()
        {
            // The points are stored as given, without reordering, so UR can end up below or left
            // of LL and Width or Height can be negative.
            LL = ll;
            UR = ur;
        }

        #endregion

        #region Internal Ctor

        internal PdfStandardRectangle(PdfCosArray array)
        {
            // The array may be reversed, and the swaps normalise it so that LL <= UR on both axes.
            // The swap happens in the caller's array itself, not in a copy.
            double[] doubleArray = array.ToDoubleArray();

            if (doubleArray[0] > doubleArray[2])
            {
                PdfCosObject tempObject = array[0];
                array[0] = array[2];
                array[2] = tempObject;
            }

            if (doubleArray[1] > doubleArray[3])
            {
                PdfCosObject tempObject = array[1];
                array[1] = array[3];
                array[3] = tempObject;
            }

            m_arr = array;
        }


        internal PdfStandardRectangle(double[] array)
        {
            // The caller's array is normalised in place, so for example {10, 5, 0, 0} becomes {0,
            // 0, 10, 5}.
            if (array[0] > array[2])
            {
                double tempValue = array[0];
                array[0] = array[2];
                array[2] = tempValue;
            }

            if (array[1] > array[3])
            {
                double tempValue = array[1];
                array[1] = array[3];
                array[3] = tempValue;
            }

            m_arr = new PdfCosArray(array);
        }

        #endregion

        #region Properties

        internal PdfCosArray CosArray
        {
            get
            {
                return m_arr;
            }
            set
            {
                m_arr = value;
            }
        }

        /// <summary>
        /// Gets the rectangle lower beginning x-value.
        /// </summary>
        public double LLX
        {
            get
            {
                return m_arr.GetElementAsNumber(0);
            }
            internal set
            {
                m_arr[0] = new PdfCosNumber(value);
            }
        }


        /// <summary>
        /// Gets the rectangle lower beginning y-value.
        /// </summary>
        public double LLY
        {
            get
            {
                return m_arr.GetElementAsNumber(1);
            }
            internal set
            {
                m_arr[1] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the lower-left point that represents the lower-left corner of the rectangle.
        /// </summary>
        public PdfPoint LL
        {
            get
            {
                return new PdfPoint(m_arr.GetElementAsNumber(0), m_arr.GetElementAsNumber(1));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LL");
                }

                m_arr[0] = new PdfCosNumber(value.X);
                m_arr[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets the upper right x-value of the rectangle.
        /// </summary>
        public double URX
        {
            get
            {
                return m_arr.GetElementAsNumber(2);
            }
            internal set
            {
                m_arr[2] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the upper right y-value of the rectangle.
        /// </summary>
        public double URY
        {
            get
            {
                return m_arr.GetElementAsNumber(3);
            }
            internal set
            {
                m_arr[3] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the upper right point that represents the upper-right corner of the rectangle.
        /// </summary>
        public PdfPoint UR
        {
            get
            {
                return new PdfPoint(m_arr.GetElementAsNumber(2), m_arr.GetElementAsNumber(3));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("UR");
                }

                m_arr[2] = new PdfCosNumber(value.X);
                m_arr[3] = new PdfCosNumber(value.Y);
            }
        }


        /// <summary>
        /// Gets the value that represents the width of this PdfStandardRectangle.
        /// </summary>
        public double Width
        {
            get
            {
                return (URX - LLX);
            }
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                }

                // Width is applied by moving URX while LLX stays fixed.
                URX = LLX + value;
            }
        }


        /// <summary>
        /// Gets the value that represents the height of this PdfStandardRectangle.
        /// </summary>
        public double Height
        {
            get
            {
                return (URY - LLY);
            }
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
                }

                // Height is applied by moving URY while LLY stays fixed.
                URY = LLY + value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts the attributes of this PdfStandardRectangle to a human-readable string.
        /// </summary>
        /// <returns>A string that represents the attributes of this PdfStandardRectangle.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", LLX, LLY, URX, URY, Width, Height);
        }


        /// <summary>
        /// Determines if the specified point is contained within the rectangular region defined by this Rectangle.
        /// </summary>
        /// <param name="point">The PdfPoint to test.</param>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }

            return IsPointInRectangle(point.X, point.Y);
        }


        /// <summary>
        /// Determines if the specified point is contained within the rectangular region defined by this Rectangle.
        /// </summary>
        /// <param name="x">The x-coordinate of the point to test.</param>
        /// <param name="y">The y-coordinate of the point to test.</param>
        public bool IsPointInRectangle(double x, double y)
        {
            // The edges are inclusive, so a point lying on the border counts as inside.
            return (x >= LLX) && (x <= URX) && (y >= LLY) && (y <= URY);
        }

        #endregion

        internal double[] ConvertToDoubleArray()
        {
            return m_arr.ToDoubleArray();
        }


        internal bool IsEmptyRectangle
        {
            get
            {
                // A rectangle counts as empty only when all four coordinates are exactly zero; a
                // zero-area rectangle placed elsewhere is not empty.
                return ((m_arr == null) || (LLX == 0.0d && LLY == 0.0d && URX == 0.0d && URY == 0.0d));
            }
        }


        internal PdfPoint[] ProcessPoints(PdfPoint[] points)
        {
            PdfPoint[] box = new PdfPoint[2];
            // The box is passed as the two corners, lower-left first and then upper-right.
            box[0] = new PdfPoint(LLX, LLY);
            box[1] = new PdfPoint(URX, URY);

            return PdfContentStreamUtility.ClipPolygon(box, points);
        }
    }
}
