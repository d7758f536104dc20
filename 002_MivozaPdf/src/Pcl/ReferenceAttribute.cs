namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Encapsulates two byte buffers.
	/// </summary>
	internal sealed class ReferenceAttribute
	{
		private ReferenceDesigner first;
		private ReferenceDesigner second;

		/// <summary>
		/// The two buffers are kept as given. RebuildBookmark returns first and InsertMethod
		/// returns second.
		/// </summary>
		internal ReferenceAttribute(ReferenceDesigner first, ReferenceDesigner second)
		{
			this.first = first;
			this.second = second;
		}

		internal ReferenceDesigner RebuildBookmark()
		{
			return this.first;
		}

		internal ReferenceDesigner InsertMethod()
		{
			return this.second;
		}
	}
}
