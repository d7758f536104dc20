using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents page visual object.
    /// </summary>
    public abstract class PdfVisualObject
    {
        /// <summary>
        /// The type of the visual object.
        /// </summary>
        protected PdfVisualObjectType type;

        /// <summary>
        /// Graphics state CTM.
        /// </summary>
        PdfMatrix ctm;

        /// <summary>
        /// Graphics state.
        /// </summary>
        PdfVisualObjectGraphicsState graphicsState;

        #region PdfVisualObject()

        /// <summary>
        /// Initializes new instance of the PdfVisualObject class.
        /// </summary>
        public PdfVisualObject() { }

        #endregion

        #region public PdfVisualObjectType Type

        /// <summary>
        /// Gets visual object type.
        /// </summary>
        public PdfVisualObjectType Type
        {
            // Set only by derived constructors; a path object never sets it, so it keeps the
            // enum's default value.
            get
            {
                return this.type;
            }
        }

        #endregion

        #region public PdfMatrix CTM

        /// <summary>
        /// Gets transformation matrix related to CTM.
        /// </summary>
        /// <remarks>
        /// <para>Note that properies is representing affine transformation.</para>
        /// <example>
        ///  xn = [x, y, 1] x [ a,  b, 0]
        ///  yn =             [ c,  d, 0]
        ///                   [tx, ty, 1]
        /// </example>
        /// </remarks>  
        public PdfMatrix CTM
        {
            // Maps object space to page space: with a=2, d=2, tx=10, the point (1,1) becomes
            // (12,12).
            get
            {
                return this.ctm;
            }
            internal set
            {
                this.ctm = value;
            }
        }

        #endregion

        #region public PdfVisualObjectGraphicsState GraphicsState

        /// <summary>
        /// Gets the visual object graphics state snapshot.
        /// </summary>
        public PdfVisualObjectGraphicsState GraphicsState
        {
            // Holds the state the object was drawn with, not a live reference to the current
            // state.
            get
            {
                return this.graphicsState;
            }
            internal set
            {
                this.graphicsState = value;
            }
        }

        #endregion
    }
}
