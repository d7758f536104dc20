using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging
{
	/// <summary>
	/// Provides an API to encode an image.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ImageEncoder
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ImageEncoder"/>.
		/// </summary>
		/// <param name="width">The width in pixels of the image.</param>
		/// <param name="height">The height in pixels of the image.</param>
		/// <param name="input">The input stream.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public ImageEncoder(int width, int height, PdfStream input)
		{
			// Values are stored unchecked, and bitsPerComponent stays 0 until it is set.
			this.width = width;
			this.height = height;
			this.input = input;
		}

		/// <summary>
		/// Gets, sets the width in pixels of the image.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int Width
		{
			get
			{
				return width;
			}

			set
			{
				width = value;
			}
		}

		/// <summary>
		/// Gets, sets the height in pixels of the image.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int Height
		{
			get
			{
				return height;
			}

			set
			{
				height = value;
			}
		}

		/// <summary>
		/// Gets, sets the bits per component.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int BitsPerComponent
		{
			get
			{
				return bitsPerComponent;
			}

			set
			{
				bitsPerComponent = value;
			}
		}

		/// <summary>
		/// Gets, sets the input stream.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfStream Input
		{
			get
			{
				return input;
			}

			set
			{
				input = value;
			}
		}

		/// <summary>
		/// When overridden in a class encodes the image.
		/// </summary>
		/// <param name="outputStream">The output stream.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void Encode(System.IO.Stream outputStream)
		{
		}

		/// <summary>
		/// The width in pixels of the image.
		/// </summary>
		protected int width;

		/// <summary>
		/// The height in pixels of the image.
		/// </summary>
		protected int height;

		/// <summary>
		/// The bits per component of the image.
		/// </summary>
		protected int bitsPerComponent;

		/// <summary>
		/// The input stream.
		/// </summary>
		protected PdfStream input;
	}
}
