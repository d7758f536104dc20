/*
 * Builds a PDF signature dictionary that is written with fixed-size placeholder values for
 * /Contents and /ByteRange, recording where those values land in the output stream. One
 * constructor copies an existing dictionary by cloning every entry, then swaps /Contents and
 * /ByteRange for raw placeholder text. WriteTo replaces /Contents again with a zeroed hex block,
 * writes the object itself, and stores the positions it finds in ContentsStart, ContentsEnd and
 * ByteRangeStart.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf.Pcl {
	/// <summary>
	/// Represents signature dictionary.
	/// </summary>
	internal class PdfSignatureDictionary : PdfCosDictionaryContainer
    {
        
        private PdfDigitalSignature signature;
        
        private long contentsStart;

        private long contentsEnd;

        private long byteRangeStart;

        internal PdfSignatureDictionary(PdfDigitalSignature digitalSignature)
        {
            signature = digitalSignature;
        }

        internal PdfSignatureDictionary(PdfCosDictionary dictionary)
        {
            string[] keys = dictionary.Keys;
            foreach (string key in keys)
            {
                // Values are cloned, so this dictionary does not share value objects with the
                // source.
                this[key] = dictionary[key].Clone();
            }
          
            {
                PdfCosString contents = dictionary[PdfNames.Contents] as PdfCosString;
               
                {
                    string hexContents;

                    if (contents != null)
                    {
                        // Only a /Contents held as a PdfCosString is converted; its binary value
                        // becomes raw hex text rather than an escaped string. /ByteRange is
                        // replaced by the blank bracketed placeholder in all cases.
                        hexContents = PdfValueConverter.ToHexString(contents.BinaryValue);
                        this[PdfNames.Contents] = new PdfCosRawValue(hexContents);
                    }
                    
                    this[PdfNames.ByteRange] = new PdfCosRawValue("[                                ]");
                }
            }
        }

		#region Properties

        /// <summary>
        /// Stream position where the Contents value begins, recorded during WriteTo.
        /// </summary>
        internal long ContentsStart
        {
            get
            {
                return contentsStart;
            }

            set
            {
                contentsStart = value;
            }
        }

        /// <summary>
        /// Stream position just after the /Contents value has been written.
        /// </summary>
        internal long ContentsEnd
        {
            get
            {
                return contentsEnd;
            }

            set
            {
                contentsEnd = value;
            }
        }

        internal long ByteRangeStart
        {
            get
            {
                return byteRangeStart;
            }

            set
            {
                byteRangeStart = value;
            }
        }

		#endregion Properties

		#region PdfCosObject members

		internal override void WriteTo(PdfWriteContext writer, long objectNumber)
		{
			const int contentsSize = 4096;

			// The hex text of 4096 zero bytes reserves a fixed-width /Contents value, replacing
			// whatever the constructor put there.
			string placeholder = PdfValueConverter.ToHexString(new byte[contentsSize]);

			this[PdfNames.Contents] = new PdfCosRawValue(placeholder);

			// The offset is keyed by this container's own ObjectNumber, which also heads the
			// object, while the objectNumber argument is only passed on to the entry values.
			writer.ObjectOffsets[ObjectNumber] = writer.OutputStream.Position;

            PdfTokenWriter.WriteInteger(writer.OutputStream, ObjectNumber);
            PdfTokenWriter.WriteText(writer.OutputStream, "0 obj\n");

            PdfTokenWriter.WriteText(writer.OutputStream, "<<\n");

			foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in Items)
			{
                PdfCosDictionaryContainer container = entry.Value as PdfCosDictionaryContainer;
				if (container != null)
				{
                    PdfTokenWriter.WriteText(writer.OutputStream, entry.Key.Value + " ");
                    PdfTokenWriter.WriteInteger(writer.OutputStream, container.ObjectNumber);
                    PdfTokenWriter.WriteText(writer.OutputStream, "0 R\n");
				}
				else
				{
                    PdfTokenWriter.WriteText(writer.OutputStream, entry.Key.Value + " ");

					if (entry.Key.Equals(PdfNames.ByteRange))
					{
						// Start positions are taken after the key and its trailing space, so each
						// one points at the first character of the value. ContentsEnd is taken
						// after the value is written, so ContentsStart to ContentsEnd spans the
						// placeholder.
						byteRangeStart = writer.OutputStream.Position;
					}
					
					if (entry.Key.Equals(PdfNames.Contents))
					{
						contentsStart = writer.OutputStream.Position;
					}

					entry.Value.WriteTo (writer, objectNumber);

					if (entry.Key.Equals(PdfNames.Contents))
					{
						contentsEnd = writer.OutputStream.Position;
					}
				} 
			}

            PdfTokenWriter.WriteText(writer.OutputStream, ">>");
            PdfTokenWriter.WriteText(writer.OutputStream, "\nendobj\r\n");
		}
		#endregion PdfCosObject members
    }
}
