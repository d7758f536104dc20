/*
 * Wraps a COS dictionary for a 3D lighting scheme and maps its Subtype name to and from the
 * Pdf3DLightingStyle enum. The stored name is the enum member's name with a leading slash, e.g.
 * Night is written as "/Night" and read back by comparing against that same form. The public
 * constructor creates a new dictionary and sets the style to Artwork. The internal constructor
 * adopts an existing dictionary unchanged.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a 3D lighting scheme.
    /// </summary>
    public class Pdf3DLightingScheme
    {
        #region Fields

        /// <summary>
        /// The only state; Style reads and writes its Subtype entry directly.
        /// </summary>
        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DLightingScheme class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Dictionary.</param>
        internal Pdf3DLightingScheme(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        #endregion internal and protected constructors

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DLightingScheme class.
        /// </summary>
        public Pdf3DLightingScheme()
        {
            cosDictionary = new PdfCosDictionary();
            // The dictionary must exist before this point, because the Style setter writes
            // straight into it.
            Style = Pdf3DLightingStyle.Artwork;
        }

        #endregion public constructors

        #endregion Constructors

        #region Interfaces

        #region internal interface

        /// <summary>
        /// Exposes the wrapped dictionary for internal callers; assigning a new one changes what
        /// Style reads and writes.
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
        /// Gets or sets the 3D lighting style.
        /// </summary>
        public Pdf3DLightingStyle Style
        {
            get
            {
                Pdf3DLightingStyle style = Pdf3DLightingStyle.Artwork;
                // An absent Subtype defaults to "/Artwork", so a missing entry and an Artwork
                // entry both read as Artwork.
                string name = cosDictionary.GetString("/Subtype", "/" + Pdf3DLightingStyle.Artwork.ToString());

                // Each branch compares against the slash-prefixed enum name using C#'s ordinal,
                // case-sensitive string equality, so "/night" matches nothing.
                if (name == "/" + Pdf3DLightingStyle.Artwork.ToString())
                {
                    style = Pdf3DLightingStyle.Artwork;
                }
                else if (name == "/" + Pdf3DLightingStyle.None.ToString())
                {
                    style = Pdf3DLightingStyle.None;
                }
                else if (name == "/" + Pdf3DLightingStyle.White.ToString())
                {
                    style = Pdf3DLightingStyle.White;
                }
                else if (name == "/" + Pdf3DLightingStyle.Day.ToString())
                {
                    style = Pdf3DLightingStyle.Day;
                }
                else if (name == "/" + Pdf3DLightingStyle.Night.ToString())
                {
                    style = Pdf3DLightingStyle.Night;
                }
                else if (name == "/" + Pdf3DLightingStyle.Hard.ToString())
                {
                    style = Pdf3DLightingStyle.Hard;
                }
                else if (name == "/" + Pdf3DLightingStyle.Primary.ToString())
                {
                    style = Pdf3DLightingStyle.Primary;
                }
                else if (name == "/" + Pdf3DLightingStyle.Blue.ToString())
                {
                    style = Pdf3DLightingStyle.Blue;
                }
                else if (name == "/" + Pdf3DLightingStyle.Red.ToString())
                {
                    style = Pdf3DLightingStyle.Red;
                }
                else if (name == "/" + Pdf3DLightingStyle.Cube.ToString())
                {
                    style = Pdf3DLightingStyle.Cube;
                }
                else if (name == "/" + Pdf3DLightingStyle.CAD.ToString())
                {
                    style = Pdf3DLightingStyle.CAD;
                }
                else if (name == "/" + Pdf3DLightingStyle.Headlamp.ToString())
                {
                    style = Pdf3DLightingStyle.Headlamp;
                }

                // A name matching none of the twelve branches, such as one spelled with different
                // case, falls through and reads as Artwork.
                return style;
            }
            set
            {
                // Writes the enum name with a leading slash, e.g. CAD becomes "/CAD". A value with
                // no named member is written as its number, e.g. "/42", which the getter reads as
                // Artwork.
                cosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
            }
        }

        #endregion public interface

        #endregion Properties
    }
}
