using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// PdfHideAction
    /// </summary>
    public class PdfHideAction : PdfAction
    {
        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfHideAction class.
        /// </summary>
        public PdfHideAction()
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.Hide;
        }

        internal PdfHideAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        /// <summary>
        /// Gets or sets fields to hide/show.
        /// </summary>
        public string FieldName
        {
            get { return this.CosAction.GetString("/T", ""); }
            set
            {
                this.CosAction[PdfNames.T] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets whether to hide or show fields.
        /// </summary>
        public bool Hide
        {
            get { return this.CosAction.GetBool("/H", true); }
            set
            {
                this.CosAction[PdfNames.H] = new PdfCosBoolean(value);
            }
        }
    }
}
