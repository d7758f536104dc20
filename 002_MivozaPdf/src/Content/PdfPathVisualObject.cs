using System;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Vector path with its drawing commands, pen, brush and fill mode. It may instead serve only
    /// as a clipping path.
    /// </summary>
    public class PdfPathVisualObject : PdfVisualObject
    {
        /// <summary>
        /// Path items.
        /// </summary>
        private PdfPathItemCollection pathItems;

        /// <summary>
        /// Fill mode.
        /// </summary>
        private PdfFillMode fillMode;

        /// <summary>
        /// Pen uesed to draw object.
        /// </summary>
        private PdfPen pen;

        /// <summary>
        /// Brush used to draw object.
        /// </summary>
        private PdfBrush brush;

        /// <summary>
        /// PdfPathVisualObject is clipping path if true.
        /// </summary>
        bool isClippingPath;

        /// <summary>
        /// Type is not set here, so it keeps the enum default until something else assigns it.
        /// </summary>
        internal PdfPathVisualObject() { }

        #region public PdfPathItemCollection PathItems

        /// <summary>
        /// Gets the path items collection.
        /// </summary>
        public PdfPathItemCollection PathItems
        {
            get
            {
                return this.pathItems;
            }
            internal set
            {
                this.pathItems = value;
            }
        }

        #endregion

        #region public PdfFillMode FillMode

        /// <summary>
        /// Gets the path fill mode. When None than object is not filled.
        /// </summary>
        public PdfFillMode FillMode
        {
            // None means the path is stroked or used for clipping only, not filled.
            get
            {
                return this.fillMode;
            }
            internal set
            {
                this.fillMode = value;
            }
        }

        #endregion

        #region public PdfPen Pen

        /// <summary>
        /// Gets the pen used to draw path object.
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return this.pen;
            }
            internal set
            {
                this.pen = value;
            }
        }

        #endregion

        #region public PdfBrush Brush

        /// <summary>
        /// Gets the brush used to draw path object.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return this.brush;
            }
            internal set
            {
                this.brush = value;
            }
        }

        #endregion

        #region public bool IsClippingPath

        /// <summary>
        /// Gets the value indicating whether the PdfPathVisualObject is clipping path.
        /// </summary>
        public bool IsClippingPath
        {
            get
            {
                return this.isClippingPath;
            }
            // True when the path limits later drawing instead of being painted.
            internal set
            {
                this.isClippingPath = value;
            }
        }

        #endregion

        #region public override string ToString()

        /// <summary>
        /// <see cref="Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            // Each item goes on its own line ended by CRLF; PathItems must be set before this
            // call.
            for (int i = 0; i < this.pathItems.Count; i++)
            {
                result.Append(this.pathItems[i].ToString() + "\r\n");
            }

            return result.ToString();
        }

        #endregion

        #region internal string GetPdfCommands()

        /// <summary>
        /// Gets PDF commands.
        /// </summary>
        /// <returns>PDF commands.</returns>
        internal string GetPdfCommands()
        {
            StringBuilder result = new StringBuilder();

            // Joins one operator per line in stored order. The order matters: a curve or line
            // starts from the point left by the previous item.
            for (int i = 0; i < this.pathItems.Count; i++)
            {
                // An item with an unknown type gives null, which adds just an empty line.
                result.Append(this.pathItems[i].GetPdfCommand() + "\r\n");
            }

            return result.ToString();
        }

        #endregion
    }
}
