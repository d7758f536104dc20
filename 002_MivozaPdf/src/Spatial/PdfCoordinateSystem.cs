using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents the base class for all coordinate systems.
	/// </summary>
	public abstract class PdfCoordinateSystem
	{
		/// <summary>
		/// Stores PDF dictionary associated with current instance.
		/// </summary>
		protected PdfCosDictionary cosCoodinateSystem;

		/// <summary>
		/// Initializes new instance of the PdfCoordinateSystem class.
		/// </summary>
		public PdfCoordinateSystem()
		{
			cosCoodinateSystem = new PdfCosDictionary();
		}
			
		/// <summary>
		/// Gets PDF dictionary associated with current instance.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return cosCoodinateSystem;
			}
		}

		/// <summary>
		/// Gets or sets EPSG code.
		/// </summary>
		public int EPSG
		{
			get
			{
				// Returns 0 when no /EPSG entry is present.
				return cosCoodinateSystem.GetInt("/EPSG", 0);
			}
			set
			{
				cosCoodinateSystem[PdfNames.EPSG] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets Well-Known-Text (WKT) string definition.
		/// </summary>
		public string WellKnownText
		{
			get
			{
				return cosCoodinateSystem.GetString("/WKT", null);
			}
			set
			{
				// Setting null removes the /WKT entry, so reading it back returns null.
				if (value != null)
				{
					cosCoodinateSystem[PdfNames.WKT] = new PdfCosString(value);
				}
				else
				{
					cosCoodinateSystem[PdfNames.WKT] = null;
				}
			}
		}

		/// <summary>
		/// Returns PDF coordinate system for a given PDF dictionary,
		/// or null if coordinate system type is unknown.
		/// </summary>
		/// <param name="coordinateSystemDictionary">PDF dictionary from which coordinate system should be created.</param>
		internal static PdfCoordinateSystem DisconnectWindow(PdfCosDictionary coordinateSystemDictionary)
		{
			// Types other than /GEOGCS and /PROJCS, or a missing /Type, give null.
			PdfCoordinateSystem result = null;

			PdfCosName type = coordinateSystemDictionary[PdfNames.Type] as PdfCosName;

			if (type != null)
			{
				if (type.Value == "/GEOGCS")
				{
					result = new PdfGeographicCoordinateSystem(coordinateSystemDictionary);
				}
				else if (type.Value == "/PROJCS")
				{
					result = new PdfProjectedCoordinateSystem(coordinateSystemDictionary);
				}
			}

			return result;
		}
	}
}
