using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a geographic coordinate system.
    /// </summary>
    public class PdfGeographicCoordinateSystem : PdfCoordinateSystem
    {
        /// <summary>
        /// Creates a new instance of PdfGeographicCoordinateSystem.
        /// </summary>
        public PdfGeographicCoordinateSystem()
        {
            // The base constructor is expected to have created the dictionary; this only tags it
            // as a geographic coordinate system.
            cosCoodinateSystem[PdfNames.Type] = PdfNames.GEOGCS;
        }

        /// <summary>
        /// Internal constructor for the PdfGeographicCoordinateSystem.
        /// </summary>
        /// <param name="cosDictionary">
        /// <see cref="PdfCosDictionary"/></param>
        internal PdfGeographicCoordinateSystem(PdfCosDictionary cosDictionary)
        {
            // Wraps the existing dictionary as is, so no Type entry is written and edits go
            // straight into the loaded document.
            this.cosCoodinateSystem = cosDictionary;
        }
    }
}
