/*
 * Base for the library's streams, adding Peek, WriteTo and Clone with these defaults: -1, no
 * output, and NotSupportedException.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Core
{
	public abstract class PdfStream : Stream
	{
		public PdfStream() :
			base()
		{
		}

		public virtual int Peek()
		{
			return -1;
		}

		public virtual void WriteTo(Stream stream)
		{
		}

		public virtual PdfStream Clone()
		{
			throw new NotSupportedException();
		}

	}
}
