namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// An encoded QR code symbol: a square of modules where 0 is a dark module and 1 a light one.
	/// </summary>
	internal sealed class Qr
	{
		private ByteMatrix matrix;

		internal Qr(ByteMatrix matrix)
		{
			this.matrix = matrix;
		}

		/// <summary>
		/// Modules along one side of the symbol: 17 + 4 × version.
		/// </summary>
		internal int GetModuleCount()
		{
			return matrix.GetWidth();
		}

		/// <summary>
		/// The symbol's height in modules; the symbol is square, so this equals GetModuleCount.
		/// </summary>
		internal int GetSizeInModules()
		{
			return matrix.GetHeight();
		}

		/// <summary>
		/// Rows of modules, top row first: 0 is dark, 1 is light.
		/// </summary>
		internal sbyte[][] GetMatrix()
		{
			return matrix.GetArray();
		}
	}
}
