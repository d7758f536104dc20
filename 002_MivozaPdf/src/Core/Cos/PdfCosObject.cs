using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Base of every object in the file model; subclasses set the type field and override writing,
	/// clearing and matching.
	/// </summary>
	public abstract class PdfCosObject
	{
		internal PdfCosObjectType syncObjectAvailable;

		public PdfCosObject()
		{
		}

		public PdfCosObjectType Type
		{
			get
			{
				return syncObjectAvailable;
			}
		}

		/// <summary>
		/// Default writes nothing, so a subclass that does not override this leaves no bytes in the
		/// output.
		/// </summary>
		internal virtual void UncheckConfig(PdfWriteContext syncObjectAvailable, long outputLength)
		{
		}

		internal virtual void SearchNode()
		{
		}

		internal virtual PdfCosObject ProcessComponent()
		{
			return this;
		}

		/// <summary>
		/// Default never matches, so only subclasses that override this can compare equal by
		/// content.
		/// </summary>
		protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return false;
		}
	}
}
