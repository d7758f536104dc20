/*
 * Wraps a measure dictionary of subtype RL and exposes its scale ratio, number-format arrays,
 * origin and CXY factor as properties that write straight into the inherited dictionary. Each
 * number-format collection is held twice: in a private field that the getter returns, and as its
 * CosArray stored under the matching key. The internal constructor adopts an existing dictionary
 * but fills none of those fields. As a result, X, Y, Distance, Area, Angle and Slope read back
 * null until they are assigned through this instance, while ScaleRatio, Origin and CXY read the
 * dictionary directly.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a rectilinear measure dictionary.
    /// </summary>
    public class PdfRectilinearMeasure : PdfMeasure
    {
        /// <summary>
        /// Cached wrappers whose arrays are stored under X, Y, D, A, T and S respectively; only the
        /// property setters assign them.
        /// </summary>
        private PdfNumberFormatCollection xAxis;
        private PdfNumberFormatCollection yAxis;
        private PdfNumberFormatCollection distance;
        private PdfNumberFormatCollection area;
        private PdfNumberFormatCollection angle;
        private PdfNumberFormatCollection slope;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfRectilinearMeasure"/> class.
        /// </summary>
        public PdfRectilinearMeasure()
        {
            // A new measure marks the inherited dictionary with the RL subtype; the internal
            // constructor keeps whatever subtype the adopted dictionary already has.
            cosMeasure[PdfNames.Subtype] = PdfNames.RL;
        }

        internal PdfRectilinearMeasure(PdfCosDictionary cosMeasure)
        {
            // Takes the given dictionary by reference; its contents are neither checked nor
            // copied.
            this.cosMeasure = cosMeasure;
        }

        /// <summary>
        /// Gets or sets the scale ratio.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">value can not be null.</exception>
        public string ScaleRatio
        {
            get
            {
                // Returns null when the R entry is absent.
                return cosMeasure.GetKeyValueAsString(PdfNames.R, null);
            }

            set
            {
                if (value == null)
                {
                    // A null ratio is rejected, so R cannot be removed through this property.
                    throw new ArgumentNullException("ScaleRatio");
                }
                
                cosMeasure[PdfNames.R] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the X axis.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">value can not be null.</exception>
        public PdfNumberFormatCollection X
        {
            get
            {
                return xAxis;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("X");
                }
                
                xAxis = value;
                // The field and the X entry are updated together so that the getter and the
                // written dictionary agree.
                cosMeasure[PdfNames.X] = xAxis.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the Y axis.
        /// </summary>
        public PdfNumberFormatCollection Y
        {
            get
            {
                return yAxis;
            }

            set
            {
                yAxis = value;
                // Y is optional: null stores null under the Y key, unlike X, Distance and Area,
                // which throw on null.
                if (yAxis != null)
                {
                    cosMeasure[PdfNames.Y] = yAxis.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.Y] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">value can not be null.</exception>
        public PdfNumberFormatCollection Distance
        {
            get
            {
                return distance;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Distance");
                }

                distance = value;
                // D holds the distance formats; replacing the collection overwrites the previous
                // array entry.
                cosMeasure[PdfNames.D] = distance.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">value can not be null.</exception>
        public PdfNumberFormatCollection Area
        {
            get
            {
                return area;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Area");
                }

                area = value;
                // A holds the area formats and follows the same field-plus-entry pattern as X and
                // Distance.
                cosMeasure[PdfNames.A] = area.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        public PdfNumberFormatCollection Angle
        {
            get
            {
                return angle;
            }

            set
            {
                angle = value;
                // Like Y, Angle accepts null and then stores null under T.
                if (angle != null)
                {
                    cosMeasure[PdfNames.T] = angle.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.T] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the slope.
        /// </summary>
        public PdfNumberFormatCollection Slope
        {
            get
            {
                return slope;
            }

            set
            {
                // Slope also accepts null and then stores null under S.
                slope = value;
                if (slope != null)
                {
                    cosMeasure[PdfNames.S] = slope.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.S] = null;
                }
            }
        }

        /// <summary>
        /// Gets the origin.
        /// </summary>
        public PdfPoint Origin
        {
            get
            {
                PdfPoint origin = null;
                // Origin is read-only and comes from the O entry. An array of exactly two numbers
                // gives a point: [10 20] yields (10, 20). A missing entry, a non-array value or [1
                // 2 3] yields null.
                PdfCosArray cosArray = cosMeasure[PdfNames.O] as PdfCosArray;
                if (cosArray != null)
                {
                    double[] origin2DArray = cosArray.ToDoubleArray();
                    if (origin2DArray.Length == 2)
                    {
                        origin = new PdfPoint(origin2DArray[0], origin2DArray[1]);
                    }
                }

                return origin;
            }
        }

        /// <summary>
        /// Gets or sets the CXY.
        /// </summary>
        public double CXY
        {
            get
            {
                // Falls back to 0 when CXY is absent, so an unset factor and an explicit 0 read
                // the same.
                return cosMeasure.GetKeyValueAsNumber(PdfNames.CXY, 0);
            }

            set
            {
                // Any double, including zero or a negative value, is stored without checks.
                cosMeasure[PdfNames.CXY] = new PdfCosNumber(value);
            }
        }
    }
}
