/*
 * Models a text form field whose options are bits in the field flags and whose value is the /V
 * string. Each option property reads or toggles one bit, and Scroll and SpellCheck map to inverted
 * DoNot bits. The setters of Multiline, Password, Comb and FileSelect also switch off options that
 * cannot be combined with them. Value changes go through SetFieldValue, which writes /V and
 * rebuilds every widget's appearance. SetFlags and SetNonEmptyFlags apply imported FDF and XFDF
 * data. The FDF path sets flags through the same properties, so the exclusions hold for imported
 * flags too.
 */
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
            // widget. The font is set after LoadField, because Widgets[0] exists only from that
            // point.
            ValidateFieldNameFlat(name);

            // As in the signature field, the field entries and the widget annotation entries share
            // one dictionary, here with /FT /Tx and a solid 1-unit border.
            Type = PdfFieldType.TextBox;

            FieldDictionary[PdfNames.FT] = PdfNames.Tx;
            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            var bsCosDictionary = new PdfCosDictionary();
            bsCosDictionary[PdfNames.S] = PdfNames.S;
            bsCosDictionary[PdfNames.W] = new PdfCosNumber(1);
            FieldDictionary[PdfNames.BS] = bsCosDictionary;

            Scroll = true;
            ReadOnly = false;
            ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
            LoadField();

            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        /// <summary>
        /// When names are not enabled, both name and ParentFieldDictionary are left at whatever the base
        /// constructor set.
        /// </summary>
        internal PdfTextBoxField(string name, PdfCosDictionary FieldDictionary, bool namesEnabled)
            : base(name)
        {
            Type = PdfFieldType.TextBox;

            this.FieldDictionary = FieldDictionary;

            if (namesEnabled)
            {
                this.name = name;
                ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
            }

            LoadField();
        }

        /// <summary>
        /// Gets or sets the text of the text box.
        /// </summary>
        public string Text
        {
            // The getter returns null when /V is absent. The setter goes through SetFieldValue, so
            // widget appearances are redrawn.
            get { return FieldDictionary.GetString("/V", null); }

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

                // Turning Multiline on clears Password and Comb. Those setters, called with false,
                // clear nothing further, so the chain stops after one step.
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
                // The stored bit is DoNotScroll, so Scroll is true while that bit is clear; the
                // public constructor's Scroll = true therefore clears it.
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
                // SpellCheck is inverted in the same way, reading true while the DoNotSpellCheck
                // bit is clear.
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

                // Turning Password on clears Multiline and Comb, mirroring the Multiline setter,
                // and the chain again ends after one step.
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

                // This tests value instead of reading the flag back, with the same effect: turning
                // Comb on clears Multiline and Password.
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

                // Turning file select on also turns spell checking off, scrolling on, and Password
                // and Multiline off. Comb is left as it was.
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
                return FieldDictionary.GetString("/DV", null);
            }
            set
            {
                // Null sets /DV to null; any other string, including an empty one, is stored as
                // is.
                if (value == null)
                    FieldDictionary[PdfNames.DV] = null;
                else
                    FieldDictionary[PdfNames.DV] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// This setter toggles only the RichText bit and changes no other option.
        /// </summary>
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
            // An absent /MaxLen reads as 0. So setting 0 on a field without the entry writes
            // nothing, while any other value writes /MaxLen.
            get { return FieldDictionary.GetInt("/MaxLen", 0); }
            set
            {
                if (MaxLength != value)
                {
                    FieldDictionary[PdfNames.MaxLen] = new PdfCosNumber(value);
                }
            }
        }

        protected override void SetFieldValue(object value)
        {
            // When the != test finds value equal to the current Value, neither /V nor the widgets
            // are touched.
            if (value != Value)
            {
                // A non-null value is stored as its ToString text, so 42 becomes the string 42 in
                // /V.
                if (value != null)
                    FieldDictionary[PdfNames.V] = new PdfCosString(value.ToString());
                else
                    FieldDictionary[PdfNames.V] = null;

                // All widgets of the field are redrawn from the new /V.
                for (int i = 0; i < Widgets.Count; i++)
                    Widgets[i].BuildAppearance();
            }
        }

        internal override void SetFlags(FdfField fdfField)
        {
            // ReadOnly is switched off for the value assignments and set back to its earlier state
            // before base.SetFlags runs.
            var readonlyFlag = ReadOnly;
            ReadOnly = false;
            Value = fdfField.Value;
            Text = fdfField.Value;
            ReadOnly = readonlyFlag;

            base.SetFlags(fdfField);

            // Int64.MaxValue marks an absent mask. A full FieldFlags mask sets every option from
            // its bits and returns, ignoring SetFieldFlags and ClearFieldFlags. The setters
            // enforce exclusions, so order matters: with both the Multiline and Password bits set,
            // Password clears Multiline, and a Comb bit clears both.
            if (fdfField.FieldFlags != Int64.MaxValue)
            {
                Multiline = (fdfField.FieldFlags & (int)PdfFieldOptions.Multiline) == (long)PdfFieldOptions.Multiline;
                Password = (fdfField.FieldFlags & (int)PdfFieldOptions.Password) == (long)PdfFieldOptions.Password;
                SpellCheck = (fdfField.FieldFlags & (int)PdfFieldOptions.DoNotSpellCheck) != (long)PdfFieldOptions.DoNotSpellCheck;
                Scroll = (fdfField.FieldFlags & (int)PdfFieldOptions.DoNotScroll) != (long)PdfFieldOptions.DoNotScroll;
                Comb = (fdfField.FieldFlags & (int)PdfFieldOptions.Combine) == (long)PdfFieldOptions.Combine;
                return;
            }
            else if (fdfField.SetFieldFlags != Int64.MaxValue)
            {
                Multiline = Multiline || (fdfField.SetFieldFlags & (int)PdfFieldOptions.Multiline) == (long)PdfFieldOptions.Multiline;
                Password = Password || (fdfField.SetFieldFlags & (int)PdfFieldOptions.Password) == (long)PdfFieldOptions.Password;
                SpellCheck = SpellCheck && (fdfField.SetFieldFlags & (int)PdfFieldOptions.DoNotSpellCheck) != (long)PdfFieldOptions.DoNotSpellCheck;
                Scroll = Scroll && (fdfField.SetFieldFlags & (int)PdfFieldOptions.DoNotScroll) != (long)PdfFieldOptions.DoNotScroll;
                Comb = Comb || (fdfField.SetFieldFlags & (int)PdfFieldOptions.Combine) == (long)PdfFieldOptions.Combine;
            }

            // A set ClearFlags bit turns the option off; an option whose bit is not set is left
            // as it is.
            if (fdfField.ClearFieldFlags != Int64.MaxValue)
            {
                Multiline = Multiline && (fdfField.ClearFieldFlags & (int)PdfFieldOptions.Multiline) != (long)PdfFieldOptions.Multiline;
                Password = Password && (fdfField.ClearFieldFlags & (int)PdfFieldOptions.Password) != (long)PdfFieldOptions.Password;
                // For the inverted options, a set DoNot bit in the clear mask turns SpellCheck or
                // Scroll back on.
                SpellCheck = SpellCheck || (fdfField.ClearFieldFlags & (int)PdfFieldOptions.DoNotSpellCheck) == (long)PdfFieldOptions.DoNotSpellCheck;
                Scroll = Scroll || (fdfField.ClearFieldFlags & (int)PdfFieldOptions.DoNotScroll) == (long)PdfFieldOptions.DoNotScroll;
                Comb = Comb && (fdfField.ClearFieldFlags & (int)PdfFieldOptions.Combine) != (long)PdfFieldOptions.Combine;
            }
        }

        internal override void SetNonEmptyFlags(XfdfField xfdfField)
        {
            // Unlike SetFlags, the XFDF import assigns only the value, with ReadOnly lifted and
            // then restored. It changes no option flags and does not call the base class.
            var readonlyFlag = ReadOnly;
            ReadOnly = false;
            Value = xfdfField.Value;
            Text = xfdfField.Value;
            ReadOnly = readonlyFlag;
        }
    }
}
