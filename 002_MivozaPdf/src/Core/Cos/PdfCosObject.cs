/*
 * Base for COS values: subclasses set objectType in their constructors, and the defaults write
 * nothing, clone by returning the same instance and match nothing.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	public abstract class PdfCosObject
	{
		internal PdfCosObjectType objectType;

		public PdfCosObject()
		{
		}

		public PdfCosObjectType Type
		{
			get
			{
				return objectType;
			}
		}

		internal virtual void WriteTo(PdfWriteContext context, long objectNumber)
		{
		}

		internal virtual void ClearContents()
		{
		}

		internal virtual PdfCosObject Clone()
		{
			return this;
		}

		protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return false;
		}
	}
}
