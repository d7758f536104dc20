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
		/// The two buffers are kept as given. GetFirst returns first and GetSecond
		/// returns second.
		/// </summary>
		internal ByteBufferPair(ByteBuffer first, ByteBuffer second)
		{
			this.first = first;
			this.second = second;
		}

		internal ByteBuffer GetFirst()
		{
			return this.first;
		}

		internal ByteBuffer GetSecond()
		{
			return this.second;
		}
	}
}
