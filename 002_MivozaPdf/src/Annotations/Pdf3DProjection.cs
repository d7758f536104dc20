using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Data;

namespace Mivoza.Pdf.Annotations
{
    #region ENUMS

    /// <summary>
    /// Represents the projection type.
    /// </summary>
    public enum Pdf3DProjectionType
    {
        /// <summary>
        /// Orthographic projection type.
        /// </summary>
        Orthographic,
        /// <summary>
        /// Perspective projection type.
        /// </summary>
        Perspective
    }

    /// <summary>
    /// Represents the clipping style.
    /// </summary>
    public enum Pdf3DProjectionClippingStyle
    {
        /// <summary>
        /// Automatic near and far clipping planes.
        /// </summary>
        AutomaticNearFar,
        /// <summary>
        /// Explicit near and far clipping planes.
        /// </summary>
        ExplicitNearFar
    }

    /// <summary>
    /// Represents the strategy used to choose linear scaling factor for orthographic projection.
    /// </summary>
    public enum Pdf3DProjectionOrthoScaleStrategy
    {
        /// <summary>
        /// Use the linear scale given by Pdf3DProjection.Scaling property.
        /// </summary>
        Absolute,
        /// <summary>
        /// Adjust the linear scale so that the width of the artwork fits within the width of the viewport rectangle.
        /// </summary>
        Width,
        /// <summary>
        /// Adjust the linear scale so that the height of the artwork fits within the height of the viewport rectangle.
        /// </summary>
        Height,
        /// <summary>
        /// Choose either width or height strategy, whichever is smaller.
        /// </summary>
        Min,
        /// <summary>
        /// Choose either width or height strategy, whichever is larger.
        /// </summary>
        Max
    }

    #endregion ENUMS

    /// <summary>
    /// Represents projection parameters for annotation view.
    /// </summary>
    public class Pdf3DProjection
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DProjection class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Dictionary.</param>
        internal Pdf3DProjection(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        #endregion internal and protected constructors

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DProjection class.
        /// </summary>
        public Pdf3DProjection()
        {
            // The defaults are a perspective projection with automatic near and far clipping and a
            // 90-degree field of view.
            cosDictionary = new PdfCosDictionaryContainer();
            // Subtype and CS are stored as names through PdfNames, as OrthoScaleStrategy does.
            cosDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/P");
            cosDictionary[PdfNames.CS] = PdfNames.GetMatchingName("/ANF");
            cosDictionary[PdfNames.FOV] = new PdfCosNumber(90.0);
        }

        #endregion public constructors

        #endregion Constructors

        #region Interfaces

        #region internal interface

        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
        }

        #endregion internal interface

        #endregion Interfaces


        #region Properties

        #region public interface

        /// <summary>
        /// Gets or sets the projection type.
        /// </summary>
        public Pdf3DProjectionType Type
        {
            get
            {
                // Only "/O" reads as orthographic. A missing Subtype falls back to "/O", so it
                // also reads as orthographic, and any other value reads as perspective.
                Pdf3DProjectionType type = Pdf3DProjectionType.Perspective;
                string subtype = cosDictionary.GetString("/Subtype", "/O");
                if (subtype != "/O")
                {
                    type = Pdf3DProjectionType.Perspective;
                }
                else
                {
                    type = Pdf3DProjectionType.Orthographic;
                }
                return type;
            }
            set
            {
                string s = "/P";
                if (value == Pdf3DProjectionType.Orthographic)
                {
                    s = "/O";
                }
                else
                {
                    s = "/P";
                }

                cosDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName(s);
            }
        }

        /// <summary>
        /// Gets or sets the clipping style.
        /// </summary>
        public Pdf3DProjectionClippingStyle ClippingStyle
        {
            get
            {
                Pdf3DProjectionClippingStyle clipping = Pdf3DProjectionClippingStyle.AutomaticNearFar;
                // Only "/ANF" reads as automatic. A missing CS also reads as automatic, and any
                // other value, not only "/XNF", reads as explicit.
                string cs = cosDictionary.GetString("/CS", "/ANF");
                if (cs != "/ANF")
                {
                    clipping = Pdf3DProjectionClippingStyle.ExplicitNearFar;
                }
                else
                {
                    clipping = Pdf3DProjectionClippingStyle.AutomaticNearFar;
                }
                return clipping;
            }

            set
            {
                string s = (value == Pdf3DProjectionClippingStyle.AutomaticNearFar) ? "/ANF" : "/XNF";
                cosDictionary[PdfNames.CS] = PdfNames.GetMatchingName(s);
            }
        }


