using System;
using System.Collections.Generic;
using System.IO;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF drawing surface.
    /// </summary>
    public class PdfGraphics
    {
        /// <summary>
        /// Graphics parent container.
        /// </summary>
        protected PdfContentStreamContainer graphicsContainer;
        private PdfCosStream pdfStream;
        private Stack<PdfGraphicsState> graphicsStates;

        #region Drawing methods

        /// <summary>
        /// Draws a line defined by the specified points.
        /// </summary>
        /// <param name="pen">Pen to use when drawing line.</param>
        /// <param name="x1">X-coordinate of start of line.</param>
        /// <param name="y1">Y-coordinate of start of line.</param>
        /// <param name="x2">X-coordinate of end of line.</param>
        /// <param name="y2">Y-coordinate of end of line.</param>
        public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
        {
            // A null pen draws nothing and writes nothing. The line is neither stroked nor left as
            // an open path.
            if (pen != null)
            {
                // The pen is written before the path, so the stroke uses its colour and width.
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                PdfContentStreamUtility.DrawLine(pdfStream.InternalStream, x1, y1, x2, y2);
                PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
            }
        }
        /// <summary>
        /// Draws a line defined by the specified points.
        /// </summary>
        /// <param name="pen">Pen to use when drawing line.</param>
        /// <param name="pt1">Start point.</param>
        /// <param name="pt2">End point.</param>
        public void DrawLine(PdfPen pen, PdfPoint pt1, PdfPoint pt2)
        {
            DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="pen">Pen to use when drawing rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height)
        {
            DrawRectangle(pen, (PdfBrush)null, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="pen">Pen to use when drawing rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the start coordinates.</param>
        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height, double rotation)
        {
            DrawRectangle(pen, (PdfBrush)null, x, y, width, height, rotation);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="brush">Brush to use when filling the rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
        {
            DrawRectangle((PdfPen)null, brush, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="brush">Brush to use when filling the rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the start coordinates.</param>
        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            DrawRectangle((PdfPen)null, brush, x, y, width, height, rotation);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="pen">Pen that determines the outline color of the rectangle.</param>
        /// <param name="brush">Brush that determines the fill color of the rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
        {
            DrawRectangle(pen, brush, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="pen">Pen that determines the outline color of the rectangle.</param>
        /// <param name="brush">Brush that determines the fill color of the rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the start coordinates.</param>
        public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            // With neither pen nor brush, nothing is written, not even the path.
            if (pen != null || brush != null)
            {
                // Both are passed to ApplyPen and ApplyBrush even when one is null. The pen and brush cases
                // both go through it before the shape is built.
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                PdfContentStreamUtility.DrawRectangle(pdfStream.InternalStream, x, y, width, height, rotation);

                // One combined operator is used when both pen and brush are given, so the path is
                // filled and stroked from a single construction. Only stroke or only fill follows
                // otherwise.
                if (pen != null && brush != null)
                    PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                else if (pen != null)
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                else if (brush != null)
                    PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
            }
        }
        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="pen">Pen that determines the outline color of rounded rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="ellipseWidth">The width, in points, of the ellipse used to draw the rounded  corners.</param>
        /// <param name="ellipseHeight">The height, in points, of the ellipse used to draw the  rounded corners.</param>
        public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            DrawRoundRectangle(pen, (PdfBrush)null, x, y, width, height, ellipseWidth, ellipseHeight, 0.0);
        }
        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="pen">Pen that determines the outline color of rounded rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="ellipseWidth">The width, in points, of the ellipse used to draw the rounded  corners.</param>
        /// <param name="ellipseHeight">The height, in points, of the ellipse used to draw the  rounded corners.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the start coordinates.</param>
        public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            DrawRoundRectangle(pen, (PdfBrush)null, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="ellipseWidth">The width, in points, of the ellipse used to draw the rounded  corners.</param>
        /// <param name="ellipseHeight">The height, in points, of the ellipse used to draw the  rounded corners.</param>
        public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            DrawRoundRectangle((PdfPen)null, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0.0);
        }
        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="ellipseWidth">The width, in points, of the ellipse used to draw the rounded  corners.</param>
        /// <param name="ellipseHeight">The height, in points, of the ellipse used to draw the  rounded corners.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the start coordinates.</param>
        public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            DrawRoundRectangle((PdfPen)null, brush, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="pen">Pen that determines the outline color of rounded rectangle.</param>
        /// <param name="brush">Brush that determines the fill color of rounded rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="ellipseWidth">The width, in points, of the ellipse used to draw the rounded  corners.</param>
        /// <param name="ellipseHeight">The height, in points, of the ellipse used to draw the  rounded corners.</param>
        public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            DrawRoundRectangle(pen, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0.0);
        }

        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="pen">Pen that determines the outline color of rounded rectangle.</param>
        /// <param name="brush">Brush that determines the fill color of rounded rectangle.</param>
        /// <param name="x">X-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="y">Y-coordinate of start of upper left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="ellipseWidth">The width, in points, of the ellipse used to draw the rounded  corners.</param>
        /// <param name="ellipseHeight">The height, in points, of the ellipse used to draw the  rounded corners.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the start coordinates.</param>

        public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                PdfContentStreamUtility.DrawRoundedRectangle(pdfStream.InternalStream, x, y, width, height, ellipseWidth, ellipseHeight, rotation);

                if (pen != null && brush != null)
                    PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                else if (pen != null)
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                else if (brush != null)
                    PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
            }
        }
        /// <summary>
        /// Draws a path.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the path.</param>
        /// <param name="path">Path to draw.</param>
        public void DrawPath(PdfPen pen, PdfPath path)
        {
            DrawPath(pen, (PdfBrush)null, path);
        }
        /// <summary>
        /// Draws a path.
        /// </summary>
        /// <param name="brush">Brush to use when filling the path.</param>
        /// <param name="path">Path to draw.</param>
        public void DrawPath(PdfBrush brush, PdfPath path)
        {
            DrawPath((PdfPen)null, brush, path);
        }
        /// <summary>
        /// Draws a path.
        /// </summary>
        /// <param name="brush">Brush to use when filling the path.</param>
        /// <param name="path">Path to draw.</param>
        /// <param name="fillMode">Fill mode to use when filling the path.</param>
        public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode)
        {
            DrawPath((PdfPen)null, brush, path, fillMode);
        }
        /// <summary>
        /// Draws a path.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the path.</param>
        /// <param name="brush">Brush to use when filling the path.</param>
        /// <param name="path">Path to draw.</param>
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path)
        {
            DrawPath(pen, brush, path, PdfFillMode.NonZeroWinding);
        }
        /// <summary>
        /// Draws a path.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the path.</param>
        /// <param name="brush">Brush to use when filling the path.</param>
        /// <param name="path">Path to draw.</param>
        /// <param name="fillMode">Fill mode to use when filling the path.</param>
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path, PdfFillMode fillMode)
        {
            // A null path throws even when pen and brush are both null, unlike the shape methods,
            // which silently do nothing.
            if (path == null)
                throw new ArgumentNullException("path", "path cannot be null.");

            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                // The path's own content is copied into the stream as is. Its coordinates are not
                // adjusted here.
                path.PathStream.WriteTo(pdfStream.InternalStream);

                // Fill mode matters only when filling. With a pen alone, the stroke operator is
                // the same for both modes.
                if (pen != null && brush != null)
                {
                    // Non-zero winding gets the standard fill and stroke operator. Every other
                    // mode uses the even-odd variant.
                    if (fillMode == PdfFillMode.NonZeroWinding)
                        PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                    else
                        PdfContentStreamUtility.FillStrokePathEvenOdd(pdfStream.InternalStream);
                }
                else if (pen != null)
                {
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                }
                else
                {
                    if (fillMode == PdfFillMode.NonZeroWinding)
                        PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
                    else
                        PdfContentStreamUtility.FillPathEvenOdd(pdfStream.InternalStream);
                }
            }
        }
        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the ellipse.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        public void DrawEllipse(PdfPen pen, double x, double y, double width, double height)
        {
            DrawEllipse(pen, (PdfBrush)null, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the ellipse.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the ellipse center.</param>
        public void DrawEllipse(PdfPen pen, double x, double y, double width, double height, double rotation)
        {
            DrawEllipse(pen, (PdfBrush)null, x, y, width, height, rotation);
        }
        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the ellipse.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height)
        {
            DrawEllipse((PdfPen)null, brush, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the ellipse.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the ellipse center.</param>
        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            DrawEllipse((PdfPen)null, brush, x, y, width, height, rotation);
        }
        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the ellipse.</param>
        /// <param name="brush">Brush to use when filling the ellipse.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
        {
            DrawEllipse(pen, brush, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the ellipse.</param>
        /// <param name="brush">Brush to use when filling the ellipse.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the ellipse center.</param>

        public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                PdfContentStreamUtility.DrawEllipse(pdfStream.InternalStream, x, y, width, height, rotation);

                if (pen != null && brush != null)
                    PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                else if (pen != null)
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                else if (brush != null)
                    PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
            }
        }
        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawArc(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the arc center.</param>
        public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawArc(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawArc((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the arc center.</param>
        public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawArc((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }
        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="brush">Brush to use when filling the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawArc(pen, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="brush">Brush to use when filling the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the arc center.</param>

        public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                // The last argument selects the closing form. DrawArc passes 0, DrawPie 1 and
                // DrawChord 2, and otherwise the three share this call.
                PdfContentStreamUtility.DrawArc(pdfStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 0);

                if (pen != null && brush != null)
                    PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                else if (pen != null)
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                else if (brush != null)
                    PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
            }
        }
        /// <summary>
        /// Draws a pie section specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawPie(pen, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws a pie section specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the pie center.</param>
        public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawPie(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        /// <summary>
        /// Draws a pie section specified by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the pie section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawPie(brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws a pie section specified by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush to use when filling the pie section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the pie center.</param>
        public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawPie((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }
        /// <summary>
        /// Draws a pie section specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="brush">Brush to use when filling the pie section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawPie(pen, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws a pie section specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="brush">Brush to use when filling the pie section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the pie center.</param>

        public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                PdfContentStreamUtility.DrawArc(pdfStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 1);

                if (pen != null && brush != null)
                    PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                else if (pen != null)
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                else if (brush != null)
                    PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
            }
        }
        /// <summary>
        /// Draws a chord (a region bound by an arc and a line) defined by an ellipse and two radial lines.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawChord(pen, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws a chord (a region bound by an arc and a line) defined by an ellipse and two radial lines.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the chord section center.</param>
        public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawChord(pen, (PdfBrush)null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        /// <summary>
        /// Draws a chord (a region bound by an arc and a line) defined by an ellipse and two radial lines.
        /// </summary>
        /// <param name="brush">Brush to use when filling the chord section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawChord(brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }
        /// <summary>
        /// Draws a chord (a region bound by an arc and a line) defined by an ellipse and two radial lines.
        /// </summary>
        /// <param name="brush">Brush to use when filling the chord section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the chord section center.</param>

        public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            DrawChord((PdfPen)null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        /// <summary>
        /// Draws a chord (a region bound by an arc and a line) defined by an ellipse and two radial lines.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="brush">Brush to use when filling the chord section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            DrawChord(pen, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        /// <summary>
        /// Draws a chord (a region bound by an arc and a line) defined by an ellipse and two radial lines.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the arc.</param>
        /// <param name="brush">Brush to use when filling the chord section.</param>
        /// <param name="x">X-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="y">Y-coordinate of upper left corner of bounding rectangle.</param>
        /// <param name="width">Width of bounding rectangle.</param>
        /// <param name="height">Height of bounding rectangle.</param>
        /// <param name="startAngle">Angle, in degrees, measured clockwise from the x-axis to the  starting point of the arc.</param>
        /// <param name="sweepAngle">Angle, in degrees, measured clockwise from the startAngle  parameter to ending point of the arc.</param>
        /// <param name="rotation">Rotation angle, in degrees, relative to the chord section center.</param>

        public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double startAngle, double sweepAngle, double rotation)
        {
            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

                PdfContentStreamUtility.DrawArc(pdfStream.InternalStream, x, y, width, height, startAngle, sweepAngle, rotation, 2);

                if (pen != null && brush != null)
                    PdfContentStreamUtility.FillStrokePath(pdfStream.InternalStream);
                else if (pen != null)
                    PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
                else if (brush != null)
                    PdfContentStreamUtility.FillPath(pdfStream.InternalStream);
            }
        }

        /// <summary>
        /// Draws an cubic bezier curve defined by four points.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the bezier curve.</param>
        /// <param name="pt1">Start point.</param>
        /// <param name="pt2">First bezier control point.</param>
        /// <param name="pt3">Second bezier control point.</param>
        /// <param name="pt4">End point.</param>
        public void DrawBezier(PdfPen pen, PdfPoint pt1, PdfPoint pt2, PdfPoint pt3, PdfPoint pt4)
        {
            DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
        }
        /// <summary>
        /// Draws an cubic bezier curve defined by four points.
        /// </summary>
        /// <param name="pen">Pen to use when drawing the bezier curve.</param>
        /// <param name="x1">X-coordinate of the start point.</param>
        /// <param name="y1">Y-coordinate of the start point.</param>
        /// <param name="x2">X-coordinate of the first bezier control point.</param>
        /// <param name="y2">Y-coordinate of the first bezier control point.</param>
        /// <param name="x3">X-coordinate of the second bezier control point.</param>
        /// <param name="y3">Y-coordinate of the second bezier control point.</param>
        /// <param name="x4">X-coordinate of the end point.</param>
        /// <param name="y4">Y-coordinate of the end point.</param>
        public void DrawBezier(PdfPen pen, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            // The curve is only ever stroked: no brush overload exists, and a null pen makes the
            // call a no-op.
            if (pen != null)
            {
                CurrentState.ApplyPen((Stream)pdfStream.InternalStream, pen, graphicsContainer);
                PdfContentStreamUtility.DrawBezier(pdfStream.InternalStream, x1, y1, x2, y2, x3, y3, x4, y4);
                PdfContentStreamUtility.StrokePath(pdfStream.InternalStream);
            }
        }

        /// <summary>
        /// Draws image at specified location with auto calculated size.
        /// </summary>
        /// <param name="image">Image to be drawn.</param>
        /// <param name="x">The x-coordinate to draw image to.</param>
        /// <param name="y">The y-coordinate to draw image to.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image</param>
        /// <returns>Image bounding box.</returns>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            return DrawImage(image, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws image at specified location and size.
        /// </summary>
        /// <param name="image">Image to be drawn.</param>
        /// <param name="x">The x-coordinate to draw image to.</param>
        /// <param name="y">The y-coordinate to draw image to.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="rotation">The image rotation.</param>
        /// <returns>Image bounding box.</returns>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
        {
            return DrawImage(image, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }
        /// <summary>
        /// Draws image at specified location and size.
        /// </summary>
        /// <param name="image">Image to be drawn.</param>
        /// <param name="x">The x-coordinate to draw image to.</param>
        /// <param name="y">The y-coordinate to draw image to.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="rotation">The image rotation.</param>
        /// <param name="flipDirection">The image flip direction.</param>
        /// <returns>Image bounding box.</returns>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
        {
            if (image == null)
                throw new ArgumentNullException("image", "image cannot be null");

            // With both sizes zero, neither can be derived from the other, so the call fails
            // before any resource is registered.
            if (width == 0.0 && height == 0.0)
                throw new ArgumentOutOfRangeException("Image width and image height cannot be both zero");

            // The returned box is updated alongside width and height, so the caller gets the size
            // actually drawn, not the size requested.
            PdfSize imageBbox = new PdfSize(width, height);

            // Image aspect ratio, width over height, taken from the two image values. For example
            // 200 and 100 give 2.0, so a width of 50 gives a height of 25.
            double widthScale = ((double)image.OrientedWidth / (double)image.OrientedHeight);

            //negative width and height provided.
            if (width < 0.0 && height < 0.0)
            {
                width = -width;
                height = -height;

                imageBbox.Width = width;
                imageBbox.Height = height;

                double calcHeight = width / widthScale;

                // If the height computed from the width would overflow the box, width is the
                // limiting side. Width is then recomputed from the box height instead. For example
                // a box of 100 by 30 at ratio 2.0 becomes 60 by 30.
                if (calcHeight > height)
                {
                    width = height * widthScale;

                    imageBbox.Width = width;
                }
                else
                {
                    height = calcHeight;
                    imageBbox.Height = height;
                }
            }

            //only width is provided. Calculate height with the same ratio.
            else if (height <= 0.0)
            {
                height = width / widthScale;
                imageBbox.Height = height;
            }

            //only height is provided. Calculate with with the same ratio.
            else if (width <= 0.0)
            {
                width = height * widthScale;
                imageBbox.Width = width;
            }

            // Images of this kind are placed directly as XObjects. Any other kind is wrapped in a
            // form XObject and drawn through DrawFormXObject, which applies its own zero-size
            // checks.
            if (image.Orientation == ImageOrientation.syncObjectAvailable)
            {
                string xobjectResourceName = graphicsContainer.RegisterXObject(image.ImageStream);

                // Flip flags become -1 or 1 factors. When both flags are set, both axes are
                // mirrored.
                int flipV = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
                int flipH = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

                // For a direct image, width and height are passed again as the scale, because the
                // image XObject occupies a unit square.
                PdfContentStreamUtility.DrawSymbol(pdfStream.InternalStream, xobjectResourceName, x, y, width, height, rotation, width, height, flipV, flipH);
            }
            else
            {
                PdfFormXObject imageAsFormXObject = new PdfFormXObject(image);
                // The adjusted width and height are passed on, so the form is drawn at the size
                // computed above.
                this.DrawFormXObject(imageAsFormXObject, x, y, width, height, rotation, flipDirection);
            }

            return imageBbox;
        }
        /// <summary>
        /// Draws stencil mask at specified location and size.
        /// </summary>
        /// <param name="stencilMask">Stencil mask to be drawn.</param>
        /// <param name="brush">Brush to use when filling the stencil mask.</param>
        /// <param name="x">The x-coordinate to draw image to.</param>
        /// <param name="y">The y-coordinate to draw image to.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image</param>
        /// <returns>Image bounding box.</returns>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height)
        {
            return DrawStencilMask(stencilMask, brush, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws stencil mask at specified location and size.
        /// </summary>
        /// <param name="stencilMask">Stencil mask to be drawn.</param>
        /// <param name="brush">Brush to use when filling the stencil mask.</param>
        /// <param name="x">The x-coordinate to draw image to.</param>
        /// <param name="y">The y-coordinate to draw image to.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="rotation">The image rotation.</param>
        /// <returns>Image bounding box.</returns>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            return DrawStencilMask(stencilMask, brush, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }
        /// <summary>
        /// Draws stencil mask at specified location and size.
        /// </summary>
        /// <param name="stencilMask">Stencil mask to be drawn.</param>
        /// <param name="brush">Brush to use when filling the stencil mask.</param>
        /// <param name="x">The x-coordinate to draw image to.</param>
        /// <param name="y">The y-coordinate to draw image to.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="rotation">The image rotation.</param>
        /// <param name="flipDirection">The image flip direction.</param>
        /// <returns>Image bounding box.</returns>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
        {
            if (stencilMask == null)
                throw new ArgumentNullException("stencilMask", "stencilMask cannot be null");

            // A stencil mask has no colour of its own, so it is painted in the brush colour. A
            // brush without a colour is rejected along with a null brush.
            if (brush == null || brush.Color == null)
                throw new ArgumentNullException("brush", "brush cannot be null");

            if (width == 0.0 && height == 0.0)
                throw new ArgumentOutOfRangeException("Stencil mask width and stencil mask heigt cannot be both zero");

            // The mask is registered as an XObject resource before its size is read, because the
            // name is needed for drawing.
            PdfCosStream maskStream = stencilMask.CreateMaskObject() as PdfCosStream;

            string stencilMaskXobjectName = graphicsContainer.RegisterXObject(maskStream);

            // Mask width and height are read from its stream dictionary and default to 0 when
            // missing.
            double maskWidth = maskStream.GetNumber("/Width", 0.0);
            double maskHeight = maskStream.GetNumber("/Height", 0.0);

            PdfSize imageBbox = new PdfSize(width, height);

            // Mask aspect ratio, width over height. For example a 300 by 100 mask gives 3.0, so a
            // width of 90 gives a height of 30.
            double widthScale = maskWidth / maskHeight;

            double calcHeight;

            //negative width and height provided.
            if (width < 0.0 && height < 0.0)
            {
                width = -width;
                height = -height;

                imageBbox.Width = width;
                imageBbox.Height = height;

                calcHeight = width / widthScale;

                if (calcHeight > height)
                {
                    width = height * widthScale;

                    imageBbox.Width = width;
                }
                else
                {
                    height = calcHeight;
                    imageBbox.Height = height;
                }  
            }

            //only width is provided. Calculate height with the same ratio.
            else if (height <= 0.0)
            {
                height = width / widthScale;
                imageBbox.Height = height;
            }

            //only height is provided. Calculate with with the same ratio.
            else if (width <= 0.0)
            {
                width = height * widthScale;
                imageBbox.Width = width;
            }

            int flipV = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
            int flipH = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

            //add brush before drawing image.
            CurrentState.ApplyBrush((Stream)pdfStream.InternalStream, brush, graphicsContainer);

            // As with images, the final size is passed as the scale, because the mask fills a unit
            // square.
            PdfContentStreamUtility.DrawSymbol(this.pdfStream.InternalStream, stencilMaskXobjectName, x, y, width, height, rotation, width, height, flipV, flipH);

            return imageBbox;
        }

        /// <summary>
        /// Draws the specified text string at the specified location with the specified brush and font objects.
        /// </summary>
        /// <param name="s">String to draw.</param>
        /// <param name="font">Font that defines the text format of the string.</param>
        /// <param name="brush">Brush that determines the color and texture of the drawn text.</param>
        /// <param name="x">X-coordinate of the upper-left corner of the drawn text.</param>
        /// <param name="y">Y-coordinate of the upper-left corner of the drawn text.</param>
        public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y)
        {
            PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.X = x;
            stringLayoutOptions.Y = y;

            this.DrawString(s, stringAppearanceOptions, stringLayoutOptions);
        }
        /// <summary>
        /// Draws the specified text string within the specified location with the specified brush and font objects.
        /// </summary>
        /// <param name="s">String to draw.</param>
        /// <param name="font">Font that defines the text format of the string.</param>
        /// <param name="brush">Brush that determines the color and texture of the drawn text.</param>
        /// <param name="rectangle">Visual rectangle where the text string will be drawn.</param>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle)
        {
            if (rectangle == null)
                throw new ArgumentNullException("rectangle");

            PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.X = rectangle.Left;
            stringLayoutOptions.Y = rectangle.Top;
            stringLayoutOptions.Width = rectangle.Width;
            stringLayoutOptions.Height = rectangle.Height;

            this.DrawString(s, stringAppearanceOptions, stringLayoutOptions);
        }
        /// <summary>
        /// Draws the specified text string within the specified rectangle with the specified brush and font objects.
        /// </summary>
        /// <param name="s">String to draw.</param>
        /// <param name="stringAppearanceOptions">String appearance objects such as font, pen and brush.</param>
        /// <param name="stringLayoutOptions">String layout properties such as x, y coordinates, vertical and horizontal alignment.</param>
        public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions) 
        {
            if (s == null)
                throw new ArgumentNullException("s");

            if (stringAppearanceOptions == null)
                throw new ArgumentNullException("stringAppearanceOptions");

            if (stringLayoutOptions == null)
                throw new ArgumentNullException("stringlayoutOptions");

            // A width of zero or less means no wrapping, so the text is drawn as one line at (x,
            // y). Any positive width lays it out as a wrapped block.
            if(stringLayoutOptions.Width <= 0.0)
                DrawSingleLineString(s, stringAppearanceOptions.Font, stringAppearanceOptions.Pen, stringAppearanceOptions.Brush, stringLayoutOptions.X, stringLayoutOptions.Y, stringLayoutOptions.Rotation, stringLayoutOptions.HorizontalAlign, stringLayoutOptions.VerticalAlign);
            else
                DrawMultiLineString(s, stringAppearanceOptions, stringLayoutOptions);
        }

        /// <summary>
        /// Draws formatted content at specified location.
        /// </summary>
        /// <param name="formattedContent">Formatted content.</param>
        /// <param name="x">X - coordinate in points to place the content.</param>
        /// <param name="y">Y - coordinate in points to place the content.</param>
        /// <exception cref="ArgumentNullException" accessor="set"><paramref name="formattedContent"/> is null.</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y) 
        {
            this.DrawFormattedContent(formattedContent, x, y, 0.0);
        }
        /// <summary>
        /// Draws formatted content at specified location.
        /// </summary>
        /// <param name="formattedContent">Formatted content.</param>
        /// <param name="x">X - coordinate in points to place the content.</param>
        /// <param name="y">Y - coordinate in points to place the content.</param>
        /// <param name="rotation">The angle of rotation for the formatted content in degrees.</param>
        /// <exception cref="ArgumentNullException" accessor="set"><paramref name="formattedContent"/> is null.</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double rotation) 
        {
            this.DrawFormattedContent(formattedContent, x, y, 0.0, 0.0, rotation);
        }
        /// <summary>
        /// Draws formatted content in a specified rectangle at specified location.
        /// </summary>
        /// <param name="formattedContent">Formatted content.</param>
        /// <param name="x">X - coordinate in points to place the content.</param>
        /// <param name="y">Y - coordinate in points to place the content.</param>
        /// <param name="width">The bounding rectangle width.</param>
        /// <param name="height">The bounding rectangle height.</param>
        /// <exception cref="ArgumentNullException" accessor="set"><paramref name="formattedContent"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException" accessor="set"><paramref name="width"/> is less than 0.</exception>
        /// <exception cref="ArgumentOutOfRangeException" accessor="set"><paramref name="height"/> is less than 0.</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height) 
        {
            this.DrawFormattedContent(formattedContent, x, y, width, height, 0.0);
        }
        /// <summary>
        /// Draws formatted content in a specified rectangle at specified location.
        /// </summary>
        /// <param name="formattedContent">Formatted content.</param>
        /// <param name="x">X - coordinate in points to place the content.</param>
        /// <param name="y">Y - coordinate in points to place the content.</param>
        /// <param name="width">The bounding rectangle width.</param>
        /// <param name="height">The bounding rectangle height.</param>
        /// <param name="rotation">The angle of rotation for the formatted content  in degrees.</param>
        /// <exception cref="ArgumentNullException" accessor="set"><paramref name="formattedContent"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException" accessor="set"><paramref name="width"/> is less than 0.</exception>
        /// <exception cref="ArgumentOutOfRangeException" accessor="set"><paramref name="height"/> is less than 0.</exception>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width, double height, double rotation) 
        {
            if (formattedContent == null)
                throw new ArgumentNullException("formattedContent");

            // Negative sizes are rejected, but zero is allowed. Zero width is passed on to layout
            // as is, and zero height is turned into the no-limit value below.
            if (width < 0.0)
                throw new ArgumentOutOfRangeException("width");

            if (height < 0.0)
                throw new ArgumentOutOfRangeException("height");

            // A height of zero means "no limit". A very large height lets the layout run until the
            // content ends instead of cutting it off.
            if (height == 0.0)
                height = 9999999;//provide max height as default to process as long as needed.

            this.DrawFormattedContentCore(formattedContent, x, y, width, height, rotation);
        }

        /// <summary>
        /// Draws a single line of text.
        /// </summary>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="pen">Pen to use.</param>
        /// <param name="brush">Brush to use.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="rotation">String rotation angle in degrees.</param>
        /// <param name="horizontalAlign">Align horizontal.</param>
        /// <param name="verticalAlign">Vertical allign.</param>
        private void DrawSingleLineString(string text, PdfFont font, PdfPen pen, PdfBrush brush, double x, double y, double rotation, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign)
        {
            // Null or empty text, or no font, returns before any resource or colour is written.
            if (font == null || text == null || text == "")
                return;

            // The Resources and Font dictionaries are created on demand, so registering the font
            // below always has a place to go.
            PdfCosDictionary resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // Colours are written only when at least one of pen or brush is present. Otherwise the
            // text uses whatever fill and stroke are current.
            if (pen != null || brush != null)
            {
                CurrentState.ApplyPen((Stream)this.pdfStream.InternalStream, pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, brush, graphicsContainer);
            }

            string fontResourceName = graphicsContainer.RegisterFont(font);

            PdfTrueTypeFont trueTypeFont = font as PdfTrueTypeFont;

            // For TrueType fonts the text is passed to AddCharsToSubset before the glyphs are built, so
            // the characters used are known to the font before EncodeTextOperand encodes them.
            if (trueTypeFont != null)
            {
                PdfCosAttachedObject fTypeDef = font.FontDictionary["/XFPDF:P"] as PdfCosAttachedObject;

                if (fTypeDef != null)
                    trueTypeFont.FontProgram = fTypeDef.AttachedObject as TrueTypeFontProgram;

                trueTypeFont.AddCharsToSubset(text);
            }

            int renderMode = (int)font.TextRenderingMode;

            // Automatic rendering mode is resolved from which of pen and brush is present, so a
            // font left on Automatic follows the colours passed in.
            if (renderMode == (int)PdfTextRenderingMode.Default)
                renderMode = TextLayoutUtility.GetTextRenderingMode(pen, brush);

            byte[] fontGlyphs = font.EncodeTextOperand(text);

            // x and y are passed by reference and shifted for alignment. Every later position,
            // including decorations, is measured from the aligned point.
            TextLayoutUtility.AlignText(text, font, horizontalAlign, verticalAlign, ref x, ref y, rotation);

            PdfContentStreamUtility.DrawText(this.pdfStream.InternalStream, fontGlyphs, fontResourceName, font.Size, renderMode, x, y, rotation);

            if (font.Underline || font.Strikethrough)
            {
                double xHeight = font.GetTextWidth("i");
                double mWidth = font.GetTextWidth("m");
                // Decoration thickness follows the width of "i". When "i" and "m" are equal in
                // width, it is a tenth of that width, otherwise a third. For example with "i" at
                // 3: equal widths give 0.3, unequal give 1.0.
                double strokeWidth = xHeight == mWidth ? xHeight / 10.0 : xHeight / 3.0;
                // The pen is three quarters of the computed width. For example 1.0 becomes 0.75.
                PdfPen strPen = new PdfPen(brush != null ? brush.Color : pen.Color, strokeWidth * 0.75);

                if (font.Underline)
                {
                    double startX = x;
                    // The underline sits one stroke width below the aligned baseline, on the same
                    // y shift as the y used for the text.
                    double startY = y + strokeWidth;
                    double endX = startX + font.GetTextWidth(text);
                    double endY = y + strokeWidth;

                    // The end points are first laid out for unrotated text, then moved through the
                    // same origin and angle as the text, so the line follows rotated text.
                    PdfContentStreamUtility.RotatePoint(x, y, startX, startY, rotation, out startX, out startY);
                    PdfContentStreamUtility.RotatePoint(x, y, endX, endY, rotation, out endX, out endY);

                    // Decorations are drawn through DrawLine, so each one writes its own pen to
                    // the stream after the text.
                    this.DrawLine(strPen, startX, startY, endX, endY);
                }
                if (font.Strikethrough)
                {
                    double startX = x;
                    double endX = startX + font.GetTextWidth(text);
                    double startY = y;
                    double endY = y;

                    // A strike-through offset of zero means "not set". The line is then placed
                    // from half the CapHeight value plus one stroke width.
                    if (font.StrikethroughOffset == 0.0)
                    {
                        startY = startY - font.CapHeight / 2 + strokeWidth;
                        endY = endY - font.CapHeight / 2 + strokeWidth;
                    }
                    else
                    {
                        startY = startY - font.StrikethroughOffset;
                        endY = endY - font.StrikethroughOffset;
                    }

                    PdfContentStreamUtility.RotatePoint(x, y, startX, startY, rotation, out startX, out startY);
                    PdfContentStreamUtility.RotatePoint(x, y, endX, endY, rotation, out endX, out endY);

                    this.DrawLine(strPen, startX, startY, endX, endY);
                }
            }
        }

        /// <summary>
        /// Draws the specified text string within the specified rectangle with the specified brush and font objects.
        /// </summary>
        /// <param name="text">String to draw.</param>
        /// <param name="appearanceOptions">String appearance objects such as font, pen and brush.</param>
        /// <param name="layoutOptions">String layout properties such as x, y coordinates, vertical and horizontal alignment.</param>
        private void DrawMultiLineString(string text, PdfStringAppearanceOptions appearanceOptions, PdfStringLayoutOptions layoutOptions)
        {
            PdfCosDictionary resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // Colours are written only when pen or brush actually carries a colour. A colourless
            // pen or brush leaves the current colours in place.
            if ((appearanceOptions.Pen != null && appearanceOptions.Pen.Color != null) || (appearanceOptions.Brush != null && appearanceOptions.Brush.Color != null))
            {
                CurrentState.ApplyPen((Stream)this.pdfStream.InternalStream, appearanceOptions.Pen, graphicsContainer);
                CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, appearanceOptions.Brush, graphicsContainer);
            }

            string fontResourceName = graphicsContainer.RegisterFont(appearanceOptions.Font);

            PdfTrueTypeFont trueTypeFont = appearanceOptions.Font as PdfTrueTypeFont;

            if (trueTypeFont != null)
            {
                PdfCosAttachedObject fTypeDef = appearanceOptions.Font.FontDictionary["/XFPDF:P"] as PdfCosAttachedObject;

                if (fTypeDef != null)
                    trueTypeFont.FontProgram = fTypeDef.AttachedObject as TrueTypeFontProgram;

                trueTypeFont.AddCharsToSubset(text);
            }

            int renderMode = (int)appearanceOptions.Font.TextRenderingMode;

            if (renderMode == (int)PdfTextRenderingMode.Default)
                renderMode = TextLayoutUtility.GetTextRenderingMode(appearanceOptions.Pen, appearanceOptions.Brush);

            // The text is split into lines for the layout width, then trimmed to what fits.
            // textHeight comes back from the second call and places the first baseline.
            List<string> strLines = TextLayoutUtility.SplitLines(text, appearanceOptions.Font, layoutOptions);

            double textHeight = 0.0;

            strLines = TextLayoutUtility.FitLines(strLines, appearanceOptions, layoutOptions, out textHeight);

            if (strLines.Count > 0)
            {
                List<double> lineInfo = new List<double>();

                double blockStartY = layoutOptions.Y;
                double blockStartX = layoutOptions.X;

                double calcBlockStartX = layoutOptions.X;
                double calcBlockStartY = layoutOptions.Y;

                // The block start is moved down by textHeight and turned by the rotation. The text
                // object starts on the first line's baseline, not on the top of the block.
                TextLayoutUtility.TranslateAnchor(ref calcBlockStartX, ref calcBlockStartY, 0.0, textHeight, layoutOptions.Rotation);

                double lineHeight = 0.0;

                // The y of each line is tracked in block units for the decorations, starting at
                // textHeight and growing by one line height per line.
                double nextLineYOffset = textHeight;

                double lastLineStartLocationX = 0.0;

                //set initial state.
                PdfContentStreamUtility.BeginText(this.pdfStream.InternalStream, renderMode, calcBlockStartX, calcBlockStartY, layoutOptions.Rotation);

                PdfContentStreamUtility.SetFont(this.pdfStream.InternalStream, fontResourceName, appearanceOptions.Font.Size);

                for (int i = 0; i < strLines.Count; i++)
                {
                    // A line ending in CR or LF is a hard break. Justified alignment does not
                    // stretch such lines, nor the last line.
                    bool syncTPL = strLines[i].EndsWith("\r") || strLines[i].EndsWith("\n");

                    // Line breaks and trailing spaces are trimmed before measuring, so centring
                    // and right alignment use the visible width.
                    string strTemp = strLines[i].TrimEnd(new char[] { '\r', '\n', ' ' });

                    double justifierLength = 0.0;

                    double lineWidth = appearanceOptions.Font.GetTextWidth(strTemp);

                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Left)
                        justifierLength = 0.0;

                    // Centre alignment splits the spare width evenly. For example width 200 and
                    // line 120 give 40.
                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Center)
                        justifierLength = (layoutOptions.Width - lineWidth) / 2;

                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Right)
                        justifierLength = layoutOptions.Width - lineWidth;

                    // Each line move is relative to the previous line's start, so the previous
                    // justify offset is subtracted. For example starts at 40 and then 10 move by
                    // -30. The first line moves by 0 vertically because lineHeight starts at 0.
                    PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, justifierLength - lastLineStartLocationX, lineHeight);

                    byte[] lineGlyphs = null;

                    // Only wrapped interior lines are stretched to the full width. The last line
                    // and hard-broken lines keep their natural spacing.
                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Justified && !syncTPL && i != strLines.Count - 1)
                        lineGlyphs = appearanceOptions.Font.EncodeJustifiedText(strTemp, layoutOptions.Width);
                    else
                        lineGlyphs = appearanceOptions.Font.EncodeTextOperand(strTemp);

                    PdfContentStreamUtility.ShowTextArray(this.pdfStream.InternalStream, lineGlyphs);

                    // lineInfo holds three values per line: start x, baseline y and natural width.
                    // The decoration loop steps by 3 and relies on this order.
                    lineInfo.Add(blockStartX + justifierLength);
                    lineInfo.Add(blockStartY + nextLineYOffset);
                    lineInfo.Add(lineWidth);

                    // The line height is negative so the next relative move goes down. The spacing
                    // adjustment adds to the font's value.
                    lineHeight = -(appearanceOptions.Font.LineHeight + layoutOptions.LineSpacingAdjustment);

                    lastLineStartLocationX = justifierLength;

                    // Subtracting a negative height moves the tracked baseline down by one line.
                    // For example with a height of 12 and 2 adjustment, the next line is 14
                    // further down.
                    nextLineYOffset -= lineHeight;
                }

                // The text object is closed before decorations are drawn, because DrawLine writes
                // path operators, which must not appear inside it.
                PdfContentStreamUtility.EndText(this.pdfStream.InternalStream);

                if (appearanceOptions.Font.Underline || appearanceOptions.Font.Strikethrough)
                {
                    double xHeight = appearanceOptions.Font.GetTextWidth("i");
                    double mWidth = appearanceOptions.Font.GetTextWidth("m");
                    double strokeWidth = xHeight == mWidth ? xHeight / 10.0 : xHeight / 3.0;
                    // Here the pen uses the full stroke width, not the three-quarter width used in
                    // the single-line case.
                    PdfPen strPen = new PdfPen(appearanceOptions.Brush != null ? appearanceOptions.Brush.Color : appearanceOptions.Pen.Color, strokeWidth);

                    for (int i = 0; i < lineInfo.Count; i += 3)
                    {
                        if (appearanceOptions.Font.Underline)
                        {
                            double startX = lineInfo[i];
                            double startY = lineInfo[i + 1] + strokeWidth;
                            double endX = startX + lineInfo[i + 2];
                            double endY = lineInfo[i + 1] + strokeWidth;

                            // Decorations are turned about the layout origin (layoutOptions.X,
                            // layoutOptions.Y), the same point the block start was turned about.
                            PdfContentStreamUtility.RotatePoint(layoutOptions.X, layoutOptions.Y, startX, startY, layoutOptions.Rotation, out startX, out startY);
                            PdfContentStreamUtility.RotatePoint(layoutOptions.X, layoutOptions.Y, endX, endY, layoutOptions.Rotation, out endX, out endY);

                            this.DrawLine(strPen, startX, startY, endX, endY);
                        }
                        if (appearanceOptions.Font.Strikethrough)
                        {
                            double startX = lineInfo[i];
                            double startY = lineInfo[i + 1] - appearanceOptions.Font.CapHeight / 2;
                            double endX = startX + lineInfo[i + 2];
                            double endY = lineInfo[i + 1] - appearanceOptions.Font.CapHeight / 2;

                            PdfContentStreamUtility.RotatePoint(layoutOptions.X, layoutOptions.Y, startX, startY, layoutOptions.Rotation, out startX, out startY);
                            PdfContentStreamUtility.RotatePoint(layoutOptions.X, layoutOptions.Y, endX, endY, layoutOptions.Rotation, out endX, out endY);

                            this.DrawLine(strPen, startX, startY, endX, endY);
                        }
                    }
                }
            }
        }
        private void DrawFormattedContentCore(PdfFormattedContent content, double x, double y, double width, double height, double rotation)
        {
            WrappedLineCollection textBlocks = content.BuildWrappedLines(width);
            double contentHeight = textBlocks.TotalHeight;

            // Empty content returns before any state is pushed or written. This keeps the stack
            // and the stream balanced, and guarantees textBlocks[0] below exists.
            if (contentHeight <= 0.0)
                return;

            // Space the first line needs above it. It is read only after the height check has
            // shown there is at least one line.
            double firstLineRequiredPlaceBefore = textBlocks[0].Height;

            PdfCosDictionary resources = graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // Formatted content draws inside its own saved state. The push here is matched by the
            // pop after RestoreGraphicsState below, so the content's transforms and colours do not leak
            // into later drawing.
            PdfGraphicsState gState = new PdfGraphicsState(this.CurrentState);
            this.graphicsStates.Push(gState);

            // Stream save for the state pushed above. It must come before the two matrices, so
            // that RestoreGraphicsState undoes them.
            PdfContentStreamUtility.SaveGraphicsState(this.pdfStream.InternalStream);

            // Identity plus translation to (x, y), then rotated. Rotation is applied about the
            // content origin, not the page origin.
            PdfMatrix matrix = new PdfMatrix(1.0, 0.0, 0.0, 1.0, x, y);

            matrix.Rotate(rotation);

            PdfContentStreamUtility.ConcatMatrix(this.pdfStream.InternalStream, matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);

            //set starting point to first TPL's first line upper bound.
            PdfContentStreamUtility.ConcatMatrix(this.pdfStream.InternalStream, 1.0, 0.0, 0.0, 1.0, 0.0, firstLineRequiredPlaceBefore);

            // The int returned for this height is passed on as the line count to every pass below.
            // Lines past it are laid out but never drawn, decorated or linked.
            int textRenderingMode = content.GetMaxLines(height);

            //step 1. handle spacing before and top space on first TPL and final spacing and bottom space on last TPL.
            DrawParagraphBackgrounds(textBlocks, textRenderingMode, width);

            //step 2. render text block backgrounds.
            DrawTextBlockBackgrounds(textBlocks, textRenderingMode);

            //step 3. render text.
            DrawTextLines(textBlocks, textRenderingMode, content.WrapWidth);

            //step 4. render underline and strikethrough decorations.
            DrawTextDecorations(textBlocks, textRenderingMode);

            // Closes the state opened by EncodeJustifiedText above. It must run before the stack pop and
            // before links are added, because link rectangles are not part of the content stream.
            PdfContentStreamUtility.RestoreGraphicsState(this.pdfStream.InternalStream);

            this.graphicsStates.Pop();

            //step 5. register link annotations.
            AddLinkAnnotations(textBlocks, x, y + firstLineRequiredPlaceBefore, textRenderingMode, content.WrapWidth);
        }

        /// <summary>
        /// The lineCount parameter receives the count of lines that fit, not the layout's full
        /// count. Paragraph backgrounds are drawn only for lines within it.
        /// </summary>
        private void DrawParagraphBackgrounds(WrappedLineCollection lines, int lineCount, double width)
        {
            double currentY = 0.0;
            double blockBackgroundStartY = 0.0;
            double blockTopSpacing = 0.0;

            for (int i = 0; i < lineCount; i++)
            {
                // A paragraph's first line adds its SpacingBefore. The first line of the content
                // also keeps its height as top spacing, so the first background reaches above it.
                if (lines[i].IsFirstLine)
                {
                    blockBackgroundStartY += lines[i].Paragraph.SpacingBefore;
                    blockTopSpacing = i == 0 ? lines[i].Height : 0.0;
                }

                // On a paragraph's last line, SpacingAfter is added and then the whole paragraph
                // band is filled, from the previous paragraph's end down to here. Its height is
                // negative, so the band extends upward in this coordinate space.
                if (lines[i].IsLastLine)
                {
                    blockBackgroundStartY += lines[i].Paragraph.SpacingAfter;

                    if (lines[i].Paragraph.BackgroundColor != null && lines[i].Paragraph.BackgroundColor.Color != null)
                    {
                        CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, lines[i].Paragraph.BackgroundColor, this.graphicsContainer);

                        PdfContentStreamUtility.DrawRectangle(this.pdfStream.InternalStream, 0.0, blockBackgroundStartY - lines[i].Paragraph.BackgroundBaselineOffset, width, -(blockBackgroundStartY - currentY + blockTopSpacing), 0.0);
                        PdfContentStreamUtility.FillPath(this.pdfStream.InternalStream);
                    }

                    // The next paragraph's band starts where this one ended.
                    currentY = blockBackgroundStartY;
                }

                // The last line advances by its plain height, whatever its spacing mode, and skips
                // the spacing switch.
                if (lines[i].IsLastLine)
                {
                    blockBackgroundStartY += lines[i].Height;
                    continue;
                }

                // Multiple scales the line height, and Exact replaces it with the LineSpacing
                // value. For example height 10 with Multiple 1.5 advances 15, and with Exact 12
                // advances 12.
                switch (lines[i].Paragraph.LineSpacingMode)
                {
                    case PdfFormattedParagraphLineSpacing.Single:
                        blockBackgroundStartY += lines[i].Height;
                        break;
                    case PdfFormattedParagraphLineSpacing.Multiple:
                        blockBackgroundStartY += lines[i].Height * lines[i].Paragraph.LineSpacing;
                        break;
                    case PdfFormattedParagraphLineSpacing.Exact:
                        blockBackgroundStartY += lines[i].Paragraph.LineSpacing;
                        break;
                }
            }
        }
        private void DrawTextBlockBackgrounds(WrappedLineCollection lines, int lineCount)
        {
            PdfFormattedTextBlock textBlock = null;
            PdfFormattedBlockCollection textLine = null;
            double xOffset = 0;
            double yOffset = 0;
            int tbIndex = 0;

            for (int i = 0; i < lineCount; i++)
            {
                textLine = lines[i].Blocks;

                // Each line starts at its own indent, not at the previous line's end.
                xOffset = lines[i].OffsetX;//forward x, parent indent.

                if (lines[i].IsFirstLine)//if first line, add spacing.
                    yOffset += lines[i].Paragraph.SpacingBefore;

                //iterate textBlocks in line.
                for (tbIndex = 0; tbIndex < textLine.Count; tbIndex++)
                {
                    textBlock = (PdfFormattedTextBlock)textLine[tbIndex];

                    // Justified interior lines use the stretched width, and other lines the
                    // natural width. The same rule is applied when text is drawn, so backgrounds
                    // match the glyphs.
                    double textWidth = lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !lines[i].IsLastLine && !lines[i].EndsWithLineBreak ? textBlock.DrawWidth : textBlock.Width;
                    // Trailing space is the larger of the two right-side values. It is left out of
                    // the background, then added to x afterwards, so the following block still
                    // starts at the right place.
                    double rightSpace = Math.Max(textBlock.SuperscriptWidth, textBlock.SubscriptWidth);

                    textWidth -= rightSpace;

                    //textblock background color.
                    if (textBlock.BackgroundColor != null && textBlock.BackgroundColor.Color != null)
                    {
                        CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, textBlock.BackgroundColor, this.graphicsContainer);

                        PdfContentStreamUtility.DrawRectangle(this.pdfStream.InternalStream, xOffset, yOffset - textBlock.BackgroundBaselineOffset, textWidth, -lines[i].Height, 0.0);
                        PdfContentStreamUtility.FillPath(this.pdfStream.InternalStream);
                    }

                    xOffset += textWidth;

                    //draw subscript and superscript first to avoid overriden by next text block.
                    for (int j = 0; j < 2; j++)
                    {
                        double offset = 0.0;
                        List<PdfFormattedTextBlock> scripts = null;

                        if (j == 0)
                        {
                            scripts = textBlock.Superscript;
                            offset = textBlock.SuperscriptOffset;
                        }
                        else
                        {
                            scripts = textBlock.Subscript;
                            offset = textBlock.SubscriptOffset;
                        }

                        double scriptsXOffet = xOffset;

                        for (int k = 0; k < scripts.Count; k++)
                        {
                            PdfFormattedTextBlock scriptTextBlock = scripts[k];

                            double scriptsTextblockWidth = scriptTextBlock.Width;

                            //scriptTextBlock background color.
                            if (scriptTextBlock.BackgroundColor != null && scriptTextBlock.BackgroundColor.Color != null)
                            {
                                CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, scriptTextBlock.BackgroundColor, this.graphicsContainer);

                                // Script backgrounds are shifted from the baseline by the block's
                                // superscript or subscript offset and use the script's own height.
                                PdfContentStreamUtility.DrawRectangle(this.pdfStream.InternalStream, scriptsXOffet, yOffset - offset, scriptsTextblockWidth, -scriptTextBlock.CapHeight, 0.0);
                                PdfContentStreamUtility.FillPath(this.pdfStream.InternalStream);
                            }

                            scriptsXOffet += scriptsTextblockWidth;
                        }
                    }

                    xOffset += rightSpace;
                }

                //prepare offset for next line.
                if (lines[i].IsLastLine)
                {
                    yOffset += lines[i].Height;
                }
                else
                {
                    switch (lines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            yOffset += lines[i].Height;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            yOffset += lines[i].Height * lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Exact:
                            yOffset += lines[i].Paragraph.LineSpacing;
                            break;
                    }
                }

                if (lines[i].IsLastLine)//if last line, add spacing after.
                    yOffset += lines[i].Paragraph.SpacingAfter;
            }
        }
        /// <summary>
        /// Text is drawn in one text object with relative moves. The indent variable tracks the
        /// cursor's x within the line, so each line break can move back by -indent.
        /// </summary>
        private void DrawTextLines(WrappedLineCollection lines, int lineCount, double contentWidth)
        {
            PdfFormattedTextBlock textBlock = null;
            string txt = "";
            PdfFormattedBlockCollection textLine = null;
            double indent = 0;
            int renderingMode = 0;
            int criteriaModesCount = 2;

            //reset to start position.
            PdfContentStreamUtility.BeginText(this.pdfStream.InternalStream, criteriaModesCount, 0.0, 0.0, 0.0);

            for (int i = 0; i < lineCount; i++)
            {
                if (lines[i].IsFirstLine)
                    PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, 0.0, -lines[i].Paragraph.SpacingBefore);//if first line, add spacing.

                textLine = lines[i].Blocks;
                indent = lines[i].OffsetX;

                if (indent != 0.0)
                    PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, indent, 0.0);//forward x, parent indent.

                //iterate textBlocks in line.
                //that's where text actually draws
                for (int j = 0; j < textLine.Count; j++)
                {
                    textBlock = (PdfFormattedTextBlock)textLine[j];

                    txt = textBlock.Text;

                    // Trailing spaces are dropped only from a line's last block, so they do not
                    // count at the right edge.
                    if (j == textLine.Count - 1)
                        txt = txt.TrimEnd(' ');

                    if (textBlock.TextColor != null && textBlock.TextColor.Color != null)
                    {
                        CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, textBlock.TextColor, this.graphicsContainer);
                    }

                    renderingMode = (int)textBlock.Font.TextRenderingMode;

                    if (renderingMode == (int)PdfTextRenderingMode.Default)
                        renderingMode = TextLayoutUtility.GetTextRenderingMode(null, textBlock.TextColor);

                    // The rendering mode is set per block, because blocks in one line can differ
                    // in font and colour.
                    PdfContentStreamUtility.SetTextRenderMode(this.pdfStream.InternalStream, renderingMode);

                    string fontResourceName = this.graphicsContainer.RegisterFont(textBlock.Font);

                    PdfTrueTypeFont trueTypeFont = textBlock.Font as PdfTrueTypeFont;

                    if (trueTypeFont != null)
                    {
                        PdfCosAttachedObject fTypeDef = textBlock.Font.FontDictionary["/XFPDF:P"] as PdfCosAttachedObject;

                        if (fTypeDef != null)
                            trueTypeFont.FontProgram = fTypeDef.AttachedObject as TrueTypeFontProgram;

                        trueTypeFont.AddCharsToSubset(txt);
                    }

                    PdfContentStreamUtility.SetFont(this.pdfStream.InternalStream, fontResourceName, textBlock.Font.Size);

                    byte[] glyphs = null;
                    double width = 0.0;

                    //text align justified requires special handling. remove extra space on right.
                    double rightSpace = Math.Max(textBlock.SuperscriptWidth, textBlock.SubscriptWidth);

                    // Stretched glyphs are used only for justified interior lines, the same rule
                    // as for backgrounds and decorations.
                    if (lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !lines[i].IsLastLine && !lines[i].EndsWithLineBreak)
                    {
                        width = textBlock.DrawWidth;
                        glyphs = textBlock.Font.EncodeJustifiedText(txt, width);
                    }
                    else
                    {
                        width = textBlock.Width;
                        glyphs = textBlock.Font.EncodeTextOperand(txt);
                    }

                    // The drawn width excludes trailing space, which is moved over separately
                    // after the scripts.
                    width -= rightSpace;

                    // A tab block fills from the cursor to the far edge. This section width is the
                    // space left once the block's own width is taken off.
                    if (textBlock is PdfFormattedTabBlock)
                    {
                        //add tab leader.
                        double sectionWidth = contentWidth - indent - width;

                        if (((PdfFormattedTabBlock)textBlock).LeaderCharacter != 0)
                        {
                            double leaderWidth = textBlock.Font.GetTextWidth(((PdfFormattedTabBlock)textBlock).LeaderCharacter.ToString());
                            // As many leader characters as fit whole. The remainder is skipped
                            // first, so the leaders end flush against the text. For example a
                            // section of 50 with leader width 3 gives 16 characters after a
                            // 2-point shift.
                            int count = (int)(sectionWidth / leaderWidth);

                            if (count > 0)
                            {
                                PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, sectionWidth - count * leaderWidth, 0.0);

                                string leader = "".PadLeft(count, ((PdfFormattedTabBlock)textBlock).LeaderCharacter);
                                byte[] tabGlyphs = ((PdfFormattedTabBlock)textBlock).Font.EncodeTextOperand(leader);

                                PdfContentStreamUtility.ShowTextArray(this.pdfStream.InternalStream, tabGlyphs);

                                // After leaders, the move that follows covers only the leader run,
                                // since the shift has already been made.
                                sectionWidth = count * leaderWidth;
                            }
                        }

                        PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, sectionWidth, 0.0);
                        // After a tab, the cursor x is reset so that adding this block's width
                        // below lands it at the content's right edge.
                        indent = contentWidth - width;
                    }

                    // The glyphs are shown at the current point. The explicit move after them is
                    // what advances the cursor for the next block.
                    PdfContentStreamUtility.ShowTextArray(this.pdfStream.InternalStream, glyphs);

                    PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, width, 0.0);

                    // Scripts are drawn at the end of the body text and before the trailing space,
                    // and must return the cursor to where they started.
                    DrawScriptTexts(textBlock);

                    PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, rightSpace, 0.0);

                    // Kept equal to the sum of moves made on this line, so the next line's -indent
                    // returns to x = 0.
                    indent += width + rightSpace;
                }

                //prepare offset for next line;
                if (i < lines.Count - 1)//if not last line, add spacing.
                {
                    // At a paragraph end, SpacingAfter is applied first, then the next line's
                    // plain height. The next paragraph's first line then adds its SpacingBefore at
                    // the loop top.
                    if (lines[i].IsLastLine)//if last line, add spacing after.
                    {
                        PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, 0, -lines[i].Paragraph.SpacingAfter);
                        PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, -indent, -lines[i + 1].Height);

                        continue;
                    }

                    // The gap to the next line uses the next line's spacing settings, not this
                    // line's.
                    switch (lines[i + 1].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, -indent, -lines[i + 1].Height);
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, -indent, -lines[i + 1].Height * lines[i + 1].Paragraph.LineSpacing);
                            break;
                        case PdfFormattedParagraphLineSpacing.Exact:
                            PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, -indent, -lines[i + 1].Paragraph.LineSpacing);
                            break;
                    }
                }
            }

            //clear text mode and reset to it's initial state.
            PdfContentStreamUtility.EndText(this.pdfStream.InternalStream);
        }
        /// <summary>
        /// Superscripts and subscripts are drawn with moves that cancel out. The cursor ends
        /// exactly where it began, so the parent's trailing-space move stays correct.
        /// </summary>
        private void DrawScriptTexts(PdfFormattedTextBlock parentTextBlock)
        {
            PdfFormattedTextBlock textBlock = null;
            int renderingMode = 0;
            
            double xOffset = 0.0;
            double yOffset = 0.0;

            for (int i = 0; i < 2; i++)
            {
                List<PdfFormattedTextBlock> scripts = null;
                
                if (i == 0)
                {
                    scripts = parentTextBlock.Superscript;
                    yOffset = parentTextBlock.SuperscriptOffset;
                }
                else
                {
                    scripts = parentTextBlock.Subscript;
                    yOffset = parentTextBlock.SubscriptOffset;
                }

                xOffset = 0.0;

                // Move to the script baseline by the block's offset. The move at the end of the
                // loop subtracts the same amount.
                PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, xOffset, yOffset);

                for (int k = 0; k < scripts.Count; k++)
                {
                    textBlock = scripts[k];

                    if (textBlock.TextColor != null && textBlock.TextColor.Color != null)
                    {
                        CurrentState.ApplyBrush((Stream)this.pdfStream.InternalStream, textBlock.TextColor, this.graphicsContainer);
                    }

                    renderingMode = (int)textBlock.Font.TextRenderingMode;

                    if (renderingMode == (int)PdfTextRenderingMode.Default)
                        renderingMode = TextLayoutUtility.GetTextRenderingMode(null, textBlock.TextColor);

                    PdfContentStreamUtility.SetTextRenderMode(this.pdfStream.InternalStream, renderingMode);

                    string fontResourceName = this.graphicsContainer.RegisterFont(textBlock.Font);

                    PdfTrueTypeFont trueTypeFont = textBlock.Font as PdfTrueTypeFont;

                    if (trueTypeFont != null)
                    {
                        PdfCosAttachedObject fTypeDef = textBlock.Font.FontDictionary["/XFPDF:P"] as PdfCosAttachedObject;

                        if (fTypeDef != null)
                            trueTypeFont.FontProgram = fTypeDef.AttachedObject as TrueTypeFontProgram;

                        trueTypeFont.AddCharsToSubset(textBlock.Text);
                    }

                    PdfContentStreamUtility.SetFont(this.pdfStream.InternalStream, fontResourceName, textBlock.Font.Size);

                    byte[] glyphs = null;
                    double width = 0.0;

                    double rightSpace = Math.Max(textBlock.SuperscriptWidth, textBlock.SubscriptWidth);

                    width = textBlock.Width;
                    glyphs = textBlock.Font.EncodeTextOperand(textBlock.Text);

                    width -= rightSpace;

                    PdfContentStreamUtility.ShowTextArray(this.pdfStream.InternalStream, glyphs);

                    PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, width, 0.0);

                    xOffset += width + rightSpace;
                }

                // Undo both the horizontal run of scripts and the vertical offset, returning to
                // the parent block's end point.
                PdfContentStreamUtility.MoveTextPosition(this.pdfStream.InternalStream, -xOffset, -yOffset);
            }
        }
        /// <summary>
        /// Decorations are plain path lines in the coordinates set up by DrawFormattedContentCore,
        /// drawn after the text object has closed.
        /// </summary>
        private void DrawTextDecorations(WrappedLineCollection lines, int lineCount)
        {
            PdfFormattedTextBlock textBlock = null;

            PdfFormattedBlockCollection textLine = null;

            double indent = 0.0;
            double currentYOffset = 0.0;
            int tbIndex = 0;

            for (int i = 0; i < lineCount; i++)
            {
                textLine = lines[i].Blocks;

                indent = lines[i].OffsetX;

                if (lines[i].IsFirstLine)
                    currentYOffset += lines[i].Paragraph.SpacingBefore;

                //iterate textBlocks in line.
                for (tbIndex = 0; tbIndex < textLine.Count; tbIndex++)
                {
                    textBlock = (PdfFormattedTextBlock)textLine[tbIndex];

                    double textWidth = lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !lines[i].IsLastLine && !lines[i].EndsWithLineBreak ? textBlock.DrawWidth : textBlock.Width;
                    double rightSpace = Math.Max(textBlock.SuperscriptWidth, textBlock.SubscriptWidth);

                    textWidth -= rightSpace;

                    //draw text block decoration
                    if (textBlock.TextColor != null && textBlock.TextColor.Color != null)
                    {
                        if (textBlock.Font.Underline || textBlock.Font.Strikethrough)
                        {
                            double xHeight = textBlock.Font.GetTextWidth("i");
                            double mWidth = textBlock.Font.GetTextWidth("m");
                            double strokeWidth = xHeight == mWidth ? xHeight / 10.0 : xHeight / 3.0;
                            PdfPen strPen = new PdfPen(textBlock.TextColor.Color, strokeWidth * 0.75);

                            // The pen is written before the segments. Underline and strike-through
                            // for one block share a single stroke operation.
                            CurrentState.ApplyPen((Stream)this.pdfStream.InternalStream, strPen, this.graphicsContainer);

                            if (textBlock.Font.Underline)
                            {
                                // Underline sits one and a half stroke widths below the baseline,
                                // a bit lower than in DrawString.
                                PdfContentStreamUtility.MoveTo(this.pdfStream.InternalStream, indent, currentYOffset + strokeWidth * 1.5);
                                PdfContentStreamUtility.LineTo(this.pdfStream.InternalStream, indent + textWidth, currentYOffset + strokeWidth * 1.5);
                            }
                            if (textBlock.Font.Strikethrough)
                            {
                                // As in DrawString, a zero strike-through offset means "not set",
                                // and half the CapHeight value is used instead.
                                double lineOffset = textBlock.Font.StrikethroughOffset == 0.0 ? textBlock.Font.CapHeight / 2 : textBlock.Font.StrikethroughOffset;

                                PdfContentStreamUtility.MoveTo(this.pdfStream.InternalStream, indent, currentYOffset - lineOffset);
                                PdfContentStreamUtility.LineTo(this.pdfStream.InternalStream, indent + textWidth, currentYOffset - lineOffset);
                            }

                            PdfContentStreamUtility.StrokePath(this.pdfStream.InternalStream);
                        }
                    }

                    indent += textWidth;

                    //decorate subscript and superscript.
                    for (int j = 0; j < 2; j++)
                    {
                        double offset = 0.0;
                        List<PdfFormattedTextBlock> scripts = null;

                        if (j == 0)
                        {
                            scripts = textBlock.Superscript;
                            offset = textBlock.SuperscriptOffset;
                        }
                        else
                        {
                            scripts = textBlock.Subscript;
                            offset = textBlock.SubscriptOffset;
                        }

                        // Script decorations start at the end of the parent's text, matching where
                        // DrawScriptTexts drew them.
                        double scriptsXOffet = indent;

                        for (int k = 0; k < scripts.Count; k++)
                        {
                            PdfFormattedTextBlock scriptTextBlock = scripts[k];

                            double scriptsTextblockWidth = scriptTextBlock.Width;

                            //textblock decoration
                            if (scriptTextBlock.TextColor != null && scriptTextBlock.TextColor.Color != null)
                            {
                                if (scriptTextBlock.Font.Underline || scriptTextBlock.Font.Strikethrough)
                                {
                                    double xHeight = scriptTextBlock.Font.GetTextWidth("i");
                                    double mWidth = scriptTextBlock.Font.GetTextWidth("m");
                                    double strokeWidth = xHeight == mWidth ? xHeight / 10.0 : xHeight / 3.0;
                                    PdfPen strPen = new PdfPen(scriptTextBlock.TextColor.Color, strokeWidth * 0.75);

                                    CurrentState.ApplyPen((Stream)this.pdfStream.InternalStream, strPen, this.graphicsContainer);

                                    if (scriptTextBlock.Font.Underline)
                                    {
                                        // Script lines are shifted by the negated script offset,
                                        // the reverse sign of the text move in DrawScriptTexts,
                                        // because this space has y growing downward.
                                        PdfContentStreamUtility.MoveTo(this.pdfStream.InternalStream, scriptsXOffet, -offset + currentYOffset + strokeWidth * 1.5);
                                        PdfContentStreamUtility.LineTo(this.pdfStream.InternalStream, scriptsXOffet + scriptsTextblockWidth, -offset + currentYOffset + strokeWidth * 1.5);
                                    }
                                    if (scriptTextBlock.Font.Strikethrough)
                                    {
                                        PdfContentStreamUtility.MoveTo(this.pdfStream.InternalStream, scriptsXOffet, -offset + currentYOffset - scriptTextBlock.Font.CapHeight / 2);
                                        PdfContentStreamUtility.LineTo(this.pdfStream.InternalStream, scriptsXOffet + scriptsTextblockWidth, -offset + currentYOffset - scriptTextBlock.Font.CapHeight / 2);
                                    }

                                    PdfContentStreamUtility.StrokePath(this.pdfStream.InternalStream);
                                }
                            }

                            scriptsXOffet += scriptsTextblockWidth;
                        }
                    }

                    indent += rightSpace;
                }

                //prepare offset for next line.
                if (lines[i].IsLastLine)
                {
                    currentYOffset += lines[i].Height;
                }
                else
                {
                    switch (lines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            currentYOffset += lines[i].Height;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            currentYOffset += lines[i].Height * lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Exact:
                            currentYOffset += lines[i].Paragraph.LineSpacing;
                            break;
                    }
                }

                if (lines[i].IsLastLine)//if last line, add spacing after.
                    currentYOffset += lines[i].Paragraph.SpacingAfter;
            }
        }

        /// <summary>
        /// Register formatted text link annotations for PDF document. 
        /// For each text block with non null action a new borderless PdfLinkAnnotation is created on PDF page.
        /// </summary>
        /// <param name="lines">Formatted content lines.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="lineCount">Number of lines to process.</param>
        /// <param name="contentWidth">Formatted content width.</param>
        private void AddLinkAnnotations(WrappedLineCollection lines, double x, double y, int lineCount, double contentWidth)
        {
            PdfFormattedTextBlock textBlock = null;

            PdfFormattedBlockCollection textLine = null;

            double xOffset = 0.0;
            double yOffset = 0.0;
            int tbIndex = 0;

            // Links follow the same y walk as the drawing passes. Only lines within lineCount get
            // annotations.
            for (int i = 0; i < lineCount; i++)
            {
                textLine = lines[i].Blocks;

                xOffset = lines[i].OffsetX;

                if (lines[i].IsFirstLine)
                    yOffset += lines[i].Paragraph.SpacingBefore;

                //iterate textBlocks in line.
                for (tbIndex = 0; tbIndex < textLine.Count; tbIndex++)
                {
                    textBlock = (PdfFormattedTextBlock)textLine[tbIndex];

                    double textWidth = lines[i].Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !lines[i].IsLastLine && !lines[i].EndsWithLineBreak ? textBlock.DrawWidth : textBlock.Width;
                    double rightSpace = Math.Max(textBlock.SuperscriptWidth, textBlock.SubscriptWidth);

                    textWidth -= rightSpace;

                    if (textBlock.Action != null)
                    {
                        if (textBlock is PdfFormattedTabBlock)
                        {
                            // A tab block's link runs from the cursor to the content's right edge,
                            // covering the leaders as well as the text.
                            textWidth = contentWidth - xOffset;
                        }

                        // Links are added only when the container is a page. On any other
                        // container, blocks with actions get no annotation.
                        PdfPage p = graphicsContainer as PdfPage;

                        if (p != null)
                        {
                            PdfLinkAnnotation linkAnnotation = new PdfLinkAnnotation();

                            // The annotation is added to the page before its properties are set.
                            // Either order leaves the same object in the collection.
                            p.Annotations.Add(linkAnnotation);

                            // Zero border, no border colour and no highlight, so the link adds
                            // nothing visible over the text.
                            linkAnnotation.BorderWidth = 0.0;
                            linkAnnotation.BorderColor = null;
                            linkAnnotation.Action = textBlock.Action;
                            linkAnnotation.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
                            // The rectangle spans one line height upward from the running y and
                            // starts at the block's x. Both are offset by the content origin
                            // passed in.
                            linkAnnotation.VisualRectangle = new PdfVisualRectangle(x + xOffset, y + yOffset - lines[i].Height, textWidth, lines[i].Height);
                        }
                    }

                    xOffset += textWidth;

                    //register links on subscript and superscript.
                    for (int j = 0; j < 2; j++)
                    {
                        double offset = 0.0;
                        List<PdfFormattedTextBlock> scripts = null;

                        if (j == 0)
                        {
                            scripts = textBlock.Superscript;
                            offset = textBlock.SuperscriptOffset;
                        }
                        else
                        {
                            scripts = textBlock.Subscript;
                            offset = textBlock.SubscriptOffset;
                        }

                        double scriptsXOffet = xOffset;

                        for (int k = 0; k < scripts.Count; k++)
                        {
                            PdfFormattedTextBlock scriptTextBlock = scripts[k];

                            double scriptsTextblockWidth = scriptTextBlock.Width;

                            if (scriptTextBlock.Action != null)
                            {
                                PdfPage p = graphicsContainer as PdfPage;

                                if (p != null)
                                {
                                    PdfLinkAnnotation linkAnnotation = new PdfLinkAnnotation();

                                    p.Annotations.Add(linkAnnotation);

                                    linkAnnotation.BorderWidth = 0.0;
                                    linkAnnotation.BorderColor = null;
                                    linkAnnotation.Action = scriptTextBlock.Action;
                                    linkAnnotation.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
                                    // Script links use the script's own height and are shifted by
                                    // its offset, matching the script backgrounds.
                                    linkAnnotation.VisualRectangle = new PdfVisualRectangle(x + scriptsXOffet, -offset + y + yOffset - scriptTextBlock.CapHeight, scriptsTextblockWidth, scriptTextBlock.CapHeight);
                                }
                            }

                            scriptsXOffet += scriptsTextblockWidth;
                        }
                    }

                    xOffset += rightSpace;
                }

                //prepare offset for next line.
                if (lines[i].IsLastLine)
                {
                    yOffset += lines[i].Height;
                }
                else
                {
                    switch (lines[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            yOffset += lines[i].Height;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            yOffset += lines[i].Height * lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Exact:
                            yOffset += lines[i].Paragraph.LineSpacing;
                            break;
                    }
                }

                if (lines[i].IsLastLine)//if last line, add spacing after.
                    yOffset += lines[i].Paragraph.SpacingAfter;
            }
        }
        #endregion

        /// <summary>
        /// Draws a rectangle filled according to a specified shading patern.
        /// </summary>
        /// <param name="shading">Shading object.</param>
        public void DrawShading(PdfShading shading)
        {
            if (shading == null)
                throw new ArgumentNullException("shading", "shading cannot be null.");

            // Shading is referenced by its resource name. The painted area is whatever the current
            // clip allows.
            string shadingResourceName = this.graphicsContainer.RegisterShading(shading);

            PdfContentStreamUtility.PaintShading(this.pdfStream.InternalStream, shadingResourceName);
        }

        /// <summary>
        /// Sets nonzero winding as clipping path.
        /// </summary>
        /// <param name="path">The path.</param>
        public void SetClip(PdfPath path)
        {
            this.SetClip(path, PdfFillMode.NonZeroWinding);
        }
        /// <summary>
        /// Sets clipping path with specified clipping rule.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="fillMode">The clipping rule.</param>
        public void SetClip(PdfPath path, PdfFillMode fillMode)
        {
            if (path == null)
                throw new ArgumentNullException("path", "path cannot be null.");

            // The path is written first, then the clip operator chosen by fill mode. The clip
            // takes effect for later drawing, until the graphics state that holds it is restored.
            path.PathStream.WriteTo(this.pdfStream.InternalStream);

            // Non-zero winding and even-odd clip differently on self-crossing paths. Every other
            // mode value takes the even-odd branch.
            if (fillMode == PdfFillMode.NonZeroWinding)
                PdfContentStreamUtility.ClipNonZero(pdfStream.InternalStream);
            else
                PdfContentStreamUtility.ClipEvenOdd(this.pdfStream.InternalStream);
        }

        /// <summary>
        /// Saves the current graphics state.
        /// </summary>
        public void SaveGraphicsState()
        {
            // A new state is seeded from the current one, so settings already applied carry into
            // the saved level.
            PdfGraphicsState state = new PdfGraphicsState(this.CurrentState);
            this.graphicsStates.Push(state);
            // The push on the stack is matched by this save in the stream. Every SaveGraphicsState
            // needs one RestoreGraphicsState to keep both levels paired.
            PdfContentStreamUtility.SaveGraphicsState(this.pdfStream.InternalStream);
        }
        /// <summary>
        /// Restores last saved graphics state.
        /// </summary>
        public void RestoreGraphicsState()
        {
            // A count of one means only the base state is left. Popping it would empty the stack,
            // and the next CurrentState Peek would throw. So a restore without a matching save
            // fails here, before anything is written to the stream.
            if (this.graphicsStates.Count == 1)
                throw new InvalidOperationException("Invalid graphics state restore.");

            // The stream restore and the stack pop go together, so the stack depth stays equal to
            // the save depth in the content stream.
            PdfContentStreamUtility.RestoreGraphicsState(this.pdfStream.InternalStream);
            this.graphicsStates.Pop();
        }

        /// <summary>
        /// Compresses page content stream and closes graphics container.
        /// </summary>
        public void CompressAndClose()
        {
            // The Filter entry and the compressed data must change together. A stream marked
            // FlateDecode but left uncompressed, or the reverse, cannot be read back.
            this.pdfStream[PdfNames.Filter] = PdfNames.FlateDecode;
            // The stream is replaced by its compressed form, so nothing should be drawn through
            // this object afterwards.
            this.pdfStream.InternalStream = StreamFilters.FlateEncode((Stream)this.pdfStream.InternalStream);
        }

        /// <summary>
        /// Sets the extended graphic properties
        /// </summary>
        /// <param name="extendedGraphicState">PdfExtendedGraphicState object, which has to be drawn.</param>
        public void SetExtendedGraphicState(PdfExtendedGraphicState extendedGraphicState)
        {
            // The extended state is registered as a named resource on the container first, and
            // only that name is written into the stream.
            string egsResourceName = this.graphicsContainer.RegisterGraphicState(extendedGraphicState);

            PdfContentStreamUtility.SetGraphicsState(this.pdfStream.InternalStream, egsResourceName);
        }

        /// <summary>
        /// Concatenates the matrix with the current transformation matrix.
        /// </summary>
        /// <param name="m11">M11</param>
        /// <param name="m12">M12</param>
        /// <param name="m21">M21</param>
        /// <param name="m22">M22</param>
        /// <param name="tx">Horizontal translation.</param>
        /// <param name="ty">Vertical translation.</param>
        public void MultiplyTransform(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            // The matrix goes straight to the stream and is not recorded in the state stack. Only
            // a graphics state restore in the stream undoes it.
            PdfContentStreamUtility.ConcatMatrix(this.pdfStream.InternalStream, m11, m12, m21, m22, tx, ty);
        }
        /// <summary>
        /// Adds a translation to the current transformation matrix.
        /// </summary>
        /// <param name="tx">Horizontal translation.</param>
        /// <param name="ty">Vertical translation.</param>
        public void TranslateTransform(double tx, double ty)
        {
            // Translation is the identity matrix with tx and ty. The effect adds to whatever
            // transform is current, in the current state.
            this.MultiplyTransform(1.0, 0.0, 0.0, 1.0, tx, ty);
        }
        /// <summary>
        /// Adds a scaling to the current transformation matrix.
        /// </summary>
        /// <param name="sx">X scale.</param>
        /// <param name="sy">Y scale.</param>
        public void ScaleTransform(double sx, double sy)
        {
            // Scaling multiplies onto the current matrix. Scaling twice by 2 gives an effective
            // scale of 4.
            this.MultiplyTransform(sx, 0.0, 0.0, sy, 0.0, 0.0);
        }
        /// <summary>
        /// Adds a rotation to the current transformation matrix.
        /// </summary>
        /// <param name="rotate">The angle of rotation.</param>
        public void RotateTransform(double rotate)
        {
            // The angle is negated before conversion, and the sine and cosine are narrowed to
            // float. For 90 degrees, sin is -1 and cos is 0, giving the matrix (0, -1, 1, 0, 0,
            // 0).
            float sin = (float)Math.Sin((-rotate * Math.PI / 180.0));
            float cos = (float)Math.Cos((-rotate * Math.PI / 180.0));
            this.MultiplyTransform(cos, sin, -sin, cos, 0.0, 0.0);
        }

        /// <summary>
        /// Renders barcode at specified coordinates.
        /// </summary>
        /// <param name="barcode">Barcode to render.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        public void DrawBarcode(PdfBarcode barcode, double x, double y)
        {
            // The barcode takes its position and this surface as its target before it renders.
            // These three settings must precede Render.
            barcode.OutputLeft = x;
            barcode.OutputLength = y;
            barcode.OutputGraphics = this;

            barcode.Render();
        }

        /// <summary>
        /// Draws a form XObject at specified size and position.
        /// </summary>
        /// <param name="formXObject">The form XObject.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height)
        {
            DrawFormXObject(formXObject, x, y, width, height, 0.0, PdfFlipDirection.NoFlip);
        }
        /// <summary>
        /// Draws a form XObject at specified size, position and rotation.
        /// </summary>
        /// <param name="formXObject">The form XObject.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="rotation">The rotation in degrees.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation)
        {
            DrawFormXObject(formXObject, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }
        /// <summary>
        /// Draws a form XObject at specified size and position with specified flip direction.
        /// </summary>
        /// <param name="formXObject">The form XObject.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="flipDirection">The flip direction.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, PdfFlipDirection flipDirection)
        {
            DrawFormXObject(formXObject, x, y, width, height, 0.0, flipDirection);
        }
        /// <summary>
        /// Draws a form XObject at specified size, position and rotation, with the specified flip direction.
        /// </summary>
        /// <param name="formXObject">The form XObject.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="rotation">The rotation in degrees.</param>
        /// <param name="flipDirection">The flip direction.</param>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
        {
            if (formXObject == null)
                throw new ArgumentNullException("formXObject", "formXObject cannot be null");

            // Width and height are later used as divisors for the scale. Zero on either side is
            // rejected, but negative values are let through.
            if (width == 0.0)
                throw new ArgumentOutOfRangeException("width", "Form XObject width cannot be zero");

            if (height == 0.0)
                throw new ArgumentOutOfRangeException("height", "Form XObject height cannot be zero");

            PdfSvgDrawing svgDrawing = formXObject as PdfSvgDrawing;

            // An SVG drawing is rendered into its content only once. The flag skips rendering when
            // it has already been done.
            if (svgDrawing != null && !svgDrawing.AddDatabase)
                svgDrawing.RenderSvgDrawing();

            string xobjectResourceName = this.graphicsContainer.RegisterXObject(formXObject.ContentStreamContainer);

            int flipV = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
            int flipH = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

            // The scale is the requested size over the form's own size. For example a 100 by 50
            // form drawn at 200 by 50 gets scale 2 by 1.
            PdfContentStreamUtility.DrawSymbol(this.pdfStream.InternalStream, xobjectResourceName, x, y, width, height, rotation, width / formXObject.Width, height / formXObject.Height, flipV, flipH);
        }

        /// <summary>
        /// Marks beginning of marked content.
        /// </summary>
        /// <param name="tag">The content tag.</param>
        public void BeginMarkedContent(string tag)
        {
            PdfContentStreamUtility.BeginMarkedContent((Stream)this.pdfStream.InternalStream, tag);
        }
        /// <summary>
        /// Marks beginning of marked conetnt. Marked contet information is provided with dictionary.
        /// </summary>
        /// <param name="tag">The content tag.</param>
        /// <param name="inlineDictionary">The property dictionary.</param>
        public void BeginMarkedContent(string tag, Mivoza.Pdf.Core.Cos.PdfCosDictionary inlineDictionary)
        {
            PdfContentStreamUtility.BeginMarkedContentWithProperties((Stream)this.pdfStream.InternalStream, tag, inlineDictionary);
        }
        /// <summary>
        /// Marks end of marked conetnt.
        /// </summary>
        public void EndMarkedContent()
        {
            PdfContentStreamUtility.EndMarkedContent(this.pdfStream.InternalStream);
        }

        /// <summary>
        /// Initializes instance of <see cref="Mivoza.Pdf.Graphics.PdfGraphics"/> class.
        /// </summary>
        internal PdfGraphics(PdfContentStreamContainer parentContainer)
        {
            this.graphicsContainer = parentContainer;
            this.graphicsStates = new Stack<PdfGraphicsState>();

            // The bottom state holds a dash phase, line cap and line join far outside any real
            // range, so no state a caller sets can ever equal it. It sits under every saved state
            // and is never popped.
            PdfGraphicsState gstate = new PdfGraphicsState();
            gstate.DashPhase = 99999999.0;
            gstate.DashPattern = new double[] { };
            gstate.LineCap = (PdfLineCap)99999;
            gstate.LineJoin = (PdfLineJoin)99999;

            // This base entry is what RestoreGraphicsState protects. With it on the stack,
            // CurrentState (a Peek) always has a state to return.
            this.graphicsStates.Push(gstate);

            this.pdfStream = new PdfCosStream();
            this.pdfStream.InternalStream = new PdfBlockStream();
            this.pdfStream.IsGeneratedContent = true;
        }

        #region Internal Properties
        /// <summary>
        /// Gets graphics paretn container. Page content.
        /// </summary>
        internal PdfContentStreamContainer GraphicsContainer { get { return this.graphicsContainer; } }
        /// <summary>
        /// Gets or sets page content stream element.
        /// </summary>
        internal PdfCosStream ContentStream { get { return this.pdfStream; } set { this.pdfStream = value; } }
        /// <summary>
        /// Gets current graphics state.
        /// </summary>
        internal PdfGraphicsState CurrentState { get { return this.graphicsStates.Peek(); } }
        #endregion

        internal virtual void ResetContent()
        {
            // A reset drops the Filter entry along with the content, so the stream is again plain
            // and uncompressed.
            this.pdfStream[PdfNames.Filter] = null;

            // The existing buffer is reused and truncated when present. A fresh one is created
            // only when none exists.
            if (this.pdfStream.InternalStream != null)
                this.pdfStream.InternalStream.SetLength(0);
            else
                this.pdfStream.InternalStream = new PdfBlockStream();

            // The state stack is emptied and given a single new base state, so
            // RestoreGraphicsState once more has exactly one entry to protect.
            graphicsStates.Clear();
            graphicsStates.Push(new PdfGraphicsState());
        }
    }
}
