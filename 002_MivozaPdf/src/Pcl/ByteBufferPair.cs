namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Encapsulates two byte buffers.
	/// </summary>
	internal sealed class ByteBufferPair
	{
		private ByteBuffer first;
		private ByteBuffer second;

		/// <summary>
		/// The two buffers are kept as given. RebuildBookmark returns first and InsertMethod
		/// returns second.
		/// </summary>
		internal ByteBufferPair(ByteBuffer first, ByteBuffer second)
		{
			this.first = first;
			this.second = second;
		}

		internal ByteBuffer RebuildBookmark()
		{
			return this.first;
		}

		internal ByteBuffer InsertMethod()
		{
			return this.second;
		}
	}
}
