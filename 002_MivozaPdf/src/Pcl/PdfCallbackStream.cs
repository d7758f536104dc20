using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// A stream whose body is written by a callback while the file is saved; its length is known
	/// only after the body is written.
	/// </summary>
	internal class PdfCallbackStream : PdfCosStream
	{
		protected Stream valuesSet;

		private bool logInitialized;

		internal StreamDataWriter parentMessage;

		internal bool SortIcon
		{
			get
			{
				return logInitialized;
			}
			set
			{
				logInitialized = value;
			}
		}

		internal PdfCallbackStream(Stream syncObjectAvailable, bool outputLength)
		{
			valuesSet = syncObjectAvailable;
			logInitialized = outputLength;
			PdfCosNumber pdfCosNumber = new PdfCosNumber();
			// Length is held as a separate numbered object, so the dictionary can be written
			// before the body size is known.
			PdfCosIndirectObject value = new PdfCosIndirectObject(pdfCosNumber);
			this[PdfNames.Length] = value;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", ObjectNumber, GenerationNumber, base.ToString());
		}

		internal override void WriteTo(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			if ((!IsModified) && syncObjectAvailable.IncrementalSave) return;
			if (syncObjectAvailable.SaveId != saveContextID)
			{
				saveContextID = syncObjectAvailable.SaveId;
				syncObjectAvailable.ObjectOffsets[ObjectNumber] = syncObjectAvailable.OutputStream.Position;
				PdfTokenWriter.ListDirectory(syncObjectAvailable.OutputStream, ObjectNumber);
				PdfTokenWriter.InsertMethod(syncObjectAvailable.OutputStream, "0 obj\n");
				WriteDictionary(syncObjectAvailable, ObjectNumber);
				PdfTokenWriter.InsertMethod(syncObjectAvailable.OutputStream, "\nstream\n");
				// The length is the number of bytes the callback writes between the two positions;
				// for example, offsets 500 and 820 give 320.
				long position = syncObjectAvailable.OutputStream.Position;
				if (parentMessage != null)
				{
					parentMessage(valuesSet, syncObjectAvailable, ObjectNumber);
				}
				long position2 = syncObjectAvailable.OutputStream.Position;
				PdfTokenWriter.InsertMethod(syncObjectAvailable.OutputStream, "\nendstream");
				PdfTokenWriter.InsertMethod(syncObjectAvailable.OutputStream, "\nendobj\n");
				PdfCosIndirectObject contextFactory = this[PdfNames.Length] as PdfCosIndirectObject;
				PdfCosNumber pdfCosNumber = contextFactory.Value as PdfCosNumber;
				pdfCosNumber.Value = position2 - position;
				// The source stream is disposed after writing only when ownership was passed in at
				// construction.
				if (logInitialized)
				{
					valuesSet.Dispose();
				}
			}
		}
	}
}
