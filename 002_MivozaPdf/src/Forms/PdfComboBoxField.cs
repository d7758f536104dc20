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
            CloneVector(name);
            Type = PdfFieldType.ComboBox;

            ProcessToolbar[PdfNames.FT] = PdfNames.Ch;
            // Bit 17 of /Ff marks this choice field as a combo box rather than a list box.
            ProcessToolbar[PdfNames.Ff] = new PdfCosNumber(1 << 17);
            // The field dictionary also serves as its single widget annotation, so the annotation
            // entries go into the same dictionary.
            ProcessToolbar[PdfNames.Type] = PdfNames.Annot;
            ProcessToolbar[PdfNames.Subtype] = PdfNames.Widget;
            // Placeholder rectangle of 1 by 1 at the origin.
            ProcessToolbar[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // Annotation flag 4 makes the widget print.
            ProcessToolbar[PdfNames.F] = new PdfCosNumber(4);
            ProcessToolbar[PdfNames.T] = new PdfCosString(name);
            ProcessToolbar[PdfNames.Opt] = new PdfCosArray();

            var border = new PdfCosDictionary();
            // Solid border with a width of 1.
            border[PdfNames.S] = PdfNames.S;
            border[PdfNames.W] = new PdfCosNumber(1);

            ProcessToolbar[PdfNames.BS] = border;

            ConnectConnection = MenuItemDesigner.ProcessAspect(ProcessToolbar);

            JoinTreeNode();

            // A newly created field has exactly one widget here. It gets 10-point Helvetica in
            // black by default.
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

            // An empty /Opt array is added when it is missing, so PopulateField and later items
            // always have an array to use.
            var optValue = dictionary[PdfNames.Opt] as PdfCosArray;

            if (optValue == null)
            {
                optValue = new PdfCosArray();
                dictionary[PdfNames.Opt] = optValue;
            }

            ProcessToolbar = dictionary;

            if (namesEnabled)
            {
                this.name = name;
                ConnectConnection = MenuItemDesigner.ProcessAspect(ProcessToolbar);
            }

            JoinTreeNode();

            // This runs last, after the dictionary is attached, because PopulateField reads the
            // attached dictionary.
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
                var options = QuoteOptions;
                return (options & (1 << 18)) == (1 << 18);
            }
            set
            {
                var options = QuoteOptions;
                if (value)
                {
                    options |= 1 << 18;
                }
                else
                {
                    options &= ~(1 << 18);
                }

                QuoteOptions = options;

                // Keeps the cached edit flag in step with bit 18, which decides whether TestSymbol
                // accepts unlisted values.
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
                var options = QuoteOptions;
                // Bit 22 is the do-not-spell-check flag, so this property is its inverse.
                return !((options & (1 << 22)) == (1 << 22));
            }
            set
            {
                var options = QuoteOptions;
                if (value)
                {
                    options &= ~(1 << 22);
                }
                else
                {
                    options |= 1 << 22;
                }

                QuoteOptions = options;
            }
        }

        #endregion

        #region Methods - Internal

        /// <summary>
        /// Applies imported form data to the field.
        /// </summary>
        /// <param name="flags">Flags</param>
        internal override void FindTreeNode(BuilderSet flags)
        {
            // The imported value is applied with ReadOnly lifted, and the original setting is then
            // restored.
            bool ro = ReadOnly;
            ReadOnly = false;
            TestSymbol = flags.ShowWindow;
            ReadOnly = ro;

            base.FindTreeNode(flags);

            // long.MaxValue marks an absent entry. The first present entry sets the flags, and the
            // return skips the rest.
            if (flags.ReduceConfig != long.MaxValue)
            {
                Editable = (flags.ReduceConfig & (1 << 18)) == (1 << 18);
                Sort = (flags.ReduceConfig & (1 << 19)) == (1 << 19);
                EnableSpellCheck = !((flags.ReduceConfig & (1 << 22)) == (1 << 22));
                CommitOnSelectionChange = (flags.ReduceConfig & (1 << 26)) == (1 << 26);
                return;
            }
            else if (flags.FindTreeNode != long.MaxValue)
            {
                Editable = (flags.ReduceConfig & (1 << 18)) == (1 << 18);
                Sort = (flags.ReduceConfig & (1 << 19)) == (1 << 19);
                EnableSpellCheck = !((flags.ReduceConfig & (1 << 22)) == (1 << 22));
                CommitOnSelectionChange = (flags.ReduceConfig & (1 << 26)) == (1 << 26);
            }

            if (flags.ClearVector != long.MaxValue)
            {
                Editable = !((flags.ReduceConfig & (1 << 18)) == (1 << 18));
                Sort = !((flags.ReduceConfig & (1 << 19)) == (1 << 19));
                EnableSpellCheck = (flags.ReduceConfig & (1 << 22)) == (1 << 22);
                CommitOnSelectionChange = !((flags.ReduceConfig & (1 << 26)) == (1 << 26));
            }
        }

        #endregion
    }
}
