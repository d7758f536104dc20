using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a projected coordinate system.
    /// </summary>
    public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
    {
        /// <summary>
        /// Creates a new instance of PdfProjectedCoordinateSystem.
        /// </summary>
        public PdfProjectedCoordinateSystem()
        {
            // The base constructor is expected to supply the dictionary; this only tags it as a
            // projected system.
            cosCoodinateSystem[PdfNames.Type] = PdfNames.PROJCS;
        }

        internal PdfProjectedCoordinateSystem(PdfCosDictionary cosDictionary)
        {
            // Wraps the loaded dictionary without changing its Type.
            cosCoodinateSystem = cosDictionary;
        }
    }
}
