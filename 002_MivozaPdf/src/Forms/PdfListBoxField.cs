namespace Mivoza.Pdf.Forms
{
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Pcl;
    using Mivoza.Pdf.Graphics;
	
	/// <summary>
    /// Represents a listbox field
    /// </summary>
    public class PdfListBoxField : PdfListField
    {       
        /// <summary>
        /// Creates new listbox structure in memory.
        /// </summary>
        /// <param name="name">Name of the field.</param>
        public PdfListBoxField(string name)
            : base(name)
        {
            this.ValidateFieldNameFlat(name);

            this.Type = PdfFieldType.ListBox;

            this.FieldDictionary[PdfNames.FT] = PdfNames.Ch;
            this.FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            this.FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            this.FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // Annotation flag 4 is the Print bit, so the widget is printed.
            this.FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
            this.FieldDictionary[PdfNames.T] = new PdfCosString(name);

            this.FieldDictionary[PdfNames.Opt] = new PdfCosArray();
            PdfCosDictionary borderStyle = new PdfCosDictionary();
            borderStyle[PdfNames.S] = PdfNames.S;
            borderStyle[PdfNames.W] = new PdfCosNumber(1);
            this.FieldDictionary[PdfNames.BS] = borderStyle;

            this.ParentFieldDictionary = PdfFieldUtility.SplitFullName(this.FieldDictionary);
            this.LoadField();

            // Default font and black text for the first widget; these lines rely on Widgets[0]
            // existing once JoinTreeNode has run.
            this.Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            this.Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        /// <summary>
        /// Creates new listbox structure in memory.
        /// </summary>
        internal PdfListBoxField(string fieldName, PdfCosDictionary field, bool createId)
            : base(fieldName)
        {
            this.Type = PdfFieldType.ListBox;

            // A loaded dictionary without /Opt gets an empty array written back into it, so later
            // code can rely on /Opt being an array.
            PdfCosArray options = field[PdfNames.Opt] as PdfCosArray;
            if (options == null)
            {
                options = new PdfCosArray();
                field[PdfNames.Opt] = options;
            }

            this.FieldDictionary = field;

            if (createId)
            {
                this.name = fieldName;
                this.ParentFieldDictionary = PdfFieldUtility.SplitFullName(this.FieldDictionary);
            }
            
            this.LoadField();
            this.PopulateField();
        }

        internal override void SetFlags(FdfField fdfField)
        {
            // ReadOnly is lifted only for the value update and restored before base.SetFlags
            // runs.
            bool hiddenSetting = this.ReadOnly;
            this.ReadOnly = false;

            this.TestSymbol = fdfField.Value; // update internal flags

            this.ReadOnly = hiddenSetting;

            base.SetFlags(fdfField);

            // long.MaxValue is treated as no value. 524288 is 1 << 19 and 67108864 is 1 << 26,
            // read as Sort and CommitOnSelectionChange. A value in FieldFlags wins and ends the
            // method.
            if (fdfField.FieldFlags != long.MaxValue)
            {
                this.Sort = (fdfField.FieldFlags & 524288) == 524288;
                this.CommitOnSelectionChange = (fdfField.FieldFlags & 67108864) == 67108864;
                return;
            }
            else if (fdfField.SetFieldFlags != long.MaxValue)
            {
                 this.Sort = this.Sort || (fdfField.SetFieldFlags & 524288) == 524288;
                 this.CommitOnSelectionChange = this.CommitOnSelectionChange || (fdfField.SetFieldFlags & 67108864) == 67108864;
            }

            // Applied after the SetFieldFlags branch and so overrides it: a set bit gives false,
            // and a clear one leaves the option as it is. With ClearFieldFlags = 524288, Sort
            // becomes false and CommitOnSelectionChange is kept.
            if (fdfField.ClearFieldFlags != long.MaxValue)
            {
                this.Sort = this.Sort && (fdfField.ClearFieldFlags & 524288) != 524288;
                this.CommitOnSelectionChange = this.CommitOnSelectionChange && (fdfField.ClearFieldFlags & 67108864) != 67108864;
            }
        }      
    }
}
