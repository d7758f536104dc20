/*
 * Maps a PDF page destination array onto typed properties. Element 1 holds the fit-mode name, and
 * ZoomMode parses it into PdfDestinationZoomMode, falling back to XYZ. Top, Left, Bottom, Right
 * and Zoom each read ZoomMode first and then pick the array slot that mode uses. A coordinate the
 * current mode has no slot for reads as 0 and ignores writes. Changing ZoomMode rewrites the name
 * and then resizes the array through UpdateDestinationArray, so set the mode before the
 * coordinates that belong to it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents PDF Page Destination
    /// </summary>
    public abstract class PdfPageDestination : PdfDestination
    {

        #region members (protected or internal)

        #endregion

        #region constructors (protected or internal)

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageDestination"/>
        /// </summary>
        public PdfPageDestination()
            : base()
        {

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
        /// Gets or sets PDF destination zoom mode.
        /// </summary>
        public PdfDestinationZoomMode ZoomMode
        {
            get
            {
                // XYZ is the result when element 1 is not a name or holds a name not listed below.
                PdfDestinationZoomMode zoom = PdfDestinationZoomMode.XYZ;

                PdfCosName name = this.CosArray[1] as PdfCosName;

                if (name != null)
                {
                    string value = name.Value;

                    if (value == "/XYZ")
                    {
                        zoom = PdfDestinationZoomMode.XYZ;
                    }
                    else if (value == "/Fit")
                    {
                        zoom = PdfDestinationZoomMode.Fit;
                    }
                    else if (value == "/FitH")
                    {
                        zoom = PdfDestinationZoomMode.FitH;
                    }
                    else if (value == "/FitV")
                    {
                        zoom = PdfDestinationZoomMode.FitV;
                    }
                    else if (value == "/FitB")
                    {
                        zoom = PdfDestinationZoomMode.FitB;
                    }
                    else if (value == "/FitR")
                    {
                        zoom = PdfDestinationZoomMode.FitR;
                    }
                    else if (value == "/FitBH")
                    {
                        zoom = PdfDestinationZoomMode.FitBH;
                    }
                    else if (value == "/FitBV")
                    {
                        zoom = PdfDestinationZoomMode.FitBV;
                    }
                }

                return zoom;
            }
            set
            {
                // Only a real change rewrites and resizes, so setting the current mode again
                // leaves the array as it is.
                if (value != this.ZoomMode)
                {
                    PdfCosName zoom = this.CosArray[1] as PdfCosName;
                    // The enum name with a leading slash gives the name the getter parses back;
                    // for example, FitBH becomes "/FitBH".
                    zoom.Value = "/" + value.ToString();
                    // Runs after the name is written, because it reads ZoomMode to decide the new
                    // length.
                    UpdateDestinationArray();
                }
            }
        }


        /// <summary>
        /// Gets or ses top coordinate of PDF destination.
        /// </summary>
        public virtual double Top
        {
            get
            {
                double top = 0;

                // The slot depends on the mode's layout. XYZ keeps top at 3 after left, FitH and
                // FitBH carry only top at 2, and FitR keeps it last at 5. Fit, FitB, FitV and
                // FitBV have no top and yield 0.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        top = this.CosArray.GetElementAsNumber(3);
                        break;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH:
                        top = this.CosArray.GetElementAsNumber(2);
                        break;
                    case PdfDestinationZoomMode.FitR:
                        top = this.CosArray.GetElementAsNumber(5);
                        break;
                }

                return top;
            }
            set
            {
                // Mirrors the getter's slot choice; in modes without a top slot the value is
                // dropped without notice.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        this.CosArray[3] = new PdfCosNumber(value);
                        break;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH:
                        this.CosArray[2] = new PdfCosNumber(value);
                        break;
                    case PdfDestinationZoomMode.FitR:
                        this.CosArray[5] = new PdfCosNumber(value);
                        break;
                }
            }
        }


        /// <summary>
        /// Gets or sets left coordinate of PDF destination.
        /// </summary>
        public double Left
        {
            get
            {
                double left = 0;

                // Left sits at index 2 in every mode that has one; FitH, FitBH, Fit and FitB give
                // 0.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitR:
                    case PdfDestinationZoomMode.FitBV:
                        left = this.CosArray.GetElementAsNumber(2);
                        break;
                }

                return left;
            }
            set
            {
                // Writes are ignored outside the four modes listed, matching the getter.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitR:
                    case PdfDestinationZoomMode.FitBV:
                        this.CosArray[2] = new PdfCosNumber(value);
                        break;
                }
            }
        }


        /// <summary>
        /// Gets or sets bottom coordinate of PDF destination.
        /// </summary>
        public double Bottom
        {
            get
            {
                double bottom = 0;

                // Only FitR carries a bottom edge, at index 3 between left and right.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        bottom = this.CosArray.GetElementAsNumber(3);
                        break;
                }

                return bottom;
            }
            set
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        this.CosArray[3] = new PdfCosNumber(value);
                        break;
                }
            }
        }


        /// <summary>
        /// Gets or sets right coordinate of PDF destination.
        /// </summary>
        public double Right
        {
            get
            {
                double right = 0;

                // FitR alone has a right edge, stored at index 4.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        right = this.CosArray.GetElementAsNumber(4);
                        break;
                }

                return right;
            }
            set
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        this.CosArray[4] = new PdfCosNumber(value);
                        break;
                }
            }
        }


        /// <summary>
        /// Gets or sets zoom level of PDF destination.
        /// </summary>
        public double Zoom
        {
            get
            {
                double zoom = 0;

                // Only XYZ stores a zoom, at index 4; every other mode reads 0.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        zoom = this.CosArray.GetElementAsNumber(4);
                        break;
                }

                // The array holds a scale factor while the property works in percent, so a stored
                // 1.5 reads as 150.
                return zoom * 100;
            }
            set
            {
                // Negative percentages are clamped to 0 before conversion.
                if (value < 0)
                {
                    value = 0;
                }

                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        // Divides by 100 to store the factor; for example, 250 becomes 2.5. In any
                        // mode other than XYZ the value is dropped.
                        this.CosArray[4] = new PdfCosNumber(value / 100);
                        break;
                }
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

        /// <summary>
        /// Resizes the array to the layout of the current mode, padding with zero numbers or
        /// trimming from the end. Element 0 (target) and element 1 (mode name) are never touched.
        /// </summary>
        private void UpdateDestinationArray()
        {
            switch (ZoomMode)
            {
                // XYZ needs target, name, left, top and zoom: exactly five elements.
                case PdfDestinationZoomMode.XYZ:

                    while (CosArray.Length > 5) CosArray.RemoveAt(CosArray.Length - 1);

                    while (CosArray.Length < 5) CosArray.Add(new PdfCosNumber(0));

                    break;

                // Fit and FitB carry no numbers, so everything after the name is removed.
                case PdfDestinationZoomMode.Fit:
                case PdfDestinationZoomMode.FitB:

                    while (CosArray.Length > 2) CosArray.RemoveAt(CosArray.Length - 1);

                    break;

                // These modes carry one number after the name, giving three elements.
                case PdfDestinationZoomMode.FitH:
                case PdfDestinationZoomMode.FitV:
                case PdfDestinationZoomMode.FitBH:
                case PdfDestinationZoomMode.FitBV:

                    while (CosArray.Length > 3) CosArray.RemoveAt(CosArray.Length - 1);

                    while (CosArray.Length < 3) CosArray.Add(new PdfCosNumber(0));

                    break;

                // FitR needs left, bottom, right and top after the name; this case only pads up to
                // six elements and removes nothing.
                case PdfDestinationZoomMode.FitR:

                    while (CosArray.Length < 6) CosArray.Add(new PdfCosNumber(0));

                    break;
            }
        }

        #endregion
    }
}
