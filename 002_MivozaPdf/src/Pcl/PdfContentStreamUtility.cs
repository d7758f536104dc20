/*
 * Writes PDF content stream operators as text into a caller-supplied Stream through
 * PdfTokenWriter, and computes the geometry some of them need: point rotation, page rotation
 * matrices, rectangle clipping of polygons and Bézier approximation of elliptical arcs. The
 * rectangle, rounded box, ellipse and arc writers compute their points, rotate them around the box
 * corner (x, y) with RotatePoint, and then call the small m, l, c, v, y and h writers. The path
 * writers neither paint nor clip; the caller follows them with a painting operator such as S, f or
 * B, or with ClipNonZero or ClipEvenOdd. The methods keep no state between calls, so nesting q/Q,
 * BT/ET and marked-content pairs correctly is up to the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfContentStreamUtility
    {
        #region --- Static methods --------------------------------------------------------------

        // Utilities...........................................................................

        /// <summary>
        /// Calculates coordinates of rotated point.
        /// </summary>
        /// <param name="ox">X coordinate of rotation center.</param>
        /// <param name="oy">Y coordinate of rotation center.</param>
        /// <param name="x">X coordinate of point to rotate.</param>
        /// <param name="y">Y coordinate of point to rotate.</param>
        /// <param name="angle">Rotation angle.</param>
        /// <param name="rx">resulting X coordinate of rotated point.</param>
        /// <param name="ry">resulting Y coordinate of rotated point.</param>
        internal static void RotatePoint(double ox, double oy, double x, double y, double angle, out double rx, out double ry)
        {
            rx = x;
            ry = y;
            // Converts the point to polar form around (ox, oy), measuring the angle from oy - y so
            // that Y counts downward, adds the angle in degrees, and converts back. Example:
            // center (0, 0), point (1, 0), angle 90: radius 1, alpha 0 becomes 90, giving rx = 0
            // and ry = -1. If the point is the center itself, radius is 0 and the result is the
            // center whatever the angle.
            double radius = Math.Sqrt((x - ox) * (x - ox) + (y - oy) * (y - oy));
            double alpha = Math.Atan2(oy - y, x - ox) * 180 / Math.PI;
            alpha += angle;
            rx = ox + radius * Math.Cos(alpha * Math.PI / 180);
            ry = oy - radius * Math.Sin(alpha * Math.PI / 180);
        }

        /// <summary>
        /// Calculate rotation radius.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        internal static double DisconnectWindow(double[] p)
        {
            // Builds a PdfMatrix from the array and returns its Skew property as the result;
            // nothing else is read from p here.
            PdfMatrix m = new PdfMatrix(p);
            return m.Skew;
        }

        /// <summary>
        /// Calculates matrix for rotation coordinate change by 90, 180 or 270 degrees. 
        /// </summary>
        /// <param name="pageBox"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        internal static double[] GetRotationMatrix(double[] pageBox, int angle)
        {
            // m stays null for any angle other than 0, 90, 180 or 270, including -90 and 360, so
            // callers get null back for those. Array positions follow the PDF cm order a b c d e
            // f, where a point maps to (a x + c y + e, b x + d y + f).
            double[] m = null;

            switch (angle)
            {
                case 0:
                {
                    // Pure translation that moves the box corner at (pageBox[0], pageBox[1]) to
                    // the origin.
                    m = new double[6];
                    m[0] = 1;
                    m[3] = 1;
                    m[4] = -pageBox[0];
                    m[5] = -pageBox[1];
                    break;
                }

                case 90:
                {
                    // With pageBox 0 0 612 792 this gives 0 1 -1 0 792 0, so (x, y) maps to (792 -
                    // y, x) and the point (0, 0) lands at (792, 0).
                    m = new double[6];
                    m[1] = 1;
                    m[2] = -1;
                    m[4] = pageBox[3];
                    m[5] = -pageBox[0];
                    break;
                }

                case 180:
                {
                    // Negates both axes and shifts by pageBox[2] and pageBox[3], so the point
                    // (pageBox[2], pageBox[3]) maps to the origin.
                    m = new double[6];
                    m[0] = -1;
                    m[3] = -1;
                    m[4] = pageBox[2];
                    m[5] = pageBox[3];
                    break;
                }

                case 270:
                {
                    // Here (x, y) maps to (y - pageBox[1], pageBox[2] - x), so the point
                    // (pageBox[2], pageBox[1]) lands on the origin.
                    m = new double[6];
                    m[1] = -1;
                    m[2] = 1;
                    m[4] = -pageBox[1];
                    m[5] = pageBox[2];
                    break;
                }
            }

            return m;
        }

        /// <summary>
        /// Calculates if specified rectangle intersects with polygon.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        internal static bool IntersectsPolygon(PdfStandardRectangle rectangle, PdfPoint[] points)
        {
            // Whatever ProcessPoints returns decides the answer; only a non-empty array counts as
            // an intersection.
            PdfPoint[] ip = rectangle.ProcessPoints(points);
            return ip.Length > 0;
        }

        /// <summary>
        /// Clips polygon using rectangle.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        internal static PdfPoint[] ClipPolygon(PdfPoint[] rectangle, PdfPoint[] points)
        {
            // Sutherland-Hodgman style: each stage walks the closed polygon edge by edge, keeps
            // the part on one side of one rectangle edge, and feeds its output to the next stage.
            // rectangle[0] supplies the lower X and Y bounds and rectangle[1] the upper ones, so
            // the order of the two points matters. An empty input, or a polygon wholly outside one
            // bound, yields an empty array.
            List<PdfPoint> d = ClipTop(rectangle[1].Y, new List<PdfPoint>(points));
            d = ClipRight(rectangle[1].X, d);
            d = ClipBottom(rectangle[0].Y, d);
            d = ClipLeft(rectangle[0].X, d);
            return d.ToArray();
        }

        private static List<PdfPoint> ClipTop(double y, List<PdfPoint> points)
        {
            // Points on or below the line (Y <= y) are kept; a point exactly on the line counts as
            // inside and adds no crossing point.
            List<PdfPoint> result = new List<PdfPoint>();

            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint start = points[i];
                // The last point pairs with the first, so the closing edge of the polygon is
                // clipped too.
                PdfPoint end = (i == (points.Count - 1)) ? points[0] : points[i + 1];

                if (start.Y <= y)
                {
                    result.Add(start);
                }

                // Only strict crossings add a point, and it goes right after the start point, so
                // the output keeps the polygon's winding order. Example: y = 10 and edge (0, 0) to
                // (10, 20) keep (0, 0) and then add (5, 10).
                if (((start.Y < y) && (end.Y > y)) || ((start.Y > y) && (end.Y < y)))
                {
                    // A vertical edge would make the slope in GetLineCoefficients divide by zero, so its
                    // crossing is built directly.
                    if (start.X == end.X)
                    {
                        result.Add(new PdfPoint(start.X, y));
                    }
                    else
                    {
                        // A strict crossing means the edge is not horizontal, so the slope from
                        // GetLineCoefficients is non-zero and the division in GetCrossingAtY is
                        // defined.
                        PdfPoint c = GetCrossingAtY(y, start, end);
                        result.Add(c); ;
                    }
                }
            }

            return result;
        }

        private static List<PdfPoint> ClipRight(double x, List<PdfPoint> points)
        {
            List<PdfPoint> result = new List<PdfPoint>();

            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint start = points[i];
                PdfPoint end = (i == (points.Count - 1)) ? points[0] : points[i + 1];

                // Mirrors ClipTop on the X axis: points with X <= x stay, and an edge crossing x
                // gets an extra point at x.
                if (start.X <= x)
                {
                    result.Add(start);
                }

                if (((start.X < x) && (end.X > x)) || ((start.X > x) && (end.X < x)))
                {
                    // A horizontal edge keeps its Y at the crossing, so the point is built
                    // directly without the line equation.
                    if (start.Y == end.Y)
                    {
                        result.Add(new PdfPoint(x, start.Y));
                    }
                    else
                    {
                        // A strict crossing in X means start.X differs from end.X, so
                        // GetLineCoefficients divides by a non-zero value here.
                        PdfPoint c = GetCrossingAtX(x, start, end);
                        result.Add(c); ;
                    }
                }
            }

            return result;
        }

        private static List<PdfPoint> ClipBottom(double y, List<PdfPoint> points)
        {
            List<PdfPoint> result = new List<PdfPoint>();

            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint start = points[i];
                PdfPoint end = (i == (points.Count - 1)) ? points[0] : points[i + 1];

                // Same as ClipTop, but keeps the side with Y >= y, which removes what lies
                // below the rectangle.
                if (start.Y >= y)
                {
                    result.Add(start);
                }

                // The same crossing test as in ClipTop, written with its two cases in the other
                // order.
                if (((start.Y > y) && (end.Y < y)) || ((start.Y < y) && (end.Y > y)))
                {
                    if (start.X == end.X)
                    {
                        result.Add(new PdfPoint(start.X, y));
                    }
                    else
                    {
                        PdfPoint c = GetCrossingAtY(y, start, end);
                        result.Add(c); ;
                    }
                }
            }

            return result;
        }

        private static List<PdfPoint> ClipLeft(double x, List<PdfPoint> points)
        {
            List<PdfPoint> result = new List<PdfPoint>();

            for (int i = 0; i < points.Count; i++)
            {
                PdfPoint start = points[i];
                PdfPoint end = (i == (points.Count - 1)) ? points[0] : points[i + 1];

                // Same as ClipRight, but keeps X >= x, which removes what lies left of the
                // rectangle.
                if (start.X >= x)
                {
                    result.Add(start);
                }

                if (((start.X < x) && (end.X > x)) || ((start.X > x) && (end.X < x)))
                {
                    if (start.Y == end.Y)
                    {
                        result.Add(new PdfPoint(x, start.Y));
                    }
                    else
                    {
                        // As in ClipRight, the strict crossing guarantees differing X values for
                        // the line equation.
                        PdfPoint c = GetCrossingAtX(x, start, end);
                        result.Add(c); ;
                    }
                }
            }

            return result;
        }

        private static PdfPoint GetCrossingAtX(double x, PdfPoint start, PdfPoint end)
        {
            double a;
            double b;
            GetLineCoefficients(start, end, out a, out b);

            // Evaluates the line y = a x + b at the given x; both callers reach this only for
            // edges that are not vertical.
            PdfPoint result = new PdfPoint();
            result.X = x;
            result.Y = a * x + b;
            return result;
        }

        private static PdfPoint GetCrossingAtY(double y, PdfPoint start, PdfPoint end)
        {
            double a;
            double b;
            GetLineCoefficients(start, end, out a, out b);

            // Solves y = a x + b for x, so a must be non-zero; ClipTop and ClipBottom only reach
            // here for edges that are neither vertical nor horizontal.
            PdfPoint result = new PdfPoint();
            result.X = (y - b) / a;
            result.Y = y;
            return result;
        }

        private static void GetLineCoefficients(PdfPoint start, PdfPoint end, out double a, out double b)
        {
            // a is the slope; b is the intercept y1 - a x1 put over one denominator, (y1 x2 - y2
            // x1) / (x2 - x1). Example: (0, 0) to (10, 20) gives a = 2 and b = 0. Equal X values
            // would divide by zero, which every caller rules out first.
            a = (end.Y - start.Y) / (end.X - start.X);
            b = (start.Y * end.X - end.Y * start.X) / (end.X - start.X);
        }


        /// <summary>
        /// Finds bézier curves to approximate circle or its part.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="startAngle"></param>
        /// <param name="sweepAngle"></param>
        /// <returns></returns>
        internal static double[] GetArcCurves(double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            // Number of curves for arc, to approximate if it is over 90°.
            int ncurves;

            // Every curve angle.
            double angle;

            // Sweeps up to 90° in either direction become one curve; larger sweeps are cut into
            // equal pieces, none over 90°. Example: a sweep of 200 gives ncurves = ceil(200 / 90)
            // = 3 and pieces of about 66.67°, so the result holds 24 values.
            if (Math.Abs(sweepAngle) <= 90)
            {
                // Angle is less then 90°.
                angle = sweepAngle;
                ncurves = 1;
            }
            else
            {
                // More then one curve.
                ncurves = (int)Math.Ceiling(Math.Abs(sweepAngle) / 90);
                angle = sweepAngle / ncurves;
            }

            // Result values.
            double[] result = new double[ncurves * 8];

            // rx and ry are the half axes of the ellipse bounded by x, y, width and height, whose
            // center is (x + width / 2, y + height / 2).
            double rx = width / 2;
            double ry = height / 2;

            // angle in radians half of current curve angle.
            double alpha = (double)(angle * Math.PI / 360);
            // cs is the handle length as a fraction of the radius: 4(1 - cos α) / (3 sin α), which
            // equals 4/3 tan(α / 2), with α half the piece angle. For a 90° piece α is 45° and cs
            // is about 0.5523. The absolute value drops the sign, which the two branches below
            // restore.
            double cs = (double)Math.Abs(4 * (1 - Math.Cos(alpha)) / (3 * Math.Sin(alpha)));

            for (int i = 0; i < ncurves; i++)
            {
                // Calculate start and end angles cos, sin of i curve.
                double mx = x + width / 2;
                double my = y + height / 2;

                // a1 and a2 are the start and end of piece i in radians; each piece starts where
                // the previous one ended, so consecutive curves share an end point.
                double a1 = (double)((startAngle + i * angle) * Math.PI / 180);
                double a2 = (double)((startAngle + (i + 1) * angle) * Math.PI / 180);

                // s1 and s2 hold cosines and c1 and c2 hold sines, as the names stand; Y is
                // computed as my - ry * sin, so a growing angle moves toward smaller Y.
                double s1 = (double)Math.Cos(a1);
                double s2 = (double)Math.Cos(a2);
                double c1 = (double)Math.Sin(a1);
                double c2 = (double)Math.Sin(a2);

                // Fill values for i curve.
                if (angle > 0)
                {
                    // Each piece fills 8 slots: start point, first control point, second control
                    // point and end point. The first control point leaves the start along the
                    // tangent (-rx sin, -ry cos) scaled by cs, and the second comes back into the
                    // end along the same tangent.
                    result[8 * i] = mx + rx * s1;
                    result[8 * i + 1] = my - ry * c1;

                    result[8 * i + 2] = mx + rx * (s1 - cs * c1);
                    result[8 * i + 3] = my - ry * (c1 + cs * s1);

                    result[8 * i + 4] = mx + rx * (s2 + cs * c2);
                    result[8 * i + 5] = my - ry * (c2 - cs * s2);

                    result[8 * i + 6] = mx + rx * s2;
                    result[8 * i + 7] = my - ry * c2;
                }
                else
                {
                    // With a negative piece angle the arc runs the other way, so both handles flip
                    // to the opposite tangent direction.
                    result[8 * i] = mx + rx * s1;
                    result[8 * i + 1] = my - ry * c1;

                    result[8 * i + 2] = mx + rx * (s1 + cs * c1);
                    result[8 * i + 3] = my - ry * (c1 - cs * s1);

                    result[8 * i + 4] = mx + rx * (s2 - cs * c2);
                    result[8 * i + 5] = my - ry * (c2 + cs * s2);

                    result[8 * i + 6] = mx + rx * s2;
                    result[8 * i + 7] = my - ry * c2;
                }
            }

            return result;
        }

        // Graphics state operators............................................................

        internal static void WriteRotation(Stream stream, double x, double y, double width, double height, int angle)
        {
            // Each branch writes a translation followed by a rotation, a flip, or both; because cm
            // multiplies onto the current matrix, the operator written last acts first on user
            // coordinates. Any angle other than 0, 90, 180, 270 or -90 writes nothing.
            if (angle == 0)
            {
                PdfTokenWriter.WriteText(stream, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(stream, x, height);
                PdfTokenWriter.WriteText(stream, "cm\n");
                // Angle 0 moves the origin to (x, height) and negates Y, giving a coordinate
                // system in which Y grows downward.
                PdfTokenWriter.WriteText(stream, "1 0 0 -1 0 0 cm\n");
            }

            if (angle == 90)
            {
                PdfTokenWriter.WriteText(stream, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(stream, x, y);
                PdfTokenWriter.WriteText(stream, "cm\n");
                // After the move to (x, y), 0 1 -1 0 turns the axes a quarter turn, and the final
                // matrix again negates Y.
                PdfTokenWriter.WriteText(stream, "0 1 -1 0 0 0 cm\n");
                PdfTokenWriter.WriteText(stream, "1 0 0 -1 0 0 cm\n");
            }

            if (angle == 180)
            {
                PdfTokenWriter.WriteText(stream, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(stream, width, y);
                PdfTokenWriter.WriteText(stream, "cm\n");
                // For 180 the matrix -1 0 0 1 mirrors X only; this branch writes no separate Y
                // flip.
                PdfTokenWriter.WriteText(stream, "-1 0 0 1 0 0 cm\n");
            }

            // 270 and -90 share one branch, and the origin moves to (width, height).
            if ((angle == 270) || (angle == -90))
            {
                PdfTokenWriter.WriteText(stream, "1 0 0 1 ");
                PdfTokenWriter.WriteNumber(stream, width, height);
                PdfTokenWriter.WriteText(stream, "cm\n");
                PdfTokenWriter.WriteText(stream, "0 -1 1 0 0 0 cm\n");
                PdfTokenWriter.WriteText(stream, "1 0 0 -1 0 0 cm\n");
            }
        }

        internal static void SetLineWidth(Stream stream, double width)
        {
            // Like every setter here, the operand is written before its operator, following PDF's
            // postfix syntax; values pass through without range checks.
            PdfTokenWriter.WriteNumber(stream, width);
            PdfTokenWriter.WriteText(stream, "w\n");
        }

        internal static void SetMiterLimit(Stream stream, double miterLimit)
        {
            PdfTokenWriter.WriteNumber(stream, miterLimit);
            PdfTokenWriter.WriteText(stream, "M\n");
        }

        internal static void SetLineCap(Stream stream, int lineCap)
        {
            // lineCap is written as the integer cap style code for J.
            PdfTokenWriter.WriteNumber(stream, lineCap);
            PdfTokenWriter.WriteText(stream, "J\n");
        }

        internal static void SetLineJoin(Stream stream, int lineJoin)
        {
            // lineJoin is written as the integer join style code for j.
            PdfTokenWriter.WriteNumber(stream, lineJoin);
            PdfTokenWriter.WriteText(stream, "j\n");
        }

        internal static void SetDashPattern(Stream stream, double[] dash, double phase)
        {
            // A null array writes the solid-line form, an empty dash array with phase 0, and the
            // phase argument is ignored.
            if (dash == null)
            {
                PdfTokenWriter.WriteText(stream, "[] 0 d\n");
            }
            else
            {
                PdfTokenWriter.WriteText(stream, "[");
                // The elements go inside brackets as a PDF array, followed by the phase and then
                // d.
                PdfTokenWriter.WriteNumber(stream, dash);
                PdfTokenWriter.WriteText(stream, "] ");
                PdfTokenWriter.WriteNumber(stream, phase);
                PdfTokenWriter.WriteText(stream, "d\n");
            }
        }

        internal static void ConcatMatrix(Stream stream, double scaleX, double shearY, double shearX, double scaleY, double transateX, double translateY)
        {
            // Operand order is a b c d e f of the cm matrix, so shearY is written before shearX.
            PdfTokenWriter.WriteNumber(stream, scaleX, shearY, shearX, scaleY, transateX, translateY);
            PdfTokenWriter.WriteText(stream, "cm\n");
        }

        internal static void SetGraphicsState(Stream stream, string parameterName)
        {
            // parameterName is written verbatim, with no escaping, ahead of gs.
            PdfTokenWriter.WriteText(stream, parameterName);
            PdfTokenWriter.WriteText(stream, " gs\n");
        }

        internal static void SaveGraphicsState(Stream stream)
        {
            // Each q needs a matching Q later in the same stream; the pair brackets graphics state
            // changes such as clips and matrices.
            PdfTokenWriter.WriteText(stream, "q\n");
        }

        internal static void RestoreGraphicsState(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "Q\n");
        }

        internal static void ClipNonZero(Stream stream)
        {
            // W marks the current path as the clipping path and n ends it without painting, so the
            // path must be built just before this call.
            PdfTokenWriter.WriteText(stream, "W\nn\n");
        }

        internal static void ClipEvenOdd(Stream stream)
        {
            // Same as ClipNonZero, but the clip uses the even-odd rule.
            PdfTokenWriter.WriteText(stream, "W*\nn\n");
        }

        internal static void SetStrokeColorSpace(Stream stream, string resourceKey)
        {
            // resourceKey is written verbatim before CS; the color space must exist under that key
            // in the resources.
            PdfTokenWriter.WriteText(stream, resourceKey);
            PdfTokenWriter.WriteText(stream, " CS\n");
        }

        internal static void SetFillColorSpace(Stream stream, string resourceKey)
        {
            PdfTokenWriter.WriteText(stream, resourceKey);
            PdfTokenWriter.WriteText(stream, " cs\n");
        }

        internal static void SetStrokeColor(Stream stream, PdfColorSpace colorSpace, double[] colorComponents, int operatorIndex, int componentCount)
        {
            // The operator comes from colorSpace.StrokeOperator, so the same numbers produce
            // whichever color operator that space reports.
            PdfTokenWriter.WriteNumber(stream, colorComponents, operatorIndex, componentCount);
            PdfTokenWriter.WriteText(stream, colorSpace.StrokeOperator + "\n");
        }

        internal static void SetStrokeColorN(Stream stream, PdfColorSpace colorSpace, string patternCode, double[] colorComponents, int operatorIndex, int componentCount)
        {
            // Either part can be left out: null components skip the numbers, and a null
            // patternCode skips the pattern name. Components come first, then the name, as SCN
            // takes them.
            if (colorComponents != null)
            {
                PdfTokenWriter.WriteNumber(stream, colorComponents, operatorIndex, componentCount);
            }

            if (patternCode != null)
            {
                PdfTokenWriter.WriteText(stream, patternCode + " ");
            }

            PdfTokenWriter.WriteText(stream, "SCN\n");
        }

        internal static void SetFillColor(Stream stream, PdfColorSpace colorSpace, double[] colorComponents, int operatorIndex, int componentCount)
        {
            PdfTokenWriter.WriteNumber(stream, colorComponents, operatorIndex, componentCount);
            // The fill counterpart of SetStrokeColor, taking its operator from
            // colorSpace.FillOperator.
            PdfTokenWriter.WriteText(stream, colorSpace.FillOperator + "\n");
        }

        internal static void SetFillColorN(Stream stream, PdfColorSpace colorSpace, string patternCode, double[] colorComponents, int operatorIndex, int componentCount)
        {
            if (colorComponents != null)
            {
                // Same layout as SetStrokeColorN, ending with the non-stroking scn operator.
                PdfTokenWriter.WriteNumber(stream, colorComponents, operatorIndex, componentCount);
            }

            if (patternCode != null)
            {
                PdfTokenWriter.WriteText(stream, patternCode + " ");
            }

            PdfTokenWriter.WriteText(stream, "scn\n");
        }

        // Graphics operators..................................................................

        internal static void StrokePath(Stream stream)
        {
            // S, f, f*, B, B* and n each end the current path; after any of them a new path has to
            // start with m.
            PdfTokenWriter.WriteText(stream, "S\n");
        }

        internal static void FillPath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "f\n");
        }

        internal static void FillPathEvenOdd(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "f*\n");
        }

        internal static void FillStrokePath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "B\n");
        }

        internal static void FillStrokePathEvenOdd(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "B*\n");
        }

        internal static void EndPath(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "n\n");
        }

        internal static void PaintShading(Stream stream, string shadingName)
        {
            // The named shading is painted over the current clip; no path is used.
            PdfTokenWriter.WriteText(stream, shadingName);
            PdfTokenWriter.WriteText(stream, " sh\n");
        }

        internal static void ClosePath(Stream stream)
        {
            // h adds a straight segment back to the start of the current subpath.
            PdfTokenWriter.WriteText(stream, "h\n");
        }

        internal static void MoveTo(Stream stream, double x, double y)
        {
            // m starts a new subpath at (x, y); l, c, v and y below all extend it from the current
            // point.
            PdfTokenWriter.WriteNumber(stream, x, y);
            PdfTokenWriter.WriteText(stream, "m\n");
        }

        internal static void LineTo(Stream stream, double x, double y)
        {
            PdfTokenWriter.WriteNumber(stream, x, y);
            PdfTokenWriter.WriteText(stream, "l\n");
        }

        internal static void CurveTo(Stream stream, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            PdfTokenWriter.WriteNumber(stream, x2, y2, x3, y3, x4, y4);
            PdfTokenWriter.WriteText(stream, "c\n");
        }

        internal static void CurveToV(Stream stream, double x3, double y3, double x4, double y4)
        {
            // v uses the current point as the first control point, so only the second control
            // point and the end point are written.
            PdfTokenWriter.WriteNumber(stream, x3, y3, x4, y4);
            PdfTokenWriter.WriteText(stream, "v\n");
        }

        internal static void CurveToY(Stream stream, double x2, double y2, double x3, double y3)
        {
            // y uses the end point as the second control point, so only the first control point
            // and the end point are written.
            PdfTokenWriter.WriteNumber(stream, x2, y2, x3, y3);
            PdfTokenWriter.WriteText(stream, "y\n");
        }

        internal static void DrawLine(Stream stream, double x, double y, double x2, double y2)
        {
            // The path is only built here; nothing appears until a painting operator follows.
            MoveTo(stream, x, y);
            LineTo(stream, x2, y2);
        }

        internal static void DrawRectangle(Stream stream, double x, double y, double w, double h, double r)
        {
            // Calculate points of polygon.
            double x1, y1, x2, y2, x3, y3, x4, y4, x5, y5;

            // Three corners are rotated by r degrees around (x, y); that corner is the center and
            // stays put. Example: x = y = 0, w = 10, h = 5, r = 90 gives corners (0, 0), (0, -10),
            // (5, -10) and (5, 0).
            RotatePoint(x, y, x + w, y, r, out x1, out y1);
            RotatePoint(x, y, x + w, y + h, r, out x2, out y2);
            RotatePoint(x, y, x, y + h, r, out x3, out y3);

            // Draw polygon.
            MoveTo(stream, x, y);
            LineTo(stream, x1, y1);
            LineTo(stream, x2, y2);
            LineTo(stream, x3, y3);
            // The subpath is closed so that strokes join at the first corner; the caller still has
            // to paint it.
            ClosePath(stream);
        }

        internal static void CopyEmulator(Stream stream, double x, double y, double w, double h, double r, double ky, double kx)
        {
            // Calculate points of polygon.
            double x1 = x;
            double y1 = y;

            double x2 = x + w;
            double y2 = y;

            double x3 = x + w;
            double y3 = y + h;

            double x4 = x;
            double y4 = y + h;

            // The p and pp points are where each straight side stops short of a corner; the c
            // points are the corners themselves, used as the single control point of each y curve.
            double px1 = x1 + r / 2;
            double py1 = y1;
            double px2 = x2 - r / 2;
            double py2 = y2;
            double cx1 = x2;
            double cy1 = y2;
            double px3 = x2;
            double py3 = y2 + ky / 2;
            double ppx1 = x3;
            double ppy1 = y3 - ky / 2;
            double cx2 = x3;
            double cy2 = y3;
            double px4 = x3 - r / 2;
            double py4 = y3;
            double ppx2 = x4 + r / 2;
            double ppy2 = y4;
            double cx3 = x4;
            double cy3 = y4;
            double px5 = x4;
            double py5 = y4 - ky / 2;
            double ppx3 = x1;
            double ppy3 = y1 + ky / 2;

            // Transform coordinates by rotation.
            RotatePoint(x, y, x2, y2, kx, out x2, out y2);
            RotatePoint(x, y, x3, y3, kx, out x3, out y3);
            RotatePoint(x, y, x4, y4, kx, out x4, out y4);
            RotatePoint(x, y, px1, py1, kx, out px1, out py1);
            RotatePoint(x, y, px2, py2, kx, out px2, out py2);
            RotatePoint(x, y, cx1, cy1, kx, out cx1, out cy1);
            RotatePoint(x, y, px3, py3, kx, out px3, out py3);
            RotatePoint(x, y, ppx1, ppy1, kx, out ppx1, out ppy1);
            RotatePoint(x, y, cx2, cy2, kx, out cx2, out cy2);
            RotatePoint(x, y, px4, py4, kx, out px4, out py4);
            RotatePoint(x, y, ppx2, ppy2, kx, out ppx2, out ppy2);
            RotatePoint(x, y, cx3, cy3, kx, out cx3, out cy3);
            RotatePoint(x, y, px5, py5, kx, out px5, out py5);
            RotatePoint(x, y, ppx3, ppy3, kx, out ppx3, out ppy3);

            // Draw polygon.
            MoveTo(stream, px1, py1);
            LineTo(stream, px2, py2);
            // Each CurveToY bends from the end of one side to the start of the next, with the
            // corner as its control point. The path ends back on (px1, py1) without an h operator.
            CurveToY(stream, cx1, cy1, px3, py3);
            LineTo(stream, ppx1, ppy1);
            CurveToY(stream, cx2, cy2, px4, py4);
            LineTo(stream, ppx2, ppy2);
            CurveToY(stream, cx3, cy3, px5, py5);
            LineTo(stream, ppx3, ppy3);
            CurveToY(stream, x, y, px1, py1);
        }

        internal static void DrawRoundedRectangle(Stream stream, double x, double y, double w, double h, double r, double ky, double kx)
        {
            // kappa 0.55 is the handle fraction for each quarter ellipse, close to 4/3 tan(22.5°),
            // which is about 0.5523. The corner radii are r / 2 along X and ky / 2 along Y.
            double kappa = 0.55;
            double rx = r / 2;
            double ry = ky / 2;

            // Read with Y up, the points run counterclockwise from the bottom side: bottom, right,
            // top and left edges, each followed by a quarter ellipse. Several names take other
            // roles in the drawing calls below, so read each point's role from those calls.
            double x1 = x + rx;
            double y1 = y;

            double x2 = x + w - rx;
            double y2 = y;

            double cx1 = x + w - rx + kappa * rx;
            double cy1 = y;

            double ppx1 = x + w;
            double ppy1 = y + ry - kappa * ry;

            double x3 = x + w;
            double y3 = y + ry;

            double cx2 = x + w;
            double cy2 = y + h - ry;

            double ppx2 = x + w;
            double ppy2 = y + h - ry + kappa * ry;

            double x4 = x + w - rx + kappa * rx;
            double y4 = y + h;

            double cx3 = x + w - rx;
            double cy3 = y + h;

            double ppx3 = x + rx;
            double ppy3 = y + h;

            double x5 = x + rx - kappa * rx;
            double y5 = y + h;

            double cx4 = x;
            double cy4 = y + h - ry + kappa * ry;

            double ppx4 = x;
            double ppy4 = y + h - ry;

            double x6 = x;
            double y6 = y + ry;

            double cx5 = x;
            double cy5 = y + ry - kappa * ry;

            double ppx5 = x + rx - kappa * rx;
            double ppy5 = y;

            double x7 = x + rx;
            double y7 = y;

            // Transform points by rotation.
            RotatePoint(x, y, x1, y1, kx, out x1, out y1);
            RotatePoint(x, y, x2, y2, kx, out x2, out y2);
            RotatePoint(x, y, cx1, cy1, kx, out cx1, out cy1);
            RotatePoint(x, y, ppx1, ppy1, kx, out ppx1, out ppy1);
            RotatePoint(x, y, x3, y3, kx, out x3, out y3);
            RotatePoint(x, y, cx2, cy2, kx, out cx2, out cy2);
            RotatePoint(x, y, ppx2, ppy2, kx, out ppx2, out ppy2);
            RotatePoint(x, y, x4, y4, kx, out x4, out y4);
            RotatePoint(x, y, cx3, cy3, kx, out cx3, out cy3);
            RotatePoint(x, y, ppx3, ppy3, kx, out ppx3, out ppy3);
            RotatePoint(x, y, x5, y5, kx, out x5, out y5);
            RotatePoint(x, y, cx4, cy4, kx, out cx4, out cy4);
            RotatePoint(x, y, ppx4, ppy4, kx, out ppx4, out ppy4);
            RotatePoint(x, y, x6, y6, kx, out x6, out y6);
            RotatePoint(x, y, cx5, cy5, kx, out cx5, out cy5);
            RotatePoint(x, y, ppx5, ppy5, kx, out ppx5, out ppy5);
            RotatePoint(x, y, x7, y7, kx, out x7, out y7);

            // Draw vector.
            MoveTo(stream, x1, y1);
            LineTo(stream, x2, y2);
            // Each CurveTo takes two handles and ends on the next side; the first one, for
            // example, curves from (x + w - rx, y) to (x + w, y + ry). The path returns to its
            // start without an h.
            CurveTo(stream, cx1, cy1, ppx1, ppy1, x3, y3);
            LineTo(stream, cx2, cy2);
            CurveTo(stream, ppx2, ppy2, x4, y4, cx3, cy3);
            LineTo(stream, ppx3, ppy3);
            CurveTo(stream, x5, y5, cx4, cy4, ppx4, ppy4);
            LineTo(stream, x6, y6);
            CurveTo(stream, cx5, cy5, ppx5, ppy5, x7, y7);
        }

        internal static void DrawPolygon(Stream stream, double[] segment)
        {
            // segment is a flat list x0, y0, x1, y1 and so on; the first pair starts the subpath
            // and each further pair adds a straight line. Example: 0 0 10 0 10 10 writes one m,
            // two l and an h.
            MoveTo(stream, segment[0], segment[1]);

            for (int i = 0x2; i < segment.Length; i += 0x2)
            {
                LineTo(stream, segment[i], segment[i + 0x1]);
            }

            ClosePath(stream);
        }

        internal static void DrawPolygons(Stream stream, double[][] segments)
        {
            // Each polygon becomes its own closed subpath within one path, so the later fill rule,
            // f or f*, decides whether inner polygons act as holes.
            for (int i = 0; i < segments.Length; i++)
            {
                DrawPolygon(stream, segments[i]);
            }
        }

        internal static void DrawEllipse(Stream stream, double x, double y, double width, double height, double r)
        {
            // Four curves with handle fraction 0.55 trace the ellipse inside the box x, y, width,
            // height. Read with Y up, they start at the middle of the right side, (x + width, y +
            // ry), and pass through the top middle, left middle and bottom middle.
            double kappa = 0.55;
            double rx = width / 2;
            double ry = height / 2;

            double x1 = x + width;
            double y1 = y + ry;

            double x2 = x + width;
            double y2 = y + ry + kappa * ry;
            double x3 = x + width / 2 + kappa * rx;
            double y3 = y + height;

            double x4 = x + rx;
            double y4 = y + height;
            double x5 = x + rx - kappa * rx;
            double y5 = y + height;

            double x6 = x;
            double y6 = y + ry + kappa * ry;
            double x7 = x;
            double y7 = y + ry;
            double x8 = x;
            double y8 = y + ry - kappa * ry;

            double x9 = x + rx - kappa * rx;
            double y9 = y;
            double x10 = x + rx;
            double y10 = y;

            double x11 = x + rx + kappa * rx;
            double y11 = y;
            double x12 = x + width;
            double y12 = y + ry - kappa * ry;

            // Transform coordinates by rotation.
            RotatePoint(x, y, x1, y1, r, out x1, out y1);
            RotatePoint(x, y, x2, y2, r, out x2, out y2);
            RotatePoint(x, y, x3, y3, r, out x3, out y3);
            RotatePoint(x, y, x4, y4, r, out x4, out y4);
            RotatePoint(x, y, x5, y5, r, out x5, out y5);
            RotatePoint(x, y, x6, y6, r, out x6, out y6);
            RotatePoint(x, y, x7, y7, r, out x7, out y7);
            RotatePoint(x, y, x8, y8, r, out x8, out y8);
            RotatePoint(x, y, x9, y9, r, out x9, out y9);
            RotatePoint(x, y, x10, y10, r, out x10, out y10);
            RotatePoint(x, y, x11, y11, r, out x11, out y11);
            RotatePoint(x, y, x12, y12, r, out x12, out y12);

            // Draw vector.
            MoveTo(stream, x1, y1);
            CurveTo(stream, x2, y2, x3, y3, x4, y4);
            CurveTo(stream, x5, y5, x6, y6, x7, y7);
            CurveTo(stream, x8, y8, x9, y9, x10, y10);
            CurveTo(stream, x11, y11, x12, y12, x1, y1);
        }

        internal static void DrawArc(Stream stream, double x, double y, double width, double height, double sx, double r, double sy, int type)
        {
            // Number of curves for arc, to approximate if it is over 90°.
            int ncurves;

            // Every curve angle.
            double angle;

            // Uses the same piece split and handle length cs as GetArcCurves, with sx the start
            // angle in degrees, r the sweep, and sy a rotation applied afterwards around (x, y).
            if (Math.Abs(r) <= 90)
            {
                // Angle is less then 90°.
                angle = r;
                ncurves = 1;
            }
            else
            {
                // More then one curve.
                ncurves = (int)Math.Ceiling(Math.Abs(r) / 90);
                angle = r / ncurves;
            }

            double rx = width / 2;
            double ry = height / 2;

            // angle in radians half of current curve angle.
            double alpha = (double)(angle * Math.PI / 360);
            double cs = (double)Math.Abs(4 * (1 - Math.Cos(alpha)) / (3 * Math.Sin(alpha)));

            bool started = true;

            for (int i = 0; i < ncurves; i++)
            {
                // Calculate start and end angles cos, sin of i curve.
                double mx = x + width / 2;
                double my = y + height / 2;

                double a1 = (double)((sx + i * angle) * Math.PI / 180);
                double a2 = (double)((sx + (i + 1) * angle) * Math.PI / 180);

                double s1 = (double)Math.Cos(a1);
                double s2 = (double)Math.Cos(a2);
                double c1 = (double)Math.Sin(a1);
                double c2 = (double)Math.Sin(a2);

                // Fill values for i curve.
                double[] result = null;

                if (angle > 0)
                {
                    result = new double[8];
                    result[0] = mx + rx * s1;
                    result[1] = my - ry * c1;

                    result[2] = mx + rx * (s1 - cs * c1);
                    result[3] = my - ry * (c1 + cs * s1);

                    result[4] = mx + rx * (s2 + cs * c2);
                    result[5] = my - ry * (c2 - cs * s2);

                    result[6] = mx + rx * s2;
                    result[7] = my - ry * c2;
                }
                else
                {
                    result = new double[8];
                    result[0] = mx + rx * s1;
                    result[1] = my - ry * c1;

                    result[2] = mx + rx * (s1 + cs * c1);
                    result[3] = my - ry * (c1 - cs * s1);

                    result[4] = mx + rx * (s2 - cs * c2);
                    result[5] = my - ry * (c2 + cs * s2);

                    result[6] = mx + rx * s2;
                    result[7] = my - ry * c2;
                }

                // Transform points by rotation.
                RotatePoint(x, y, mx, my, sy, out mx, out my);
                RotatePoint(x, y, result[0], result[1], sy, out result[0], out result[1]);
                RotatePoint(x, y, result[2], result[3], sy, out result[2], out result[3]);
                RotatePoint(x, y, result[4], result[5], sy, out result[4], out result[5]);
                RotatePoint(x, y, result[6], result[7], sy, out result[6], out result[7]);

                // Draw.
                if (started)
                {
                    // Only the first piece writes a starting point. Types 0 and 2 start on the
                    // arc, and type 1 starts at the center and draws a line to the arc. Any other
                    // type writes no start, so the curves continue from whatever current point
                    // exists.
                    switch (type)
                    {
                        case 0x0: // Clip.
                        case 0x2: // Fill and clip.
                        {
                            MoveTo(stream, result[0], result[1]);
                            break;
                        }

                        case 0x1: // Stroke.
                        {
                            MoveTo(stream, mx, my);
                            LineTo(stream, result[0], result[1]);
                            break;
                        }
                    }

                    started = false;
                }

                // Each later piece starts at the end point of the previous curve, so only its
                // control points and end point are written.
                CurveTo(stream, result[2], result[3], result[4], result[5], result[6], result[7]);
            }

            // Closing joins the last arc point back to the subpath start: the center for type 1,
            // which makes a wedge, and the arc start for type 2. Type 0 is left open.
            if ((type == 1) || (type == 2))
            {
                ClosePath(stream);
            }
        }

        internal static void DrawBezier(
            Stream stream,
            double startX,
            double startY,
            double curveAX,
            double curveAY,
            double curveBX,
            double curveBY,
            double endX,
            double endY)
        {
            // Writes one standalone cubic segment as its own subpath; it is not closed or painted.
            MoveTo(stream, startX, startY);
            CurveTo(stream, curveAX, curveAY, curveBX, curveBY, endX, endY);
        }

        internal static void DrawClosedCurves(Stream stream, double[] curve)
        {
            // curve holds a start point followed by groups of six values, two control points and
            // an end point per segment, so its length is 2 + 6n. Example: 14 values give two c
            // operators before h.
            MoveTo(stream, curve[0], curve[1]);

            for (int i = 2; i < curve.Length; i += 6)
            {
                CurveTo(
                    stream,
                    curve[i],
                    curve[i + 1],
                    curve[i + 2],
                    curve[i + 3],
                    curve[i + 4],
                    curve[i + 5]);
            }

            ClosePath(stream);
        }

        internal static void DrawSymbol(Stream stream, string symbol, double x, double y, double width, double height, double angle, double sx, double sy, int horizontalMirror, int verticalMirror)
        {
            // The angle is negated first, so the written matrix c s -s c rotates the opposite way
            // to the value passed in. The default origin is (x - height s, y + height c), which is
            // (x, y + height) when the angle is 0.
            angle = -angle;
            double s = Math.Sin(Math.PI * angle / 180);
            double c = Math.Cos(Math.PI * angle / 180);
            double kx = x - height * s;
            double ky = y + height * c;

            // A mirror value of -1 picks another box corner as the origin. With both at -1 it is
            // (x + width, y) rotated by the original angle around (x, y); with only
            // horizontalMirror it is (x, y); with only verticalMirror it is (x + width, y +
            // height) rotated the same way.
            if ((horizontalMirror == -1) && (verticalMirror == -1))
            {
                RotatePoint(x, y, x + width, y, -angle, out kx, out ky);
            }
            else if (horizontalMirror == -1)
            {
                kx = x;
                ky = y;
            }
            else if (verticalMirror == -1)
            {
                RotatePoint(x, y, x + width, y + height, -angle, out kx, out ky);
            }

            // The q and Q pair keeps both cm operators local to this symbol, so later drawing is
            // unaffected.
            PdfTokenWriter.WriteText(stream, "q\n");
            PdfTokenWriter.WriteNumber(stream, c, s, -s, c, kx, ky);
            PdfTokenWriter.WriteText(stream, "cm\n");
            // The second matrix scales by sx and sy, multiplies by the mirror values and also
            // negates Y; with both mirrors at 1 it is sx 0 0 -sy 0 0. Since cm premultiplies, this
            // scaling acts on the symbol before the rotation and translation.
            PdfTokenWriter.WriteNumber(stream, sx * verticalMirror, 0, 0, (-1) * sy * horizontalMirror, 0, 0);
            PdfTokenWriter.WriteText(stream, "cm\n");
            // symbol is written verbatim as the XObject name for Do.
            PdfTokenWriter.WriteText(stream, symbol + " Do\nQ\n");
        }

        internal static void DrawText(
            Stream stream,
            byte[] text,
            string resourceKey,
            double size,
            int transform,
            double x,
            double y,
            double angle)
        {
            // The order of operators matters: BT and Tm must come before Tf and TJ, and ET closes
            // the text object opened by BeginText.
            BeginText(stream, transform, x, y, angle);
            SetFont(stream, resourceKey, size);
            ShowTextArray(stream, text);
            EndText(stream);
        }

        internal static void BeginText(Stream stream, int renderMode, double x, double y, double r)
        {
            // As in DrawSymbol, the angle is negated. The text matrix is rc rs rs -rc x y, which
            // for angle 0 becomes 1 0 0 -1 x y, a Y flip placed at (x, y).
            r = -r;
            double rs = Math.Sin(Math.PI * r / 180);
            double rc = Math.Cos(Math.PI * r / 180);

            PdfTokenWriter.WriteText(stream, "BT\n");
            PdfTokenWriter.WriteNumber(stream, rc, rs, rs, -rc, x, y);
            PdfTokenWriter.WriteText(stream, "Tm\n");
            // The render mode is written through the int's string conversion, unlike
            // SetTextRenderMode, which goes through WriteInteger.
            PdfTokenWriter.WriteText(stream, renderMode + " Tr\n");
        }

        internal static void SetTextRenderMode(Stream stream, int value)
        {
            PdfTokenWriter.WriteInteger(stream, value);
            PdfTokenWriter.WriteText(stream, "Tr\n");
        }

        internal static void ShowTextArray(Stream stream, byte[] text)
        {
            // The bytes go out unchanged between the brackets, so they must already form valid TJ
            // array elements, such as strings and kerning numbers.
            stream.WriteByte((byte)'[');
            stream.Write(text, 0, text.Length);
            PdfTokenWriter.WriteText(stream, "] TJ\n");
        }

        internal static void SetWordSpacing(Stream stream, double value)
        {
            // Tw adds the value to each single-byte space character when text is shown.
            PdfTokenWriter.WriteNumber(stream, value);
            PdfTokenWriter.WriteText(stream, "Tw\n");
        }

        internal static void MoveTextPosition(Stream stream, double tx, double ty)
        {
            // Td moves to the start of the next line, offset by tx and ty from the current line
            // start in text space.
            PdfTokenWriter.WriteNumber(stream, tx, ty);
            PdfTokenWriter.WriteText(stream, "Td\n");
        }

        internal static void SetFont(Stream stream, string resourceKey, double size)
        {
            // resourceKey is written verbatim, followed by the size; Tf must come before any text
            // is shown.
            PdfTokenWriter.WriteText(stream, resourceKey + " ");
            PdfTokenWriter.WriteNumber(stream, size);
            PdfTokenWriter.WriteText(stream, "Tf\n");
        }

        internal static void EndText(Stream stream)
        {
            PdfTokenWriter.WriteText(stream, "ET\n");
        }

        internal static void SetCharSpacing(Stream stream, double charSpacing)
        {
            // Tc adds charSpacing after each glyph.
            PdfTokenWriter.WriteNumber(stream, charSpacing);
            PdfTokenWriter.WriteText(stream, "Tc\n");
        }

        internal static void SetHorizontalScaling(Stream stream, double wordSpaceSpacing)
        {
            // The value is written as the Tz operand, a percentage of normal width, where 100
            // leaves the text unscaled.
            PdfTokenWriter.WriteNumber(stream, wordSpaceSpacing);
            PdfTokenWriter.WriteText(stream, "Tz\n");
        }

        internal static void BeginMarkedContent(Stream stream, string tag)
        {
            // The flag tells EscapeName whether the tag already starts with a slash; the result is
            // written as the tag operand of BMC.
            string name = PdfByteUtility.EscapeName(tag, tag.StartsWith("/"));
            PdfTokenWriter.WriteText(stream, name + " BMC\n");
        }

        internal static void BeginMarkedContentWithProperties(Stream stream, string tag, PdfCosDictionary properties)
        {
            string name = PdfByteUtility.EscapeName(tag, tag.StartsWith("/"));
            PdfTokenWriter.WriteText(stream, name + " ");

            // The properties dictionary is written inline through a PdfWriteContext built over the
            // same stream, so its bytes land between the tag and BDC.
            PdfWriteContext codecStream = new PdfWriteContext(0, stream, new PdfNullSecurityHandler(), false);
            properties.WriteTo(codecStream, 0);
            PdfTokenWriter.WriteText(stream, " BDC\n");
        }

        internal static void BeginOptionalContent(Stream stream, string propertyListResourceKey)
        {
            // propertyListResourceKey is written verbatim after the /OC tag and names a property
            // list in the resources.
            PdfTokenWriter.WriteText(stream, "/OC " + propertyListResourceKey + " BDC\n");
        }

        internal static void EndMarkedContent(Stream stream)
        {
            // EMC closes the innermost BMC or BDC sequence, so each begin call here needs exactly
            // one matching EndMarkedContent.
            PdfTokenWriter.WriteText(stream, "EMC\n");
        }

        #endregion
    }
}
