/*
 * Represents one document-level JavaScript action: a dictionary with /S set to /JavaScript and the
 * script under /JS, plus a separately held name string. Source code set through SourceCode is
 * WinAnsi-encoded into a stream and Flate-compressed when longer than 32 bytes. The name object is
 * the one the JavaScript collection stores in its names array, so changing Name changes that
 * entry.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
    public class PdfJavaScriptBlock
    {
        private PdfCosDictionary m_javaScript;
        private PdfCosString m_name;

        #region constructors

        /// <summary>
        /// Creates new instance of the PdfJavaScriptBlock class.
        /// </summary>
        public PdfJavaScriptBlock()
        {
            // Every other constructor chains here, so each block owns a fresh container dictionary
            // and an empty name.
            PdfCosStream stream = new PdfCosStream();

            m_javaScript = new PdfCosDictionaryContainer();
            m_javaScript[PdfNames.S] = PdfNames.JavaScript;
            m_javaScript[PdfNames.JS] = stream;
            m_name = new PdfCosString();

        }

        /// <summary>
        /// Creates new instance of the PdfJavaScriptBlock class.
        /// </summary>
        public PdfJavaScriptBlock(string javaScript)
            : this()
        {
            SourceCode = javaScript;
        }

        /// <summary>
        /// Creates new instance of the PdfJavaScriptBlock class.
        /// </summary>
        internal PdfJavaScriptBlock(PdfCosDictionary javaScript)
            : this()
        {
            // Only the /JS entry of the given dictionary is used; it is placed into the block's
            // own new dictionary rather than reusing the one passed in.
            PdfCosObject stream = javaScript[PdfNames.JS];

            if (stream == null)
            {
                stream = new PdfCosStream();
                m_javaScript[PdfNames.JS] = stream;
            }
            else
            {
                // A script given as a text string is replaced by a new stream and re-encoded
                // through SourceCode; any other object is stored unchanged.
                PdfCosString script = stream as PdfCosString;

                if (script != null)
                {
                    stream = new PdfCosStream();
                    m_javaScript[PdfNames.JS] = stream;
                    SourceCode = script.Value;
                }
                else
                {
                    m_javaScript[PdfNames.JS] = stream;
                }
            }
        }

        #endregion

        #region properties

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return m_javaScript;
            }
        }

        internal PdfCosString CosName
        {
            get
            {
                return m_name;
            }

            // The collection assigns the name string from its names array here, so both share one
            // object.
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the JavaScript.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name.Value;
            }
            set
            {
                // Empty names are rejected along with null; the value is written into the shared
                // string object rather than replacing it.
                if (string.IsNullOrEmpty(value) == true)
                {
                    throw new ArgumentNullException("Name");
                }

                m_name.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the JavaScript source code.
        /// </summary>
        public string SourceCode
        {
            get
            {
                string script = "";
                PdfCosStream stream = m_javaScript[PdfNames.JS] as PdfCosStream;
                // Reads the decoded bytes and converts them with the PDF text-string decoding.
                byte[] data = (stream.DecodedStream as PdfBlockStream).ToArray();
                script = PdfValueConverter.DecodeTextString(data, 0, data.Length);
                return script;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Script", "script cannot be null.");
                }

                byte[] data = PdfWinAnsiEncoding.Instance.Encode(value);
                PdfBlockStream ms = new PdfBlockStream();
                ms.Write(data, 0, data.Length);
                data = null;

                PdfCosStream stream = m_javaScript[PdfNames.JS] as PdfCosStream;

                // Scripts over 32 encoded bytes are Flate-compressed and marked with /FlateDecode;
                // e.g. 40 bytes are compressed while 20 bytes are stored raw with /Filter set to
                // null.
                if (ms.Length > 32)
                {
                    ms = StreamFilters.FlateEncode(ms);
                    stream[PdfNames.Filter] = PdfNames.FlateDecode;
                }
                else
                {
                    stream[PdfNames.Filter] = null;
                }

                stream.InternalStream = ms;
            }
        }

        #endregion
    }
}
