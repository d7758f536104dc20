using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Wraps one value as its own numbered object, so a dictionary can point at it with "N 0 R" and
	/// fill the value in later.
	/// </summary>
	internal class PdfCosIndirectObject : PdfCosObject, IPdfNumberedObject
	{
		private PdfCosObject outputLength;

		private long namesEnabled;

		private long parentFilter;

		protected int values;

		protected int previousVariable;

		internal PdfCosObject ProcessNetwork
		{
			get
			{
				return outputLength;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return PrintCondition;
			}
			set
			{
			}
		}

		internal long PrintCondition
		{
			get
			{
				return namesEnabled;
			}
			set
			{
				namesEnabled = value;
			}
		}

		internal long FormatDisk
		{
			get
			{
				return parentFilter;
			}
			set
			{
				parentFilter = value;
			}
		}

		internal PdfCosIndirectObject(PdfCosObject syncObjectAvailable)
		{
			this.syncObjectAvailable = PdfCosObjectType.CosContainer;
			outputLength = syncObjectAvailable;
		}

		/// <summary>
		/// A number is given once per context id: a second call with the same context returns the
		/// counter unchanged. Example: counter 7 gives this object 7 and returns 8.
		/// </summary>
		internal long NavigateEmulator(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			if (syncObjectAvailable.ProcessAspect != values)
			{
				values = syncObjectAvailable.ProcessAspect;
				namesEnabled = outputLength;
				outputLength++;
			}
			return outputLength;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return NavigateEmulator(saveContext as PdfWriteContext, objectNumber);
		}

		/// <summary>
		/// Writes "N 0 obj", the wrapped value and "endobj" once per context, and records the byte
		/// offset first so the cross-reference entry points at the header.
		/// </summary>
		internal override void UncheckConfig(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			if (syncObjectAvailable.ProcessAspect != previousVariable)
			{
				previousVariable = syncObjectAvailable.ProcessAspect;
				syncObjectAvailable.ShowFunction[namesEnabled] = syncObjectAvailable.ListDirectory.Position;
				PdfTokenWriter.ListDirectory(syncObjectAvailable.ListDirectory, namesEnabled);
				PdfTokenWriter.InsertMethod(syncObjectAvailable.ListDirectory, "0 obj\n");
				ProcessNetwork.UncheckConfig(syncObjectAvailable, namesEnabled);
				PdfTokenWriter.InsertMethod(syncObjectAvailable.ListDirectory, "\nendobj\n");
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			UncheckConfig(saveContext as PdfWriteContext, objectNumber);
		}
	}
}
