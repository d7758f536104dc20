using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Group of visual objects drawn through a form XObject or a tiling pattern, with its own area
    /// size, corners and nested objects.
    /// </summary>
    public class PdfFormXObjectVisualObject : PdfVisualObject
    {
        /// <summary>
        /// PdfGroupXObject ID.
        /// </summary>
        string formXObjectID;

        /// <summary>
        /// PdfGroupXObject width.
        /// </summary>      
        double width;

        /// <summary>
        /// PdfGroupXObject height.
        /// </summary>
        double height;

        /// <summary>
        /// Visual objects in PdfGroupXObject.
        /// </summary>
        PdfVisualObjectCollection visualObjects;

        /// <summary>
        /// Focus rectangle corners.
        /// </summary>
        private PdfPoint[] mapCorners;

        /// <summary>
        /// PdfGroupXObject.
        /// </summary>
        PdfGroupXObject groupXObject;

        #region internal PdfFormXObjectVisualObject()

        /// <summary>
        /// Initializes new instance of PdfFormXObjectVisualObject.
        /// </summary>
        internal PdfFormXObjectVisualObject()
        {
            // Each concrete visual object fixes its type in its constructor so Type can be used to
            // choose the downcast.
            this.type = PdfVisualObjectType.FormXObject;
        }

        #endregion

        #region public string FormXObjectID

        /// <summary>
        /// Gets the id of the PdfGroupXObject. Null for TilingPattern.
        /// </summary>
        public string FormXObjectID
        {
            // Null when the area comes from a tiling pattern rather than a named form.
            get
            {
                return this.formXObjectID;
            }
            internal set
            {
                this.formXObjectID = value;
            }
        }

        #endregion

        #region public double Width

        /// <summary>
        /// Gets the width of the FormXObject/TilingPattern area.
        /// </summary>
        public double Width
        {
            // Width and Height are in the form's own space; the CTM still applies to reach page
            // coordinates.
            get
            {
                return this.width;
            }
            internal set
            {
                this.width = value;
            }
        }

        #endregion

        #region public double Height

        /// <summary>
        /// Gets the height of the FormXObject/TilingPattern area.
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }
            internal set
            {
                this.height = value;
            }
        }

        #endregion

        #region public PdfVisualObjectCollection VisualObjects

        /// <summary>
        /// Gets the visual objects in PdfGroupXObject form.
        /// </summary>
        public PdfVisualObjectCollection VisualObjects
        {
            get
            {
                return this.visualObjects;
            }
            // Nested objects may themselves be form objects, so walking the content has to
            // recurse.
            internal set
            {
                this.visualObjects = value;
            }
        }

        #endregion

        #region public PdfPoint[] FormXObjectCorners

        /// <summary>
        /// Gets the focus rectangle corners.
        /// </summary>
        public PdfPoint[] FormXObjectCorners
        {
            // The array is returned as is, so callers share it with this object.
            get
            {
                return this.mapCorners;
            }
            internal set
            {
                this.mapCorners = value;
            }
        }

        #endregion

        #region public PdfGroupXObject TransparencyGroup

        /// <summary>
        /// Gets the PdfGroupXObject properties.
        /// </summary>
        public PdfGroupXObject TransparencyGroup
        {
            get
            {
                return this.groupXObject;
            }
            // Holds the transparency group properties of the form.
            internal set
            {
                this.groupXObject = value;
            }
        }

        #endregion
    }
}
