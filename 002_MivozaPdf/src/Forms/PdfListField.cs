using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a base class for list form fields (PdfComboBoxField or PdfListBoxField).
    /// </summary>
    public abstract class PdfListField : PdfField
    {
        /// <summary>
        /// Indicates whether the field value is set to a value that is not listed in the Items collection.
        /// </summary>
        protected bool isUnlistedValue;

        /// <summary>
        /// Indicates whether an unlisted value can be added to the field.
        /// </summary>
        protected bool edit;

        /// <summary>
        /// Represents the list of options that can be selected in this field.
        /// </summary>
        internal PdfListItemCollection colorSet;

        /// <summary>
        /// Represents the zero-based index of the currently selected item.
        /// </summary>
        protected int selectedIndex = -1;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PdfListField class.
        /// </summary>
        /// <param name="name">Field name.</param>
        internal PdfListField(string name)
            : base(name)
        {
            // Editing starts off here; PopulateField later reads it from bit 18 of the field flags
            // when the field is loaded from a document.
            edit = false;
            isUnlistedValue = false;
            colorSet = new PdfListItemCollection(this);
        }

        #endregion

        #region Properties - Public

        /// <summary>
        /// Gets a list of options that are contained in the current values. You can add or remove items to or from this list.
        /// </summary>
        public PdfListItemCollection Items { get { return colorSet; } }

        /// <summary>
        /// Gets or sets a value indicating whether the options are sorted alphabetically.
        /// </summary>
        public bool Sort
        {
            get
            {
                var options = FieldFlags;
                // Bit 19 of the field flags is the sort flag. Both the getter and the setter leave
                // every other bit unchanged.
                return (options & (1 << 19)) == (1 << 19);
            }
            set
            {
                var options = FieldFlags;
                if (value)
                {
                    options |= 1 << 19;
                }
                else
                {
                    options &= ~(1 << 19);
                }

                FieldFlags = options;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to commit the field value when selection changes (combo box or list box fields only).
        /// </summary>
        public bool CommitOnSelectionChange
        {
            get
            {
                var options = FieldFlags;
                // Bit 26 of the field flags is the commit-on-selection-change flag. As with Sort,
                // only this one bit is changed.
                return (options & (1 << 26)) == (1 << 26);
            }
            set
            {
                var options = FieldFlags;
                if (value)
                {
                    options |= 1 << 26;
                }
                else
                {
                    options &= ~(1 << 26);
                }

                FieldFlags = options;
            }
        }

        /// <summary>
        /// Gets or sets the selected index, updating the field value and the widget appearances when it changes.
        /// </summary>
        private int CurrentIndex
        {
            get { return selectedIndex; }
            set
            {
                // Only a real change writes the value and redraws the widgets, so assigning the
                // current index again does nothing.
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    // The value is written before the widgets redraw, because each widget reads
                    // SelectedItem back from this field while drawing.
                    base.SetFieldValue(selectedIndex != -1 ? SelectedItem.Value : null);

                    // Every widget is redrawn so that all of them show the same selected text.
                    for (var i = 0; i < Widgets.Count; i++)
                    {
                        Widgets[i].BuildAppearance();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the zero-based index of the currently selected item.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // -1 is allowed and means no selection. For example, with 3 items the valid range
                // is -1 to 2.
                if (value < -1 || value >= colorSet.Count)
                {
                    throw new System.ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex can not be lower than -1 or greater than or equal to Items.Count");
                }

                // Picking a listed item always discards any unlisted typed value.
                isUnlistedValue = false;

                CurrentIndex = value;

                // /I holds the selected index as a one-element array, such as [2]. When nothing is
                // selected, the entry is set to null.
                PdfCosArray idx = null;

                if (selectedIndex >= 0)
                {
                    idx = new PdfCosArray(new double[] { selectedIndex });
                }

                FieldDictionary[PdfNames.I] = idx;
            }
        }

        /// <summary>
        /// Gets or sets the currently selected item.
        /// </summary>
        public PdfListItem SelectedItem
        {
            get
            {
                if (selectedIndex == -1)
                {
                    return null;
                }

                return colorSet[selectedIndex];
            }
            set
            {
                // A null item gives index -1 and clears the selection; only a non-null item that
                // is not in the list is rejected.
                int idx = colorSet.IndexOf(value);

                if (idx == -1 && value != null)
                {
                    throw new System.ArgumentOutOfRangeException("SelectedItem", "The item does not exist in the field.");
                }

                isUnlistedValue = false;

                SelectedIndex = idx;
            }
        }

        #endregion

        #region Properties - Internal

        /// <summary>
        /// Gets or sets the field value.
        /// </summary>
        internal string TestSymbol
        {
            get
            {
                // An unlisted value comes from the stored field value; if none is stored, it reads
                // as an empty string rather than null.
                if (isUnlistedValue)
                {
                    if (value == null)
                    {
                        return "";
                    }

                    return value.ToString();
                }

                // null means there is neither a selection nor an unlisted value.
                if (selectedIndex == -1)
                {
                    return null;
                }

                return colorSet[selectedIndex].Value;
            }
            set
            {
                // Writes to a read-only field are ignored, so callers that must change it lift
                // ReadOnly first.
                if (!ReadOnly)
                {
                    // null clears both the selection and any unlisted value.
                    if (value == null)
                    {
                        isUnlistedValue = false;
                        CurrentIndex = -1;
                        return;
                    }

                    bool valueFound = false;

                    // Items are matched by export value, not by display name. When values repeat,
                    // the first match wins.
                    for (var i = 0; i < colorSet.Count; i++)
                    {
                        if (colorSet[i].Value == value)
                        {
                            SelectedIndex = i;
                            valueFound = true;
                            break;
                        }
                    }

                    if (!valueFound)
                    {
                        // The index stays -1 whenever the field holds a value that is not in the
                        // list. It is reset first, as the reset writes a null value.
                        CurrentIndex = -1;

                        // If editing is off, an unknown value is dropped and the field ends up
                        // with no selection.
                        if (edit)
                        {
                            isUnlistedValue = true;
                            base.SetFieldValue(value);
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods - Internal

        /// <summary>
        /// Populates the field items from the field dictionary.
        /// </summary>
        protected internal void PopulateField()
        {
            // The stored value is read before the items are built, so the matching item can be
            // preselected while loading.
            string val = FieldDictionary.GetString("/V", null);

            // Bit 18 is the same edit flag that Editable exposes.
            edit = (FieldFlags & (1 << 18)) == (1 << 18);
            // RebuildBookmark stays true while items are added from the document and is reset at
            // the end.
            colorSet.RebuildBookmark = true;

            var optArray = this.FieldDictionary[PdfNames.Opt] as PdfCosArray;

            if (optArray != null)
            {
                for (var i = 0; i < optArray.Length; i++)
                {
                    PdfListItem item = null;

                    // Each /Opt entry is either a two-element array of export value and display
                    // name, or a plain string that serves as both.
                    var tuple = optArray.GetElement(i) as PdfCosArray;

                    if (tuple != null)
                    {
                        string value = null;
                        string name = null;

                        var valueValue = tuple.GetElement(0) as PdfCosString;

                        if (valueValue != null)
                        {
                            value = valueValue.Value;
                        }

                        var nameValue = tuple.GetElement(1) as PdfCosString;

                        if (nameValue != null)
                        {
                            name = nameValue.Value;
                        }

                        // A missing half is copied from the other one. An entry that has neither
                        // is skipped.
                        if (value == null)
                        {
                            value = name;
                        }

                        if (name == null)
                        {
                            name = value;
                        }

                        if (value != null && name != null)
                        {
                            item = new PdfListItem(name, value);
                        }
                    }
                    else
                    {
                        var str = optArray.GetElement(i) as PdfCosString;

                        if (str != null)
                        {
                            item = new PdfListItem(str.Value, str.Value);

                            // A plain string entry is rewritten in place as a pair, so afterwards
                            // every /Opt entry has the same two-element form.
                            tuple = new PdfCosArray();
                            tuple.Add(new PdfCosString(str.Value));
                            tuple.Add(new PdfCosString(str.Value));

                            optArray[i] = tuple;
                        }
                    }

                    if (item != null)
                    {
                        colorSet.Add(item);

                        if (item.Value == val)
                        {
                            // The field is set directly so loading neither rewrites the value nor
                            // redraws widgets. When values repeat, the last match wins here.
                            selectedIndex = colorSet.Count - 1;
                        }
                    }
                }
            }

            colorSet.RebuildBookmark = false;
        }

        /// <summary>
        /// Sets the field value (without forcing Widget appearance updates). Normally used internally while populating field.
        /// </summary>
        /// <param name="value">Value</param>
        protected override void SetFieldValue(object value)
        {
            // null clears the selection, an int is taken as an index, and anything else is matched
            // as a value string.
            if (value == null)
            {
                CurrentIndex = -1;
                return;
            }

            if (value is int)
            {
                CurrentIndex = (int)value;
                return;
            }

            TestSymbol = value.ToString();
        }

        /// <summary>
        /// Clears the form field.
        /// </summary>
        /// <param name="flags">Flags</param>
        internal override void SetNonEmptyFlags(XfdfField flags)
        {
            // ReadOnly is lifted only for the reset and then restored, so clearing also works on
            // read-only fields.
            bool ro = ReadOnly;
            ReadOnly = false;
            TestSymbol = flags.Value;
            ReadOnly = ro;
        }

        #endregion
    }
}
