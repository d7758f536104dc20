using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a 3D background.
    /// </summary>
    public class Pdf3DBackground
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DBackground class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Dictionary.</param>
        internal Pdf3DBackground(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        #endregion internal and protected constructors

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DBackground class.
        /// </summary>
        public Pdf3DBackground()
        {
            // The defaults produce an opaque white DeviceRGB background that does not extend past
            // the annotation rectangle.
            cosDictionary = new PdfCosDictionaryContainer();
            cosDictionary[PdfNames.Subtype] = PdfNames.SC;
            cosDictionary[PdfNames.Type] = PdfNames._3DBG;
            cosDictionary[PdfNames.CS] = PdfNames.DeviceRGB;
            cosDictionary[PdfNames.EA] = new PdfCosBoolean(false);
            // The default C array holds the three components 1, 1, 1 of the CS colour space, the
            // form the Color getter reads.
            PdfCosArray cosArray = new PdfCosArray(new double[] { 1d, 1d, 1d });
            cosDictionary[PdfNames.C] = cosArray;
        }

        #endregion public constructors

        #endregion Constructors

        #region Interfaces

        #region internal interface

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
        /// Gets or sets the 3D background color.
        /// </summary>
        public PdfRgbColor Color
        {
            get
            {
                PdfRgbColor color = null;
                PdfCosArray cosArray = cosDictionary[PdfNames.C] as PdfCosArray;
                // Only a bare three-number array is read. Any other length gives a null colour
                // instead of a partial one.
                if (cosArray != null && cosArray.Length == 3)
                {
                    // Each component in the 0–1 range is rounded to the nearest byte, so 0.5 * 255
                    // + 0.5 = 128.
                    byte r = (byte)(cosArray.GetElementAsNumber(0) * 255 + 0.5);
                    byte g = (byte)(cosArray.GetElementAsNumber(1) * 255 + 0.5);
                    byte b = (byte)(cosArray.GetElementAsNumber(2) * 255 + 0.5);
                    color = new PdfRgbColor(r, g, b);
                }
                return color;
            }
            set
            {
                if (value != null)
                {
                    // The setter writes three bare numbers with no colour space name, which is the
                    // form the getter reads back.
                    PdfCosArray cosArray = new PdfCosArray();
                    cosArray.Add(new PdfCosNumber(value.R/255.0));
                    cosArray.Add(new PdfCosNumber(value.G / 255.0));
                    cosArray.Add(new PdfCosNumber(value.B / 255.0));
                    cosDictionary[PdfNames.C] = cosArray;
                }
                else
                {
                    cosDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the behaviour is extended to the area outside the rectangle.
        /// </summary>
        public bool Extend
        {
            get
            {
                // A missing EA entry reads as false, which matches the constructor default.
                return cosDictionary.GetBool("/EA", false);
            }
            set
            {
                cosDictionary[PdfNames.EA] = new PdfCosBoolean(value);
            }
        }

        #endregion public interface

        #endregion Properties
    }
}
