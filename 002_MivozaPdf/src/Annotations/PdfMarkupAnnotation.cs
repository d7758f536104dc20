/*
 * The base for markup annotations, which maps opacity to /CA, author to /T, subject to /Subj and
 * replies to /IRT and /RT on the annotation dictionary. The protected constructor stamps a
 * creation date and a default subject on new annotations, while loaded annotations keep their
 * stored values. Opacity changes call BuildAppearance so derived types can redraw.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	public class PdfMarkupAnnotation : PdfAnnotation
	{
		private PdfAnnotation inReplyTo;

		protected PdfMarkupAnnotation()
		{
			// constructor should be used by all derived classes

			this.ProcessActivity[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatPdfDate(System.DateTime.Now));
			// GetType returns the runtime type, so a new circle annotation gets the subject
			// "PdfCircleAnnotation".
			this.Subject = this.GetType().Name;
		}

		internal PdfMarkupAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			// constructor should be used for loading existing annotations from PDF file
		}

		#region properties
		public virtual double Opacity
		{
			get
			{
				// A missing /CA reads as fully opaque (1). Stored values outside 0..1 are clamped
				// when read.
				double value = this.ProcessActivity.GetNumber("/CA", 1);
				if (value > 1)
				{
					value = 1;
				}
				if (value < 0)
				{
					value = 0;
				}
				return value;
			}

			set
			{

				if (this.Opacity != value)
				{
					// Values are clamped before being stored. For example, 1.5 is written as 1 and
					// -0.2 as 0, and only /CA is written, while the appearance carries both
					// alphas.
					if (value > 1)
					{
						value = 1;
					}
					if (value < 0)
					{
						value = 0;
					}
					this.ProcessActivity[PdfNames.CA] = new PdfCosNumber(value);
					this.BuildAppearance();
				}
			}
		}

		public string Author
		{
			get
			{
				// A missing /T reads as an empty string. The setter writes only when the value
				// differs.
				return this.ProcessActivity.GetString("/T", "");
			}
			set
			{
				if (value != this.Author)
				{
					this.ProcessActivity[PdfNames.T] = new PdfCosString(value);
				}
			}
		}

		public string Subject
		{
			get
			{
				return this.ProcessActivity.GetString("/Subj", "");
			}
			set
			{
				if (value != this.Subject)
				{
					this.ProcessActivity[PdfNames.Subj] = new PdfCosString(value);
				}
			}
		}

		public PdfAnnotation InReplyTo
		{
			get
			{
				return this.inReplyTo;
			}
			set
			{
				// Assigning null always clears /IRT and /RT. Assigning an annotation links /IRT to
				// its dictionary and hides this one. It also sets the reply type to /R if none was
				// set and borrows the target's /Rect if this annotation has none.
				if (value != this.InReplyTo || value == null)
				{
					this.inReplyTo = value;
					if (this.inReplyTo == null)
					{
						this.ProcessActivity[PdfNames.IRT] = null;
						this.ProcessActivity[PdfNames.RT] = null;
					}
					else
					{
						this.ProcessActivity[PdfNames.IRT] = value.ProcessActivity;
						this.Hidden = true;
						if (this.ProcessActivity[PdfNames.RT] == null)
						{
							this.ProcessActivity[PdfNames.RT] = PdfNames.R;
						}
						if (this.ProcessActivity[PdfNames.Rect] == null)
						{
							this.ProcessActivity[PdfNames.Rect] = this.inReplyTo.ProcessActivity[PdfNames.Rect];
						}
					}
				}
			}
		}
		#endregion
	}
}
