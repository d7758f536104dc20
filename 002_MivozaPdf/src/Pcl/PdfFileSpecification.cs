/*
 * Wraps a file specification dictionary, exposing its file name, description and embedded-file
 * dictionary. The /EF entry is wrapped as a PdfEmbeddedFileDictionary on construction, and setting
 * EmbeddedFile writes that wrapper's dictionary back, so the wrapper and the /EF entry stay in
 * step.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents a PDF file specification.
	/// </summary>
	internal class PdfFileSpecification
	{
        private PdfCosDictionary m_filespec;
        private PdfEmbeddedFileDictionary m_params;

        #region constructors

        /// <summary>
        /// Creates new instance of the PdfFileSpecification class.
        /// </summary>
        internal PdfFileSpecification()
            : this(new PdfCosDictionaryContainer())
        {
            // Runs after the chained constructor, which finds no /EF in the empty container and so
            // leaves EmbeddedFile null.
            m_filespec[PdfNames.Type] = PdfNames.Filespec;
        }

        /// <summary>
        /// Creates new instance of the PdfFileSpecification class.
        /// </summary>
        internal PdfFileSpecification(PdfCosDictionary filespec)
        {
            m_filespec = filespec;

            // An absent or non-dictionary /EF leaves EmbeddedFile null.
            PdfCosDictionary fileParams = filespec[PdfNames.EF] as PdfCosDictionary;

            if (fileParams != null)
            {
                m_params = new PdfEmbeddedFileDictionary(fileParams);
            }
        }

        #endregion

        #region properties

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return m_filespec;
            }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        internal string FileName
        {
            get
            {
                // Prefers the Unicode /UF name and falls back to /F, then to an empty string when
                // neither is present.
                string name = m_filespec.GetString("/UF", null);

                if (name == null)
                {
                    name = m_filespec.GetString("/F", "");
                }

                return name;
            }
            set
            {
                // Empty strings are rejected as well as null, both with ArgumentNullException; a
                // valid name is written to both /F and /UF so either lookup finds it.
                if (String.IsNullOrEmpty(value) == true)
                {
                    throw new ArgumentNullException("FileName");
                }

                m_filespec[PdfNames.F] = new PdfCosString(value);
                m_filespec[PdfNames.UF] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the description of the file.
        /// </summary>
        internal string Description
        {
            get
            {
                return m_filespec.GetString("/Desc", "");
            }
            set
            {
                // A null description assigns null to /Desc instead of wrapping it in a string
                // object.
                if (value != null)
                {
                    m_filespec[PdfNames.Desc] = new PdfCosString(value);
                }
                else
                {
                    m_filespec[PdfNames.Desc] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the additional information of the file.
        /// </summary>
        internal PdfEmbeddedFileDictionary EmbeddedFile
        {
            get
            {
                return m_params;
            }
            set
            {
                m_params = value;

                // Keeps /EF pointing at the new wrapper's dictionary, or assigns null to it when
                // cleared.
                if (m_params != null)
                {
                    m_filespec[PdfNames.EF] = m_params.CosDictionary;
                }
                else
                {
                    m_filespec[PdfNames.EF] = null;
                }
            }
        }

		#endregion
	}
}
