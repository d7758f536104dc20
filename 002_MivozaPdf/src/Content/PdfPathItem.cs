/*
 * Holds one segment of a PDF path, made of a type plus its points, and renders it in two ways:
 * ToString gives a readable description, and GetPdfCommand gives the content-stream operator text.
 * Both switch on the type and read points by fixed index, so the points array must hold the count
 * each type uses before either method is called. Items come either from the type-only constructor,
 * with Points then assigned through its internal setter, or as deep copies of an existing item.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public class PdfPathItem
    {
        /// <summary>
        /// Type of the path item.
        /// </summary>
        PdfPathItemType type;

        /// <summary>
        /// Points to construct path item.
        /// </summary>
        PdfPoint[] points;

        #region internal PdfPathItem(PdfPathItemType type)

        /// <summary>
        /// Creates new instance of path item.
        /// </summary>
        /// <param name="type">Type of the new path item.</param>
        internal PdfPathItem(PdfPathItemType type)
        {
            // Points stay unset here, so Points must be assigned before the item is formatted;
            // CloseSubpath is the one type that reads no points.
            this.type = type;
        }

        #endregion

        #region internal PdfPathItem(PdfPathItem other)

        /// <summary>
        /// Makes new path item as a copy of the other.
        /// </summary>
        /// <param name="other">PdfPathItem to copy.</param>
        internal PdfPathItem(PdfPathItem other)
        {
            this.type = other.Type;

            // A source without points, such as a CloseSubpath item, gives a copy whose points also
            // stay unset.
            if (other.Points != null)
            {
                // A new array with a new PdfPoint for each entry keeps the copy's array apart from
                // the source's, so replacing or changing its points does not reach the other item.
                this.points = new PdfPoint[other.Points.Length];

                for (int i = 0; i < this.points.Length; i++)
                {
                    this.points[i] = new PdfPoint(other.Points[i].X, other.Points[i].Y);
                }
            }
        }

        #endregion

        #region public PdfPathItemType Type

        /// <summary>
        /// Gets the path item type.
        /// </summary>
        public PdfPathItemType Type
        {
            get
            {
                return this.type;
            }
        }

        #endregion

        #region public PdfPoint[] Points

        /// <summary>
        /// Gets the path item points.
        /// </summary>
        public PdfPoint[] Points
        {
            get
            {
                // Returns the stored array itself, so writes to its elements change this item.
                return this.points;
            }
            internal set
            {
                this.points = value;
            }
        }

        #endregion

        #region public override string ToString()

        /// <summary>
        /// <see cref="Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // Stays null when the type matches no case below, so callers can receive null.
            string result = null;

            switch (this.type)
            {
                case PdfPathItemType.MoveTo:
                    {
                        // InvariantCulture keeps '.' as the decimal separator, and the 0.######
                        // pattern prints at most six decimals with trailing zeros dropped, e.g.
                        // 2.0 as 2 and 0.1234567 as 0.123457.
                        result = string.Format(CultureInfo.InvariantCulture, "Move to X: {0:0.######} Y: {1:0.######}", this.points[0].X, this.points[0].Y);
                    }; break;

                case PdfPathItemType.LineTo:
                    {
                        result = string.Format(CultureInfo.InvariantCulture, "Line to X: {0:0.######} Y: {1:0.######}", this.points[0].X, this.points[0].Y);
                    }; break;

                case PdfPathItemType.Rectangle:
                    {
                        // A rectangle is stored as two opposite corners, and width and height are
                        // their differences: corners (10,20) and (40,70) give W: 30 H: 50.
                        result = string.Format(CultureInfo.InvariantCulture, "Rectangle to X: {0:0.######} Y: {1:0.######} W: {2:0.######} H: {3:0.######}", this.points[0].X, this.points[0].Y,
                            this.points[1].X - this.points[0].X, this.points[1].Y - this.points[0].Y);
                    }; break;

                case PdfPathItemType.CCurveTo:
                    {
                        // The full curve stores three points: the first control point, the second
                        // control point, then the end point.
                        result = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X2: {2:0.######} Y2: {3:0.######} X3: {4:0.######} Y3: {5:0.######}",
                            this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y, this.points[2].X, this.points[2].Y);
                    }; break;

                case PdfPathItemType.VCurveTo:
                    {
                        // For a v curve the current point serves as the first control point, so
                        // only the second control point and the end point are stored.
                        result = string.Format(CultureInfo.InvariantCulture, "Curve to X2: {0:0.######} Y2: {1:0.######} X3: {2:0.######} Y3: {3:0.######}",
                            this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y);
                    }; break;

                case PdfPathItemType.YCurveTo:
                    {
                        // For a y curve the end point also serves as the second control point, so
                        // the points are the first control point and the end point.
                        result = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X3: {2:0.######} Y3: {3:0.######}",
                            this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y);
                    }; break;

                case PdfPathItemType.CloseSubpath:
                    {
                        result = "Close subpath";
                    }; break;
            }

            return result;
        }

        #endregion

        #region internal string GetPdfCommand()

        /// <summary>
        /// Gets PDF command.
        /// </summary>
        /// <returns>The  PDF command.</returns>
        internal string GetPdfCommand()
        {
            // Stays null when no case matches; each case writes its operands before the operator
            // letter, as PDF content streams require.
            string result = null;

            switch (this.type)
            {
                case PdfPathItemType.MoveTo:
                    {
                        // Uses the same invariant six-decimal formatting as ToString, so the
                        // emitted numbers read the same under any locale.
                        result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} m", this.points[0].X, this.points[0].Y);
                    }; break;

                case PdfPathItemType.LineTo:
                    {
                        result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} l", this.points[0].X, this.points[0].Y);
                    }; break;

                case PdfPathItemType.Rectangle:
                    {
                        // The re operator takes x, y, width and height, so stored corners (10,20)
                        // and (40,70) emit "10 20 30 50 re".
                        result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} re", this.points[0].X, this.points[0].Y,
                            this.points[1].X - this.points[0].X, this.points[1].Y - this.points[0].Y);
                    }; break;

                case PdfPathItemType.CCurveTo:
                    {
                        result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} {4:0.######} {5:0.######} c",
                            this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y, this.points[2].X, this.points[2].Y);
                    }; break;

                case PdfPathItemType.VCurveTo:
                    {
                        result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} v",
                            this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y);
                    }; break;

                case PdfPathItemType.YCurveTo:
                    {
                        result = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} y",
                            this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y);
                    }; break;

                case PdfPathItemType.CloseSubpath:
                    {
                        // The h operator closes the current subpath and takes no operands.
                        result = "h";
                    }; break;
            }

            return result;
        }

        #endregion
    }
}
