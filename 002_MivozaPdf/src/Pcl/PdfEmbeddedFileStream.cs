/*
 * Wraps a PDF stream object holding an embedded file's bytes, with its MIME subtype and a
 * parameters dictionary of size and dates. Setting Data compresses the bytes with Flate, records
 * their uncompressed length in /DL and in /Params /Size, and stamps the modification date; reading
 * Data returns the decoded bytes. The date properties and the Data setter share the /Params
 * dictionary, and whichever writes first creates it.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Contains stream of the file and additional properties depending on the subtype.
    /// </summary>
    internal class PdfEmbeddedFileStream
    {
        /// <summary>
        /// Either a freshly created stream or the one found under /F of an embedded-file
        /// dictionary, so edits made here change that dictionary's content.
        /// </summary>
        private PdfCosStream m_stream;

        #region constructors

        /// <summary>
        /// Creates new instance of the PdfEmbeddedFileStream class.
        /// </summary>
        internal PdfEmbeddedFileStream()
        {
            m_stream = new PdfCosStream();
        }

        /// <summary>
        /// Creates new instance of the PdfEmbeddedFileStream class.
        /// </summary>
        internal PdfEmbeddedFileStream(PdfCosStream fileData)
        {
            m_stream = fileData;
        }

        #endregion

        #region properties

        internal PdfCosStream CosStream
        {
            get
            {
                return m_stream;
            }
        }

        /// <summary>
        /// Gets or sets the stream of the file.
        /// </summary>
        internal byte[] Data
        {
            get
            {
                // Expects the decoded stream to be a PdfBlockStream and returns its whole content
                // as an array.
                byte[] data = (m_stream.DecodedStream as PdfBlockStream).ToArray();
                return data;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("fileData", "fileData cannot be null.");
                }

                // The stored data is always Flate-compressed, so Filter is set to match; /DL and
                // /Size both keep the original length, e.g. a 1000-byte file gives DL 1000 and
                // Size 1000 whatever its compressed size.
                m_stream.InternalStream = StreamFilters.FlateEncode(new MemoryStream(value));
                m_stream[PdfNames.Filter] = PdfNames.FlateDecode;
                m_stream[PdfNames.DL] = new PdfCosNumber(value.Length);

                PdfCosDictionary paramsDictionary = m_stream[PdfNames.Params] as PdfCosDictionary;

                // The /Params dictionary is created on demand; the same pattern appears in both
                // date setters.
                if (paramsDictionary == null)
                {
                    paramsDictionary = new PdfCosDictionary();
                    m_stream[PdfNames.Params] = paramsDictionary;
                }

                paramsDictionary[PdfNames.Size] = new PdfCosNumber(value.Length);
                // Goes through the ModifyDate setter, so each data change also writes the current
                // local time as /ModDate.
                ModifyDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets the subtype of the file.
        /// </summary>
        internal string MimeType
        {
            get
            {
                // The subtype is read as a name with its leading slash, which is cut off before
                // unescaping; a missing subtype yields an empty string.
                string subtype = m_stream.GetString("/Subtype", "");

                if (subtype.Length > 0)
                {
                    subtype = PdfByteUtility.UnescapeName(subtype.Substring(1));
                }

                return subtype;
            }
            set
            {
                PdfByteUtility.EscapeName(value);
                // Stored with a leading slash added, matching what the getter strips.
                m_stream[PdfNames.Subtype] = new PdfCosName("/" + value);
            }
        }

        /// <summary>
        /// Gets or sets file creation date.
        /// </summary>
        internal DateTime CreationDate
        {
            get
            {
                // DateTime.MinValue is returned when either /Params or its /CreationDate entry is
                // missing or empty.
                DateTime date = DateTime.MinValue;
                PdfCosDictionary paramsDictionary = m_stream[PdfNames.Params] as PdfCosDictionary;

                if (paramsDictionary != null)
                {
                    string d = paramsDictionary.GetString("/CreationDate", "");

                    if (d != "")
                    {
                        date = PdfValueConverter.ParsePdfDate(d);
                    }
                }

                return date;
            }
            set
            {
                PdfCosDictionary paramsDictionary = m_stream[PdfNames.Params] as PdfCosDictionary;

                if (paramsDictionary == null)
                {
                    paramsDictionary = new PdfCosDictionary();
                    m_stream[PdfNames.Params] = paramsDictionary;
                }

                paramsDictionary[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatPdfDate(value));
            }
        }

        /// <summary>
        /// Gets or sets file modification date.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                // Same lookup as CreationDate but for /ModDate; MinValue means no date is
                // recorded.
                DateTime date = DateTime.MinValue;
                PdfCosDictionary paramsDictionary = m_stream[PdfNames.Params] as PdfCosDictionary;

                if (paramsDictionary != null)
                {
                    string d = paramsDictionary.GetString("/ModDate", "");

                    if (d != "")
                    {
                        date = PdfValueConverter.ParsePdfDate(d);
                    }
                }

                return date;
            }
            set
            {
                PdfCosDictionary paramsDictionary = m_stream[PdfNames.Params] as PdfCosDictionary;

                if (paramsDictionary == null)
                {
                    paramsDictionary = new PdfCosDictionary();
                    m_stream[PdfNames.Params] = paramsDictionary;
                }

                paramsDictionary[PdfNames.ModDate] = new PdfCosString(PdfValueConverter.FormatPdfDate(value));
            }
        }

        #endregion
    }
}
