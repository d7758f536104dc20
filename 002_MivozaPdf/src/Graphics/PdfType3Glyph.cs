/*
 * Wraps one Type 3 glyph procedure, which is a new content stream tied to a single character code.
 * The constructor first writes the glyph-metrics operator: d0 with only the advance width for a
 * colored glyph, or d1 with the width and bounding box otherwise. It then writes a zero-angle
 * rotation over the glyph size. The Graphics property is bound to the same stream, so later
 * drawing follows these operators. PdfType3GlyphCollection uses Code to key the stream in the
 * font's CharProcs.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfType3Glyph : PdfContentStreamContainer
    {
        private byte _code;
        private PdfGraphics _g;
        private PdfSize _size;

        public PdfType3Glyph(byte code) : this(code, null)
        {
        } // ctor

        public PdfType3Glyph(byte code, PdfSize size) : this(code, size, null)
        {
        } // ctor
        
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox) : this(code, size, bbox, false)
        {
        } // ctor

        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox, bool coloredGlyph) : base(new PdfCosStream())
        {
            _code = code;

            // A missing size becomes 0 by 0, which writes an advance width of 0.
            if (size == null)
                size = new PdfSize(0, 0);

            _size = size;

            // A missing bounding box gets a default rectangle, and it is written only for
            // uncolored glyphs.
            if (bbox == null)
                bbox = new PdfStandardRectangle();

            _g = new PdfGraphics(this);
            _g.ContentStream = contentStreamContainer as PdfCosStream;

            _g.ContentStream.InternalStream = new PdfBlockStream();
            // With width 10 and box 0 0 8 9, the uncolored branch writes the numbers 10 0 0 0 8 9
            // followed by d1, and the colored branch writes 10 0 d0.
            if (coloredGlyph)
            {
                PdfTokenWriter.WriteNumber((Stream)_g.ContentStream.InternalStream, new double[] { size.Width });
                PdfTokenWriter.WriteText(_g.ContentStream.InternalStream, " 0 d0\n");
            }
            else
            {
                PdfTokenWriter.WriteNumber((Stream)_g.ContentStream.InternalStream, new double[] { size.Width, 0, bbox.LLX, bbox.LLY, bbox.URX, bbox.URY });
                PdfTokenWriter.WriteText(_g.ContentStream.InternalStream, " d1\n");

            }

            PdfContentStreamUtility.WriteRotation(_g.ContentStream.InternalStream, 0, 0, size.Width, size.Height, 0);
        } // ctor

        internal byte Code
        {
            get
            {
                return _code;
            } // get
        } // AddGlyphsToSubset

        public PdfGraphics Graphics
        {
            get
            {
                return _g;
            } // get
        } // Graphics

        public PdfSize Size
        {
            get
            {
                return _size;
            } // get
        } // Size
    } // PdfType3Glyph
} // Mivoza.Pdf.Graphics
