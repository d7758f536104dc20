/*
 * Wraps a COS dictionary describing a 3D cross section and exposes its entries as typed properties
 * that read and write that dictionary directly, so the object caches no values. The public
 * constructor builds a new dictionary with PO set to 0.5 and IV set to false, while the internal
 * one adopts an existing dictionary as given. Getters return a default or null when an entry is
 * absent or has the wrong shape. Setters replace the entry, and null stores null. Colours are
 * stored as four-element arrays: a colour-space name, then three components between 0 and 1.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a 3D cross section.
    /// </summary>
    public class Pdf3DCrossSection
    {
        #region Fields

        /// <summary>
        /// The dictionary every property reads and writes; it is the object's only state.
        /// </summary>
        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DCrossSection class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Dictionary.</param>
        internal Pdf3DCrossSection(PdfCosDictionary cosDictionary)
        {
            // No defaults are added here, so entries missing from the given dictionary fall back
            // to the getters' defaults.
            this.cosDictionary = cosDictionary;
        }

        #endregion internal and protected constructors

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DCrossSection class.
        /// </summary>
        public Pdf3DCrossSection()
        {
            // Only PO and IV get values, so C, O, PC and IC stay absent and their getters return
            // null until they are set.
            cosDictionary = new PdfCosDictionaryContainer();
            cosDictionary[PdfNames.PO] = new PdfCosNumber(0.5);
            cosDictionary[PdfNames.IV] = new PdfCosBoolean(false);
        }

        #endregion public constructors

        #endregion Constructors

        #region Interfaces

        #region internal interface

        /// <summary>
        /// Lets the owning collection place this dictionary in its SA array, find it there and
        /// remove it. Assigning a new one changes what every property reads and writes.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        #endregion internal interface

        #endregion Interfaces


        #region Properties

        #region public interface

        /// <summary>
        /// Gets or sets the center of rotation.
        /// </summary>
        public double[] CenterOfRotation
        {
            get
            {
                double[] rot = null;
                // A C entry that is not an array reads as null. The array's length is not checked
                // when reading.
                PdfCosArray rotation = cosDictionary[PdfNames.C] as PdfCosArray;
                if (rotation != null)
                {
                    rot = rotation.ToDoubleArray();
                }
                return rot;
            }
            set
            {
                if (value != null)
                {
                    // Exactly three values are accepted, e.g. {0, 0, 0}. Any other length throws
                    // before the dictionary is touched.
                    if (value.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("Center", "Center array must have 3 elements.");
                    }
                    PdfCosArray center = new PdfCosArray(value);
                    cosDictionary[PdfNames.C] = center;
                }
                else
                {
                    // After null is stored, the getter's array cast fails and it returns null.
                    cosDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the orientation. Use null values at Orientation array elemets to delegate parameter to corresponding parameter of view dictionary.
        /// </summary>
        public object[] Orientation
        {
            get
            {
                object[] ori = null;
                PdfCosArray orientation = cosDictionary[PdfNames.O] as PdfCosArray;
                if (orientation != null)
                {
                    // One result slot per stored element, so a stored array of any length comes
                    // back whole.
                    ori = new object[orientation.Length];
                    for (int i = 0; i < ori.Length; i++)
                    {
                        // A COS null element becomes a C# null so callers can tell a delegated
                        // parameter from a number. Every other element is read as a number.
                        PdfCosNull element = orientation.GetElement(i) as PdfCosNull;
                        if (element != null)
                        {
                            ori[i] = null;
                        }
                        else
                        {
                            ori[i] = orientation.GetElementAsNumber(i);
                        }
                    }
                    
                }
                return ori;
            }
            set
            {
                if (value != null)
                {
                    if (value.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("Orientation", "Orientation array must have 3 elements.");
                    }
                    PdfCosArray orient = new PdfCosArray();
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] == null)
                        {
                            orient.Add(new PdfCosNull());
                        }
                        else
                        {
                            // Non-null entries must be boxed doubles, because the unboxing cast
                            // throws InvalidCastException for a boxed int such as 1. O is assigned
                            // only after the loop, so a throw leaves the stored O unchanged.
                            orient.Add(new PdfCosNumber((double)value[i]));
                        }
                    }
                    cosDictionary[PdfNames.O] = orient;
                }
                else
                {
                    cosDictionary[PdfNames.O] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity, clamped to the range [0, 1].
        /// </summary>
        public double Opacity
        {
            get
            {
                // An absent PO reads as 0.5, the same value the public constructor writes.
                return cosDictionary.GetNumber("/PO", 0.5);
            }
            set
            {
                // Out-of-range values are clamped rather than rejected, e.g. 1.7 is stored as 1
                // and -0.2 as 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }
                cosDictionary[PdfNames.PO] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the preferred color.
        /// </summary>
        public PdfRgbColor Color
        {
            get
            {
                PdfRgbColor color = null;
                PdfCosArray cosArray = cosDictionary[PdfNames.PC] as PdfCosArray;
                // Only a four-element PC is read. Element 0, the colour-space name, is not
                // examined, and elements 1 to 3 are scaled to bytes with rounding, e.g. 0.5 * 255
                // + 0.5 = 128.0 gives 128.
                if (cosArray != null && cosArray.Length == 4)
                {
                    byte r = (byte)(cosArray.GetElementAsNumber(1) * 255 + 0.5);
                    byte g = (byte)(cosArray.GetElementAsNumber(2) * 255 + 0.5);
                    byte b = (byte)(cosArray.GetElementAsNumber(3) * 255 + 0.5);
                    color = new PdfRgbColor(r, g, b);
                }
                return color;
            }

            set
            {
                if (value != null)
                {
                    // Each component is divided by 255, so R = 255 becomes 1 and R = 51 becomes
                    // 0.2. They follow the leading DeviceRGB name that the getter skips.
                    PdfCosArray cosArray = new PdfCosArray();
                    cosArray.Add(new PdfCosName("/DeviceRGB"));
                    cosArray.Add(new PdfCosNumber(value.R / 255.0));
                    cosArray.Add(new PdfCosNumber(value.G / 255.0));
                    cosArray.Add(new PdfCosNumber(value.B / 255.0));
                    cosDictionary[PdfNames.PC] = cosArray;
                }
                else
                {
                    cosDictionary[PdfNames.PC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the preferred color is visible and intersects the 
        /// 3D artwork at an angle greater than 10 degrees or it is not visible.
        /// </summary>
        public bool VisibleIntersection
        {
            get
            {
                // An absent IV reads as false, matching the constructor's default.
                return cosDictionary.GetBool("/IV", false);
            }
            set
            {
                cosDictionary[PdfNames.IV] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the color used for visible intersections.
        /// </summary>
        public PdfRgbColor IntersectionColor
        {
            get
            {
                PdfRgbColor color = null;
                PdfCosArray cosArray = cosDictionary[PdfNames.IC] as PdfCosArray;
                // Same layout as PC: index 0 is skipped and indices 1 to 3 become rounded bytes.
                if (cosArray != null && cosArray.Length == 4)
                {
                    byte r = (byte)(cosArray.GetElementAsNumber(1) * 255 + 0.5);
                    byte g = (byte)(cosArray.GetElementAsNumber(2) * 255 + 0.5);
                    byte b = (byte)(cosArray.GetElementAsNumber(3) * 255 + 0.5);
                    color = new PdfRgbColor(r, g, b);
                }
                return color;
            }

            set
            {
                if (value != null)
                {
                    // Written in the name-plus-three-components form the getter expects, so any
                    // byte components read back unchanged.
                    PdfCosArray cosArray = new PdfCosArray();
                    cosArray.Add(new PdfCosName("/DeviceRGB"));
                    cosArray.Add(new PdfCosNumber(value.R / 255.0));
                    cosArray.Add(new PdfCosNumber(value.G / 255.0));
                    cosArray.Add(new PdfCosNumber(value.B / 255.0));
                    cosDictionary[PdfNames.IC] = cosArray;
                }
                else
                {
                    cosDictionary[PdfNames.IC] = null;
                }
            }
        }

        #endregion public interface

        #endregion Properties
    }
}
