/*
 * Keeps the owning field's Opt array aligned with this list. Each insert, replace, removal or
 * clear applies the same change at the same index of Opt. Each item is stored there as a two-entry
 * array of value, then name. These updates run before the base collection changes and assume the
 * Opt entry already holds an array. Setting RebuildBookmark to true turns the mirroring off, so
 * items can be added to the list alone without writing them to Opt again.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the items in <see cref="PdfComboBoxField"/> or <see cref="PdfListBoxField"/> that make up the control.
    /// </summary>
    public class PdfListItemCollection : Collection<PdfListItem>
    {
        private PdfListField owningField;
        /// <summary>
        /// When true, Opt is left untouched.
        /// </summary>
        private bool skipOpt;

        #region Internal Constructors

        internal PdfListItemCollection(PdfListField owningField)
        {
            this.owningField = owningField;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// If true, do not update Opt array of owningField on insert, set, remove and clear items.
        /// </summary>
        internal bool RebuildBookmark
        {
            get { return this.skipOpt; }

            set
            {
                this.skipOpt = value;
            }
        }

        #endregion

        #region Methods

        protected override void InsertItem(int index, PdfListItem newItem)
        {
            if (!this.skipOpt)
            {
                // The new pair is inserted at the same index, so later pairs in Opt shift exactly
                // as the list entries do.
                var optArray = owningField.FieldDictionary[Core.PdfNames.Opt] as Core.Cos.PdfCosArray;

                var optItemArray = new Core.Cos.PdfCosArray();

                optItemArray.Add(new Core.Cos.PdfCosString(newItem.Value));
                optItemArray.Add(new Core.Cos.PdfCosString(newItem.Name));

                optArray.Insert(index, optItemArray);
            }

            base.InsertItem(index, newItem);

        }

        protected override void SetItem(int index, PdfListItem newItem)
        {
            if (!this.skipOpt)
            {
                var optArray = owningField.FieldDictionary[Core.PdfNames.Opt] as Core.Cos.PdfCosArray;

                var optItemArray = new Core.Cos.PdfCosArray();

                optItemArray.Add(new Core.Cos.PdfCosString(newItem.Value));
                optItemArray.Add(new Core.Cos.PdfCosString(newItem.Name));

                // Overwrites the pair in place, so Opt keeps its length.
                optArray[index] = optItemArray;
            }

            base.SetItem(index, newItem);
        }

        protected override void RemoveItem(int index)
        {
            if (!this.skipOpt)
            {
                var optArray = owningField.FieldDictionary[Core.PdfNames.Opt] as Core.Cos.PdfCosArray;

                optArray.RemoveAt(index);
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            if (!this.skipOpt)
            {
                var optArray = owningField.FieldDictionary[Core.PdfNames.Opt] as Core.Cos.PdfCosArray;

                // Empties Opt itself rather than removing the Opt entry from the field dictionary.
                optArray.Clear();
            }

            base.ClearItems();
        }

        #endregion
    }
}
