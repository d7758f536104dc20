/*
 * Holds a raw byte array as a PDF string and renders it in hexadecimal form. ToString gives
 * upper-case text, and WriteTo first has the writer's security handler encrypt the bytes, then
 * writes the hex digits straight to the output stream.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents binary string object (PDF hexadecimal string).
    /// </summary>
    public class PdfCosBinaryString : PdfCosObject
    {
        #region Members

        private byte[] bytes;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Instantiates a binary string object.
        /// </summary>
        public PdfCosBinaryString()
        {
            objectType = PdfCosObjectType.String;
        }

        /// <summary>
        /// Instantiates a binary string object.
        /// </summary>
        /// <param name="value">String value.</param>
        public PdfCosBinaryString(byte[] value)
            : this()
        {
            this.bytes = value;
        }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// Gets or sets string value.
        /// </summary>
        public byte[] Value
        {
            get
            {
                return this.bytes;
            }
            set
            {
                this.bytes = value;
            }
        }

        #endregion Public Properties

        #region PdfCosObject members

        /// <summary>
        /// Returns string representation of the object.
        /// </summary>
        /// <returns>string representation of the object.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null byte array prints as the empty pair "<>".
            if (this.bytes != null)
            {
                for (int i = 0; i < this.bytes.Length; i++)
                {
                    // Each byte becomes two upper-case hex digits, so the bytes 0x0A and 0xFF give
                    // "<0AFF>".
                    builder.AppendFormat("{0:X02}", this.bytes[i]);
                }
            }

            return "<" + builder.ToString() + ">";
        }

        internal override void WriteTo(PdfWriteContext writer, long objectNumber)
        {
            string hexDigits = "0123456789ABCDEF";
            int digit = 0;

            // The object number is narrowed to int for the encryption call, and the generation is
            // passed as 0. The hex digits come from the encrypted bytes, not from the stored ones,
            // and a null result writes just "<>".
            byte[] output = writer.SecurityHandler.Encrypt(bytes, (int)objectNumber, 0);

            writer.OutputStream.WriteByte((byte)'<');
            if (output != null)
            {
                for (int i = 0; i < output.Length; i++)
                {
                    // High nibble first, then low nibble: 0x3C yields digits 3 and 12, written as
                    // '3' and 'C'.
                    digit = (output[i] >> 4) & 0xF;
                    writer.OutputStream.WriteByte((byte)hexDigits[digit]);
                    digit = output[i] & 0xF;
                    writer.OutputStream.WriteByte((byte)hexDigits[digit]);
                }
            }

            writer.OutputStream.WriteByte((byte)'>');
        }

        /// <summary>
        /// Returns false for any argument, even this same instance, so a binary string never counts
        /// as a logical match.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return false;
        }

        internal override PdfCosObject Clone()
        {
            // The copy holds the same byte array reference, so changing an element of that array
            // through one object shows through the other.
            return new PdfCosBinaryString(bytes);
        }

        #endregion PdfCosObject members
    }
}
