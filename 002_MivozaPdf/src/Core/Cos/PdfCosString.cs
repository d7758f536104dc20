using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents PDF COS String type.
	/// </summary>
	public class PdfCosString : PdfCosObject
	{
		private string _value;
		private byte[] _binaryValue;

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCosString"/> class.
		/// </summary>
		public PdfCosString()
		{
			objectType = PdfCosObjectType.String;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCosString"/> class.
		/// </summary>
		/// <param name="value">String value.</param>
		public PdfCosString(string value)
			: this()
		{
			_value = value;
		}

		internal PdfCosString(byte[] value)
			: this()
		{
			_binaryValue = value;
		}

		/// <summary>
		/// Gets or sets string value.
		/// </summary>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				// Clearing the bytes keeps the new text from being shadowed, since writing prefers
				// _binaryValue.
				_binaryValue = null;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] BinaryValue
		{
			get
			{
				return _binaryValue;
			}
			internal set { _binaryValue = value; }
		}

		/// <summary>
		/// Gets string.
		/// </summary>
		/// <returns>String.</returns>
		public override string ToString()
		{
			return _value;
		}

		internal override void WriteTo(Mivoza.Pdf.Pcl.PdfWriteContext context, long objectNumber)
		{
			// The text is converted first, but binary content, when present, replaces it below.
			byte[] bytes = Pcl.PdfValueConverter.EncodeTextString(_value);

			if (_binaryValue != null)
			{
				bytes = _binaryValue;
			}

			if (bytes != null)
			{
				// The bytes are transformed before escaping, so escaping applies to the
				// transformed bytes; objectNumber is narrowed to int here.
				bytes = context.SecurityHandler.Encrypt(bytes, (int)objectNumber, 0);
			}

			// A null result still writes "()", an empty string.
			this.WriteLiteralString(context.OutputStream, bytes);
		}

		/// <summary>
		/// Writes the string bytes in PDF literal string form to the specified stream.
		/// </summary>
		/// <param name="stream">Stream to write object to.</param>
		/// <param name="bytes">String bytes to write.</param>
		internal void WriteLiteralString(Stream stream, byte[] bytes)
		{
			stream.WriteByte(0x28); // left parenthesis

			if (bytes != null)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					// Line breaks and other control bytes are escaped so the written string stays
					// on one line and reads back unchanged.
					if (bytes[i] == (byte)10)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)110); // n
					}
					else if (bytes[i] == (byte)13)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)114); // r
					}
					else if (bytes[i] == (byte)9)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)116); // t
					}
					else if (bytes[i] == 8)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)98); // b
					}
					else if (bytes[i] == (byte)12)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)102); // f
					}
					else if (bytes[i] == (byte)92)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)92); // \
					}
					else if (bytes[i] == (byte)40)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)40); // (
					}
					else if (bytes[i] == (byte)41)
					{
						stream.WriteByte(0x5c); // \
						stream.WriteByte((byte)41); // )
					}
					else
					{
						stream.WriteByte(bytes[i]);
					}
				}
			}

			stream.WriteByte(0x29); // right parenthesis
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosString stringObj = objectToMatch as PdfCosString;

			if (stringObj == null)
			{
				return false;
			}

			// Compares only the text, so strings holding just binary content have null values and
			// match each other regardless of their bytes.
			var result = (stringObj.Value == this.Value);

			return result;
		}

		internal override PdfCosObject Clone()
		{
			// The text and the binary content are both carried to the copy.
			return new PdfCosString(_value) { BinaryValue = _binaryValue == null ? null : (byte[])_binaryValue.Clone() };
		}
	}
}
