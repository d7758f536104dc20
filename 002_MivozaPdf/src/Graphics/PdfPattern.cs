/*
 * Defines pattern colours for painting: tiling patterns, whose tile is a form XObject whose own
 * dictionary carries the pattern entries, and shading patterns, which are plain dictionaries
 * pointing at a shading. A static factory rebuilds tiling patterns from loaded dictionaries, and a
 * simple brush holds a solid colour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Base class of the pdf patterns.
    /// </summary>
    public abstract class PdfPattern
    {
        protected PdfPattern()
        {
        }
        /// <summary>
        /// Returns the dictionary that is written as the pattern resource; the base class has none.
        /// </summary>
        internal virtual PdfCosDictionaryContainer CosStreamContainer
        {
            get { return null; }
        }
        /// <summary>
        /// Returns null for any pattern it does not rebuild: shading patterns, unknown PatternType
        /// values and tiling patterns whose PaintType is neither 1 nor 2.
        /// </summary>
        static internal PdfPattern Create(PdfCosDictionary cosPatternDictionary)
        {
            PdfPattern pdfPattern = null;
            // A missing PatternType reads as 0 and falls through the switch, so null is returned.
            Int32 patternType = cosPatternDictionary.GetKeyValueAsInt(PdfNames.PatternType, 0);
            switch (patternType)
            {
                case 1 :
                        // The loaded dictionary is wrapped as a form XObject, so the tile's
                        // content and its XStep, YStep and Matrix are read from the file's own
                        // entries.
                        PdfFormXObject patternContainer = new PdfFormXObject(cosPatternDictionary as PdfCosStream);
                        Int32 paintType = cosPatternDictionary.GetKeyValueAsInt(PdfNames.PaintType, 0);
                        switch (paintType)
                        {
                            // The 1 by 1 size only satisfies the constructor; the tile container
                            // it builds is replaced at once by the loaded one, so Width and Height
                            // then report the loaded values.
                            case 1 : pdfPattern = new PdfColoredTilingPattern(1, 1);
                                ((PdfColoredTilingPattern)pdfPattern).PatternContainer = patternContainer;
                                break;
                            case 2: pdfPattern = new PdfUncoloredTilingPattern(1, 1);
                                ((PdfUncoloredTilingPattern)pdfPattern).PatternContainer = patternContainer;
                                break;
                        }
                    break;
                // Shading patterns are not rebuilt from a dictionary here.
                case 2 : break;
            }
            return pdfPattern;
        }
    }
    /// <summary>
    /// Base class of the pdf tilling patterns.
    /// </summary>
    public abstract class PdfTilingPattern : PdfPattern
    {
        protected PdfFormXObject patternContainer;
        /// <summary>
        /// Builds a new tile of the given size and turns the form XObject's dictionary into a
        /// pattern dictionary by setting Type to Pattern, PatternType and TilingType to 1 and the
        /// steps to the tile size.
        /// </summary>
        public PdfTilingPattern(Double width, Double height)
        {
            patternContainer = new PdfFormXObject(width, height);
            patternContainer.ContentStreamContainer[PdfNames.Type] = PdfNames.Pattern;
            // Subtype is cleared because the dictionary now describes a pattern rather than a form
            // XObject.
            patternContainer.ContentStreamContainer[PdfNames.Subtype] = null;
            patternContainer.ContentStreamContainer[PdfNames.PatternType] = new PdfCosNumber(1);
            patternContainer.ContentStreamContainer[PdfNames.TilingType] = new PdfCosNumber(1);
            // With steps equal to the size, tiles touch edge to edge; for example a 20 by 10 tile
            // repeats every 20 units across and every 10 units up.
            patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(width);
            patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(height);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFormXObject PatternContainer
        {
            get { return patternContainer; }
            set { patternContainer = value; }
        }
        internal override PdfCosDictionaryContainer CosStreamContainer
        {
            get { return patternContainer.ContentStreamContainer; }
        }
        public PdfGraphics Graphics
        {
            get { return patternContainer.Graphics; }
        }
        public Double Width
        {
            get { return patternContainer.Width; }
        }
        public Double Height
        {
            get { return patternContainer.Height; }
        }

        /// <summary>
        /// The steps can later differ from Width and Height; larger steps leave gaps and smaller
        /// ones make tiles overlap. A missing entry reads as 0.
        /// </summary>
        public Double XStep
        {
            get 
            { return patternContainer.ContentStreamContainer.GetNumber("/XStep", 0.0); }
            set { patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(value); }
        }
        public Double YStep
        {
            get 
            { return patternContainer.ContentStreamContainer.GetNumber("/YStep", 0.0); }
            set { patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Returns null when the dictionary has no Matrix entry; setting null clears the entry.
        /// </summary>
        public PdfMatrix Matrix
        {
            get 
            {
                PdfMatrix matrix = null;
                PdfCosArray cosMatrix = patternContainer.ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;
                if (cosMatrix != null)
                {
                    Double[] matrixElements = cosMatrix.ToDoubleArray();
                    matrix = new PdfMatrix(matrixElements);
                }
                return matrix;
            }
            set
            {
                PdfCosArray cosMatrix = null;
                if (value != null)
                {
                    // Written in PDF matrix order a b c d e f, that is M11, M12, M21, M22, TX, TY.
                    cosMatrix = new PdfCosArray(new Double[] {
                        value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
                }
                patternContainer.ContentStreamContainer[PdfNames.Matrix] = cosMatrix;
            }
        }
    }
    /// <summary>
    /// Pdf colored tilling pattern.
    /// </summary>
    public class PdfColoredTilingPattern : PdfTilingPattern
    {
        public PdfColoredTilingPattern(Double width, Double height)
            : base(width, height)
        {
            this.PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(1);
        }
    }
    /// <summary>
    /// Class representing the shading pattern in pdf.
    /// </summary>
    public class PdfShadingPattern : PdfPattern
    {
        PdfCosDictionaryContainer _cosShadingPatternDictionary;
        PdfShading _shading;
        /// <summary>
        /// A shading pattern needs no content stream, so it is a plain dictionary with PatternType
        /// 2; its Shading entry stays unset until a shading is assigned.
        /// </summary>
        public PdfShadingPattern()
        {
            _cosShadingPatternDictionary = new PdfCosDictionaryContainer();
            _cosShadingPatternDictionary[PdfNames.Type] = PdfNames.Pattern;
            _cosShadingPatternDictionary[PdfNames.PatternType] = new PdfCosNumber(2);
        }
        public PdfShadingPattern(PdfShading shading)
            : this()
        {
            this.Shading = shading;
        }
        internal override PdfCosDictionaryContainer CosStreamContainer
        {
            get { return _cosShadingPatternDictionary; }
        }
        /// <summary>
        /// Stores the shading's own dictionary in the pattern, so later changes to that shading
        /// dictionary appear in the pattern; null removes the entry.
        /// </summary>
        public PdfShading Shading
        {
            get { return _shading; }
            set 
            {
                _shading = value;
                if (_shading != null)
                {
                    _cosShadingPatternDictionary[PdfNames.Shading] = _shading.ShadingDictionary;
                    return;
                }
                _cosShadingPatternDictionary[PdfNames.Shading] = null;
            }
        }
        public PdfMatrix Matrix
        {
            get 
            {
                PdfMatrix matrix = null;
                PdfCosArray cosMatrix = _cosShadingPatternDictionary[PdfNames.Matrix] as PdfCosArray;
                if (cosMatrix != null)
                {
                    Double[] matrixElements = cosMatrix.ToDoubleArray();
                    matrix = new PdfMatrix(matrixElements);
                }
                return matrix;
            }
            set 
            {
                PdfCosArray cosMatrix = null;
                if (value != null)
                {
                    cosMatrix = new PdfCosArray(new Double[] {
                        value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
                }
                _cosShadingPatternDictionary[PdfNames.Matrix] = cosMatrix;
            }
        }
    }
    /// <summary>
    /// Pdf uncolored tilling pattern.
    /// </summary>
    public class PdfUncoloredTilingPattern : PdfTilingPattern
    {
        public PdfUncoloredTilingPattern(Double width, Double height)
            : base(width, height)
        {
            this.PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(2);
        }
    }
    /// <summary>
    /// A solid-colour brush; pattern colours are refused by its Color setter.
    /// </summary>
    public class PdfBrush
    {
        protected PdfColor color;

        /// <summary>
        /// The parameterless brush paints RGB black.
        /// </summary>
        public PdfBrush() : this(new PdfRgbColor(0,0,0)) 
        { 
        }
        public PdfBrush(PdfColor color) 
        {
            this.Color = color;
        }

        public virtual PdfColor Color
        {
            get { return color; }
            // The constructor goes through this setter too, so a pattern colour is rejected
            // whether it is passed at construction or assigned later.
            set
            {
                PdfPatternColor pdfPatternColor = value as PdfPatternColor;
                if (pdfPatternColor != null)
                {
                    throw new ArgumentException("A pattern color can be used only with a pattern brush.");
                }
                color = value;
            }
        }
    }
}
