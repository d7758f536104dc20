using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{

    /// <summary>
    /// Represents the transformation matrix, which is used to transform points or objects on the page and/or to create PDF pattern tiling space.
    /// </summary>
    public class PdfMatrix
    {
        #region Fields

        /// <summary>
        /// The six values form the affine matrix [M11 M12 0; M21 M22 0; TX TY 1], applied to row
        /// vectors: x' = M11*x + M21*y + TX and y' = M12*x + M22*y + TY.
        /// </summary>
        private double m_M11;
        private double m_M12;
        private double m_M21;
        private double m_M22;
        private double m_TX;
        private double m_TY;

        #endregion

        #region Ctor


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix"/> class.
        /// </summary>
        public PdfMatrix()
        {
            // A new matrix starts as the identity, so it maps every point to itself.
            m_M11 = 1.0d;
            m_M12 = 0.0d;
            m_M21 = 0.0d;
            m_M22 = 1.0d;
            m_TX = 0.0d;
            m_TY = 0.0d;
        }


        /// <summary>
        /// Initializes a new instance of the matrix object.
        /// </summary>
        /// <param name="m11">The M11 matrix property.</param>
        /// <param name="m12">The M12 matrix property.</param>
        /// <param name="m21">The M21 matrix property.</param>
        /// <param name="m22">The M22 matrix property.</param>
        /// <param name="tx">Specifies the matrix property that translates a point along the x-axis during a transformation.</param>
        /// <param name="ty">Specifies the matrix property that translates a point along the y-axis during a transformation.</param>
        public PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            m_M11 = m11;
            m_M12 = m12;
            m_M21 = m21;
            m_M22 = m22;
            m_TX = tx;
            m_TY = ty;
        }

        /// <summary>
        /// The array must hold at least six values in the order M11, M12, M21, M22, TX, TY; a
        /// shorter array throws IndexOutOfRangeException.
        /// </summary>
        internal PdfMatrix(double[] matrixArray)
        {
            m_M11 = matrixArray[0];
            m_M12 = matrixArray[1];
            m_M21 = matrixArray[2];
            m_M22 = matrixArray[3];
            m_TX = matrixArray[4];
            m_TY = matrixArray[5];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix"/> class.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        public PdfMatrix(PdfMatrix matrix) : this()
        {
            // A null source leaves the identity set by the chained constructor instead of
            // throwing.
            if (matrix != null)
            {
                m_M11 = matrix.M11;
                m_M12 = matrix.M12;
                m_M21 = matrix.M21;
                m_M22 = matrix.M22;
                m_TX = matrix.TX;
                m_TY = matrix.TY;
            }
        }


        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the M11 matrix property.
        /// </summary>
        public double M11
        {
            get
            {
                return m_M11;
            }
            set
            {
                m_M11 = value;
            }
        }


        /// <summary>
        /// Gets or sets the M12 matrix property.
        /// </summary>
        public double M12
        {
            get
            {
                return m_M12;
            }
            set
            {
                m_M12 = value;
            }
        }


        /// <summary>
        /// Gets or sets the M21 matrix property.
        /// </summary>
        public double M21
        {
            get
            {
                return m_M21;
            }
            set
            {
                m_M21 = value;
            }
        }


        /// <summary>
        /// Gets or sets the M22 matrix property.
        /// </summary>
        public double M22
        {
            get
            {
                return m_M22;
            }
            set
            {
                m_M22 = value;
            }
        }


        /// <summary>
        /// Gets or sets the tx matrix property. Translates a point along the x-axis during a transformation.
        /// </summary>
        public double TX
        {
            get
            {
                return m_TX;
            }
            set
            {
                m_TX = value;
            }
        }


        /// <summary>
        /// Gets or sets the ty matrix property. Translates a point along the y-axis during a transformation.
        /// </summary>
        public double TY
        {
            get
            {
                return m_TY;
            }
            set
            {
                m_TY = value;
            }
        }

        /// <summary>
        /// Gets the x scale of the matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double XScale
        {
            [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            get {
                // When one of the two terms is zero the length of (M11, M12) is simply the
                // absolute value of the other, so the square root is skipped; for example M11 =
                // -2, M12 = 0 gives 2.
                if (m_M12 == 0.0)
                {
                    return (m_M11 > 0.0 ? m_M11 : -m_M11);
                }
                if (m_M11 == 0.0)
                {
                    return (m_M12 > 0.0 ? m_M12 : -m_M12);
                }
                return Math.Sqrt(m_M11 * m_M11 + m_M12 * m_M12);
            }
        }

        /// <summary>
        /// Gets the y scale of the matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double YScale
        {
            get 
            {
                // Same shortcut as XScale, applied to the (M21, M22) row.
                if (m_M21 == 0.0)
                {
                    return (m_M22 > 0.0 ? m_M22 : -m_M22);
                }
                if (m_M22 == 0.0)
                {
                    return (m_M21 > 0.0 ? m_M21 : -m_M21);
                }
                return Math.Sqrt(m_M21 * m_M21 + m_M22 * m_M22);
          }
        }


        /// <summary>
        /// Square root of the absolute determinant, which is the mean scale factor; for example a
        /// scale of 2 by 8 gives sqrt(16) = 4.
        /// </summary>
        internal double Skew
        {
            [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            get
            {
                return Math.Sqrt(Math.Abs(m_M11 * m_M22 - m_M12 * m_M21));
            }
        }


        internal bool IsDegenerate
        {
            [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            get
            {
                // The threshold 2^-52 is the double machine epsilon, so off-diagonal or diagonal
                // terms below it count as zero. The result is true when both off-diagonal terms
                // are zero or both diagonal terms are zero.
                return (Math.Abs(m_M12) < Math.Pow(2, -52)) && (Math.Abs(m_M21) < Math.Pow(2, -52)) || (Math.Abs(m_M11) < Math.Pow(2, -52)) && (Math.Abs(m_M22) < Math.Pow(2, -52));
            }
        }

        #endregion


        #region Methods


        /// <summary>
        /// Inverts the matrix.
        /// </summary>
        public void Invert()
        {
            // The value stored in det is the reciprocal of the determinant. A singular matrix
            // makes it infinite, and the matrix then fills with infinity or NaN; no exception is
            // thrown.
            double det = 1.0d / (m_M11 * m_M22 - m_M12 * m_M21);

            double m11 = m_M22 * det;
            double m12 = -m_M12 * det;
            double m21 = -m_M21 * det;
            double m22 = m_M11 * det;
            // The translation of the inverse uses the already-inverted linear terms, so these two
            // lines must stay after the four above.
            double tx = -m_TX * m11 - m_TY * m21;
            double ty = -m_TX * m12 - m_TY * m22;

            m_M11 = m11;
            m_M12 = m12;
            m_M21 = m21;
            m_M22 = m22;
            m_TX = tx;
            m_TY = ty;
        }


        /// <summary>
        /// Multiplies the specified matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        public void Multiply(PdfMatrix matrix)
        {
            Multiply(matrix, false);
        }


        /// <summary>
        /// Multiples the specified matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <param name="append">If true, the matrix is multiplied by the new matrix; otherwise, the new matrix is multiplied by this one.</param>
        public void Multiply(PdfMatrix matrix, bool append)
        {
            // The results go into locals first because every product still reads the old field
            // values; writing into the fields too early would corrupt the later terms.
            double m11;
            double m12;
            double m21;
            double m22;
            double tx;
            double ty;

            // With append false the given matrix is applied first and this matrix after it (matrix
            // * this in row-vector form). With append true this matrix is applied first and the
            // given matrix after it (this * matrix).
            if (!append)
            {
                m11 = m_M11 * matrix.m_M11 + m_M21 * matrix.m_M12;
                m21 = m_M11 * matrix.m_M21 + m_M21 * matrix.m_M22;
                tx = m_M11 * matrix.m_TX + m_M21 * matrix.m_TY + m_TX;

                m12 = m_M12 * matrix.m_M11 + m_M22 * matrix.m_M12;
                m22 = m_M12 * matrix.m_M21 + m_M22 * matrix.m_M22;
                ty = m_M12 * matrix.m_TX + m_M22 * matrix.m_TY + m_TY;
            }
            else
            {
                m11 = m_M11 * matrix.m_M11 + m_M12 * matrix.m_M21;
                m12 = m_M11 * matrix.m_M12 + m_M12 * matrix.m_M22;

                m21 = m_M21 * matrix.m_M11 + m_M22 * matrix.m_M21;
                m22 = m_M21 * matrix.m_M12 + m_M22 * matrix.m_M22;

                tx = m_TX * matrix.m_M11 + m_TY * matrix.m_M21 + matrix.m_TX;
                ty = m_TX * matrix.m_M12 + m_TY * matrix.m_M22 + matrix.m_TY;
            }
                      
            m_M11 = m11;
            m_M12 = m12;
            m_M21 = m21;
            m_M22 = m22;
            m_TX = tx;
            m_TY = ty;
        }


        /// <summary>
        /// Translates the matrix with the specified offsets.
        /// </summary>
        /// <param name="tx">The offset of x.</param>
        /// <param name="ty">The offset of y.</param>
        public void Translate(double tx, double ty)
        {
            // Translate, Rotate and Scale all prepend, so the new operation acts on points before
            // the existing transform does.
            PdfMatrix matrix = new PdfMatrix((double)1.0, (double)0.0, (double)0.0, (double)1.0, tx, ty);
            Multiply(matrix, false);
        }


        /// <summary>
        /// Rotates the matrix with the specified angle.
        /// </summary>
        /// <param name="angle">The angle.</param>
        public void Rotate(double angle)
        {
            // The angle is given in degrees. With the layout [cos sin; -sin cos] a positive angle
            // turns counter-clockwise in a y-up space; for example 90 maps (1,0) to (0,1).
            double cosAngle = Math.Cos(Math.PI * angle / 180.0d);
            double sinAngle = Math.Sin(Math.PI * angle / 180.0d);

            PdfMatrix matrix = new PdfMatrix(cosAngle, sinAngle, -sinAngle, cosAngle, 0.0d, 0.0d);
            Multiply(matrix, false);
        }


        /// <summary>
        /// Scales the matrix with the specified scales.
        /// </summary>
        /// <param name="sx">The scale for x.</param>
        /// <param name="sy">The scale for y.</param>
        public void Scale(double sx, double sy)
        {
            PdfMatrix matrix = new PdfMatrix(sx, 0.0d, 0.0d, sy, 0.0d, 0.0d);
            Multiply(matrix, false);
        }


        /// <summary>
        /// Transforms the points with the current matrix.
        /// </summary>
        /// <param name="points">The points.</param>
        public void TransformPoints(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // PdfPoint is a reference type, so the caller's points are modified in place.
                TransformPointInPlace(points[i]);
            }
        }


        /// <summary>
        /// Transforms the points with the current matrix.
        /// </summary>
        /// <param name="points">An array of x- and y-coordinate values that alternate.</param>
        public void TransformPoints(double[] points)
        {
            double x;
            double y;

            // Stepping by pairs with the bound Length - 1 means a trailing unpaired value in an
            // odd-length array is left unchanged.
            for (int i = 0; i < points.Length - 1; i += 2)
            {
                x = m_M11 * points[i] + m_M21 * points[i + 1] + m_TX;
                y = m_M12 * points[i] + m_M22 * points[i + 1] + m_TY;

                points[i] = x;
                points[i + 1] = y;
            }
        }


        /// <summary>
        /// Transforms the vectors with the current matrix. Translation components are ignored.
        /// </summary>
        /// <param name="points">The points.</param>
        public void TransformVectors(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = TransformVector(points[i]);
            }
        }


        /// <summary>
        /// Transforms the point with the current matrix.
        /// </summary>
        /// <param name="x">The source x-coordinate value to transform and then return.</param>
        /// <param name="y">The source y-coordinate value to transform and then return.</param>
        public PdfPoint TransformPoint(double x, double y)
        {
            PdfPoint point = new PdfPoint(x, y);
            TransformPointInPlace(point);
            return point;
        }


        /// <summary>
        /// Transforms the point with the current matrix.
        /// </summary>
        /// <param name="x">The source x-coordinate value to transform and then return.</param>
        /// <param name="y">The source y-coordinate value to transform and then return.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void TransformPoint(ref float x, ref float y)
        {
            double dx = (double)x;
            double dy = (double)y;

            double outX = m_M11 * dx + m_M21 * dy + m_TX;
            double outY = m_M12 * dx + m_M22 * dy + m_TY;

            // The calculation runs in double, and precision is lost only when the result is
            // narrowed back to float.
            x = (float)outX;
            y = (float)outY;
        }


        /// <summary>
        /// Transforms the point with the current matrix.
        /// </summary>
        /// <param name="point">The point.</param>
        public PdfPoint TransformPoint(PdfPoint point)
        {
            return TransformPoint(point.m_x, point.m_y);
        }


        /// <summary>
        /// Transforms the vector with the current matrix. The translation components are ignored.
        /// </summary>
        /// <param name="x">The source x-coordinate value to transform and then return.</param>
        /// <param name="y">The source y-coordinate value to transform and then return.</param>
        public PdfPoint TransformVector(double x, double y)
        {
            PdfPoint point = new PdfPoint();

            // The translation is left out, so only direction and length change; this suits sizes
            // and offsets rather than positions.
            point.X = m_M11 * x + m_M21 * y;
            point.Y = m_M12 * x + m_M22 * y;

            return point;
        }


        /// <summary>
        /// Transforms the vector with the current vector. The translation components are ignored.
        /// </summary>
        /// <param name="point">The source point to transform and then return.</param>
        public PdfPoint TransformVector(PdfPoint point)
        {
            return TransformVector(point.X, point.Y);
        }


        /// <summary>
        /// Invers transforms the point.
        /// </summary>
        /// <param name="point">The point.</param>
        public PdfPoint InverseTransformPoint(PdfPoint point)
        {
            return InverseTransformPoint(point.X, point.Y);
        }


        /// <summary>
        /// Invers transforms the point.
        /// </summary>
        /// <param name="x">The source x-coordinate value to transform and then return.</param>
        /// <param name="y">The source y-coordinate value to transform and then return.</param>
        public PdfPoint InverseTransformPoint(double x, double y)
        {
            PdfPoint inPoint = new PdfPoint();

            // This solves the 2x2 system directly by Cramer's rule. A zero determinant gives
            // infinity or NaN here.
            inPoint.X = (m_M22 * (x - m_TX) - m_M21 * (y - m_TY)) / (m_M22 * m_M11 - m_M21 * m_M12);

            // Y is recovered by back-substitution through whichever equation has a nonzero
            // coefficient. If M21 and M22 are both zero the division gives infinity or NaN.
            if (m_M21 != 0.0d)
            {
                inPoint.Y = (x - m_TX - m_M11 * inPoint.X) / m_M21;
            }
            else
            {
                inPoint.Y = (y - m_TY - m_M12 * inPoint.X) / m_M22;
            }

            return inPoint;
        }


        /// <summary>
        /// Invers transforms the points.
        /// </summary>
        /// <param name="points">The points.</param>
        public void InverseTransformPoints(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // Each element is replaced with a new point rather than changed in place, unlike
                // TransformPoints.
                points[i] = InverseTransformPoint(points[i]);
            }
        }


        #endregion

        #region Static Methods

        /// <summary>
        /// Creates the PdfMatrix instance as a translated matrix.
        /// </summary>
        /// <param name="tx">The horizontal displacement growth factor.</param>
        /// <param name="ty">The vertical displacement growth factor.</param>
        public static PdfMatrix TranslatedMatrix(double tx, double ty)
        {
            return new PdfMatrix(1.0d, 0.0d, 0.0d, 1.0d, tx, ty);
        }


        /// <summary>
        /// Creates a PdfMatrix instance as a rotated matrix.
        /// </summary>
        /// <param name="angle">The rotate angle.</param>
        public static PdfMatrix RotatedMatrix(double angle)
        {
            double cosAngle = Math.Cos(Math.PI * angle / 180.0d);
            double sinAngle = Math.Sin(Math.PI * angle / 180.0d);

            return new PdfMatrix(cosAngle, sinAngle, -sinAngle, cosAngle, 0.0d, 0.0d);
        }


        /// <summary>
        /// Creates the PdfMatrix instance as a scaled matrix.
        /// </summary>
        /// <param name="sx">The horizontal growth factor.</param>
        /// <param name="sy">The vertical growth factor.</param>
        public static PdfMatrix ScaledMatrix(double sx, double sy)
        {
            return new PdfMatrix(sx, 0.0d, 0.0d, sy, 0.0d, 0.0d);
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public double[] TransformRectangle(double x1, double y1, double x2, double y2)
        {
            // When x1 > x2 the input coordinates come back unchanged and untransformed; y1 > y2 is
            // not checked.
            double[] rect = new double[] { x1, y1, x2, y2 };

            if (x1 > x2)
            {
                return rect;
            }

            // All four corners are transformed because rotation or skew can move any corner to the
            // extreme; the result is the axis-aligned bounding box [minX, minY, maxX, maxY].
            PdfPoint leftTop = TransformPoint(x1, y1);
            PdfPoint leftBottom = TransformPoint(x1, y2);
            PdfPoint rightBottom = TransformPoint(x2, y2);
            PdfPoint rightTop = TransformPoint(x2, y1);

            rect[0] = Math.Min(Math.Min(leftTop.X, leftBottom.X), Math.Min(rightBottom.X, rightTop.X));
            rect[1] = Math.Min(Math.Min(leftTop.Y, leftBottom.Y), Math.Min(rightBottom.Y, rightTop.Y));
            rect[2] = Math.Max(Math.Max(leftTop.X, leftBottom.X), Math.Max(rightBottom.X, rightTop.X));
            rect[3] = Math.Max(Math.Max(leftTop.Y, leftBottom.Y), Math.Max(rightBottom.Y, rightTop.Y));

            return rect;
        }


        #endregion


        internal double GetRotationAngle()
        {
            // The result is in radians and is taken from the image of the x-axis (M11, M12).
            return Math.Atan2(m_M12, m_M11);
        }

        internal PdfPoint GetRotationFreeScale()
        {
            // The unit vector (1,1) is passed through a pure rotation by the same angle and also
            // through this matrix. The ratio of the two results per axis gives the scale with
            // rotation removed.
            PdfPoint[] boxSize = new PdfPoint[] { new PdfPoint(1, 1) };
            PdfPoint[] boxSizeAfter = new PdfPoint[] { new PdfPoint(1, 1) };

            double angle = GetRotationAngle()*180/Math.PI;

            PdfMatrix rotationMatr = new PdfMatrix();
            // The cast to float loses some precision in the angle before the rotation is built.
            rotationMatr.Rotate((float)angle);

            rotationMatr.TransformVectors(boxSize);
            TransformVectors(boxSizeAfter);

            PdfPoint res = new PdfPoint(1, 1);
            // A zero component in the rotated reference would divide by zero, so that axis falls
            // back to a scale of 1.
            res.X = boxSize[0].X != 0 ? Math.Abs(boxSizeAfter[0].X / boxSize[0].X) : 1;
            res.Y = boxSize[0].Y != 0 ? Math.Abs(boxSizeAfter[0].Y / boxSize[0].Y) : 1;

            // If one axis collapses to zero, it takes the other axis's scale so that the result is
            // never (0, y) or (x, 0).
            if (res.Y == 0)
            {
                res.Y = res.X;
            }
            if (res.X == 0)
            {
                res.X = res.Y;
            }

            return res;
        }

        internal PdfPoint GetAxisScale()
        {
            PdfPoint[] xSize = new PdfPoint[] { new PdfPoint(1, 0) };
            TransformVectors(xSize);
            // This is the length of the transformed unit x vector, so for example a 3-by-4
            // skew-free matrix gives x = 3.
            double x = Math.Sqrt(xSize[0].X * xSize[0].X + xSize[0].Y * xSize[0].Y);
            // A length within 1e-7 of 1 snaps to exactly 1, removing rounding noise from
            // rotations.
            if (Math.Abs(1 - x) < 0.0000001)
            {
                x = 1;
            }

            PdfPoint[] ySize = new PdfPoint[] { new PdfPoint(0, 1) };
            TransformVectors(ySize);
            double y = Math.Sqrt(ySize[0].X * ySize[0].X + ySize[0].Y * ySize[0].Y);
            if (Math.Abs(1 - y) < 0.0000001)
            {
                y = 1;
            }

            PdfPoint res = new PdfPoint(x, y);
            return res;
        }


        /// <summary>
        /// The new values go into locals because both new coordinates depend on the old m_x and
        /// m_y.
        /// </summary>
        internal void TransformPointInPlace(PdfPoint point)
        {
            double pointX = m_M11 * point.m_x + m_M21 * point.m_y + m_TX;
            double pointY = m_M12 * point.m_x + m_M22 * point.m_y + m_TY;

            point.m_x = pointX;
            point.m_y = pointY;
        }
    }
}
