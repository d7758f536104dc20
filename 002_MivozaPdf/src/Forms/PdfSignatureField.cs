using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the PDF signature field.
    /// </summary>
    public class PdfSignatureField : PdfField
    {
        PdfDigitalSignature digitalSignature;
        PdfSignatureLockFieldAction lockFieldAction;


        /// <summary>
        /// Initializes new instance of the <see cref="PdfSignatureField"/> class.
        /// </summary>
        /// <param name="name">Field name.</param>
        public PdfSignatureField(string name)
            : base(name)
        {
            // The public constructor builds a new dictionary, while the internal one reuses a
            // dictionary read from a document.
            InitializeField(name);

            Type = PdfFieldType.Signature;

            cosDictionary[PdfNames.FT] = PdfNames.Sig;
            cosDictionary[PdfNames.T] = new PdfCosString(name);
            cosDictionary[PdfNames.Type] = PdfNames.Annot;
            cosDictionary[PdfNames.Subtype] = PdfNames.Widget;
            cosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            cosDictionary[PdfNames.F] = new PdfCosNumber(4);
            var bsCosDictionary = new PdfCosDictionary();
            // The border style is solid (S) with width 1.
            bsCosDictionary[PdfNames.S] = PdfNames.S;
            bsCosDictionary[PdfNames.W] = new PdfCosNumber(1);
            cosDictionary[PdfNames.BS] = bsCosDictionary;

            // The name info is read only after /T has been written above, because it is taken from
            // this dictionary.
            nameInfo = PdfFieldNameReader.Read(cosDictionary);
            LoadWidgets();
        }

        /// <summary>
        /// When names are not enabled, nameInfo is left unset. /Lock and /V are wrapped only when
        /// they are dictionaries; otherwise the matching property stays null.
        /// </summary>
        internal PdfSignatureField(string name, PdfCosDictionary cosDictionary, bool namesEnabled)
            : base(name)
        {
            Type = PdfFieldType.Signature;

            this.cosDictionary = cosDictionary;

            var lockCosDictionary = cosDictionary[PdfNames.Lock] as PdfCosDictionary;

            if (lockCosDictionary != null)
                lockFieldAction = new PdfSignatureLockFieldAction(lockCosDictionary);

            if (namesEnabled)
                nameInfo = PdfFieldNameReader.Read(cosDictionary);

            var vCosDictionary = cosDictionary[PdfNames.V] as PdfCosDictionary;

            if (vCosDictionary != null)
                digitalSignature = new PdfDigitalSignature(vCosDictionary);

            LoadWidgets();
        }

        /// <summary>
        /// Gets or set the digital signature.
        /// </summary>
        public PdfDigitalSignature Signature
        {
            get { return digitalSignature; }

            // Assigning null removes /V, so the field is unsigned again. In both cases the
            // appearance is rebuilt to match.
            set
            {
                digitalSignature = value;

                if (digitalSignature == null)
                    cosDictionary[PdfNames.V] = null;
                else
                    cosDictionary[PdfNames.V] = digitalSignature.CosObject;

                CreateAppearance();
            }
        }

        /// <summary>
        /// Gets or sets lock field action for the digital signature.
        /// </summary>
        public PdfSignatureLockFieldAction LockFieldAction
        {
            get { return lockFieldAction; }

            // Assigning null removes /Lock. Otherwise the action's own dictionary is stored, so
            // later changes to the action show up in this field.
            set
            {
                lockFieldAction = value;
                if (lockFieldAction == null)
                    cosDictionary[PdfNames.Lock] = null;
                else
                    cosDictionary[PdfNames.Lock] = lockFieldAction.CosDictionary;
            }
        }

        /// <summary>
        /// Only the first widget is refreshed. Without a signature its normal appearance is
        /// cleared, so an unsigned field shows nothing. Widgets[0] must be a PdfSignatureWidget.
        /// </summary>
        protected internal override void CreateAppearance()
        {
            var widget = Widgets[0] as PdfSignatureWidget;

            if (digitalSignature == null)
            {
                widget.NormalAppearance = null;
                return;
            }

            widget.UpdateAppearance();
        }
    }
}
