/*
 * Pairs a destination name, held as a PDF string or name object, with a dictionary whose D entry
 * holds the target. Names supplied by callers must be non-blank, and the parameterless constructor
 * makes up a unique one. The parsing constructor leaves the name unset, because the collection
 * assigns it after construction.
 */
namespace Mivoza.Pdf.Destinations
{
	using System;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Represents PDF named destination.
	/// <para>Named destination has destination associated with it.</para>
	/// </summary>
	public class PdfNamedDestination : PdfDestination
	{
		private PdfCosDictionary cosDictionary;
		private PdfCosObject cosName;
		private PdfDestination destination;

		/// <summary>
		/// Initializes PdfNamedDestination class.
		/// </summary>
		public PdfNamedDestination()
		{
			// The explicit array set by the base constructor is dropped; this destination's target
			// lives under D instead.
			base.CosArray = null;
			// The "N" format gives 32 hex digits without hyphens.
			cosName = new PdfCosString(Guid.NewGuid().ToString("N"));
			cosDictionary = new PdfCosDictionaryContainer();
			base.type = PdfDestinationType.NamedDestination;
		}

		/// <summary>
		/// Initializes PdfNamedDestination class.
		/// </summary>
		/// <param name="name">Destination name.</param>
		public PdfNamedDestination(string name)
		{
			if (name == null || name.Trim() == "")
			{
				throw new ArgumentNullException("name");
			}

			base.CosArray = null;
			cosName = new PdfCosString(name);
			cosDictionary = new PdfCosDictionaryContainer();
			base.type = PdfDestinationType.NamedDestination;
		}

		internal PdfNamedDestination(PdfCosDictionary cosObject)
		{
			base.CosArray = null;
			cosDictionary = cosObject;
			// A D array starting with a number becomes a page-number destination; any other first
			// element is taken as a direct page reference.
			PdfCosArray destinationArray = cosObject[PdfNames.D] as PdfCosArray;
			if (destinationArray != null)
			{
				if (destinationArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(destinationArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(destinationArray);
				}
			}

			base.type = PdfDestinationType.NamedDestination;
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.cosDictionary;
			}
		}

		internal PdfCosObject CosName
		{
			get
			{
				return this.cosName;
			}

			set
			{
				this.cosName = value;
			}
		}

		/// <summary>
		/// Name. Set or get value.
		/// </summary>
		public string Name
		{
			get
			{
				string name = "";
				// Name objects of any other type yield an empty string.
				switch (this.cosName.Type)
				{
					case PdfCosObjectType.String:
						name = (this.cosName as PdfCosString).Value;
						break;
					case PdfCosObjectType.Name:
						name = (this.cosName as PdfCosName).Value;
						break;
				}

				return name;
			}

			set
			{
				if (String.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Name");
				}

				// The object is changed in place rather than replaced, so the same object already
				// stored in the collection's pair array shows the new name.
				switch (this.cosName.Type)
				{
					case PdfCosObjectType.String:
						(this.cosName as PdfCosString).Value = value;
						break;
					case PdfCosObjectType.Name:
						(this.cosName as PdfCosName).Value = value;
						break;
				}
			}
		}

		/// <summary>
		/// Destination. Set or get value.
		/// </summary>
		public PdfDestination Destination
		{
			get
			{
				return this.destination;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Destination");
				}

				this.destination = value;
				// The target's array is stored under D, so the dictionary that is written out
				// matches Destination.
				this.cosDictionary[PdfNames.D] = this.destination.CosArray;
			}
		}
	}
}
