using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// A run of shown text, together with the text state in effect when it was drawn.
    /// </summary>
    public class PdfTextVisualObject : PdfVisualObject
    {
        /// <summary>
        /// Text fragment.
        /// </summary>
        private PdfTextFragment textFragment;

        /// <summary>
        /// Text rendering mode.
        /// </summary>
        PdfTextRenderingMode renderingMode;

        /// <summary>
        /// Character spacing.
        /// </summary>
        double characterSpacing;

        /// <summary>
        /// Word spacing.
        /// </summary>
        double wordSpacing;

        /// <summary>
        /// Horizontal scaling.
        /// </summary>
        double horizontalScaling;

        /// <summary>
        /// Text leading.
        /// </summary>
        double textLeading;

        /// <summary>
        /// Text rise.
        /// </summary>
        double textRise;

        /// <summary>
        /// Text matrix at the moment.
        /// </summary>
        PdfMatrix textMatrix;

        string formName;

        Mivoza.Pdf.Core.Cos.PdfCosDictionary fonts;

        #region internal PdfTextVisualObject(PdfTextFragment textFragment)

        /// <summary>
        /// Initializes new instance of PdfTextVisualObject class.
        /// </summary>
        /// <param name="textFragment">PdfTextFragment associated with visual object.</param>
        internal PdfTextVisualObject(PdfTextFragment textFragment)
        {
            // May be null when the text is not visible, so ToString returns an empty string then.
            this.textFragment = textFragment;
            this.type = PdfVisualObjectType.Text;
        }

        #endregion

        #region public PdfTextFragment TextFragment

        /// <summary>
        /// Gets the text fragment associated with visual object.
        /// </summary>
        /// <remarks>
        /// <para>
        /// It may be null if e.g. text is not visible because it is separated with clipping path.
        /// </para>
        /// </remarks>
        public PdfTextFragment TextFragment
        {
            get
            {
                return this.textFragment;
            }
        }

        #endregion

        #region public PdfTextRenderingMode RenderingMode

        /// <summary>
        /// Gets the text rendering mode.
        /// </summary>
        public PdfTextRenderingMode RenderingMode
        {
            get
            {
                return this.renderingMode;
            }
            internal set
            {
                this.renderingMode = value;
            }
        }

        #endregion

        #region public double CharacterSpacing

        /// <summary>
        /// Gets the character spacing.
        /// </summary>
        /// <remarks>
        /// <para>Character spacing is used by the Tc operator.</para>
        /// Character spacing in unsupported in writing mode.
        /// </remarks>
        public double CharacterSpacing
        {
            // Added after each glyph, in unscaled text units, before horizontal scaling is
            // applied.
            get
            {
                return this.characterSpacing;
            }
            internal set
            {
                this.characterSpacing = value;
            }
        }

        #endregion

        #region public double WordSpacing

        /// <summary>
        /// Gets the word spacing.
        /// </summary>
        /// <remarks>
        /// <para>Word spacing is used by the Tw operator.</para>
        /// Word spacing in unsupported in writing mode.
        /// </remarks>
        public double WordSpacing
        {
            // Added only at single-byte space characters, on top of character spacing.
            get
            {
                return this.wordSpacing;
            }
            internal set
            {
                this.wordSpacing = value;
            }
        }

        #endregion

        #region public double HorizontalScaling

        /// <summary>
        /// Gets the horizontal scaling.
        /// </summary>
        /// <remarks>
        /// 100 <=> 100%
        /// This value is in percentage therefore it also needs to be divided by 100 in operations.
        /// </remarks>
        public double HorizontalScaling
        {
            // Given as a percent, so divide by 100 before use: a value of 50 halves glyph widths
            // and spacing, and 100 leaves them unchanged.
            get
            {
                return this.horizontalScaling;
            }
            internal set
            {
                this.horizontalScaling = value;
            }
        }

        #endregion

        #region public double TextLeading

        /// <summary>
        /// Gets the text leading.
        /// </summary>
        public double TextLeading
        {
            get
            {
                return this.textLeading;
            }
            internal set
            {
                this.textLeading = value;
            }
        }

        #endregion

        #region public double TextRise

        /// <summary>
        /// Gets the text rise. 
        /// </summary>       
        public double TextRise
        {
            // Moves the baseline up for positive values and down for negative ones, for example
            // for superscripts.
            get
            {
                return this.textRise;
            }
            internal set
            {
                this.textRise = value;
            }
        }

        #endregion

        #region public PdfMatrix TextMatrix

        /// <summary>
        /// Gets the text matrix at the start of showing text.
        /// </summary>
        public PdfMatrix TextMatrix
        {
            // Taken when text showing starts, so later glyph advances in the same run are not part
            // of it.
            get
            {
                return this.textMatrix;
            }
            internal set
            {
                this.textMatrix = value;
            }
        }

        #endregion

        #region internal string FormName

        /// <summary>
        /// Internal only. It names the form the text was drawn from, if any, for use together with
        /// Fonts.
        /// </summary>
        internal string FormName
        {
            get
            {
                return this.formName;
            }
            set
            {
                this.formName = value;
            }
        }

        #endregion

        #region internal Mivoza.Pdf.Core.Cos.PdfCosDictionary Fonts

        /// <summary>
        /// Font resources in effect for this text, kept so that glyph codes can be resolved later.
        /// </summary>
        internal Mivoza.Pdf.Core.Cos.PdfCosDictionary Fonts
        {
            get
            {
                return this.fonts;
            }
            set
            {
                this.fonts = value;
            }
        }

        #endregion

        /// <summary>
        /// <see cref="Object.ToString"/>
        /// </summary>
        /// <returns>Text written with this object.</returns>
        public override string ToString()
        {
            // Text hidden by clipping has no fragment, and an empty string keeps callers from
            // getting a null.
            if (this.textFragment == null)
            {
                return "";
            }
            else
            {
                return this.textFragment.ToString();
            }
        }
    }
}
