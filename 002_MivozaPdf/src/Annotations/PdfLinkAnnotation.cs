using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A link annotation: a rectangle on the page that jumps to a destination (/Dest) or runs an
	/// action (/A) when clicked.
	/// </summary>
	public class PdfLinkAnnotation : PdfAnnotation
	{
		private PdfDestination destination;
		private PdfAction action;

		public PdfLinkAnnotation()
		{
			this.ProcessActivity[PdfNames.Subtype] = new PdfCosName("/Link");
			this.annotationType = PdfAnnotationType.Link;
		}

		internal PdfLinkAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			this.annotationType = PdfAnnotationType.Link;

			PdfCosArray destinationArray = dictionary[PdfNames.Dest] as PdfCosArray;
			if (destinationArray != null && destinationArray.Length > 0)
			{
				// A number first means a page index, anything else (a page reference) a direct
				// destination, as for /D of a GoTo action.
				if (destinationArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(destinationArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(destinationArray);
				}
			}
			else
			{
				PdfCosString destinationName = dictionary[PdfNames.Dest] as PdfCosString;
				if (destinationName != null)
				{
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).CosName = destinationName;
				}
			}

			PdfCosDictionary actionDictionary = dictionary[PdfNames.A] as PdfCosDictionary;
			if (actionDictionary != null)
			{
				action = PdfAction.CreateAction(actionDictionary);
			}
		}

		/// <summary>
		/// Gets or sets the destination the link jumps to. A link has either a destination or an
		/// action; setting one removes the other.
		/// </summary>
		public PdfDestination Destination
		{
			get { return destination; }
			set
			{
				destination = value;
				if (destination != null)
				{
					PdfNamedDestination namedDestination = destination as PdfNamedDestination;
					this.ProcessActivity[PdfNames.Dest] = namedDestination != null ? (PdfCosObject)namedDestination.CosName : destination.CosArray;
					action = null;
					this.ProcessActivity[PdfNames.A] = null;
				}
				else
				{
					this.ProcessActivity[PdfNames.Dest] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the action run when the link is clicked.
		/// </summary>
		public PdfAction Action
		{
			get { return action; }
			set
			{
				action = value;
				if (action != null)
				{
					this.ProcessActivity[PdfNames.A] = action.CosAction;
					destination = null;
					this.ProcessActivity[PdfNames.Dest] = null;
				}
				else
				{
					this.ProcessActivity[PdfNames.A] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border width (/BS /W); 1 when not set, 0 draws no border.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				double borderWidth = 1;
				PdfCosDictionary bs = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					borderWidth = bs.GetNumber("/W", 1);
				}
				else
				{
					// The older /Border array holds [hRadius vRadius width].
					PdfCosArray border = this.ProcessActivity["/Border"] as PdfCosArray;
					if (border != null && border.Length >= 3)
					{
						borderWidth = border.GetElementAsNumber(2);
					}
				}
				return borderWidth;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				PdfCosDictionary bs = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
				if (bs == null)
				{
					bs = new PdfCosDictionary();
					bs[PdfNames.S] = PdfNames.S;
					this.ProcessActivity[PdfNames.BS] = bs;
				}
				bs[PdfNames.W] = new PdfCosNumber(value);
				this.ProcessActivity["/Border"] = new PdfCosArray(new double[] { 0, 0, value });
			}
		}

		/// <summary>
		/// Gets or sets the border colour (/C); null means no border is drawn.
		/// </summary>
		public PdfRgbColor BorderColor
		{
			get
			{
				PdfRgbColor value = null;
				PdfCosArray c = this.ProcessActivity[PdfNames.C] as PdfCosArray;
				if (c != null && c.Length == 3)
				{
					value = new PdfRgbColor((byte)(255 * c.GetElementAsNumber(0) + 0.5), (byte)(255 * c.GetElementAsNumber(1) + 0.5), (byte)(255 * c.GetElementAsNumber(2) + 0.5));
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					this.ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { value.R / 255.0, value.G / 255.0, value.B / 255.0 });
				}
				else
				{
					this.ProcessActivity[PdfNames.C] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets how the link is shown while pressed (/H); Invert when not set.
		/// </summary>
		public PdfLinkAnnotationHighlightStyle HighlightStyle
		{
			get
			{
				switch (this.ProcessActivity.GetString("/H", "/I"))
				{
					case "/N":
						return PdfLinkAnnotationHighlightStyle.None;
					case "/O":
						return PdfLinkAnnotationHighlightStyle.Outline;
					case "/P":
						return PdfLinkAnnotationHighlightStyle.Push;
					default:
						return PdfLinkAnnotationHighlightStyle.Invert;
				}
			}
			set
			{
				switch (value)
				{
					case PdfLinkAnnotationHighlightStyle.None:
						this.ProcessActivity[PdfNames.H] = PdfNames.N;
						break;
					case PdfLinkAnnotationHighlightStyle.Outline:
						this.ProcessActivity[PdfNames.H] = PdfNames.O;
						break;
					case PdfLinkAnnotationHighlightStyle.Push:
						this.ProcessActivity[PdfNames.H] = PdfNames.P;
						break;
					default:
						this.ProcessActivity[PdfNames.H] = PdfNames.I;
						break;
				}
			}
		}
	}
}
