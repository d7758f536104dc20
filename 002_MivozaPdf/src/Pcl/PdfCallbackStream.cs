/*
 * Writes a stream whose data is produced only at write time, by the dataWriter delegate reading
 * sourceStream, so its size is unknown when the dictionary is written. /Length therefore holds an
 * indirect number that is filled in after the data, from the difference between the output
 * positions taken around the delegate call; with no delegate the data is empty and the length is
 * 0.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfCallbackStream : PdfCosStream
	{
		protected Stream sourceStream;

		private bool ownsSource;

		internal StreamDataWriter dataWriter;

		internal bool OwnsSource
		{
			get
			{
				return ownsSource;
			}
			set
			{
				ownsSource = value;
			}
		}

		internal PdfCallbackStream(Stream source, bool ownsSource)
		{
			sourceStream = source;
			this.ownsSource = ownsSource;
			PdfCosNumber pdfCosNumber = new PdfCosNumber();
			PdfCosIndirectObject value = new PdfCosIndirectObject(pdfCosNumber);
			// The length object has to be written after this stream in the same save, since its
			// value is set only at the end of WriteTo.
			this[PdfNames.Length] = value;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", ObjectNumber, GenerationNumber, base.ToString());
		}

		internal override void WriteTo(PdfWriteContext context, long objectNumber)
		{
			if ((!IsModified) && context.IncrementalSave) return;
			if (context.SaveId != saveContextID)
			{
				saveContextID = context.SaveId;
				context.ObjectOffsets[ObjectNumber] = context.OutputStream.Position;
				PdfTokenWriter.WriteInteger(context.OutputStream, ObjectNumber);
				PdfTokenWriter.WriteText(context.OutputStream, "0 obj\n");
				WriteDictionary(context, ObjectNumber);
				PdfTokenWriter.WriteText(context.OutputStream, "\nstream\n");
				long position = context.OutputStream.Position;
				if (dataWriter != null)
				{
					dataWriter(sourceStream, context, ObjectNumber);
				}
				long position2 = context.OutputStream.Position;
				PdfTokenWriter.WriteText(context.OutputStream, "\nendstream");
				PdfTokenWriter.WriteText(context.OutputStream, "\nendobj\n");
				PdfCosIndirectObject contextFactory = this[PdfNames.Length] as PdfCosIndirectObject;
				PdfCosNumber pdfCosNumber = contextFactory.Value as PdfCosNumber;
				pdfCosNumber.Value = position2 - position;
				// With ownsSource set, the source is disposed after its first write, so a later
				// save cannot read it again.
				if (ownsSource)
				{
					sourceStream.Dispose();
				}
			}
		}
	}
}
