#region Using Directives

using System.IO;

using Mivoza.Pdf.Core.Cos;

#endregion

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Base class for the security handlers that encrypt a document when it is saved and decrypt it when it is loaded.
    /// </summary>
    public abstract class PdfSecurityHandler
    {
        #region Private Fields

        /// <summary>
        /// The first part of the document ID, used to derive the encryption key.
        /// </summary>
        private byte[] documentId;

        /// <summary>
        /// The stream object whose data is being written in pieces, and the pieces so far.
        /// </summary>
        private int pieceObjectNumber;
        private int pieceGenerationNumber;
        private MemoryStream pieces;

        #endregion

        #region Internal Members

        /// <summary>
        /// Gets or sets the document ID the encryption key is derived from.
        /// </summary>
        internal byte[] DocumentId
        {
            get { return documentId; }
            set { documentId = value; }
        }

        /// <summary>
        /// Prepares the handler for writing: computes the keys from the passwords and the document ID.
        /// </summary>
        internal virtual void PrepareForWriting()
        {
        }

        /// <summary>
        /// Gives the /Encrypt dictionary written in the trailer, or null when the document is not encrypted.
        /// </summary>
        internal abstract PdfCosDictionaryContainer CreateEncryptDictionary();

        /// <summary>
        /// Encrypts the data of the object with the given number and generation.
        /// </summary>
        internal abstract byte[] Encrypt(byte[] data, int objectNumber, int generationNumber);

        /// <summary>
        /// Decrypts the data of the object with the given number and generation.
        /// </summary>
        internal abstract byte[] Decrypt(byte[] data, int objectNumber, int generationNumber);

        /// <summary>
        /// Encrypts a stream's data from its current position to its end and gives the result as a new stream.
        /// </summary>
        internal virtual PdfStream EncryptStream(PdfStream data, int objectNumber, int generationNumber)
        {
            return ToBlockStream(Encrypt(ReadToEnd(data), objectNumber, generationNumber));
        }

        /// <summary>
        /// Decrypts a stream's data from its current position to its end and gives the result as a new stream.
        /// </summary>
        internal virtual PdfStream DecryptStream(PdfStream data, int objectNumber, int generationNumber)
        {
            return ToBlockStream(Decrypt(ReadToEnd(data), objectNumber, generationNumber));
        }

        /// <summary>
        /// Encrypts the data of source from its current position to its end into output, for a stream object
        /// whose data is written straight from its source.
        /// </summary>
        internal virtual void EncryptTo(Stream source, Stream output, int objectNumber, int generationNumber)
        {
            byte[] data = Encrypt(ReadToEnd(source), objectNumber, generationNumber);
            output.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Starts the data of a stream object that is written in pieces: WriteStreamData takes the pieces and
        /// EndStreamData ends it.
        /// </summary>
        internal virtual void BeginStreamData(int objectNumber, int generationNumber)
        {
            pieceObjectNumber = objectNumber;
            pieceGenerationNumber = generationNumber;
            pieces = new MemoryStream();
        }

        /// <summary>
        /// Takes the next piece of the stream object's data. The data is encrypted as a whole, so it is
        /// written to output when EndStreamData ends it.
        /// </summary>
        internal virtual void WriteStreamData(byte[] data, int offset, int count, Stream output)
        {
            pieces.Write(data, offset, count);
        }

        /// <summary>
        /// Ends the data of the stream object begun with BeginStreamData and writes it, encrypted, to output.
        /// </summary>
        internal virtual void EndStreamData(Stream output)
        {
            byte[] data = Encrypt(pieces.ToArray(), pieceObjectNumber, pieceGenerationNumber);
            output.Write(data, 0, data.Length);
            pieces = null;
        }

        #endregion

        #region Private Methods

        private static byte[] ReadToEnd(Stream stream)
        {
            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }

        private static PdfStream ToBlockStream(byte[] data)
        {
            PdfBlockStream result = new PdfBlockStream();
            result.Write(data, 0, data.Length);
            result.Position = 0;
            return result;
        }

        #endregion
    }
}
