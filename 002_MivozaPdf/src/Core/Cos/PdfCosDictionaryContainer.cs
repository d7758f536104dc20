/*
 * Turns a dictionary into a numbered indirect object that gets an object number and is written as
 * "N 0 obj ... endobj" once per save. The per-save ids in setObjectNumberContextID and
 * saveContextID let each step run only once per SaveId, even when the object is reached through
 * several references. AssignNumber has to run before WriteTo in a save, because WriteTo writes
 * whatever number the field holds.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Content;
namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosDictionaryContainer : PdfCosDictionary, IPdfNumberedObject
	{
		private long number;

		private long generation;

		private long loadedNumber;

		private long originalObjectNumber;

		protected int setObjectNumberContextID;

		protected int saveContextID;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return number;
			}
			// Ignored; the number changes only through ObjectNumber or AssignNumber.
			set
			{
			}
		}

		public long OriginalObjectNumber
		{
			get
			{
				return originalObjectNumber;
			}
			internal set
			{
				originalObjectNumber = value;
			}
		}

		internal long ObjectNumber
		{
			get
			{
				return number;
			}
			set
			{
				number = value;
			}
		}

		internal long GenerationNumber
		{
			get
			{
				return generation;
			}
			set
			{
				generation = value;
			}
		}

		internal long LoadedObjectNumber
		{
			get
			{
				return loadedNumber;
			}
			set
			{
				loadedNumber = value;
			}
		}

		public PdfCosDictionaryContainer()
		{
			loadedNumber = 0L;
			objectType = PdfCosObjectType.Cos;
		}

		internal PdfCosDictionaryContainer(Dictionary<PdfCosName, PdfCosObject> items)
			: base(items)
		{
			loadedNumber = 0L;
			this.objectType = PdfCosObjectType.Cos;
		}

		/// <summary>
		/// Entries are copied key by key, so the value objects are shared with the source
		/// dictionary. The flag is cleared afterwards because each copy raised it.
		/// </summary>
		public PdfCosDictionaryContainer(PdfCosDictionary dictionary)
		{
			loadedNumber = 0L;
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
		/// When only changes are saved and LoadedObjectNumber is non-zero, that number is reused and the
		/// counter does not move; otherwise the next number is taken. Example: counter 12 gives 12
		/// and returns 13.
		/// </summary>
		internal virtual long AssignNumber(PdfWriteContext context, long nextNumber)
		{
			if (context.SaveId != setObjectNumberContextID)
			{
				setObjectNumberContextID = context.SaveId;
				if (!context.IncrementalSave)
				{
					number = nextNumber;
					nextNumber++;
				}
				else if (loadedNumber == 0)
				{
					number = nextNumber;
					nextNumber++;
				}
				else
				{
					number = loadedNumber;
				}
			}
			return nextNumber;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return AssignNumber(saveContext as PdfWriteContext, objectNumber);
		}

		/// <summary>
		/// On an incremental save an unchanged object is skipped. Otherwise its output offset is
		/// recorded under its number before the header is written, and the generation is always
		/// written as 0 whatever GenerationNumber holds.
		/// </summary>
		internal override void WriteTo(PdfWriteContext context, long objectNumber)
		{
			if ((!IsModified) && context.IncrementalSave) return;
			if (context.SaveId != saveContextID)
			{
				saveContextID = context.SaveId;
				context.ObjectOffsets[number] = context.OutputStream.Position;
				PdfTokenWriter.WriteInteger(context.OutputStream, number);
				PdfTokenWriter.WriteText(context.OutputStream, "0 obj\n");
				base.WriteTo(context, number);
				PdfTokenWriter.WriteText(context.OutputStream, "\nendobj\r\n");
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			WriteTo(saveContext as PdfWriteContext, objectNumber);
		}
	}
}
