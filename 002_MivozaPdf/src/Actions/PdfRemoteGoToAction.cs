/*
 * Wraps a /GoToR action, which points to a destination in another file. It reads /D as either a
 * page-number destination or a destination string, and reads /F either as a filespec dictionary or
 * as a plain string. The Destination setter keeps its cached object and /D in step. The FileName
 * setter writes only the filespec's /F.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents RemoteGoTo action.
	/// </summary>
	public class PdfRemoteGoToAction : PdfAction
	{
        #region private members

        /// <summary>
        /// Set only when the constructor finds a string /D. Neither setter in this class changes
        /// it.
        /// </summary>
        private string m_destinationString;
        private PdfPageNumberDestination m_destination;

        #endregion

        #region public members

        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfRemoteGoToAction class.
        /// </summary>
        public PdfRemoteGoToAction() 
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.GoToR;
        }

        #endregion

        #region internal members

        internal PdfRemoteGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // Unlike PdfGoToAction, an array /D is always read as a page-number destination,
            // whatever its first element is.
            PdfCosArray destinationArray = cosAction[PdfNames.D] as PdfCosArray;
            if (destinationArray != null)
            {
                m_destination = new PdfPageNumberDestination(destinationArray);
            }
            else
            {
                PdfCosString destinationString = cosAction[PdfNames.D] as PdfCosString;
                if (destinationString != null)
                {
                    m_destinationString = destinationString.Value;
                }
            }
        }

        /// <summary>
        /// Exposes the string form of /D, which Destination does not cover.
        /// </summary>
        internal string DestinationString
        {
            get { return m_destinationString; }
        }

        /// <summary>
        /// Gets or sets page destination.
        /// </summary>
        public PdfPageNumberDestination Destination
        {
            get { return m_destination; }
            set
            {
                // Assigning the same instance again skips the write. Null removes /D.
                if (m_destination != value)
                {
                    m_destination = value;
                    if (m_destination != null)
                    {
                        this.CosAction[PdfNames.D] = m_destination.CosArray;
                    }
                    else
                    {
                        this.CosAction[PdfNames.D] = null;
                    }
                }
            }
        }

        #endregion



        /// <summary>
        /// Gets or sets filename;
        /// </summary>
        public string FileName
        {
            get
            {
                string filename = "";

                // In the dictionary form, /F is tried first and /UF is used only when /F is
                // missing or empty.
                PdfCosDictionary cosFileName = this.CosAction[PdfNames.F] as PdfCosDictionary;
                if (cosFileName != null)
                {
                    filename = cosFileName.GetString("/F", "");
                    if (filename == "")
                    {
                        filename = cosFileName.GetString("/UF", "");
                    }
                }
                else
                {
                    // /F may also be a plain string rather than a dictionary. It is read as text
                    // here.
                    filename = this.CosAction.GetString("/F", "");
                }

                return filename;
            }
            set
            {
                // When /F is a plain string, it is replaced by a new filespec dictionary.
                PdfCosDictionary filespecDictioanry = this.CosAction[PdfNames.F] as PdfCosDictionary;
                if (filespecDictioanry == null)
                {
                    filespecDictioanry = new PdfCosDictionary();
                    filespecDictioanry[PdfNames.Type] = PdfNames.Filespec;
                    this.CosAction[PdfNames.F] = filespecDictioanry;
                }

                // Only /F is written. An existing /UF entry is left as it was.
                filespecDictioanry[PdfNames.F] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets possibility to open new window.
        /// </summary>
        public bool NewWindow
        {
            // Returns false when /NewWindow is absent.
            get { return this.CosAction.GetBool("/NewWindow", false); }
            set
            {
                this.CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value);
            }
        }

	}
}
