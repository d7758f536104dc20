/*
 * Wraps a /ResetForm action and keeps a list of field names alongside the /Fields array and the
 * exclude bit in /Flags. The list is read from /Fields once, at load time. After that, /Fields is
 * rewritten only when Fields is assigned.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Represents reset form action;
    /// </summary>
    public class PdfResetFormAction : PdfAction
    {
        #region private members

        /// <summary>
        /// The fields to reset.
        /// </summary>
        protected List<string> fields;

        #endregion

        #region public members

        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfResetFormAction class.
        /// </summary>
        public PdfResetFormAction()
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.ResetForm;

            fields = new List<string>();
        }

        #endregion

        #region internal members

        internal PdfResetFormAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            fields = new List<string>();

            // Only string elements are collected, and other entries in /Fields are skipped.
            PdfCosArray cosFields = cosAction.GetArray("/Fields", null);
            if (cosFields != null)
            {
                for (int i = 0; i < cosFields.Length; i++)
                {
                    PdfCosString cosField = cosFields.GetElement(i) as PdfCosString;
                    if (cosField != null)
                    {
                        fields.Add(cosField.Value);
                    }
                }
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets list of fields to reset.
        /// </summary>
        public List<string> Fields
        {
            get { return fields; }
            set
            {
                // A null value removes /Fields and returns before fields is reassigned, so the
                // getter still returns the earlier list.
                if (value == null)
                {
                    this.CosAction[PdfNames.Fields] = null;
                    return;
                }

                // The caller's list is stored by reference. Changes made to it later reach /Fields
                // only when Fields is assigned again.
                fields = value;

                PdfCosArray cosFields = this.CosAction[PdfNames.Fields] as PdfCosArray;
                if (cosFields == null)
                {
                    cosFields = new PdfCosArray();
                    this.CosAction[PdfNames.Fields] = cosFields;
                }

                // An existing array is cleared and refilled in place rather than replaced.
                cosFields.Clear();

                for (int i = 0; i < fields.Count; i++)
                {
                    PdfCosString cosField = new PdfCosString(fields[i]);
                    cosFields.Add(cosField);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to reset or exclude the listed fields.
        /// </summary>
        public bool ResetFields
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);
                // Bit 1 of /Flags marks the listed fields as excluded. For example, /Flags 3 gives
                // false and /Flags 2 gives true.
                return !((flags & 0x0001) == 0x0001);
            }
            set
            {
                // Writes exactly 0 or 1, so any other bits already in /Flags are dropped.
                int flags = value ? 0 : 1;
                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        #endregion
    }
}
