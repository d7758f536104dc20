using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Area painted directly by a shading, as opposed to a shading used through a brush.
    /// </summary>
    public class PdfShadingVisualObject : PdfVisualObject
    {
        /// <summary>
        /// Shading ID.
        /// </summary>
        private string shadingID;

        /// <summary>
        /// PdfShading.
        /// </summary>
        private PdfShading shading;

        #region internal PdfShadingVisualObject()

        /// <summary>
        /// Initializes new instance of the PdfShadingVisualObject class.
        /// </summary>
        internal PdfShadingVisualObject()
        {
            // Sets Type so callers can tell this from other visual objects without a type check.
            this.type = PdfVisualObjectType.Shading;
        }

        #endregion

        #region public string ShadingID

        /// <summary>
        /// Gets the shading id at the moment when shading was applied.
        /// </summary>
        public string ShadingID
        {
            // Name under which the shading was referenced when it was painted; it may differ from
            // the name in other resource scopes.
            get
            {
                return this.shadingID;
            }
            internal set
            {
                this.shadingID = value;
            }
        }

        #endregion

        #region public PdfShading Shading

        /// <summary>
        /// Gets the PdfShading used for shading visual object.
        /// </summary>
        public PdfShading Shading
        {
            get
            {
                return this.shading;
            }
            internal set
            {
                this.shading = value;
            }
        }

        #endregion
    }
}
