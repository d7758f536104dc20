/*
 * Carries the redaction areas, and the content kinds to remove, for one content stream container
 * into content parsing, on top of the text extraction context it extends. Both lists start empty
 * and are filled by the caller after construction.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;

namespace Mivoza.Pdf.Pcl
{
    internal class RedactionScope : TextExtractionContext
    {
        private List<PdfStandardRectangle> redactionRectangles;
        private List<PdfContentRedactType> redactionTypes;

        internal RedactionScope(PdfCosDictionary contentStreamContainer): base(contentStreamContainer)
        {
            redactionRectangles = new List<PdfStandardRectangle>();
            // The scope starts with a new, empty encoding collection.
            Encodings = new PdfEncodingCollection();
            redactionTypes = new List<PdfContentRedactType>();
        }

        /// <summary>
        /// Index i pairs with index i of RedactionTypes; both are filled together from the redactor's
        /// parallel lists.
        /// </summary>
        internal List<PdfStandardRectangle> RedactionRectangles
        {
            get { return redactionRectangles; }
        }

        internal List<PdfContentRedactType> RedactionTypes
        {
            get { return redactionTypes; }
        }
    }
}
