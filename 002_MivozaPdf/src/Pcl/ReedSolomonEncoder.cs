namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Reed-Solomon check codewords for Data Matrix: the generator polynomial has the roots
	/// a^1 ... a^n in GF(fieldSize) built on the given primitive polynomial (301 for Data Matrix).
	/// </summary>
	internal static class ReedSolomonEncoder
	{
		/// <summary>
		/// Check codewords of all of data. The array has one slot more than ecCount, the highest
		/// coefficient of the division register, which is always 0 and is not part of the symbol.
		/// </summary>
		internal static byte[] GetCheckCodewords(byte[] data, int ecCount, int fieldSize, int primitivePolynomial)
		{
			byte[] ecc = ComputeCheckCodewords(data, data.Length, ecCount, fieldSize, primitivePolynomial);
			byte[] result = new byte[ecCount + 1];
			System.Array.Copy(ecc, result, ecCount);
			return result;
		}

		/// <summary>
		/// The ecCount check codewords of the first dataLength codewords of data, highest degree first.
		/// </summary>
		internal static byte[] ComputeCheckCodewords(byte[] data, int dataLength, int ecCount, int fieldSize, int primitivePolynomial)
		{
			int[] exp = new int[fieldSize];
			int[] log = new int[fieldSize];
			int value = 1;
			for (int i = 0; i < fieldSize - 1; i++)
			{
				exp[i] = value;
				log[value] = i;
				value <<= 1;
				if (value >= fieldSize)
				{
					value ^= primitivePolynomial;
				}
			}

			// generator[k] is the coefficient of x^k; the leading coefficient generator[ecCount] is 1.
			int[] generator = new int[ecCount + 1];
			generator[0] = 1;
			for (int i = 1; i <= ecCount; i++)
			{
				generator[i] = 1;
				for (int k = i - 1; k > 0; k--)
				{
					generator[k] = generator[k - 1] ^ Multiply(generator[k], exp[i % (fieldSize - 1)], exp, log, fieldSize);
				}
				generator[0] = Multiply(generator[0], exp[i % (fieldSize - 1)], exp, log, fieldSize);
			}

			int[] register = new int[ecCount];
			for (int i = 0; i < dataLength; i++)
			{
				int factor = data[i] ^ register[0];
				for (int k = 0; k < ecCount - 1; k++)
				{
					register[k] = register[k + 1] ^ Multiply(factor, generator[ecCount - 1 - k], exp, log, fieldSize);
				}
				register[ecCount - 1] = Multiply(factor, generator[0], exp, log, fieldSize);
			}

			byte[] result = new byte[ecCount];
			for (int k = 0; k < ecCount; k++)
			{
				result[k] = (byte)register[k];
			}
			return result;
		}

		private static int Multiply(int a, int b, int[] exp, int[] log, int fieldSize)
		{
			if (a == 0 || b == 0)
			{
				return 0;
			}
			return exp[(log[a] + log[b]) % (fieldSize - 1)];
		}
	}
}
