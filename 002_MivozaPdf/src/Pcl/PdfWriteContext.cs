/*
 * Holds per-save output state, a small record for a parsed command, and a wrapper that runs byte
 * arrays through a CipherService. PdfWriteContext carries the save id, target stream, incremental
 * flag, optional security handler and an object-offset table indexed by object number that callers
 * grow with ResizeObjectOffsets. VectorConverter is used by calling Update any number of times and
 * then GetBuffer once, or Process to handle a whole array in one step.
 */
namespace Mivoza.Pdf.Pcl
{
	using System;
	using System.IO;

	using Core.Cos;
	using Core.Security;

	/// <summary>
	/// Holds the reading state for one stream: the remaining byte count, an optional security
	/// handler, and an array of offsets that grows through ResizeObjectOffsets.
	/// </summary>
	internal class PdfWriteContext
	{
		private int saveId;
		private Stream stream;
		private PdfSecurityHandler securityHandler;
		private long[] objectOffsets;
		private long baseObjectNumber;
		private bool incrementalSave;

		internal PdfWriteContext(int saveId, Stream stream, PdfSecurityHandler securityHandler, bool incrementalSave)
		{
			this.saveId = saveId;
			this.stream = stream;
			this.incrementalSave = incrementalSave;
			this.securityHandler = securityHandler;
		}

		internal int SaveId
		{
			get
			{
				return saveId;
			}
		}

		internal Stream OutputStream
		{
			get
			{
				return stream;
			}
		}

		internal PdfSecurityHandler SecurityHandler
		{
			get
			{
				return securityHandler;
			}

			set
			{
				securityHandler = value;
			}
		}

		internal long[] ObjectOffsets
		{
			get
			{
				return objectOffsets;
			}

			set
			{
				objectOffsets = value;
			}
		}

		internal long BaseObjectNumber
		{
			get
			{
				return baseObjectNumber;
			}

			set
			{
				baseObjectNumber = value;
			}
		}

		internal bool IncrementalSave
		{
			get
			{
				return incrementalSave;
			}
		}

		/// <summary>
		/// Sizes the table to capacity + 1 so index capacity itself is valid, e.g. capacity 5 gives
		/// indices 0 to 5; existing entries are kept, and Array.Resize creates the array when it is
		/// still null.
		/// </summary>
		internal void ResizeObjectOffsets(long capacity)
		{
			Array.Resize(ref objectOffsets, (int)(capacity + 1));
		}
	}

	internal class PclObject
	{
		private long bufferIndex;
		private int operandIndex;
		private char operatorValue;
		private PdfCosObject operandType;

		internal PclObject(long bufferIndex, int operandIndex, char operatorValue)
		{
			this.bufferIndex = bufferIndex;
			this.operandIndex = operandIndex;
			this.operatorValue = operatorValue;
		}

		/// <summary>
		/// Copies all four fields from the given instance.
		/// </summary>
		internal PclObject(PclObject pclObject)
		{
			bufferIndex = pclObject.bufferIndex;
			operandIndex = pclObject.operandIndex;
			operatorValue = pclObject.operatorValue;
			operandType = pclObject.PclCommandValue;
		}

		internal long CommandLength
		{
			get
			{
				return bufferIndex;
			}
		}

		internal int CommandMask
		{
			get
			{
				return operandIndex;
			}
		}

		internal char CommandValue
		{
			get
			{
				return operatorValue;
			}
		}

		internal PdfCosObject PclCommandValue
		{
			get
			{
				return operandType;
			}

			set
			{
				operandType = value;
			}
		}
	}

	internal class VectorConverter
	{
		private CipherService cipher;

		/// <summary>
		/// Key and IV are handed to the cipher in the order iv, key; when encrypting, the IV is
		/// also passed through Update once before any data.
		/// </summary>
		public VectorConverter(bool encrypt, byte[] key, byte[] iv)
		{
			this.cipher = new CipherService();
			this.cipher.Initialize(encrypt, iv, key);
			if (encrypt)
			{
				this.Update(iv, 0, iv.Length);
			}
		}

		internal byte[] Update(byte[] data)
		{
			return this.Update(data, 0, data.Length);
		}

		internal byte[] Update(byte[] data, int offset, int dataLength)
		{
			// When the cipher reports no output for this chunk, result stays null and null is
			// passed as the output buffer, so callers must handle a null return.
			int len = this.cipher.GetUpdateOutputSize(dataLength);
			byte[] result = null;
			if (len > 0)
			{
				result = new byte[len];
			}
			else
			{
				len = 0;
			}
			this.cipher.Process(data, offset, dataLength, result, 0);
			return result;
		}

		internal byte[] GetBuffer()
		{
			// Finish may write fewer bytes than GetOutputSize predicted, so the buffer is trimmed
			// to the count actually written.
			int num = this.cipher.GetOutputSize(0);
			byte[] array = new byte[num];
			int num2 = 0;
			num2 = this.cipher.Finish(array, 0);
			if (num2 != array.Length)
			{
				byte[] array2 = new byte[num2];
				Array.Copy(array, 0, array2, 0, num2);
				return array2;
			}
			return array;
		}

		internal byte[] Process(byte[] data)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				byte[] array = this.Update(data, 0, data.Length);
				if (array != null && array.Length > 0)
				{
					memoryStream.Write(array, 0, array.Length);
				}
				// If finishing throws, the exception is dropped and only the bytes already
				// produced by Update are returned.
				try
				{
					byte[] buffer = this.GetBuffer();
					memoryStream.Write(buffer, 0, buffer.Length);
				}
				catch
				{
				}
				result = memoryStream.ToArray();
			}
			return result;
		}
	}
}
