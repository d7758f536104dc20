/*
 * Models a radio button group as one button field whose widgets are the individual radio buttons.
 * The selection is held only in each widget's Checked state, so SelectedIndex, SelectedValue,
 * Checked and the value overrides all scan Widgets in order, and the first checked widget wins.
 * Both flag properties read and rewrite FieldFlags bit by bit. Imported FDF and XFDF values go
 * through SelectedValue while ReadOnly is briefly lifted, then restored. Every widget is expected
 * to be a PdfRadioButtonWidget, or a PdfCheckWidget where an export value is read.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Navigation;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a radio button field to be added to the acro form object. 
    /// </summary>
    public class PdfRadioButtonField : PdfField
    {
        /// <summary>
        /// Initializes instance of the radio button form field with specified name.
        /// </summary>
        /// <param name="name">Radio button field name.</param>
        public PdfRadioButtonField(string name)
            : base(name)
        {
            // The dictionary starts as a Btn field with value Off, an empty Kids array and the
            // Radio flag set, which makes it a radio group rather than a checkbox.
            ValidateFieldNameFlat(name);
            
            Type = PdfFieldType.RadioButton;

            FieldDictionary[PdfNames.FT] = PdfNames.Btn;
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            FieldDictionary[PdfNames.V] = PdfNames.Off;
            FieldDictionary[PdfNames.Kids] = new PdfCosArray();
            FieldDictionary[PdfNames.Ff] = new PdfCosNumber((double)PdfRadioButtonFlags.Radio);
           
            ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
        }

        /// <summary>
        /// Wraps an existing dictionary. The name and parent dictionary are set from the argument
        /// only when nameProvided is true; LoadField then reads the rest.
        /// </summary>
        internal PdfRadioButtonField(string name, PdfCosDictionary dictionary, bool nameProvided)
            : base(name)
        {
            ValidateFieldNameFlat(name);

            Type = PdfFieldType.RadioButton;

            FieldDictionary = dictionary;

            if (nameProvided == true)
            {
                this.name = name;

                ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
            }

            LoadField();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to set radio buttons to off when they are pressed while they were previously in the on state. 
        /// True indicates that pressing a button that is already in the on state has no effect.
        /// </summary>
        public bool NoToggleToOff
        {
            get
            {
                int flags = FieldFlags;
                return (((PdfRadioButtonFlags)flags & PdfRadioButtonFlags.NoToggleToOff) == PdfRadioButtonFlags.NoToggleToOff);
            }

            set
            {
                // Read-modify-write on FieldFlags, so only this bit changes and all other flags
                // are kept.
                int flags = FieldFlags;

                if (value == true)
                {
                    flags |= (int)PdfRadioButtonFlags.NoToggleToOff;
                }
                else
                {
                    flags &= ~(int)PdfRadioButtonFlags.NoToggleToOff;
                }

                FieldFlags = flags;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether radio buttons whose widgets have the same export value 
        /// shall turn on and off in unison that is, if one is checked, all are checked.
        /// </summary>
        public bool RadiosInUnison
        {
            get
            {
                int flags = FieldFlags;
                return (((PdfRadioButtonFlags)flags & PdfRadioButtonFlags.RadiosInUnision) == PdfRadioButtonFlags.RadiosInUnision);
            }

            set
            {
                // Same read-modify-write as NoToggleToOff, for the unison bit.
                int flags = FieldFlags;

                if (value == true)
                {
                    flags |= (int)PdfRadioButtonFlags.RadiosInUnision;
                }
                else
                {
                    flags &= ~(int)PdfRadioButtonFlags.RadiosInUnision;
                }

                FieldFlags = flags;
            }
        }

        /// <summary>
        /// Gets or sets selected radio button index.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // -1 means no widget is checked; when several are checked, the lowest index is
                // returned.
                int result = -1;
                
                for (int i = 0; i < Widgets.Count; i++)
                {
                    var check = Widgets[i] as PdfRadioButtonWidget;
                    
                    if (check.Checked == true)
                    {
                        result = i;
                        break;
                    }
                }

                return result;
            }

            set
            {
                // Valid values run from -1 to Widgets.Count - 1. Example: with 3 widgets, 3 throws
                // and -1 clears the group.
                if (value < -1 || value >= Widgets.Count)
                {
                    throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex is out of range.");
                }

                if (value == -1)
                {
                    Checked = false;
                }
                else
                {
                    var radio = Widgets[value] as PdfRadioButtonWidget;
                    // Only the chosen widget is set here; other widgets are not cleared by this
                    // setter.
                    radio.Checked = true;
                }
            }
        }

        internal string SelectedValue
        {
            get
            {
                if (SelectedIndex != -1)
                {
                    var radio = Widgets[SelectedIndex] as PdfCheckWidget;

                    string result = radio.ExportValue;

                    return result;
                }

                // Null when nothing is selected, while GetFieldValue returns "" in the same case.
                return null;
            }
            set
            {
                // Null and "Off" both clear the selection without searching.
                if (value == null || value == "Off")
                {
                    SelectedIndex = -1;
                }
                else
                {
                    bool provoded = false;

                    for (int i = 0; i < Widgets.Count; i++)
                    {
                        var widget = Widgets[i] as PdfCheckWidget;
                        // Export values are compared exactly, and the first widget with a matching
                        // value is selected.
                        if (widget.ExportValue == value)
                        {
                            SelectedIndex = i;
                            provoded = true;

                            break;
                        }
                    }

                    if (provoded == false)
                    {
                        // An unmatched non-empty value throws with the field name and the value,
                        // while an unmatched empty string clears the group.
                        if (value != String.Empty)
                        {
                            throw new ArgumentOutOfRangeException("SelectedValue", "Field \"" + this.Name + "\" does not contain the value \"" + value + "\"");
                        }
                        else
                        {
                            SelectedIndex = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether radio button is check.
        /// </summary>
        public bool Checked
        {
            get
            {
                bool result = false;

                for (int i = 0; i < Widgets.Count; i++)
                {
                    var widget = Widgets[i] as PdfRadioButtonWidget;

                    // True if any widget is checked; a field with no widgets reads false.
                    result = result || widget.Checked;
                }

                return result;
            }

            set
            {
                for (int i = 0; i < Widgets.Count; i++)
                {
                    var widget = Widgets[i] as PdfRadioButtonWidget;

                    // Assigns the same state to every widget, so true checks them all and false
                    // clears the group.
                    widget.Checked = value;
                }
            }
        }

        /// <summary>
        /// Gets field value.
        /// </summary>
        protected override object GetFieldValue()
        {
            for (int i = 0; i < Widgets.Count; i++)
            {
                var radio = Widgets[i] as PdfRadioButtonWidget;
                if (radio.Checked == true)
                {
                    return radio.ExportValue;
                }
            }

            return "";
        }

        /// <summary>
        /// Sets field value.
        /// </summary>
        protected override void SetFieldValue(object value)
        {
            // Null clears every widget; a boxed bool checks or clears all of them together.
            if (value == null)
            {
                Checked = false;
            }
            else if (value.GetType() == typeof(bool))
            {
                Checked = (bool)value;
            }
            else
            {
                var text = value.ToString();

                // The group is cleared first, so an unmatched string leaves nothing checked
                // instead of throwing like SelectedValue.
                Checked = false;

                for (int i = 0; i < Widgets.Count; i++)
                {
                    var widget = Widgets[i] as PdfRadioButtonWidget;
                    
                    if (widget.ExportValue == text)
                    {
                        widget.Checked = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets field default value.
        /// </summary>
        protected override void SetFieldDefaultValue(object value)
        {
            // value and this.Value are compared as objects, so != here is reference inequality.
            if (value != this.Value)
            {
                string encodedValue;

                encodedValue = (value != null) ? value.ToString() : "";
                
                // The default is stored as a name; null becomes an empty name.
                FieldDictionary[PdfNames.DV] = new PdfCosName(encodedValue);
            }
        }

        internal override void SetFlags(FdfField reader)
        {
            var readOnly = this.ReadOnly;

            // ReadOnly is lifted so the imported value can be applied, then restored to its
            // earlier state.
            this.ReadOnly = false;

            if (reader.Value.Length > 0)
            {
                // A leading slash is stripped. Example: "/Choice1" selects the widget exporting
                // "Choice1"; an empty value changes nothing.
                int sourcePos = reader.Value.StartsWith("/") ? 1 : 0;

                SelectedValue = reader.Value.Substring(sourcePos);
            }

            this.ReadOnly = readOnly;

            base.SetFlags(reader);

            // long.MaxValue marks an absent entry. A full flags value replaces NoToggleToOff;
            // otherwise the set mask can turn it on and the clear mask can turn it off.
            if (reader.FieldFlags != long.MaxValue)
            {
                this.NoToggleToOff = ((reader.FieldFlags & (long)PdfRadioButtonFlags.NoToggleToOff) == (long)PdfRadioButtonFlags.NoToggleToOff);
            }
            else
            {
                if (reader.SetFieldFlags != long.MaxValue)
                {
                    this.NoToggleToOff = this.NoToggleToOff || ((reader.SetFieldFlags & (long)PdfRadioButtonFlags.NoToggleToOff) == (long)PdfRadioButtonFlags.NoToggleToOff);
                }

                if (reader.ClearFieldFlags != long.MaxValue)
                {
                    // The clear mask is applied after the set mask, so a bit named in both ends
                    // off.
                    this.NoToggleToOff = this.NoToggleToOff && ((reader.ClearFieldFlags & (long)PdfRadioButtonFlags.NoToggleToOff) != (long)PdfRadioButtonFlags.NoToggleToOff);
                }
            }
        }
        
        internal override void SetNonEmptyFlags(XfdfField writer)
        {
            bool readOnly = this.ReadOnly;
            this.ReadOnly = false;

            // Null or "Off" clears the selection, and an unknown non-empty value throws from
            // SelectedValue.
            this.SelectedValue = writer.Value;
            
            this.ReadOnly = readOnly;
        }
    }
}
