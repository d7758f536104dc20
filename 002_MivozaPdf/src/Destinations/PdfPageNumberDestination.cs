/*
 * Adds a destination that names its target page by number, kept as a number in element 0 of the
 * destination array. Fit mode and coordinates come from PdfPageDestination.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents PDF Page Number Destination
    /// </summary>
    public class PdfPageNumberDestination : PdfPageDestination
    {
        #region members (protected or internal)

        #endregion

        #region constructors (protected or internal)

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageNumberDestination"/>
        /// </summary>
        public PdfPageNumberDestination()
            : base()
        {
            this.type = PdfDestinationType.PageNumberDestination;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageNumberDestination"/>
        /// </summary>
        internal PdfPageNumberDestination(PdfCosArray cosDestination)
            : base()
        {
            // Wraps the given array as is, so element 0 is whatever the loaded array holds.
            this.CosArray = cosDestination;
            this.type = PdfDestinationType.PageNumberDestination;
        }

        #endregion

        #region events (public)

        #endregion

        #region external methods/functions (public)

        #endregion

        #region external methods/functions (protected or internal)

        #endregion

        #region external methods/functions (private)

        #endregion

        #region properties (public)

        /// <summary>
        /// Gets or sets destination page number.
        /// </summary>
        public int PageNumber
        {
            get
            {
                PdfCosNumber number = this.CosArray[0] as PdfCosNumber;

                // The stored number is cast to int, so a fractional value loses its fraction; for
                // example, 2.7 reads as 2.
                return (int)number.Value;
            }
            set
            {
                // Zero is accepted; only negative numbers are rejected.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("PageNumber", "PageNumber cannot be less than 0.");
                }

                PdfCosNumber number = this.CosArray[0] as PdfCosNumber;

                // When element 0 is not a number, for example a page reference, it is replaced by
                // a new number object; otherwise the existing one is updated in place.
                if (number == null)
                {
                    number = new PdfCosNumber();
                    this.CosArray[0] = number;
                }

                number.Value = value;
            }
        }

        #endregion

        #region sub-classes (protected or internal)

        #endregion

        #region sub-classes (private)

        #endregion

        #region members (private)

        #endregion

        #region methods (private)

        #endregion
    }
}
