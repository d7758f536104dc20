using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a path.
    /// </summary>
	public class PdfPath
	{
		private double minX;
		private double minY;
		private double maxX;
		private double maxY;
        private PdfBlockStream pathStream;
		private PdfPoint subpathStart;
        private PdfPoint currentPoint;
        private PdfPoint reflectedControlPoint;

        /// <summary>
        /// Initializes a new instance of the PdfPath class.
        /// </summary>
        public PdfPath()
        {
            this.pathStream = new PdfBlockStream();

            this.currentPoint = new PdfPoint();
            this.subpathStart = new PdfPoint();
            this.reflectedControlPoint = null;

            // Minimums start at MaxValue and maximums at MinValue so the first point sets both;
            // until a point arrives Bounds has a negative width and height.
            this.minX = this.minY = double.MaxValue;
            this.maxX = this.maxY = double.MinValue;
        }

        internal PdfBlockStream PathStream
        {
            get
            {
                return this.pathStream;
            }
        }

        internal PdfPoint CurrentPoint
        {
            get
            {
                return this.currentPoint;
            }
        }

        /// <summary>
        /// The bounds include Bézier control points, so the rectangle may be larger than the drawn
        /// curve itself.
        /// </summary>
        internal PdfVisualRectangle Bounds
        {
            get
            {
                return new PdfVisualRectangle(this.minX, this.minY, this.maxX - this.minX, this.maxY - this.minY);
            }
        }

		/// <summary>
		/// Widens the running bounding box to take in one point; the box only ever grows.
		/// </summary>
		private void UpdateBounds(double x, double y)
		{
			if (x < this.minX) this.minX = x;
			if (y < this.minY) this.minY = y;

			if (x > this.maxX) this.maxX = x;
			if (y > this.maxY) this.maxY = y;
		}

        /// <summary>
        /// Moves the drawing position to the specified point and starts new subpath.
        /// </summary>
        /// <param name="x">X-coordinate of line start point.</param>
        /// <param name="y">Y-coordinate of line start point</param>
        public void StartSubpath(double x, double y)
        {
            this.currentPoint.X = x;
            this.currentPoint.Y = y;

            subpathStart.X = x;
            subpathStart.Y = y;

            PdfContentStreamUtility.MoveTo(this.pathStream, x, y);
            this.reflectedControlPoint = null;

            this.UpdateBounds(x, y);
        }

        /// <summary>
        /// Relative version of StartSubpath; the new subpath starts at the current point plus the
        /// offset.
        /// </summary>
        internal void StartSubpathRelative(double dx, double dy)
        {
            this.currentPoint.X += dx;
            this.currentPoint.Y += dy;

            subpathStart.X = this.currentPoint.X;
            subpathStart.Y = this.currentPoint.Y;

            PdfContentStreamUtility.MoveTo(this.pathStream, this.currentPoint.X, this.currentPoint.Y);
            this.reflectedControlPoint = null;

            this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
        }

        /// <summary>
        /// Adds a line from the current drawing position to the specified point.
        /// </summary>
        /// <param name="x">X-coordinate of line end point.</param>
        /// <param name="y">Y-coordinate of line end point.</param>
        public void AddLineTo(double x, double y)
        {
            this.currentPoint.X = x;
            this.currentPoint.Y = y;
            PdfContentStreamUtility.LineTo(this.pathStream, x, y);
            this.reflectedControlPoint = null;
            this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
        }

        /// <summary>
        /// Relative version of AddLineTo; the offset is added to the current point.
        /// </summary>
        internal void AddLineToRelative(double dx, double dy)
        {
            this.currentPoint.X += dx;
            this.currentPoint.Y += dy;
            PdfContentStreamUtility.LineTo(this.pathStream, this.currentPoint.X, this.currentPoint.Y);
            this.reflectedControlPoint = null;
            this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
        }

        /// <summary>
        /// Adds a polyline from the current drawing position through array of specified points.    
        /// </summary>
        /// <param name="points">An array of points defining the line or curve segments in the path.</param>
        public void AddPolyLineTo(PdfPoint[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points", "points cannot be null.");
            }

            for (int i = 0; i < points.Length; i++)
            {
                PdfContentStreamUtility.LineTo(this.pathStream, points[i].X, points[i].Y);
                this.UpdateBounds(points[i].X, points[i].Y);
            }
            // An empty array passes the null check but fails here on index -1, after nothing has
            // been written.
            this.currentPoint.X = points[points.Length - 1].X;
            this.currentPoint.Y = points[points.Length - 1].Y;
            // Plain lines leave no control point to mirror for a following smooth curve.
            this.reflectedControlPoint = null;
        }

        /// <summary>
        /// Adds a new polygon closed figure by connecting the last point in the sequence with the first point.
        /// </summary>
        /// <param name="points">An array of points defining the closed figure.</param>
        public void AddPolygon(PdfPoint[] points)
        {
            if (points == null || points.Length == 0)
            {
                throw new ArgumentNullException("points", "points cannot be null or empty.");
            }

            // The first vertex starts a new subpath and is added to the bounds here; the loop adds
            // points 1 onward.
            PdfContentStreamUtility.MoveTo(this.pathStream, points[0].X, points[0].Y);
            this.UpdateBounds(points[0].X, points[0].Y);
            for (int i = 1; i < points.Length; i++)
            {
                PdfContentStreamUtility.LineTo(this.pathStream, points[i].X, points[i].Y);
                this.UpdateBounds(points[i].X, points[i].Y);
            }
            // Closing the figure leaves the current point at the last vertex, not the first one.
            PdfContentStreamUtility.ClosePath(this.pathStream);
            this.currentPoint.X = points[points.Length - 1].X;
            this.currentPoint.Y = points[points.Length - 1].Y;

            // subpathStart is not changed, so a later CloseSubpath returns to the start of the
            // previous subpath.
            this.reflectedControlPoint = null;
        }

        /// <summary>
        /// Adds a new rectangle closed figure.
        /// </summary>
        /// <param name="left">X-coordinate of the left of rectangle to be added.</param>
        /// <param name="top">Y-coordinate of the top of rectangle to be added.</param>
        /// <param name="width">Width of rectangle to be added.</param>
        /// <param name="height">Height of rectangle to be added.</param>
        public void AddRectangle(double left, double top, double width, double height)
        {
            // Rectangles, round rectangles and ellipses leave currentPoint and the reflected
            // control point as they were.
            PdfContentStreamUtility.DrawRectangle(this.pathStream, left, top, width, height, 0);
            this.UpdateBounds(left, top);
            // Both corners are added so the box covers the shape whatever the signs of width and
            // height.
            this.UpdateBounds(left + width, top + height);
        }

        /// <summary>
        /// Adds a new rectangle closed figure with rounded corners.
        /// </summary>
        /// <param name="left">X-coordinate of the left of rectangle to be added.</param>
        /// <param name="top">Y-coordinate of the top of rectangle to be added.</param>
        /// <param name="width">Width of rectangle to be added.</param>
        /// <param name="height">Height of rectangle to be added.</param>
        /// <param name="ellipseWidth">Width of the ellipse used to draw the rounded corners.</param>
        /// <param name="ellipseHeight">Height of the ellipse used to draw the rounded corners.</param>
        public void AddRoundRectangle(double left, double top, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            PdfContentStreamUtility.CopyEmulator(this.pathStream, left, top, width, height, ellipseWidth, ellipseHeight, 0);
            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }



        /// <summary>
        /// Appends a Bézier curve to the current path from the current drawing position to the specified
        /// end point using the specified control points.
        /// </summary>
        /// <param name="x1">X-coordinate of first control point.</param>
        /// <param name="y1">Y-coordinate of first control point.</param>
        /// <param name="x2">X-coordinate of second control point.</param>
        /// <param name="y2">Y-coordinate of second control point.</param>
        /// <param name="x3">X-coordinate of the end point.</param>
        /// <param name="y3">Y-coordinate of the end point.</param>
        public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            PdfContentStreamUtility.CurveTo(this.pathStream, x1, y1, x2, y2, x3, y3);
            this.currentPoint.X = x3;
            this.currentPoint.Y = y3;
            // Mirrors the second control point through the end point for a following smooth curve;
            // with (x2,y2)=(4,6) and end (5,5), the next first control point is (6,4).
            this.reflectedControlPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));
            this.UpdateBounds(x1, y1);
            this.UpdateBounds(x2, y2);
            this.UpdateBounds(x3, y3);
        }

        /// <summary>
        /// Relative cubic curve; every offset is measured from the current point before the curve
        /// is added.
        /// </summary>
        internal void AddBezierToRelative(
            double dx1,
            double dy1,
            double dx2,
            double dy2,
            double dx3,
            double dy3)
        {
            this.AddBezierTo(
                this.currentPoint.X + dx1,
                this.currentPoint.Y + dy1,
                this.currentPoint.X + dx2,
                this.currentPoint.Y + dy2,
                this.currentPoint.X + dx3,
                this.currentPoint.Y + dy3);
        }

        /// <summary>
        /// Smooth cubic curve; the first control point is the reflection left by the previous
        /// curve, or the current point when there is none.
        /// </summary>
        internal void AddSmoothBezierTo(
            double x2,
            double y2,
            double x3,
            double y3)
        {
            if (this.reflectedControlPoint != null)
            {
                PdfContentStreamUtility.CurveTo(
                   this.pathStream,
                   this.reflectedControlPoint.X,
                   this.reflectedControlPoint.Y,
                   x2,
                   y2,
                   x3,
                   y3);
                this.UpdateBounds(this.reflectedControlPoint.X, this.reflectedControlPoint.Y);
            }
            else
            {
                PdfContentStreamUtility.CurveTo(
                    this.pathStream,
                    this.currentPoint.X,
                    this.currentPoint.Y,
                    x2,
                    y2,
                    x3,
                    y3);
                this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
            }
            this.UpdateBounds(x2, y2);
            this.UpdateBounds(x3, y3);
            this.currentPoint.X = x3;
            this.currentPoint.Y = y3;

            this.reflectedControlPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));

        }

        /// <summary>
        /// Relative smooth curve; both points are offsets from the current point.
        /// </summary>
        internal void AddSmoothBezierToRelative(
            double dx2,
            double dy2,
            double dx3,
            double dy3)
        {
            this.AddSmoothBezierTo(
                this.currentPoint.X + dx2,
                this.currentPoint.Y + dy2,
                this.currentPoint.X + dx3,
                this.currentPoint.Y + dy3);
        }

        /// <summary>
        /// Turns a quadratic curve into a cubic one; each control point lies two thirds of the way
        /// from an end point toward (x1,y1). From (0,0) through (3,3) to (6,0) this gives (2,2) and
        /// (4,2).
        /// </summary>
        internal void AddQuadraticBezierTo(
           double x1,
           double y1,
           double x,
           double y)
        {
            double cx1 = x1 * 2.0 / 3.0 + this.currentPoint.X * 1.0 / 3.0;
            double cy1 = y1 * 2.0 / 3.0 + this.currentPoint.Y * 1.0 / 3.0;
            double cx2 = x1 * 2.0 / 3.0 + x * 1.0 / 3.0;
            double cy2 = y1 * 2.0 / 3.0 + y * 1.0 / 3.0;
            PdfContentStreamUtility.CurveTo(this.pathStream, cx1, cy1, cx2, cy2, x, y);
            this.currentPoint.X = x;
            this.currentPoint.Y = y;
            this.UpdateBounds(cx1, cy1);
            this.UpdateBounds(cx2, cy2);
            this.UpdateBounds(x, y);

            // Mirrors the quadratic control point, not the cubic ones, so a following smooth
            // quadratic goes on without a bend.
            this.reflectedControlPoint = new PdfPoint(x + (x - x1), y + (y - y1));

        }

        internal void AddQuadraticBezierToRelative(
            double dx1,
            double dy1,
            double dx,
            double dy)
        {
            this.AddQuadraticBezierTo(
                this.currentPoint.X + dx1,
                this.currentPoint.Y + dy1,
                this.currentPoint.X + dx,
                this.currentPoint.Y + dy);
        }

        /// <summary>
        /// Smooth quadratic; the control point is reflected from the previous curve, or falls back
        /// to the current point, which gives a straight segment.
        /// </summary>
        internal void AddSmoothQuadraticBezierTo(double x, double y)
        {
            if (this.reflectedControlPoint != null)
            {
                this.AddQuadraticBezierTo(
                   this.reflectedControlPoint.X,
                   this.reflectedControlPoint.Y,
                   x,
                   y);
            }
            else
            {
                this.AddQuadraticBezierTo(
                   this.currentPoint.X,
                   this.currentPoint.Y,
                   x,
                   y);
            }
        }

        /// <summary>
        /// Relative smooth quadratic; the end point is an offset from the current point.
        /// </summary>
        internal void AddSmoothQuadraticBezierToRelative(double dx, double dy)
        {
            this.AddSmoothQuadraticBezierTo(
                this.currentPoint.X + dx,
                this.currentPoint.Y + dy);
        }

        /// <summary>
        /// Appends the specified poly bezier lines.
        /// </summary>
        /// <param name="points">An array of points. Every series of 3 points defines the Bezier curve: 
        /// first two points define the curve's control points and the third point defines the curve's end point.</param>
        /// <exception cref="ArgumentNullException">points is null.</exception>
        /// <exception cref="ArgumentException">The length of points array is less than 3.</exception>
        public void AddPolyBezierTo(PdfPoint[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points", "points cannot be null.");
            }

            if (points.Length < 3)
            {
                throw new ArgumentException("points", "points array must have at least 3 elements.");
            }

            // Points are taken three at a time; a length not divisible by 3, such as 4, reads past
            // the end and throws after the earlier curves have been added.
            for (int i = 0; i < points.Length; i += 3)
            {
                this.AddBezierTo(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y, points[i + 2].X, points[i + 2].Y);
            }
        }

        /// <summary>
        /// Adds an ellipse that fits into a bounding rectangle with specified dimensions.
        /// </summary>
        /// <param name="left">The x-coordinate of lower-left corner of the bounding rectangle of the ellipse.</param>
        /// <param name="top">The y-coordinate of of lower-left corner of the bounding rectangle of the ellipse.</param>
        /// <param name="width">The width of the bounding rectangle of the ellipse.</param>
        /// <param name="height">The height of the bounding rectangle of the ellipse.</param>
        public void AddEllipse(double left, double top, double width, double height)
        {
            PdfContentStreamUtility.DrawEllipse(this.pathStream, left, top, width, height, 0);
            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }

        /// <summary>
        /// Attempts to close the current subpath.
        /// </summary>
        public void CloseSubpath()
        {
            // Moves the current point back to the subpath start, but the reflected control point
            // is left as it was.
            this.currentPoint.X = this.subpathStart.X;
            this.currentPoint.Y = this.subpathStart.Y;
            PdfContentStreamUtility.ClosePath(this.pathStream);
        }
	}
}
