using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents the PDF text box form field.
    /// </summary>
    public class PdfTextBoxField : PdfField
    {
        /// <summary>
        /// Initializes new instance of the <see cref="PdfTextBoxField"/> class.
        /// </summary>
        /// <param name="name">Field name.</param>
        public PdfTextBoxField(string name)
            : base(name)
        {
            // Defaults: scrolling on, not read-only, and 10-point black Helvetica on the first
            // widget. The font is set after LoadWidgets, because Widgets[0] exists only from that
            // point.
            InitializeField(name);

            Type = PdfFieldType.TextBox;

            cosDictionary[PdfNames.FT] = PdfNames.Tx;
            cosDictionary[PdfNames.Type] = PdfNames.Annot;
            cosDictionary[PdfNames.Subtype] = PdfNames.Widget;
            cosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            cosDictionary[PdfNames.F] = new PdfCosNumber(4);
            cosDictionary[PdfNames.T] = new PdfCosString(name);
            var bsCosDictionary = new PdfCosDictionary();
            bsCosDictionary[PdfNames.S] = PdfNames.S;
            bsCosDictionary[PdfNames.W] = new PdfCosNumber(1);
            cosDictionary[PdfNames.BS] = bsCosDictionary;

            Scroll = true;
            ReadOnly = false;
            nameInfo = PdfFieldNameReader.Read(cosDictionary);
            LoadWidgets();

            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        /// <summary>
        /// When names are not enabled, both name and nameInfo are left at whatever the base
        /// constructor set.
        /// </summary>
        internal PdfTextBoxField(string name, PdfCosDictionary cosDictionary, bool namesEnabled)
            : base(name)
        {
            Type = PdfFieldType.TextBox;

            this.cosDictionary = cosDictionary;

            if (namesEnabled)
            {
                this.name = name;
                nameInfo = PdfFieldNameReader.Read(cosDictionary);
            }

            LoadWidgets();
        }

        /// <summary>
        /// Gets or sets the text of the text box.
        /// </summary>
        public string Text
        {
            // A missing /V reads as null rather than an empty string.
            get { return cosDictionary.GetString("/V", null); }

            set { SetFieldValue(value); }
        }

        public bool Multiline
        {
            get
            {
                var ff = FieldFlags;
                return (ff & (int)PdfFieldOptions.Multiline) == (int)PdfFieldOptions.Multiline;
            }
            set
            {
                var ff = FieldFlags;

                if (value)
                    ff |= (int)PdfFieldOptions.Multiline;
                else
                    ff &= ~(int)PdfFieldOptions.Multiline;

                FieldFlags = ff;

                // Multiline, Password and Comb exclude one another. Turning one on clears the
                // other two, and each of those setters only clears flags, so the chain ends.
                if (Multiline)
                {
                    Password = false;
                    Comb = false;
                }
            }
        }

        public bool Scroll
        {
            get
            {
                var ff = FieldFlags;
                // The flag is stored inverted (DoNotScroll), so Scroll is true when the bit is
                // clear.
                return (ff & (int)PdfFieldOptions.DoNotScroll) != (int)PdfFieldOptions.DoNotScroll;
            }
            set
            {
                var ff = FieldFlags;

                if (value)
                    ff &= ~(int)PdfFieldOptions.DoNotScroll;
                else
                    ff |= ((int)PdfFieldOptions.DoNotScroll);

                FieldFlags = ff;
            }
        }

        public bool SpellCheck
        {
            get
            {
                var ff = FieldFlags;
                return (ff & (int)PdfFieldOptions.DoNotSpellCheck) != (int)PdfFieldOptions.DoNotSpellCheck;
            }
            set
            {
                var ff = FieldFlags;

                if (value)
                    ff &= ~(int)PdfFieldOptions.DoNotSpellCheck;
                else
                    ff |= ((int)PdfFieldOptions.DoNotSpellCheck);

                FieldFlags = ff;
            }
        }

        public bool Password
        {
            get
            {
                var ff = FieldFlags;
                return ((ff & (int)PdfFieldOptions.Password) == (int)PdfFieldOptions.Password);
            }
            set
            {
                var ff = FieldFlags;

                if (value)
                    ff |= ((int)PdfFieldOptions.Password);
                else
                    ff &= ~(int)PdfFieldOptions.Password;

                FieldFlags = ff;

                if (Password)
                {
                    Multiline = false;
                    Comb = false;
                }
            }
        }


        public bool Comb
        {
            get
            {
                int ff = FieldFlags;
                return (ff & (int)PdfFieldOptions.Combine) == (int)PdfFieldOptions.Combine;
            }
            set
            {
                int ff = FieldFlags;

                if (value)
                    ff |= (int)PdfFieldOptions.Combine;
                else
                    ff &= ~(int)PdfFieldOptions.Combine;

                FieldFlags = ff;

                if (value)
                {
                    Multiline = false;
                    Password = false;
                }
            }
        }

        public bool FileSelect
        {
            get
            {
                var ff = FieldFlags;
                return (ff & (int)PdfFieldOptions.FileSelect) == (int)PdfFieldOptions.FileSelect;
            }
            set
            {
                var ff = FieldFlags;

                if (value)
                    ff |= (int)PdfFieldOptions.FileSelect;
                else
                    ff &= ~(int)PdfFieldOptions.FileSelect;

                FieldFlags = ff;

                // Turning on FileSelect also turns off spell check, password and multiline, and
                // turns scrolling on.
                if (FileSelect)
                {
                    SpellCheck = false;
                    Scroll = true;
                    Password = false;
                    Multiline = false;
                }
            }
        }

        public string DefaultValue
        {
            get
            {
                return cosDictionary.GetString("/DV", null);
            }
            set
            {
                if (value == null)
                    cosDictionary[PdfNames.DV] = null;
                else
                    cosDictionary[PdfNames.DV] = new PdfCosString(value);
            }
        }

        internal bool RichText
        {
            get
            {
                var ff = FieldFlags;
                return ((ff & (int)PdfFieldOptions.RichText) == (int)PdfFieldOptions.RichText);
            }
            set
            {
                var ff = FieldFlags;

                if (value)
                    ff |= (int)PdfFieldOptions.RichText;
                else
                    ff &= ~(int)PdfFieldOptions.RichText;

                FieldFlags = ff;
            }
        }

        /// <summary>
        /// Gets or sets maximum number of characters that can be entered in the text box.
        /// </summary>
        public int MaxLength
        {
            get { return cosDictionary.GetInt32("/MaxLen", 0); }
            set
            {
                // /MaxLen is written only when the value changes, so setting 0 on a field without
                // /MaxLen (which reads as 0) adds no entry.
                if (MaxLength != value)
                {
                    cosDictionary[PdfNames.MaxLen] = new PdfCosNumber(value);
                }
            }
        }

        protected override void SetFieldValue(object value)
        {
            // This compares references, so an equal string from a different instance still
            // rewrites /V and redraws every widget.
            if (value != Value)
            {
                if (value != null)
                    cosDictionary[PdfNames.V] = new PdfCosString(value.ToString());
                else
                    cosDictionary[PdfNames.V] = null;

                for (int i = 0; i < Widgets.Count; i++)
                    Widgets[i].UpdateAppearance();
            }
        }

        internal override void ImportFdfField(FdfFieldInfo fdfField)
        {
            // Read-only is lifted for the duration of the import, presumably so the value can be
            // written. It is then restored.
            var readonlyFlag = ReadOnly;
            ReadOnly = false;
            Value = fdfField.Value;
            Text = fdfField.Value;
            ReadOnly = readonlyFlag;

            base.ImportFdfField(fdfField);

            // Flags replaces the five options outright and skips ClearFlags. Int64.MaxValue means
            // the entry is absent.
            if (fdfField.Flags != Int64.MaxValue)
            {
                Multiline = (fdfField.Flags & (int)PdfFieldOptions.Multiline) == (long)PdfFieldOptions.Multiline;
                Password = (fdfField.Flags & (int)PdfFieldOptions.Password) == (long)PdfFieldOptions.Password;
                SpellCheck = (fdfField.Flags & (int)PdfFieldOptions.DoNotSpellCheck) != (long)PdfFieldOptions.DoNotSpellCheck;
                Scroll = (fdfField.Flags & (int)PdfFieldOptions.DoNotScroll) != (long)PdfFieldOptions.DoNotScroll;
                Comb = (fdfField.Flags & (int)PdfFieldOptions.Combine) == (long)PdfFieldOptions.Combine;
                return;
            }
            else if (fdfField.SetFlags != Int64.MaxValue)
            {
                // SetFlags is applied only when Flags is absent. ClearFlags can then still
                // override it below.
                Multiline = (fdfField.SetFlags & (int)PdfFieldOptions.Multiline) == (long)PdfFieldOptions.Multiline;
                Password = (fdfField.SetFlags & (int)PdfFieldOptions.Password) == (long)PdfFieldOptions.Password;
                SpellCheck = (fdfField.SetFlags & (int)PdfFieldOptions.DoNotSpellCheck) != (long)PdfFieldOptions.DoNotSpellCheck;
                Scroll = (fdfField.SetFlags & (int)PdfFieldOptions.DoNotScroll) != (long)PdfFieldOptions.DoNotScroll;
                Comb = (fdfField.SetFlags & (int)PdfFieldOptions.Combine) == (long)PdfFieldOptions.Combine;
            }

            // A set ClearFlags bit turns the option off, and any option whose bit is not set is
            // turned on, including Multiline, Password and Comb.
            if (fdfField.ClearFlags != Int64.MaxValue)
            {
                Multiline = (fdfField.ClearFlags & (int)PdfFieldOptions.Multiline) != (long)PdfFieldOptions.Multiline;
                Password = (fdfField.ClearFlags & (int)PdfFieldOptions.Password) != (long)PdfFieldOptions.Password;
                SpellCheck = (fdfField.ClearFlags & (int)PdfFieldOptions.DoNotSpellCheck) == (long)PdfFieldOptions.DoNotSpellCheck;
                Scroll = (fdfField.ClearFlags & (int)PdfFieldOptions.DoNotScroll) == (long)PdfFieldOptions.DoNotScroll;
                Comb = (fdfField.ClearFlags & (int)PdfFieldOptions.Combine) != (long)PdfFieldOptions.Combine;
            }
        }

        internal override void ImportXfdfField(XfdfFieldInfo xfdfField)
        {
            // XFDF import sets only the value. Field flags are left unchanged.
            var readonlyFlag = ReadOnly;
            ReadOnly = false;
            Value = xfdfField.Value;
            Text = xfdfField.Value;
            ReadOnly = readonlyFlag;
        }
    }
}
