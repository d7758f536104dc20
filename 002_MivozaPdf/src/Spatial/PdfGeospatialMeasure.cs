/*
 * Wraps a geospatial measure dictionary and reads or writes its entries whenever a property is
 * used. Point arrays, the preferred-units array and the coordinate system entries are converted
 * each time between COS objects and PdfPoint, enum or PdfCoordinateSystem values. The dictionary
 * inherited from PdfMeasure is the only store, except for the two coordinate system wrappers,
 * which are also cached in fields. The three unit properties share one array: slot 0 holds
 * distance, slot 1 area and slot 2 angle. Each unit setter creates or pads that array before
 * writing its own slot.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    public class PdfGeospatialMeasure : PdfMeasure
    {
        /// <summary>
        /// Cached wrapper for the GCS entry. It is filled on load when that entry is a dictionary,
        /// and the CoordinateSystem setter keeps it in step with the dictionary, so the getter
        /// returns the same instance each time.
        /// </summary>
        private PdfCoordinateSystem coordinateSystem = null;
        /// <summary>
        /// Cached wrapper for the DCS entry, kept in step with the dictionary by the
        /// DisplayCoordinateSystem setter.
        /// </summary>
        private PdfCoordinateSystem displayCoordinateSystem = null;

        /// <summary>
        /// Creates a new instance of the GeospatialMeasure.
        /// </summary>
        public PdfGeospatialMeasure()
        {
            // The base constructor has already created the dictionary with Type /Measure, so only
            // the Subtype is added here. PdfMeasure.ShowFunction checks this Subtype value when it
            // picks this class for a loaded dictionary.
            cosMeasure[PdfNames.Subtype] = PdfNames.GEO;
        }

        /// <summary>
        /// Builds the wrapper around an existing dictionary and wraps any GCS and DCS dictionaries
        /// found in it. An entry that is missing or is not a dictionary leaves the matching field
        /// null.
        /// </summary>
        internal PdfGeospatialMeasure(PdfCosDictionary measureCosDictionary)
        {
            // Replaces the fresh dictionary made by the base constructor, so its Type entry is not
            // carried over and the loaded dictionary is used as it stands.
            cosMeasure = measureCosDictionary;

            // The "as" cast yields null both for a missing key and for a value of another COS
            // type, so either case skips creating the wrapper.
            PdfCosDictionary cosCoordinateSystem = measureCosDictionary[PdfNames.GCS] as PdfCosDictionary;
            if (cosCoordinateSystem != null)
            {
                coordinateSystem = PdfCoordinateSystem.DisconnectWindow(cosCoordinateSystem);
            }

            // The same variable is reused for the display coordinate system, which is read from
            // the DCS key.
            cosCoordinateSystem = measureCosDictionary[PdfNames.DCS] as PdfCosDictionary;
            if (cosCoordinateSystem != null)
            {
                displayCoordinateSystem = PdfCoordinateSystem.DisconnectWindow(cosCoordinateSystem);
            }
        }

        /// <summary>
        /// Reads and writes the Bounds entry as a flat number array of X,Y pairs. The getter
        /// returns null when the entry is absent or is not an array. An odd count drops the last
        /// number, so five numbers give two points.
        /// </summary>
        public PdfPoint[] Bounds
        {
            get
            {
                PdfPoint[] bounds = null;
                PdfCosArray cosBounds = cosMeasure[PdfNames.Bounds] as PdfCosArray;
                if (cosBounds != null)
                {
                    double[] boundsDouble = cosBounds.ToDoubleArray();
                    bounds = new PdfPoint[boundsDouble.Length / 2];
                    for (int iBounds = 0; iBounds < bounds.Length; iBounds++)
                    {
                        // Element 2i is X and element 2i+1 is Y, so for index 1 this reads numbers
                        // 2 and 3.
                        bounds[iBounds] = new PdfPoint(boundsDouble[2 * iBounds], boundsDouble[2 * iBounds + 1]);
                    }
                }
                return bounds;
            }

            set
            {
                // A null array writes null to the Bounds key instead of throwing, unlike the
                // GeographicPoints setter.
                if (value != null)
                {
                    double[] bounds = new double[2 * value.Length];
                    for (int iBounds = 0; iBounds < value.Length; iBounds++)
                    {
                        // Null points are not skipped; they leave their two slots at 0.0, so the
                        // stored array length stays twice the input length.
                        if (value[iBounds] != null)
                        {
                            bounds[2 * iBounds] = value[iBounds].X;
                            bounds[2 * iBounds + 1] = value[iBounds].Y;
                        }
                    }
                    // A new array is built on every set, and it replaces any previous Bounds value
                    // rather than editing it.
                    cosMeasure[PdfNames.Bounds] = new PdfCosArray(bounds);
                }
                else
                {
                    cosMeasure[PdfNames.Bounds] = null;
                }
            }
        }

        public PdfCoordinateSystem CoordinateSystem
        {
            get
            {
                return coordinateSystem;
            }

            set
            {
                // Null is rejected here, unlike in DisplayCoordinateSystem, so once the GCS entry
                // is set it can be replaced through this property but not removed.
                if (value == null)
                {
                    throw new ArgumentNullException("CoordinateSystem");
                }

                coordinateSystem = value;

                // The field and the GCS entry are updated together, so the cached wrapper and the
                // dictionary refer to the same coordinate system dictionary.
                cosMeasure[PdfNames.GCS] = coordinateSystem.CosDictionary;
            }
        }

        /// <summary>
        /// Registers a value that specifies the coordinate system used to display the spatial co-ordinates. 
        /// </summary>
        public PdfCoordinateSystem DisplayCoordinateSystem
        {
            get
            {
                return displayCoordinateSystem;
            }

            set
            {
                displayCoordinateSystem = value;
                // Null is accepted here: it resets the field and writes null to the DCS key.
                if (displayCoordinateSystem != null)
                {
                    cosMeasure[PdfNames.DCS] = displayCoordinateSystem.CosDictionary;
                }
                else
                {
                    cosMeasure[PdfNames.DCS] = null;
                }
            }
        }

        /// <summary>
        /// Uses slot 0 of the PDU array. The getter falls back to Metre when the array is missing
        /// or empty, or when slot 0 holds a name not listed below.
        /// </summary>
        public PdfPreferredDisplayUnit PreferredDistanceDisplayUnit
        {
            get
            {
                PdfPreferredDisplayUnit preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Metre;
                PdfCosArray cosUnits = cosMeasure[PdfNames.PDU] as PdfCosArray;
                if (cosUnits != null && cosUnits.Length > 0)
                {
                    // Names come back with their leading slash, which is why each comparison below
                    // includes it.
                    string preferredDistanceDisplayUnitEnumerable = cosUnits.GetElementAsString(0);
                    if (preferredDistanceDisplayUnitEnumerable == "/M")
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Metre;
                    }
                    else if (preferredDistanceDisplayUnitEnumerable == "/KM")
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Kilometre;
                    }
                    else if (preferredDistanceDisplayUnitEnumerable == "/FT")
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Foot;
                    }
                    else if (preferredDistanceDisplayUnitEnumerable == "/USFT")
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.USFoot;
                    }
                    else if (preferredDistanceDisplayUnitEnumerable == "/MI")
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.Mile;
                    }
                    else if (preferredDistanceDisplayUnitEnumerable == "/NM")
                    {
                        preferredDistanceDisplayUnit = PdfPreferredDisplayUnit.NauticalMile;
                    }
                }
                return preferredDistanceDisplayUnit;
            }

            set
            {
                // Accepts only values whose numeric value lies between Metre and NauticalMile
                // inclusive, so area and angular units are rejected for this slot.
                if ((int)value < (int)PdfPreferredDisplayUnit.Metre || (int)value > (int)PdfPreferredDisplayUnit.NauticalMile)
                {
                    throw new ArgumentOutOfRangeException("PreferredDistanceDisplayUnit");
                }

                PdfCosArray cosUnits = cosMeasure[PdfNames.PDU] as PdfCosArray;
                // A new array is seeded with defaults for all three slots: metre, square metre and
                // degree. Setting only the distance unit therefore still leaves valid area and
                // angle entries.
                if (cosUnits == null)
                {
                    cosUnits = new PdfCosArray();
                    cosUnits.Add(PdfNames.M);
                    cosUnits.Add(PdfNames.SQM);
                    cosUnits.Add(PdfNames.DEG);
                    cosMeasure[PdfNames.PDU] = cosUnits;
                }
                // An array loaded from a file may have fewer than three elements. Padding with PDF
                // null makes the index assignment below valid; for example, a one-element array
                // gets two nulls appended.
                while (cosUnits.Length < 3)
                {
                    cosUnits.Add(PdfCosNull.Instance);
                }

                // A value that passes the range check but matches no branch is written as the PDF
                // null object.
                PdfCosObject cosUnitsElement = PdfCosNull.Instance;
                if (value == PdfPreferredDisplayUnit.Metre)
                {
                    cosUnitsElement = PdfNames.M;
                }
                else if (value == PdfPreferredDisplayUnit.Kilometre)
                {
                    cosUnitsElement = PdfNames.KM;
                }
                else if (value == PdfPreferredDisplayUnit.Foot)
                {
                    cosUnitsElement = PdfNames.FT;
                }
                else if (value == PdfPreferredDisplayUnit.USFoot)
                {
                    cosUnitsElement = PdfNames.USFT;
                }
                else if (value == PdfPreferredDisplayUnit.Mile)
                {
                    cosUnitsElement = PdfNames.MI;
                }
                else if (value == PdfPreferredDisplayUnit.NauticalMile)
                {
                    cosUnitsElement = PdfNames.NM;
                }

                // Only slot 0 changes. Slots 1 and 2 keep whatever the area and angle setters, or
                // the file, put there.
                cosUnits[0] = cosUnitsElement;
            }
        }

        /// <summary>
        /// Uses slot 1 of the same PDU array. Square metre is the fallback when the array is
        /// missing or empty, or when slot 1 holds a name not listed below.
        /// </summary>
        public PdfPreferredDisplayUnit PreferredAreaDisplayUnit
        {
            get
            {
                PdfPreferredDisplayUnit preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareMetre;
                PdfCosArray cosUnits = cosMeasure[PdfNames.PDU] as PdfCosArray;
                if (cosUnits != null && cosUnits.Length > 0)
                {
                    string preferredAreaDisplayUnitEnumerable = cosUnits.GetElementAsString(1);
                    if (preferredAreaDisplayUnitEnumerable == "/SQM")
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareMetre;
                    }
                    else if (preferredAreaDisplayUnitEnumerable == "/HA")
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.Hectare;
                    }
                    else if (preferredAreaDisplayUnitEnumerable == "/SQKM")
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareKilometre;
                    }
                    else if (preferredAreaDisplayUnitEnumerable == "/SQFT")
                    {
                        // The /SQFT name is read as SquareUSFoot, and the setter writes SQFT for
                        // SquareUSFoot, so both directions use the same mapping.
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareUSFoot;
                    }
                    else if (preferredAreaDisplayUnitEnumerable == "/A")
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.Acre;
                    }
                    else if (preferredAreaDisplayUnitEnumerable == "/SQMI")
                    {
                        preferredAreaDisplayUnit = PdfPreferredDisplayUnit.SquareMile;
                    }
                }
                return preferredAreaDisplayUnit;
            }

            set
            {
                // Accepts only numeric values between SquareMetre and SquareMile inclusive. The
                // rest of the setter mirrors the distance setter but writes slot 1.
                if ((int)value < (int)PdfPreferredDisplayUnit.SquareMetre || (int)value > (int)PdfPreferredDisplayUnit.SquareMile)
                {
                    throw new ArgumentOutOfRangeException("PreferredAreaDisplayUnit");
                }

                PdfCosArray cosUnits = cosMeasure[PdfNames.PDU] as PdfCosArray;
                if (cosUnits == null)
                {
                    cosUnits = new PdfCosArray();
                    cosUnits.Add(PdfNames.M);
                    cosUnits.Add(PdfNames.SQM);
                    cosUnits.Add(PdfNames.DEG);
                    cosMeasure[PdfNames.PDU] = cosUnits;
                }
                while (cosUnits.Length < 3)
                {
                    cosUnits.Add(PdfCosNull.Instance);
                }

                PdfCosObject cosUnitsElement = PdfCosNull.Instance;
                if (value == PdfPreferredDisplayUnit.SquareMetre)
                {
                    cosUnitsElement = PdfNames.SQM;
                }
                else if (value == PdfPreferredDisplayUnit.Hectare)
                {
                    cosUnitsElement = PdfNames.HA;
                }
                else if (value == PdfPreferredDisplayUnit.SquareKilometre)
                {
                    cosUnitsElement = PdfNames.SQKM;
                }
                else if (value == PdfPreferredDisplayUnit.SquareUSFoot)
                {
                    cosUnitsElement = PdfNames.SQFT;
                }
                else if (value == PdfPreferredDisplayUnit.Acre)
                {
                    cosUnitsElement = PdfNames.A;
                }
                else if (value == PdfPreferredDisplayUnit.SquareMile)
                {
                    cosUnitsElement = PdfNames.SQMI;
                }

                // Only slot 1 changes; the distance and angle slots are left untouched.
                cosUnits[1] = cosUnitsElement;
            }
        }

        /// <summary>
        /// Uses slot 2 of the PDU array. Degree is returned in every case except when slot 2 of a
        /// non-empty array holds /GRD.
        /// </summary>
        public PdfPreferredDisplayUnit PreferredAngularDisplayUnit
        {
            get
            {
                PdfPreferredDisplayUnit preferredAngularDisplayUnit = PdfPreferredDisplayUnit.Degree;
                PdfCosArray cosUnits = cosMeasure[PdfNames.PDU] as PdfCosArray;
                if (cosUnits != null && cosUnits.Length > 0)
                {
                    string preferredAngularDisplayUnitEnumerable = cosUnits.GetElementAsString(2);
                    if (preferredAngularDisplayUnitEnumerable == "/DEG")
                    {
                        preferredAngularDisplayUnit = PdfPreferredDisplayUnit.Degree;
                    }
                    else if (preferredAngularDisplayUnitEnumerable == "/GRD")
                    {
                        preferredAngularDisplayUnit = PdfPreferredDisplayUnit.Grad;
                    }
                }
                return preferredAngularDisplayUnit;
            }

            set
            {
                // Accepts only the numeric range from Degree to Grad, then writes slot 2 the same
                // way the other two unit setters write their slots.
                if ((int)value < (int)PdfPreferredDisplayUnit.Degree || (int)value > (int)PdfPreferredDisplayUnit.Grad)
                {
                    throw new ArgumentOutOfRangeException("PreferredAngularDisplayUnit");
                }

                PdfCosArray cosUnits = cosMeasure[PdfNames.PDU] as PdfCosArray;
                if (cosUnits == null)
                {
                    cosUnits = new PdfCosArray();
                    cosUnits.Add(PdfNames.M);
                    cosUnits.Add(PdfNames.SQM);
                    cosUnits.Add(PdfNames.DEG);
                    cosMeasure[PdfNames.PDU] = cosUnits;
                }
                while (cosUnits.Length < 3)
                {
                    cosUnits.Add(PdfCosNull.Instance);
                }

                PdfCosObject cosUnitsElement = PdfCosNull.Instance;
                if (value == PdfPreferredDisplayUnit.Degree)
                {
                    cosUnitsElement = PdfNames.DEG;
                }
                else if (value == PdfPreferredDisplayUnit.Grad)
                {
                    cosUnitsElement = PdfNames.GRD;
                }

                cosUnits[2] = cosUnitsElement;
            }
        }

        /// <summary>
        /// Reads and writes the GPTS entry, where each stored pair puts Y first and X second. Both
        /// accessors swap the order, so a point with X = 10 and Y = 50 is stored as [50 10] and
        /// read back as X = 10, Y = 50.
        /// </summary>
        public PdfPoint[] GeographicPoints
        {
            get
            {
                PdfPoint[] geographicPoints = null;
                PdfCosArray cosGeographicPoints = cosMeasure[PdfNames.GPTS] as PdfCosArray;
                if (cosGeographicPoints != null)
                {
                    double[] geographicPointsValue = cosGeographicPoints.ToDoubleArray();
                    geographicPoints = new PdfPoint[geographicPointsValue.Length / 2];
                    for (int iGeographicPoints = 0; iGeographicPoints < geographicPoints.Length; iGeographicPoints++)
                    {
                        // The second number of each pair becomes X and the first becomes Y. An odd
                        // count drops the last number.
                        geographicPoints[iGeographicPoints] = new PdfPoint(geographicPointsValue[2 * iGeographicPoints + 1], geographicPointsValue[2 * iGeographicPoints]);
                    }
                }
                return geographicPoints;
            }

            set
            {
                // Unlike Bounds and LocalPoints, a null array throws here rather than writing null
                // to the key.
                if (value == null)
                {
                    throw new ArgumentNullException("GeographicPoints");
                }

                double[] cosGeographicPoints = new double[2 * value.Length];
                for (int iGeographicPoints = 0; iGeographicPoints < value.Length; iGeographicPoints++)
                {
                    // A null point leaves its stored pair as 0.0, 0.0.
                    if (value[iGeographicPoints] != null)
                    {
                        cosGeographicPoints[2 * iGeographicPoints] = value[iGeographicPoints].Y;
                        cosGeographicPoints[2 * iGeographicPoints + 1] = value[iGeographicPoints].X;
                    }
                }
                cosMeasure[PdfNames.GPTS] = new PdfCosArray(cosGeographicPoints);
            }
        }

        /// <summary>
        /// Reads and writes the LPTS entry in X,Y order, with the same rules as Bounds. The getter
        /// returns null when the entry is absent, odd counts are truncated, null points are written
        /// as zeros, and a null array writes null to the key.
        /// </summary>
        public PdfPoint[] LocalPoints
        {
            get
            {
                PdfPoint[] localPoints = null;
                PdfCosArray cosLocalPoints = cosMeasure[PdfNames.LPTS] as PdfCosArray;
                if (cosLocalPoints != null)
                {
                    double[] localPointsValue = cosLocalPoints.ToDoubleArray();
                    localPoints = new PdfPoint[localPointsValue.Length / 2];
                    for (int iLocalPoints = 0; iLocalPoints < localPoints.Length; iLocalPoints++)
                    {
                        localPoints[iLocalPoints] = new PdfPoint(localPointsValue[2 * iLocalPoints], localPointsValue[2 * iLocalPoints + 1]);
                    }
                }
                return localPoints;
            }

            set
            {
                if (value != null)
                {
                    double[] localPoints = new double[2 * value.Length];
                    for (int iLocalPoints = 0; iLocalPoints < value.Length; iLocalPoints++)
                    {
                        if (value[iLocalPoints] != null)
                        {
                            localPoints[2 * iLocalPoints] = value[iLocalPoints].X;
                            localPoints[2 * iLocalPoints + 1] = value[iLocalPoints].Y;
                        }
                    }
                    cosMeasure[PdfNames.LPTS] = new PdfCosArray(localPoints);
                }
                else
                {
                    cosMeasure[PdfNames.LPTS] = null;
                }
            }
        }
    }
}
