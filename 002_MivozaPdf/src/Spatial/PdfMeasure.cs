/*
 * Base for measure wrappers. It owns the COS dictionary that derived classes read and write,
 * stamps new instances with Type /Measure, and picks the derived class for a loaded dictionary.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    public abstract class PdfMeasure
    {
        /// <summary>
        /// Cos representation of the measure instance.
        /// </summary>
        protected PdfCosDictionary cosMeasure;

        /// <summary>
        /// Creates a new instance of the Measure.
        /// </summary>
        public PdfMeasure()
        {
            cosMeasure = new PdfCosDictionaryContainer();
            cosMeasure[PdfNames.Type] = PdfNames.Measure;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosMeasure;
            }

            set
            {
                cosMeasure = value;
            }
        }

        /// <summary>
        /// Returns a PdfGeospatialMeasure when the Subtype is the name /GEO, and null for any other
        /// or missing subtype.
        /// </summary>
        internal static PdfMeasure ShowFunction(PdfCosDictionary measureLevelsCosDictionary)
        {
            PdfMeasure measure = null;
            PdfCosName subType = measureLevelsCosDictionary[PdfNames.Subtype] as PdfCosName;
            if (subType != null && subType.Value == "/GEO")
            {
                measure = new PdfGeospatialMeasure(measureLevelsCosDictionary);
            }
            return measure;
        }
    }
}
