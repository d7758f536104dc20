/*
 * Represents a stream object: a dictionary plus raw bytes held in InternalStream. DecodedStream
 * reads those bytes through the filters named in /Filter, with the matching /DecodeParms. WriteTo
 * encrypts the raw bytes, stores their encrypted length in /Length, and writes the dictionary and
 * data as one numbered object.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosStream : PdfCosDictionaryContainer
	{
		private bool isGeneratedContent;

		/// <summary>
		/// When true, decoding starts at the inner stream's current position and moves that
		/// position forward by what was consumed; when false, decoding starts at zero and leaves
		/// the stored position alone.
		/// </summary>
		private bool decodeFromPosition;

		private long dataPosition;

		private PdfStream internalStream;

		internal bool IsGeneratedContent
		{
			get
			{
				return isGeneratedContent;
			}
			set
			{
				isGeneratedContent = value;
			}
		}

		internal bool DecodeFromPosition
		{
			get
			{
				return decodeFromPosition;
			}
			set
			{
				decodeFromPosition = value;
			}
		}

		internal long DataPosition
		{
			get
			{
				return dataPosition;
			}
			set
			{
				dataPosition = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream InternalStream
		{
			get
			{
				return internalStream;
			}
			set
			{
				internalStream = value;
			}
		}

		public PdfStream DecodedStream
		{
			get
			{
				// A clone is decoded so that, unless DecodeFromPosition is set, the stored
				// stream's position is not disturbed.
				PdfStream pdfStream = internalStream.Clone();
				if (!decodeFromPosition)
				{
					pdfStream.Position = 0L;
				}
				// A single filter name becomes a one-element array and a missing /Filter becomes
				// an empty one, so the loops below handle a single shape.
				PdfCosArray pdfCosArray = this[PdfNames.Filter] as PdfCosArray;
				if (pdfCosArray == null)
				{
					pdfCosArray = new PdfCosArray();
					PdfCosName pdfCosName = this[PdfNames.Filter] as PdfCosName;
					if (pdfCosName != null)
					{
						pdfCosArray.Add(pdfCosName);
					}
				}
				PdfCosArray pdfCosArray2 = this[PdfNames.DecodeParms] as PdfCosArray;
				if (pdfCosArray2 == null)
				{
					PdfCosDictionary pdfCosDictionary = this[PdfNames.DecodeParms] as PdfCosDictionary;
					if (pdfCosDictionary != null)
					{
						pdfCosArray2 = new PdfCosArray();
						pdfCosArray2.Add(pdfCosDictionary);
					}
				}
				else
				{
					// The parameter array is copied so the padding below does not change the
					// stored /DecodeParms.
					PdfCosArray pdfCosArray3 = new PdfCosArray();
					for (int i = 0; i < pdfCosArray2.Length; i++)
					{
						pdfCosArray3.Add(pdfCosArray2[i]);
					}
					pdfCosArray2 = pdfCosArray3;
				}
				if (pdfCosArray2 == null)
				{
					pdfCosArray2 = new PdfCosArray();
				}
				// One null is appended per filter, after any existing parameters. Example: filters
				// [/FlateDecode /DCTDecode] with no parameters give [null null], and the loop
				// below then turns the DCT slot into this stream, giving [null this].
				for (int j = 0; j < pdfCosArray.Length; j++)
				{
					pdfCosArray2.Add(PdfCosNull.Instance);
				}
				for (int k = 0; k < pdfCosArray.Length; k++)
				{
					// Each DCT filter receives this stream object itself as its parameter in place
					// of a dictionary.
					string value = (pdfCosArray[k] as PdfCosName).Value;
					if (value == "/DCTDecode" || value == "/DCT")
					{
						pdfCosArray2[k] = this;
					}
				}
				if (decodeFromPosition)
				{
					pdfStream.Position = internalStream.Position;
				}
				PdfBlockStream streamOut = new PdfBlockStream();
				StreamFilters.ApplyFilters(pdfStream, pdfCosArray, pdfCosArray2, decodeFromPosition, ref streamOut);
				if (decodeFromPosition)
				{
					internalStream.Position = pdfStream.Position;
				}
				return streamOut;
			}
		}

		public byte[] Stream
		{
			get
			{
				if (internalStream == null)
				{
					return null;
				}
				return (internalStream as PdfBlockStream).ToArray();
			}
			set
			{
				if (value != null)
				{
					internalStream = new PdfBlockStream();
					internalStream.Write(value, 0, value.Length);
				}
				else
				{
					internalStream = null;
				}
			}
		}

		public PdfCosStream()
		{
		}

		internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> items)
			: base(items)
		{
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", ObjectNumber, GenerationNumber, base.ToString());
		}

		/// <summary>
		/// Replaces the container write without calling it, since the data must follow the
		/// dictionary. The data is rewound and encrypted with the object number and generation 0.
		/// /Length is set to the encrypted size before the dictionary is written, so the written
		/// length matches the bytes that follow.
		/// </summary>
		internal override void WriteTo(PdfWriteContext context, long objectNumber)
		{
			if ((!IsModified) && context.IncrementalSave) return;
			if (context.SaveId != saveContextID)
			{
				saveContextID = context.SaveId;
				PdfStream pdfStream = internalStream;
				if (pdfStream != null)
				{
					pdfStream.Position = 0L;
					pdfStream = context.SecurityHandler.EncryptStream(pdfStream, (int)ObjectNumber, 0) as PdfStream;
					this["/Length"] = new PdfCosNumber(pdfStream.Length);
				}
				context.ObjectOffsets[ObjectNumber] = context.OutputStream.Position;
				PdfTokenWriter.WriteInteger(context.OutputStream, ObjectNumber);
				PdfTokenWriter.WriteText(context.OutputStream, "0 obj\n");
				WriteDictionary(context, ObjectNumber);
				if (pdfStream != null)
				{
					PdfTokenWriter.WriteText(context.OutputStream, "\nstream\n");
					pdfStream.WriteTo(context.OutputStream);
					PdfTokenWriter.WriteText(context.OutputStream, "\nendstream");
				}
				PdfTokenWriter.WriteText(context.OutputStream, "\nendobj\r\n");
			}
		}
	}
}
