namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents a class that handles two-dimensional (matrix) byte array.
	/// </summary>
	internal sealed class ByteMatrix
	{
		/// <summary>
		/// Stored row by row as bytes[y][x], while the accessors take x first.
		/// </summary>
		private sbyte[][] bytes;
		private int width;
		private int height;

		/// <summary>
		/// Represents a class that handles two-dimensional (matrix) byte array.
		/// </summary>
		internal ByteMatrix(int width, int height)
		{
			this.bytes = new sbyte[height][];
			for (int i = 0; i < height; i++)
			{
				this.bytes[i] = new sbyte[width];
			}
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Gets the number of rows in this matrix.
		/// </summary>
		internal int GetHeight()
		{
			return this.height;
		}

		/// <summary>
		/// Gets the number of columns in this matrix.
		/// </summary>
		internal int GetWidth()
		{
			return this.width;
		}

		/// <summary>
		/// Gets the value at the specified location.
		/// </summary>
		internal sbyte Get(int x, int y)
		{
			return this.bytes[y][x];
		}

		/// <summary>
		/// Gets the bytes backing the matrix.
		/// </summary>
		internal sbyte[][] GetArray()
		{
			return this.bytes;
		}

		/// <summary>
		/// Sets the value at the specified location.
		/// </summary>
		internal void SetSByte(int x, int y, sbyte value)
		{
			this.bytes[y][x] = value;
		}

		/// <summary>
		/// Sets the value at the specified location.
		/// </summary>
		internal void Set(int x, int y, int value)
		{
			// In an unchecked context values above 127 wrap, so 200 is stored as -56.
			this.bytes[y][x] = (sbyte) value;
		}

		/// <summary>
		/// Sets all cells to the specified value.
		/// </summary>
		internal void Clear(sbyte value)
		{
			for (int row = 0; row < this.height; row++)
			{
				for (int column = 0; column < this.width; column++)
				{
					this.bytes[row][column] = value;
				}
			}
		}

		/// <summary>
		/// Converts the byte to string representation.
		/// </summary>
		public string ToMatrixString()
		{
			int totalBytes = 2 * (this.width) * (this.height) + 2;
			var result = new System.Text.StringBuilder(totalBytes);

			for (int row = 0; row < this.height; row++)
			{
				for (int column = 0; column < this.width; column++)
				{
					// Only 0 and 1 print as digits; any other value, such as -1, prints as blank.
					switch (this.bytes[row][column])
					{
						case 0:
							result.Append(" 0");
							break;
						case 1:
							result.Append(" 1");
							break;
						default:
							result.Append("  ");
							break;
					}
				}
				result.Append('\n');
			}

			return result.ToString();
		}
	}
}
