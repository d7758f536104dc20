/*
 * Adds a destination whose target is a page object held in element 0 of the destination array, on
 * top of the fit-mode handling of PdfPageDestination. The Page setter keeps that element in step
 * with the page. The Top override converts between the top-down value callers use and the value
 * stored in the array, using the page height and, when writing, the page rotation.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents PDF Page Destination
    /// </summary>
    public class PdfPageDirectDestination : PdfPageDestination
    {

        #region members (protected or internal)

        #endregion

        #region constructors (protected or internal)

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageDirectDestination"/>
        /// </summary>
        public PdfPageDirectDestination()
            : base()
        {
            this.type = PdfDestinationType.PageDestination;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageDirectDestination"/>
        /// </summary>
        internal PdfPageDirectDestination(PdfCosArray cosDestination)
            : base()
        {
            // Wraps the given array without resizing it, and sets no page.
            this.CosArray = cosDestination;
            this.type = PdfDestinationType.PageDestination;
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
        /// Only the Page setter assigns this field; neither constructor does, so Page reads null
        /// until it is set.
        /// </summary>
        PdfPage destinationPage;

        /// <summary>
        /// Gets or sets destination page.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return destinationPage;
            }
            set
            {
                // Assigning the same page again skips rewriting element 0.
                if (this.destinationPage != value)
                {
                    this.destinationPage = value;

                    if (this.destinationPage == null)
                    {
                        // Clearing the page writes a PDF null in place of the reference rather
                        // than removing the element, so the array layout is kept.
                        this.CosArray[0] = new PdfCosNull();
                    }
                    else
                    {
                        this.CosArray[0] = this.destinationPage.ContentStreamContainer;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or ses top coordinate of PDF destination.
        /// </summary>
        public override double Top
        {
            get
            {
                // The getter applies only the height flip, whatever the page rotation: with a
                // height of 792 and a stored 700 it returns 92.
                double top = base.Top;

                if (this.Page != null)
                {
                    top = this.Page.Height - top;
                }

                return top;
            }
            set
            {
                // For a rotation other than 0, 90, 180 or 270, top stays 0 and left keeps its
                // current value.
                double top = 0;
                double left = this.Left;

                if (this.Page != null)
                {
                    switch (this.Page.Rotation)
                    {
                        case 0:
                            // Unrotated pages flip against the height, so 100 on a 792-high page
                            // is stored as 692.
                            top = this.Page.Height - value;
                            break;
                        case 90:
                            // At 90 degrees the value moves to left and top is written as 0.
                            left = value;
                            top = 0;
                            break;
                        case 180:
                            left = this.Page.Width;
                            top = value;
                            break;
                        case 270:
                            top = this.Page.Width;
                            left = this.Page.Height - value;
                            break;
                    }
                }
                else
                {
                    // Without a page the value goes to the array unchanged.
                    top = value;
                }

                // Both writes go through the base setters, so each lands only if the current mode
                // has a slot for it.
                base.Top = top;
                this.Left = left;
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
