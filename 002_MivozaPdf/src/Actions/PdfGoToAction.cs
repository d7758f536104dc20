/*
 * Wraps a /GoTo action dictionary and exposes its /D entry as a typed destination object. When a
 * dictionary is loaded, the constructor picks the destination class from the shape of /D. The
 * Destination setter writes the matching Cos form back to /D.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents GoTo action.
	/// </summary>
	public class PdfGoToAction : PdfAction
	{
        #region private members

        private PdfDestination m_destination;

        #endregion

        #region public members

        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfGoToAction class.
        /// </summary>
        public PdfGoToAction() 
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.GoTo;
        }

        #endregion

        #region internal members

        internal PdfGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // /D may be an array or a string. When it is neither, m_destination stays null.
            PdfCosArray destinationArray = cosAction[PdfNames.D] as PdfCosArray;
            if (destinationArray != null)
            {
                // A number as the first array element selects a page-number destination, and any
                // other first element selects a direct page destination. For example, [0 /Fit] is
                // read as a page-number destination.
                if (destinationArray[0] is PdfCosNumber)
                {
                    m_destination = new PdfPageNumberDestination(destinationArray);
                }
                else
                {
                    m_destination = new PdfPageDirectDestination(destinationArray);
                }
            }
            else
            {
                PdfCosString destinationName = cosAction[PdfNames.D] as PdfCosString;
                if (destinationName != null)
                {
                    // A string /D becomes a named destination that refers to that string object.
                    m_destination = new PdfNamedDestination();
                    (m_destination as PdfNamedDestination).CosName = destinationName;
                }
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets page destination.
        /// </summary>
        public PdfDestination Destination
        {
            get { return m_destination; }
            set
            {
                // Assigning the same instance again skips the write, so /D is not touched.
                if (m_destination != value)
                {
                    m_destination = value;
                    if (m_destination != null)
                    {
                        // A named destination is written as its name string, and every other kind
                        // is written as its Cos array.
                        PdfNamedDestination namedDestination = m_destination as PdfNamedDestination;
                        if (namedDestination != null)
                        {
                            this.CosAction[PdfNames.D] = namedDestination.CosName;
                        }
                        else
                        {
                            this.CosAction[PdfNames.D] = m_destination.CosArray;
                        }
                    }
                    else
                    {
                        this.CosAction[PdfNames.D] = null;
                    }
                }
            }
        }

        #endregion
	}
}
