/*
 * Holds up to three headers and three footers and picks one for a page from two flags. Setting the
 * main header or footer also writes the same object into the first-page and even-page slots, so
 * page-specific ones must be set afterwards to survive. Both internal selectors use one rule:
 * first page wins, then even page, else main.
 */
namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowDocumentHeadersFooters
    {
        #region Headers

        /// <summary>
        /// All six slots start null, and a selector hands back null for any slot never assigned.
        /// </summary>
        private PdfFlowDocumentHeader evenPagesHeader;

        private PdfFlowDocumentHeader firstPageHeader;

        private PdfFlowDocumentHeader mainHeader;

        #endregion Headers

        #region Footers

        private PdfFlowDocumentFooter evenPagesFooter;

        private PdfFlowDocumentFooter firstPageFooter;

        private PdfFlowDocumentFooter mainFooter;

        #endregion Footers

        public PdfFlowDocumentHeader MainHeader
        {
            get
            {
                return mainHeader;
            }
            set
            {
                // Copying into the other two slots lets one assignment cover every page; assigning
                // MainHeader later discards a first-page or even-page header set earlier.
                mainHeader = value;
                evenPagesHeader = value;
                firstPageHeader = value;
            }
        }

        public PdfFlowDocumentHeader EvenPagesHeader
        {
            get
            {
                return evenPagesHeader;
            }
            set
            {
                evenPagesHeader = value;
            }
        }

        public PdfFlowDocumentHeader FirstPageHeader
        {
            get
            {
                return firstPageHeader;
            }
            set
            {
                firstPageHeader = value;
            }
        }

        public PdfFlowDocumentFooter MainFooter
        {
            get
            {
                return mainFooter;
            }
            set
            {
                // Same overwrite as MainHeader, so set MainFooter before any page-specific footer.
                mainFooter = value;
                evenPagesFooter = value;
                firstPageFooter = value;
            }
        }

        public PdfFlowDocumentFooter EvenPagesFooter
        {
            get
            {
                return evenPagesFooter;
            }
            set
            {
                evenPagesFooter = value;
            }
        }

        public PdfFlowDocumentFooter FirstPageFooter
        {
            get
            {
                return firstPageFooter;
            }
            set
            {
                firstPageFooter = value;
            }
        }

        /// <summary>
        /// Example: isFirstPage true with isEvenPage true returns firstPageHeader, because the
        /// first-page test runs first; false and true returns evenPagesHeader; false and false
        /// returns mainHeader. A null slot comes back as null, with no fallback to mainHeader.
        /// </summary>
        internal PdfFlowDocumentHeader ProcessAspect(bool isFirstPage, bool isEvenPage)
        {
            PdfFlowDocumentHeader ret = mainHeader;

            if (isFirstPage)
            {
                ret = firstPageHeader;
            }
            else if (isEvenPage)
            {
                ret = evenPagesHeader;
            }

            return ret;
        }

        /// <summary>
        /// Mirrors ProcessAspect for footers, with the same first-page precedence and no null
        /// fallback.
        /// </summary>
        internal PdfFlowDocumentFooter ListDirectory(bool isFirstPage, bool isEvenPage)
        {
            PdfFlowDocumentFooter ret = mainFooter;

            if (isFirstPage)
            {
                ret = firstPageFooter;
            }
            else if (isEvenPage)
            {
                ret = evenPagesFooter;
            }

            return ret;
        }
    }
}
