/*
 * Reads and writes the document information dictionary: text fields as strings and the creation
 * and modification dates parsed from and formatted to PDF date strings. Getters fall back to an
 * empty string or DateTime.MinValue when an entry is missing, and setters route through
 * SetStringValue, which assigns null to the entry for a null value. A date of DateTime.MinValue is
 * written as null rather than formatted.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Wrapper over a document information dictionary; each string and date property reads or
    /// writes one entry of m_information.
    /// </summary>
    public class PdfDocumentInformation
    {
        PdfCosDictionaryContainer m_information;

        #region constructors

        /// <summary>
        /// Creates new instance of the PdfDocumentInformation class.
        /// </summary>
        public PdfDocumentInformation()
            : this(new PdfCosDictionaryContainer())
        {
            // The public constructor starts from an empty container and fills in default Creator
            // and Producer values plus both dates; the dates come from two separate DateTime.Now
            // calls.
            Creator = "Mivoza.Pdf (http://www.product.example)";
            Producer = "Mivoza.Pdf (http://www.product.example)";
            CreationDate = DateTime.Now;
            ModifyDate = DateTime.Now;
        }

        /// <summary>
        /// Creates new instance of the PdfDocumentInformation class.
        /// </summary>
        internal PdfDocumentInformation(PdfCosDictionaryContainer information)
        {
            // The internal constructor wraps an existing dictionary as it is, without writing any
            // defaults.
            m_information = information;
        }

        #endregion

        #region properties

        internal PdfCosDictionaryContainer InformationDictionary
        {
            get
            {
                return m_information;
            }
        }

        /// <summary>
        /// Returns the same object as InformationDictionary, typed as PdfCosDictionary for public
        /// use.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return m_information;
            }
        }

        /// <summary>
        /// Gets or sets title of the document.
        /// </summary>
        public string Title
        {
            get
            {
                return m_information.GetString("/Title", "");
            }
            set
            {
                SetStringValue(PdfNames.Title, value);
            }
        }

        /// <summary>
        /// Gets or sets author of the document.
        /// </summary>
        public string Author
        {
            get
            {
                return m_information.GetString("/Author", "");
            }
            set
            {
                SetStringValue(PdfNames.Author, value);
            }
        }

        /// <summary>
        /// Gets or sets subject of the document.
        /// </summary>
        public string Subject
        {
            get
            {
                return m_information.GetString("/Subject", "");
            }
            set
            {
                SetStringValue(PdfNames.Subject, value);
            }
        }

        /// <summary>
        /// Gets or sets keywords of the document.
        /// </summary>
        public string Keywords
        {
            get
            {
                return m_information.GetString("/Keywords", "");
            }
            set
            {
                SetStringValue(PdfNames.Keywords, value);
            }
        }

        /// <summary>
        /// Gets or sets creator of the document.
        /// </summary>
        public string Creator
        {
            get
            {
                return m_information.GetString("/Creator", "");
            }
            set
            {
                // Creator and Producer are plain string entries like the others; the defaults set
                // by the public constructor can be overwritten here.
                SetStringValue(PdfNames.Creator, value);
            }
        }

        /// <summary>
        /// Gets or sets producer of the document.
        /// </summary>
        public string Producer
        {
            get
            {
                return m_information.GetString("/Producer", "");
            }
            set
            {
                SetStringValue(PdfNames.Producer, value);
            }
        }

        /// <summary>
        /// Gets or sets creation date of the document.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                string date = m_information.GetString("/CreationDate", "");

                // An absent or empty /CreationDate reads as DateTime.MinValue instead of being
                // parsed.
                if (date.Length == 0)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return PdfValueConverter.ParsePdfDate(date);
                }
            }
            set
            {
                // MinValue is treated as no date: it becomes null and SetStringValue assigns null
                // to the entry; any other value is formatted as a PDF date string.
                string val = (value == DateTime.MinValue) ? (null) : (PdfValueConverter.FormatPdfDate(value));
                SetStringValue(PdfNames.CreationDate, val);
            }
        }

        /// <summary>
        /// Gets or sets modification date of the document.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                string date = m_information.GetString("/ModDate", "");

                if (date.Length == 0)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return PdfValueConverter.ParsePdfDate(date);
                }
            }
            set
            {
                // Same MinValue-to-null rule as CreationDate, applied to /ModDate.
                string val = (value == DateTime.MinValue) ? (null) : (PdfValueConverter.FormatPdfDate(value));
                SetStringValue(PdfNames.ModDate, val);
            }
        }

        #endregion

        #region methods

        private void SetStringValue(PdfCosName name, string value)
        {
            // Null assigns null to the entry; any other text, including an empty string, is
            // wrapped in a new PdfCosString.
            if (value == null)
            {
                m_information[name] = null;
            }
            else
            {
                m_information[name] = new PdfCosString(value);
            }
        }

        #endregion
    }
}
