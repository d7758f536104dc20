namespace Mivoza.Pdf.Annotations
{
    using Core;
    using Core.Cos;

    /// <summary>
    /// Represents a 3D activation dictionary associated with PDF 3D interactive document feature.
    /// </summary>
    public class Pdf3DActivation : Pdf3DEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new PfD3DActivation instance. 
        /// </summary>
        public Pdf3DActivation()
            : base()
        {
            // These defaults are written to the dictionary straight away, so a new activation
            // dictionary always contains every key.
            this.ActivationMode = Pdf3DActivationMode.ExplicitActivation;
            this.ActivationState = Pdf3DActivationState.Live;
            this.DeactivationMode = Pdf3DDeactivationMode.PageInvisible;
            this.DeactivationState = Pdf3DDeactivationState.Uninstantiated;
            this.ShowToolbar = true;
            this.ShowUserInterface = false;
        }

        #endregion

        #region Internal Constructors

        internal Pdf3DActivation(PdfCosDictionary cosEntityDictionary)
            : base(cosEntityDictionary)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets an Activation Mode.
        /// <para>
        /// If <c>Pdf3DActivationMode.ExplicitActivation</c> do not assume any special conditions related to activation of 3D annotation.   
        /// If <c>Pdf3DActivationMode.PageOpen</c> 3D artwork is activated as soon as page containing 3D annotation is opened. 
        /// If <c>Pdf3DActivationMode.PageVisible</c> 3D artwork is activated as soon as page containing 3D annotation becomes visible.
        /// </para>
        /// </summary>
        public Pdf3DActivationMode ActivationMode
        {
            get
            {
                Pdf3DActivationMode activationMode = Pdf3DActivationMode.ExplicitActivation;

                // A missing or unknown /A reads as ExplicitActivation, the same as /XA.
                string activationModeName = this.CosEntityDictionary.GetString("/A", "");

                switch (activationModeName)
                {
                    case "/PO":
                        activationMode = Pdf3DActivationMode.PageOpen;
                        break;

                    case "/PV":
                        activationMode = Pdf3DActivationMode.PageVisible;
                        break;

                    case "/XA":
                    default:
                        activationMode = Pdf3DActivationMode.ExplicitActivation;
                        break;
                }

                return activationMode;
            }
            set
            {
                string activationModeName = "/XA";

                switch (value)
                {
                    case Pdf3DActivationMode.PageOpen:
                        activationModeName = "/PO";
                        break;

                    case Pdf3DActivationMode.PageVisible:
                        activationModeName = "/PV";
                        break;
                }

                // Any value other than PageOpen or PageVisible is written as /XA.
                this.CosEntityDictionary[PdfNames.A] = PdfNames.GetMatchingName(activationModeName);
            }
        }

        /// <summary>
        /// Gets or sets an Activation State. 
        /// If <c>Pdf3DActivationState.Instantiated</c>, 3D artwork is instantiated, but not active, 
        /// which means no interactive content (JavaScript Scripts and 3D animations) is possible.
        /// If <c>Pdf3DActivationState.Live</c> - artwork is instantiated and active.
        /// </summary>
        public Pdf3DActivationState ActivationState
        {
            get
            {
                // Only /L maps to Live; a missing /AIS defaults to /L, and any other name reads as
                // Instantiated.
                string activationState = this.CosEntityDictionary.GetString("/AIS", "/L");
                Pdf3DActivationState state = activationState == "/L" ? Pdf3DActivationState.Live : Pdf3DActivationState.Instantiated;

                return state;
            }
            set
            {
                string activationState = value == Pdf3DActivationState.Live ? "/L" : "/I";

                this.CosEntityDictionary[PdfNames.AIS] = PdfNames.GetMatchingName(activationState);
            }
        }

        /// <summary>
        /// Gets or sets a Deactivation mode.
        /// If <c>Pdf3DDeactivationMode.ExplicitDeactivation</c> - deativated by explicit user action.
        /// If <c>Pdf3DDeactivationMode.PageInvisible</c> - deativated when page containing 3D annotation become invisible.
        /// If <c>Pdf3DDeactivationMode.PageClose</c> -  deativated when page containing 3D annotation is closed.
        /// </summary>
        public Pdf3DDeactivationMode DeactivationMode
        {
            get
            {
                Pdf3DDeactivationMode activationMode = Pdf3DDeactivationMode.ExplicitDeactivation;

                // A missing /D reads as PageInvisible, matching what the public constructor
                // writes (/PI).
                string deactivationModeName = this.CosEntityDictionary.GetString("/D", "/PI");

                switch (deactivationModeName)
                {
                    case "/PI":
                        activationMode = Pdf3DDeactivationMode.PageInvisible;
                        break;

                    case "/PC":
                        activationMode = Pdf3DDeactivationMode.PageClose;
                        break;

                    case "/XD":
                    default:
                        activationMode = Pdf3DDeactivationMode.ExplicitDeactivation;
                        break;
                }

                return activationMode;
            }
            set
            {
                string deactivationMode = "/XD";

                switch (value)
                {
                    case Pdf3DDeactivationMode.PageClose:
                        deactivationMode = "/PC";
                        break;

                    case Pdf3DDeactivationMode.PageInvisible:
                        deactivationMode = "/PI";
                        break;
                }

                this.CosEntityDictionary[PdfNames.D] = PdfNames.GetMatchingName(deactivationMode);
            }
        }

        /// <summary>
        /// Gets or sets a Deactivation state.
        /// If <c>Pdf3DDeactivationState.Instantiated</c> artwork is instantiated, but not active.
        /// If <c>Pdf3DDeactivationState.Uninstantiated</c> artwork is discarded until 3D annotation becomes active. 
        /// If <c>Pdf3DDeactivationState.Live</c> artwork is instantiated and active. Further activation is ignored. 
        /// </summary>
        public Pdf3DDeactivationState DeactivationState
        {
            get
            {
                Pdf3DDeactivationState deactivationState = Pdf3DDeactivationState.Uninstantiated;

                // A missing or unknown /DIS reads as Uninstantiated.
                string activationModeName = this.CosEntityDictionary.GetString("/DIS", "");

                switch (activationModeName)
                {
                    case "/I":
                        deactivationState = Pdf3DDeactivationState.Instantiated;
                        break;

                    case "/L":
                        deactivationState = Pdf3DDeactivationState.Live;
                        break;

                    case "/U":
                    default:
                        deactivationState = Pdf3DDeactivationState.Uninstantiated;
                        break;
                }

                return deactivationState;
            }
            set
            {
                string activationMode = "/U";

                switch (value)
                {
                    case Pdf3DDeactivationState.Instantiated:
                        activationMode = "/I";
                        break;

                    case Pdf3DDeactivationState.Live:
                        activationMode = "/L";
                        break;
                }

                this.CosEntityDictionary[PdfNames.DIS] = PdfNames.GetMatchingName(activationMode);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 3D artwork can show toolbar with buttons for changing appearance of 3D models.
        /// </summary>
        public bool ShowToolbar
        {
            get
            {
                // A missing /TB reads as true.
                return this.CosEntityDictionary.GetBool("/TB", true);
            }
            set
            {
                this.CosEntityDictionary[PdfNames.TB] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 3D artwork can show navigation panel (three-button mouse navigation helper) when first activated.
        /// </summary>
        public bool ShowUserInterface
        {
            get
            {
                // A missing /NP reads as false, matching what the public constructor writes.
                return this.CosEntityDictionary.GetBool("/NP", false);
            }
            set
            {
                this.CosEntityDictionary[PdfNames.NP] = new PdfCosBoolean(value);
            }
        }

        #endregion
    }
}
