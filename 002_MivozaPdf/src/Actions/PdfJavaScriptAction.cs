/*
 * Wraps a /JavaScript action and keeps the script in /JS as a stream holding UTF-16BE text with a
 * byte-order mark. Both the loading constructor and the Script setter store the script this way.
 * Scripts of more than 64 encoded bytes are Flate-compressed and /Filter is set. The Script getter
 * decodes the stream back to text.
 */
using System.Text;
using System.IO;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
	/// Represents JavaScript action.
	/// </summary>
    public class PdfJavaScriptAction : PdfAction
    {
        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfJavaScriptAction class.
        /// </summary>
        public PdfJavaScriptAction()
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.JavaScript;
        }

        internal PdfJavaScriptAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // A /JS entry that is already a stream is kept as it is. Only a string entry, or a
            // missing one, is converted.
            PdfCosStream scriptStream = cosAction[PdfNames.JS] as PdfCosStream;
            if (scriptStream == null)
            {
                scriptStream = new PdfCosStream();
                string script = cosAction.GetString("/JS", "");
                if (script != "")
                {
                    // The text is prefixed with U+FEFF and encoded big-endian. Each character
                    // takes two bytes, so "abc" becomes 2 + 6 = 8 bytes.
                    byte[] encodedString = Encoding.BigEndianUnicode.GetBytes("\ufeff" + script);
                    // A 31-character script encodes to 2 + 62 = 64 bytes and is stored raw. A
                    // 32-character script gives 66 bytes and is compressed.
                    if (encodedString.Length > 64)
                    {
                        scriptStream.InternalStream = StreamFilters.FlateEncode(new MemoryStream(encodedString)); ;

                        scriptStream[PdfNames.Filter] = PdfNames.FlateDecode;

                    }
                    else
                    {
                        scriptStream.Stream = encodedString;

                    }
                }
                // The /JS entry is replaced even when the script was empty, so afterwards it
                // always holds a stream, which may be empty.
                cosAction[PdfNames.JS] = scriptStream;
            }
        }

        /// <summary>
        /// Gets or sets script.
        /// </summary>
        public string Script
        {
            get
            {
                PdfCosStream scriptStream = this.CosAction[PdfNames.JS] as PdfCosStream;
                if (scriptStream == null)
                {
                    return "";
                }

                // Reads the stream after its filters are decoded, so raw and compressed scripts
                // come back the same way.
                byte[] encodedString = (scriptStream.DecodedStream as PdfBlockStream).ToArray();

                return PdfValueConverter.DecodeTextString(encodedString, 0, encodedString.Length);
            }

            set
            {
                if (value == null)
                {
                    // A null script is stored as an empty one, giving a stream that holds only the
                    // byte-order mark.
                    value = "";
                }

                PdfCosStream scriptStream = this.CosAction[PdfNames.JS] as PdfCosStream;
                if (scriptStream == null)
                {
                    scriptStream = new PdfCosStream();
                    this.CosAction[PdfNames.JS] = scriptStream;
                }

                byte[] encodedString = Encoding.BigEndianUnicode.GetBytes("\ufeff" + value);
                if (encodedString.Length > 64)
                {
                    // The compressed path reuses the existing stream and sets /Filter on it.
                    scriptStream.InternalStream = StreamFilters.FlateEncode(new MemoryStream(encodedString));

                    scriptStream[PdfNames.Filter] = PdfNames.FlateDecode;

                }
                else
                {
                    // The short path writes into a fresh stream, so no /Filter entry from an
                    // earlier compressed value remains over the raw bytes.
                    scriptStream = new PdfCosStream();
                    this.CosAction[PdfNames.JS] = scriptStream;
                    scriptStream.InternalStream = new PdfBlockStream();
                    scriptStream.InternalStream.Write(encodedString, 0, encodedString.Length);
                }

            }
        }
    }
}
