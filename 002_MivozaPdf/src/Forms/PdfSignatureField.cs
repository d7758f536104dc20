/*
 * Models a signature form field. In the public constructor one dictionary carries both the field
 * entries and the widget annotation entries, with a solid 1-unit border. The internal constructor
 * wraps an existing dictionary and builds wrappers for its /V and /Lock entries when they are
 * dictionaries. The Signature and LockFieldAction setters keep the cached wrappers and the
 * dictionary's /V and /Lock entries in step. Setting Signature also rebuilds or clears the first
 * widget's appearance through CreateAppearance.
 */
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
        /// <summary>
        /// These are cached wrappers of /V and /Lock, kept matched to the dictionary by the
        /// property setters.
        /// </summary>
        PdfDigitalSignature digitalSignature;
        PdfSignatureLockFieldAction lockFieldAction;


        /// <summary>
        /// Initializes new instance of the <see cref="PdfSignatureField"/> class.
        /// </summary>
        /// <param name="name">Field name.</param>
        public PdfSignatureField(string name)
            : base(name)
        {
            ValidateFieldNameFlat(name);

            Type = PdfFieldType.Signature;

            // /BS with /S /S gives a solid border style, and /W sets its width to 1.
            FieldDictionary[PdfNames.FT] = PdfNames.Sig;
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
            var bsCosDictionary = new PdfCosDictionary();
            bsCosDictionary[PdfNames.S] = PdfNames.S;
            bsCosDictionary[PdfNames.W] = new PdfCosNumber(1);
            FieldDictionary[PdfNames.BS] = bsCosDictionary;

            ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
            LoadField();
        }

        /// <summary>
        /// When names are not enabled, ParentFieldDictionary is left unset. /Lock and /V are wrapped only when
        /// they are dictionaries; otherwise the matching property stays null.
        /// </summary>
        internal PdfSignatureField(string name, PdfCosDictionary FieldDictionary, bool namesEnabled)
            : base(name)
        {
            Type = PdfFieldType.Signature;

            this.FieldDictionary = FieldDictionary;

            var lockCosDictionary = FieldDictionary[PdfNames.Lock] as PdfCosDictionary;

            if (lockCosDictionary != null)
                lockFieldAction = new PdfSignatureLockFieldAction(lockCosDictionary);

            if (namesEnabled)
                ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);

            // A /V of another type, or no /V, leaves Signature null.
            var vCosDictionary = FieldDictionary[PdfNames.V] as PdfCosDictionary;

            if (vCosDictionary != null)
                digitalSignature = new PdfDigitalSignature(vCosDictionary);

            LoadField();
        }

        /// <summary>
        /// Gets or set the digital signature.
        /// </summary>
        public PdfDigitalSignature Signature
        {
            get { return digitalSignature; }

            set
            {
                digitalSignature = value;

                // Clearing the signature sets /V to null, and CreateAppearance then removes the
                // widget's normal appearance so no old signature text remains drawn.
                if (digitalSignature == null)
                    FieldDictionary[PdfNames.V] = null;
                else
                    FieldDictionary[PdfNames.V] = digitalSignature.DictionaryWrapper;

                CreateAppearance();
            }
        }

        /// <summary>
        /// Gets or sets lock field action for the digital signature.
        /// </summary>
        public PdfSignatureLockFieldAction LockFieldAction
        {
            get { return lockFieldAction; }

            set
            {
                lockFieldAction = value;
                // Unlike Signature, changing the lock action stores the wrapper's own dictionary
                // under /Lock and does not rebuild any appearance.
                if (lockFieldAction == null)
                    FieldDictionary[PdfNames.Lock] = null;
                else
                    FieldDictionary[PdfNames.Lock] = lockFieldAction.CosDictionary;
            }
        }

        protected internal override void CreateAppearance()
        {
            // Only the first widget is handled, and it is expected to be a PdfSignatureWidget.
            // When a signature is present, BuildAppearance draws the signature text.
            var widget = Widgets[0] as PdfSignatureWidget;

            if (digitalSignature == null)
            {
                widget.NormalAppearance = null;
                return;
            }

            widget.BuildAppearance();
        }
    }
}
