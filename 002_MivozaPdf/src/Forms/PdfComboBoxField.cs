/*
 * Builds and configures a choice form field whose flags mark it as a combo box, either from
 * scratch or around a dictionary read from a document. The public constructor fills one dictionary
 * with both field and widget entries: choice type, the combo flag, a placeholder rectangle, an
 * empty option array and a border style. It then loads the field and gives the first widget a
 * default font and color. The loading constructor keeps the given dictionary, makes sure it has an
 * Opt array, and fills the item list from it through PopulateField. Editable and EnableSpellCheck
 * each read and write one bit of FieldFlags, and SetFlags applies imported data to the value and
 * to these bits.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a combo box (drop-down list) form field.
    /// </summary>
    public class PdfComboBoxField : PdfListField
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfComboBoxField class.
        /// </summary>
        /// <param name="name">Field name.</param>
        public PdfComboBoxField(string name)
            : base(name)
        {
            ValidateFieldNameFlat(name);
            Type = PdfFieldType.ComboBox;

            FieldDictionary[PdfNames.FT] = PdfNames.Ch;
            // The value 1 << 17 = 131072 sets only the combo box bit. Every other flag, including
            // Editable (bit 18), starts cleared.
            FieldDictionary[PdfNames.Ff] = new PdfCosNumber(1 << 17);
            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            // A placeholder 1 by 1 rectangle at the origin.
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // The value 4 sets the annotation's Print flag.
            FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            FieldDictionary[PdfNames.Opt] = new PdfCosArray();

            var border = new PdfCosDictionary();
            border[PdfNames.S] = PdfNames.S;
            border[PdfNames.W] = new PdfCosNumber(1);

            FieldDictionary[PdfNames.BS] = border;

            ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);

            LoadField();

            // Widgets[0] is indexed right after LoadField, so this dictionary must load as at
            // least one widget. The font and color are set only on that first widget.
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        /// <summary>
        /// Initializes a new instance of the PdfComboBoxField class.
        /// </summary>
        /// <param name="name">Field name.</param>
        internal PdfComboBoxField(string name, PdfCosDictionary dictionary, bool namesEnabled)
            : base(name)
        {
            Type = PdfFieldType.ComboBox;

            // A missing or non-array Opt entry is replaced by an empty array, which is written
            // back into the dictionary so PopulateField always finds an array there.
            var optValue = dictionary[PdfNames.Opt] as PdfCosArray;

            if (optValue == null)
            {
                optValue = new PdfCosArray();
                dictionary[PdfNames.Opt] = optValue;
            }

            FieldDictionary = dictionary;

            // Only when namesEnabled is set does the field store the given name and split its full
            // name; otherwise only the name passed to the base constructor applies.
            if (namesEnabled)
            {
                this.name = name;
                ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
            }

            LoadField();

            // This runs after FieldDictionary is assigned, because it reads the Opt, V and flag
            // entries from that dictionary.
            PopulateField();
        }

        #endregion

        #region Properties - Public

        /// <summary>
        /// Gets or sets a value indicating whether an unlisted value can be selected.
        /// </summary>
        public bool Editable
        {
            get
            {
                var options = FieldFlags;
                // Bit 18 (262144) is the edit flag. For example, Ff 393216 (bits 17 and 18) reads
                // as true.
                return (options & (1 << 18)) == (1 << 18);
            }
            set
            {
                var options = FieldFlags;
                if (value)
                {
                    options |= 1 << 18;
                }
                else
                {
                    options &= ~(1 << 18);
                }

                FieldFlags = options;

                // Keeps the inherited edit field in step with the flag, because the TestSymbol
                // setter checks edit before it accepts a value that is not in the list.
                edit = Editable;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the field is spell checked.
        /// </summary>
        public bool EnableSpellCheck
        {
            get
            {
                var options = FieldFlags;
                // Bit 22 is the do-not-spell-check flag, so the property is its inverse: a cleared
                // bit means spell checking is on.
                return !((options & (1 << 22)) == (1 << 22));
            }
            set
            {
                var options = FieldFlags;
                if (value)
                {
                    options &= ~(1 << 22);
                }
                else
                {
                    options |= 1 << 22;
                }

                FieldFlags = options;
            }
        }

        #endregion

        #region Methods - Internal

        /// <summary>
        /// Applies imported form data to the field.
        /// </summary>
        /// <param name="flags">Flags</param>
        internal override void SetFlags(FdfField flags)
        {
            // ReadOnly is lifted while the value is written, because the TestSymbol setter ignores
            // writes to a read-only field. It is restored afterwards.
            bool ro = ReadOnly;
            ReadOnly = false;
            TestSymbol = flags.Value;
            ReadOnly = ro;

            base.SetFlags(flags);

            // long.MaxValue marks an absent entry. A full FieldFlags value replaces all four bits
            // and returns, so any set and clear masks are skipped. Otherwise the set mask turns
            // bits on first and the clear mask then turns bits off.
            if (flags.FieldFlags != long.MaxValue)
            {
                Editable = (flags.FieldFlags & (1 << 18)) == (1 << 18);
                Sort = (flags.FieldFlags & (1 << 19)) == (1 << 19);
                EnableSpellCheck = !((flags.FieldFlags & (1 << 22)) == (1 << 22));
                CommitOnSelectionChange = (flags.FieldFlags & (1 << 26)) == (1 << 26);
                return;
            }
            else if (flags.SetFieldFlags != long.MaxValue)
            {
                Editable = Editable || (flags.SetFieldFlags & (1 << 18)) == (1 << 18);
                Sort = Sort || (flags.SetFieldFlags & (1 << 19)) == (1 << 19);
                // Spell checking is inverted, so a set bit 22 turns it off: it stays on only if it
                // was on and the mask lacks bit 22.
                EnableSpellCheck = EnableSpellCheck && !((flags.SetFieldFlags & (1 << 22)) == (1 << 22));
                CommitOnSelectionChange = CommitOnSelectionChange || (flags.SetFieldFlags & (1 << 26)) == (1 << 26);
            }

            if (flags.ClearFieldFlags != long.MaxValue)
            {
                Editable = Editable && !((flags.ClearFieldFlags & (1 << 18)) == (1 << 18));
                Sort = Sort && !((flags.ClearFieldFlags & (1 << 19)) == (1 << 19));
                // With the inversion, clearing bit 22 turns spell checking on.
                EnableSpellCheck = EnableSpellCheck || (flags.ClearFieldFlags & (1 << 22)) == (1 << 22);
                CommitOnSelectionChange = CommitOnSelectionChange && !((flags.ClearFieldFlags & (1 << 26)) == (1 << 26));
            }
        }

        #endregion
    }
}
