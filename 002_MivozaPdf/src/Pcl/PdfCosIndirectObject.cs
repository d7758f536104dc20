/*
 * Wraps a value as its own numbered object, written as "N 0 obj value endobj", so other objects
 * can refer to it while its content is written separately. Unlike the dictionary container,
 * AssignNumber always takes the next free number, once per save. WriteTo also has no
 * incremental-save check. PdfCallbackStream uses this type for a /Length that is known only after
 * its data is written.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfCosIndirectObject : PdfCosObject, IPdfNumberedObject
	{
		private PdfCosObject value;

		private long number;

		private long generation;

		protected int numberedContextId;

		protected int writtenContextId;

		internal PdfCosObject Value
		{
			get
			{
				return value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return ObjectNumber;
			}
			// Ignored; the number is set through ObjectNumber or AssignNumber.
			set
			{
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

		internal long Generation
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

		internal PdfCosIndirectObject(PdfCosObject value)
		{
			this.objectType = PdfCosObjectType.CosContainer;
			this.value = value;
		}

		internal long AssignNumber(PdfWriteContext context, long nextNumber)
		{
			if (context.SaveId != numberedContextId)
			{
				numberedContextId = context.SaveId;
				number = nextNumber;
				nextNumber++;
			}
			return nextNumber;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return AssignNumber(saveContext as PdfWriteContext, objectNumber);
		}

		internal override void WriteTo(PdfWriteContext context, long objectNumber)
		{
			if (context.SaveId != writtenContextId)
			{
				writtenContextId = context.SaveId;
				context.ObjectOffsets[number] = context.OutputStream.Position;
				PdfTokenWriter.WriteInteger(context.OutputStream, number);
				PdfTokenWriter.WriteText(context.OutputStream, "0 obj\n");
				// The wrapped value is written as it stands at this moment, so it must hold its
				// final value before this call.
				Value.WriteTo(context, number);
				PdfTokenWriter.WriteText(context.OutputStream, "\nendobj\n");
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			WriteTo(saveContext as PdfWriteContext, objectNumber);
		}
	}
}