        /// <summary>
        /// Gets or sets the explicit far clipping plane.
        /// </summary>
        public double FarClippingDistance
        {
            get 
            {
               // A missing F entry reads as 0.0, and the stored value is not checked against the
               // near distance.
               return cosDictionary.GetNumber("/F", 0.0);
            }
            set 
            {
                cosDictionary[PdfNames.F] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the explicit near clipping plane.
        /// </summary>
        public double NearClippingDistance
        {
            get
            {
                return cosDictionary.GetNumber("/N", 0.0);
            }
            set
            {
                cosDictionary[PdfNames.N] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the field of view, in degrees, of the perspective projection, clamped to the range [0, 180].
        /// </summary>
        public double FieldOfView
        {
            get
            {
                // A missing FOV entry reads as 0.0, while new projections write 90.0.
                return cosDictionary.GetNumber("/FOV", 0.0);
            }
            set
            {
                // Values are clamped to the range [0, 180], so 200 is stored as 180 and -5 is
                // stored as 0.
                if (value > 180.0)
                {
                    value = 180.0;
                }

                if (value < 0)
                {
                    value = 0.0;
                }

                cosDictionary[PdfNames.FOV] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the linear scale, in world units per point, 
        /// of the orthographic projection for use by a conforming reader if 
        /// Pdf3DProjection.OrthoScaleStrategy is Pdf3DProjectionOrthoScaleStrategy.Absolute, must be greater than zero.
        /// </summary>
        public double Scaling
        {
            get
            {
                // The key depends on the current Type, with OS used for orthographic and PS for
                // perspective. Changing Type afterwards makes Scaling read the other key.
                if (Type == Pdf3DProjectionType.Orthographic)
                {
                    return cosDictionary.GetNumber("/OS", 0.0);
                }
                else
                {
                    return cosDictionary.GetNumber("/PS", 0.0);
                }
            }
            set
            {
                // Negative values are raised to 0 instead of throwing an exception, so this setter
                // can store zero.
                if (value < 0)
                {
                    value = 0;
                }

                // Set Type before Scaling, because the value is written under the key that matches
                // the projection type at the moment of the call.
                if (Type == Pdf3DProjectionType.Orthographic)
                {
                    cosDictionary[PdfNames.OS] = new PdfCosNumber(value);
                }
                else
                {
                    cosDictionary[PdfNames.PS] = new PdfCosNumber(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the strategy used to choose linear scaling factor for orthographic projection.
        /// </summary>
        public Pdf3DProjectionOrthoScaleStrategy OrthoScaleStrategy
        {
            get
            {
                Pdf3DProjectionOrthoScaleStrategy scale = Pdf3DProjectionOrthoScaleStrategy.Absolute;

                // A missing OB entry and any unrecognised name, including "/Absolute", both fall
                // through to Absolute.
                string ob = cosDictionary.GetString("/OB", "");

                switch (ob)
                {
                    case "/W":
                        scale = Pdf3DProjectionOrthoScaleStrategy.Width;
                        break;
                    case "/H":
                        scale = Pdf3DProjectionOrthoScaleStrategy.Height;
                        break;
                    case "/Min":
                        scale = Pdf3DProjectionOrthoScaleStrategy.Min;
                        break;
                    case "/Max":
                        scale = Pdf3DProjectionOrthoScaleStrategy.Max;
                        break;
                }

                return scale;
            }
            set
            {
                // Absolute is written as the explicit name "/Absolute", and the getter maps that
                // name back to Absolute through its default case.
                string ob = "/Absolute";
                switch (value)
                {
                    case Pdf3DProjectionOrthoScaleStrategy.Width:
                        ob = "/W";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Height:
                        ob = "/H";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Min:
                        ob = "/Min";
                        break;
                    case Pdf3DProjectionOrthoScaleStrategy.Max:
                        ob = "/Max";
                        break;
                }

                cosDictionary[PdfNames.OB] = PdfNames.GetMatchingName(ob);
            }
        }

        #endregion public interface

        #endregion Properties
    }
}
