/*
 * Wraps an embedded-file dictionary and keeps its /F entry in step with a PdfEmbeddedFileStream
 * wrapper; PdfFileSpecification builds it from the /EF entry of a file specification.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents the embedded file dictionary of a file specification.
	/// </summary>
	internal class PdfEmbeddedFileDictionary
	{
        private PdfCosDictionary m_params;
        private PdfEmbeddedFileStream m_stream;

        #region constructors

        /// <summary>
        /// Creates new instance of the PdfEmbeddedFileDictionary class.
        /// </summary>
        internal PdfEmbeddedFileDictionary()
        {
            // A new instance starts with an empty dictionary and no stream until FileStream is
            // set.
            m_params = new PdfCosDictionary();
        }

        /// <summary>
        /// Creates new instance of the PdfEmbeddedFileDictionary class.
        /// </summary>
        internal PdfEmbeddedFileDictionary(PdfCosDictionary filespec)
        {
            m_params = filespec;
            // Only a stream under /F is wrapped; any other value leaves FileStream null while the
            // dictionary is still kept.
            PdfCosStream fileData = filespec[PdfNames.F] as PdfCosStream;
            if (fileData != null)
            {
                m_stream = new PdfEmbeddedFileStream(fileData);
            }
        }

        #endregion


        #region properties

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return m_params;
            }
        }

        internal PdfEmbeddedFileStream FileStream
        {
            get
            {
                return m_stream;
            }
            set
            {
                m_stream = value;

                // Writes the wrapper's underlying stream under /F, or assigns null to /F when
                // cleared, so the dictionary matches the property.
                if (m_stream != null)
                {
                    m_params[PdfNames.F] = m_stream.CosStream;
                }
                else
                {
                    m_params[PdfNames.F] = null;
                }
            }
        }

		#endregion
	}
}
