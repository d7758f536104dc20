namespace Mivoza.Pdf.Annotations
{
    using Core;
    using Core.Cos;


    /// <summary>
    /// Represents a 3D animation dictionary associated with PDF 3D interactive document feature.
    /// </summary>
    public class Pdf3DAnimation
    {
        #region Members

        private PdfCosDictionary cosAnimationDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new PdfAnimation instance. 
        /// </summary>
        public Pdf3DAnimation()
        {
            this.cosAnimationDictionary = new PdfCosDictionaryContainer();
            // /Subtype /None and /TM 1.0 are written up front, so the getters return stored values
            // instead of relying on their defaults.
            this.cosAnimationDictionary[PdfNames.Type] = PdfNames._3DAnimationStyle;
            this.cosAnimationDictionary[PdfNames.Subtype] = PdfNames.None;
            this.cosAnimationDictionary[PdfNames.TM] = new PdfCosNumber(1.0);
        }

        #endregion

        #region Internal Constructors

        internal Pdf3DAnimation(PdfCosDictionary cosAnimationDictionary)
        {
            this.cosAnimationDictionary = cosAnimationDictionary;
        }

        #endregion

        #region Internal Protected Properties

        internal PdfCosDictionary CosAnimationDictionary
        {
            get
            {
                return this.cosAnimationDictionary;
            }

            set
            {
                this.cosAnimationDictionary = value;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a Style of animation.
        /// <para>If <c>Pdf3DAnimationStyle.Linear</c> time control of animation is performed by setting a 3D view. 
        /// If <c>Pdf3DAnimationStyle.None</c> animation is off.
        /// If <c>Pdf3DAnimationStyle.Oscillating</c> animation is off, but it can be turned on by user by dragging a mouse near object during playback to see visible effect. 
        /// </para>
        /// </summary>
        public Pdf3DAnimationStyle Style
        {
            get
            {
                Pdf3DAnimationStyle style = Pdf3DAnimationStyle.None;

                // A name that matches none of the three known styles also falls back to None.
                string styleName = this.cosAnimationDictionary.GetString("/Subtype", "/None");

                if (styleName == "/None")
                {
                    style = Pdf3DAnimationStyle.None;
                }
                else if (styleName == "/Linear")
                {
                    style = Pdf3DAnimationStyle.Linear;
                }
                else if (styleName == "/Oscillating")
                {
                    style = Pdf3DAnimationStyle.Oscillating;
                }

                return style;
            }
            set
            {
                // The enum member name becomes the PDF name, for example Linear gives /Linear, so
                // renaming a member changes what is written.
                this.cosAnimationDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets a number of times to repeat an animation.
        /// </summary>
        public int PlayCount
        {
            get
            {
                // A missing /PC reads as 0, and the setter does not check the range.
                return this.cosAnimationDictionary.GetInt("/PC", 0);
            }
            set
            {
                this.cosAnimationDictionary[PdfNames.PC] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets a time multiplier. A value greater than 1 produce a slower animation. A value less than 1 yields a faster animation.
        /// The value must be greater than 0. The default vlue is 1.0.
        /// </summary>
        public double TimeMultiplier
        {
            get
            {
                return this.cosAnimationDictionary.GetNumber("/TM", 1.0);
            }
            set
            {
                // Zero or negative values are replaced with 1.0 rather than rejected, so setting
                // -2 stores 1.0.
                if (value <= 0)
                {
                    value = 1.0;
                }

                this.cosAnimationDictionary[PdfNames.TM] = new PdfCosNumber(value);
            }
        }

        #endregion
    }
}
