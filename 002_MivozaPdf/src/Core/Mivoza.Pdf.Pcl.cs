/*
 * Collects the page boundary boxes and rotation from a page dictionary, looking each one up
 * through PdfPageUtility.GetInheritedAttribute so values set on an ancestor node also apply. Width
 * and Height then give the displayed page size from the crop box, or the media box when no crop
 * box exists, swapping the two dimensions for quarter-turn rotations.
 */
namespace Mivoza.Pdf.Core
{
	using System;

	using Graphics;

	using Cos;

	using Pcl;

	/// <summary>
	/// Encapsulates information essential for parsing page content streams.
	/// </summary>
	public class PdfPageInfo
	{
		private PdfStandardRectangle mediaBox;
		private PdfStandardRectangle cropBox;
		private PdfStandardRectangle artBox;
		private PdfStandardRectangle trimBox;
		private PdfStandardRectangle bleedBox;
		private int rotation;

		internal PdfPageInfo(PdfCosDictionary page)
		{
			// Each box stays null when the attribute is missing or is not an array; the same local
			// is reused for every lookup.
			PdfCosArray array = (PdfPageUtility.GetInheritedAttribute(page, PdfNames.MediaBox) as PdfCosArray);
			if (array != null)
			{
				mediaBox = new PdfStandardRectangle(array);
			}

			array = (PdfPageUtility.GetInheritedAttribute(page, PdfNames.CropBox) as PdfCosArray);
			if (array != null)
			{
				cropBox = new PdfStandardRectangle(array);
			}

			array = (PdfPageUtility.GetInheritedAttribute(page, PdfNames.ArtBox) as PdfCosArray);
			if (array != null)
			{
				artBox = new PdfStandardRectangle(array);
			}

			array = (PdfPageUtility.GetInheritedAttribute(page, PdfNames.TrimBox) as PdfCosArray);
			if (array != null)
			{
				trimBox = new PdfStandardRectangle(array);
			}

			array = (PdfPageUtility.GetInheritedAttribute(page, PdfNames.BleedBox) as PdfCosArray);
			if (array != null)
			{
				bleedBox = new PdfStandardRectangle(array);
			}

			PdfCosNumber rotate = (PdfPageUtility.GetInheritedAttribute(page, PdfNames.Rotate) as PdfCosNumber);
			if (rotate != null)
			{
				// Stored straight into the field, so the setter's normalization is skipped here; a
				// value of -90 stays -90 and 450 stays 450.
				rotation = (int)rotate.Value;
			}
		}

		/// <summary>
		/// Gets page media box.
		/// </summary>
		public PdfStandardRectangle MediaBox
		{
			get
			{
				return mediaBox;
			}
		}

		/// <summary>
		/// Gets page crop box.
		/// </summary>
		public PdfStandardRectangle CropBox
		{
			get
			{
				return cropBox;
			}
		}

		/// <summary>
		/// Gets page art box.
		/// </summary>
		public PdfStandardRectangle ArtBox
		{
			get
			{
				return artBox;
			}
		}

		/// <summary>
		/// Gets page trim box.
		/// </summary>
		public PdfStandardRectangle TrimBox
		{
			get
			{
				return trimBox;
			}
		}

		/// <summary>
		/// Gets page bleed box.
		/// </summary>
		public PdfStandardRectangle BleedBox
		{
			get
			{
				return bleedBox;
			}
		}

		/// <summary>
		/// Gets width of page.
		/// </summary>
		public double Width
		{
			get
			{
				// Math.Abs folds -90 into 90 and -180 into 180, so either sign picks the same
				// branch; any value other than 0 or 180, including 450, returns the height.
				int rotation = Math.Abs(Rotation);

				// At least one of the crop and media boxes must be present, otherwise reading
				// box.Width or box.Height throws.
				PdfStandardRectangle box = CropBox;
				if (box == null)
				{
					box = MediaBox;
				}

				switch (rotation)
				{
					case 0:
					case 180:
						return box.Width;
				}

				return box.Height;
			}
		}

		/// <summary>
		/// Gets height of page.
		/// </summary>
		public double Height
		{
			get
			{
				int rotation = Math.Abs(Rotation);

				PdfStandardRectangle box = CropBox;
				if (box == null)
				{
					box = MediaBox;
				}

				// Mirrors Width: a rotation of 90 on a 612 by 792 box gives a Height of 612.
				switch (rotation)
				{
					case 0:
					case 180:
						return box.Height;
				}

				return box.Width;
			}
		}

		/// <summary>
		/// Gets page rotation.
		/// </summary>
		public int Rotation
		{
			get
			{
				return rotation;
			}

			internal set
			{
				rotation = value;

				// Brings the value into 0 to 359, so -90 becomes 270 and 450 becomes 90.
				while (rotation < 0)
				{
					rotation += 360;
				}

				while (rotation >= 360)
				{
					rotation -= 360;
				}
			}
		}
	}
}
