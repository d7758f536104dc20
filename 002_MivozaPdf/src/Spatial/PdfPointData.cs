/*
 * Wraps a point data dictionary; a new instance is marked with Type /PtData and Subtype /Cloud.
 * PointTypes maps the Names array between name objects and PdfPointDataType values. ExtendedPoints
 * maps the XPTS array of number arrays to jagged double arrays. Both getters rebuild their result
 * from the dictionary on each call, and both setters replace the whole entry.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    public class PdfPointData
    {
        private PdfCosDictionary cosPointData = null;

        /// <summary>
        /// Creates a new instance of the PointData.
        /// </summary>
        public PdfPointData()
        {
            cosPointData = new PdfCosDictionaryContainer();
            cosPointData[PdfNames.Type] = PdfNames.PtData;
            cosPointData[PdfNames.Subtype] = PdfNames.Cloud;
        }

        internal PdfPointData(PdfCosDictionary cospointData)
        {
            this.cosPointData = cospointData;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosPointData;
            }
        }

        /// <summary>
        /// The getter returns null when Names is missing or is not an array. An element other than
        /// /LAT, /LON or /ALT leaves its slot at the enum's default value, so the result has as
        /// many items as the stored array.
        /// </summary>
        public PdfPointDataType[] PointTypes
        {
            get
            {
                PdfPointDataType[] pointTypes = null;
                PdfCosArray cosPointTypes = cosPointData[PdfNames.Names] as PdfCosArray;
                if (cosPointTypes != null)
                {
                    pointTypes = new PdfPointDataType[cosPointTypes.Length];
                    for (int iPointTypes = 0; iPointTypes < pointTypes.Length; iPointTypes++)
                    {
                        string element = cosPointTypes.GetElementAsString(iPointTypes);
                        if (element == "/LAT")
                        {
                            pointTypes[iPointTypes] = PdfPointDataType.Latitude;
                        }
                        else if (element == "/LON")
                        {
                            pointTypes[iPointTypes] = PdfPointDataType.Longitude;
                        }
                        else if (element == "/ALT")
                        {
                            pointTypes[iPointTypes] = PdfPointDataType.Altitude;
                        }
                    }
                }
                return pointTypes;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("PointTypes");
                }

                PdfCosArray pointTypes = new PdfCosArray();

                // Values that match none of the three branches are skipped, so the written array
                // can be shorter than the input.
                for (int pointType = 0; pointType < value.Length; pointType++)
                {
                    if (value[pointType] == PdfPointDataType.Latitude)
                    {
                        pointTypes.Add(PdfNames.LAT);
                    }
                    else if (value[pointType] == PdfPointDataType.Longitude)
                    {
                        pointTypes.Add(PdfNames.LON);
                    }
                    else if (value[pointType] == PdfPointDataType.Altitude)
                    {
                        pointTypes.Add(PdfNames.ALT);
                    }
                }

                cosPointData[PdfNames.Names] = pointTypes;
            }
        }

        /// <summary>
        /// The getter returns null when XPTS is missing or is not an array. An element that is not
        /// an array becomes a null row, so row indices match the stored array's indices.
        /// </summary>
        public double[][] ExtendedPoints
        {
            get
            {
                double[][] extendedPoints = null;
                PdfCosArray cosExtendedPoints = cosPointData[PdfNames.XPTS] as PdfCosArray;
                if (cosExtendedPoints != null)
                {
                    extendedPoints = new double[cosExtendedPoints.Length][];
                    for (int iExtendedPoints = 0; iExtendedPoints < cosExtendedPoints.Length; iExtendedPoints++)
                    {
                        PdfCosArray cosExtendedPoint = cosExtendedPoints[iExtendedPoints] as PdfCosArray;
                        if (cosExtendedPoint != null)
                        {
                            extendedPoints[iExtendedPoints] = cosExtendedPoint.ToDoubleArray();
                        }
                    }
                }
                return extendedPoints;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ExtendedPoints");
                }

                PdfCosArray extendedPoints = new PdfCosArray();
                // Any earlier XPTS value is replaced as soon as the null check passes, even when
                // the input array is empty.
                cosPointData[PdfNames.XPTS] = extendedPoints;

                for (int iExtendedPoints = 0; iExtendedPoints < value.Length; iExtendedPoints++)
                {
                    var extendedPoint = value[iExtendedPoints];
                    // Null rows are dropped rather than stored, so the input {{1,2}, null, {3,4}}
                    // is stored as two rows and read back as two.
                    if (extendedPoint != null)
                    {
                        extendedPoints.Add(new PdfCosArray(extendedPoint));
                    }
                }
            }
        }
    }
}
