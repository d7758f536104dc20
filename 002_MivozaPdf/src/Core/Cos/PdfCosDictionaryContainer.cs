using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Content;
namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// A dictionary that is written as its own numbered object and referenced from elsewhere.
	/// </summary>
	public class PdfCosDictionaryContainer : PdfCosDictionary, IPdfNumberedObject
	{
		private long namesEnabled;

		private long parentFilter;

		private long idHandle;

		private long versionInstance;

		protected int setObjectNumberContextID;

		protected int saveContextID;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return namesEnabled;
			}
			set
			{
			}
		}

		public long OriginalObjectNumber
		{
			get
			{
				return versionInstance;
			}
			internal set
			{
				versionInstance = value;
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

		internal long OrderRegistry
		{
			get
			{
				return idHandle;
			}
			set
			{
				idHandle = value;
			}
		}

		public PdfCosDictionaryContainer()
		{
			idHandle = 0L;
			objectType = PdfCosObjectType.Cos;
		}

		internal PdfCosDictionaryContainer(Dictionary<PdfCosName, PdfCosObject> syncObjectAvailable)
			: base(syncObjectAvailable)
		{
			idHandle = 0L;
			this.objectType = PdfCosObjectType.Cos;
		}

		/// <summary>
		/// Copies the entries from the given dictionary, then clears the changed flag that those
		/// copies set.
		/// </summary>
		public PdfCosDictionaryContainer(PdfCosDictionary dictionary)
		{
			idHandle = 0L;
			objectType = PdfCosObjectType.Cos;
			string[] keys = dictionary.Keys;
			foreach (string text in keys)
			{
				this[text] = dictionary[text];
			}
			IsModified = false;
		}

		internal override void ClearContents()
		{
			Items.Clear();
		}

		/// <summary>
		/// When only changes are saved and OrderRegistry is non-zero, that number is reused and the
		/// counter does not move; otherwise the next number is taken. Example: counter 12 gives 12
		/// and returns 13.
		/// </summary>
		internal virtual long NavigateEmulator(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			if (syncObjectAvailable.SaveId != setObjectNumberContextID)
			{
				setObjectNumberContextID = syncObjectAvailable.SaveId;
				if (!syncObjectAvailable.IncrementalSave)
				{
					namesEnabled = outputLength;
					outputLength++;
				}
				else if (idHandle == 0)
				{
					namesEnabled = outputLength;
					outputLength++;
				}
				else
				{
					namesEnabled = idHandle;
				}
			}
			return outputLength;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return NavigateEmulator(saveContext as PdfWriteContext, objectNumber);
		}

		/// <summary>
		/// When only changes are saved, an unchanged object is skipped entirely. The offset must be
		/// stored before the header is written.
		/// </summary>
		internal override void WriteTo(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			if ((!IsModified) && syncObjectAvailable.IncrementalSave) return;
			if (syncObjectAvailable.SaveId != saveContextID)
			{
				saveContextID = syncObjectAvailable.SaveId;
				syncObjectAvailable.ObjectOffsets[namesEnabled] = syncObjectAvailable.OutputStream.Position;
				PdfTokenWriter.ListDirectory(syncObjectAvailable.OutputStream, namesEnabled);
				PdfTokenWriter.InsertMethod(syncObjectAvailable.OutputStream, "0 obj\n");
				base.WriteTo(syncObjectAvailable, namesEnabled);
				PdfTokenWriter.InsertMethod(syncObjectAvailable.OutputStream, "\nendobj\r\n");
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			WriteTo(saveContext as PdfWriteContext, objectNumber);
		}
	}
}
