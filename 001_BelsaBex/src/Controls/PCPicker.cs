/*
 * Builds a picker-style input from a one-row Grid holding an editable entry, a thin gap strip and
 * a tappable arrow label. Tapping the arrow, or in select-only mode an invisible overlay across
 * the entry and gap, turns ItemSource into display strings and awaits
 * App.Instance.OpenPickerForResponse. The chosen item is then written back to Value. Value and the
 * entry text are kept in step both ways: a Value change rewrites the entry text through
 * SetValue(object), and typing replaces Value with the typed string whenever it differs from
 * Value's display text. ItemDisplayBinding names a property that is read by reflection to give
 * each item's display string.
 */
namespace BelsaBex.Controls
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using BelsaBex.Controls.Pickers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Derives from Grid so the child views can be placed in cells; the constructor fixes the
    /// three-column layout that SetSelectOnly and the arrow depend on.
    /// </summary>
    public class PCPicker : Microsoft.Maui.Controls.Grid
    {
        /// <summary>
        /// Starts false, and its change callback calls SetSelectOnly, so the overlay is added or
        /// removed each time the value changes.
        /// </summary>
        public static readonly BindableProperty SelectOnlyProperty =
            BindableProperty.Create(
                                "SelectOnly",
                                typeof(bool),
        typeof(PCPicker),
                                false,
                                BindingMode.TwoWay,
                                null,
                                new BindableProperty.BindingPropertyChangedDelegate(HandleSelectOnlyChanged));

        /// <summary>
        /// Has only a change callback: a PCDeviationPicker instance calls its CheckEnabled when the
        /// list changes, while a plain PCPicker just reads the list on the next tap.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
BindableProperty.Create(
                    "ItemSource",
                    typeof(IList),
typeof(PCPicker),
                     default(IList),
BindingMode.Default,
null,
new BindableProperty.BindingPropertyChangedDelegate(HandleItemSourceChanged));

        /// <summary>
        /// Two-way, and any change, whether from a binding or from typing, is pushed into
        /// Entry.Text by HandleTextChanged.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                                "Value",
                                typeof(object),
                                typeof(PCPicker),
                                 default(object),
                                BindingMode.TwoWay,
                                propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(HandleTextChanged));

        /// <summary>
        /// Each change is forwarded to Entry.TextColor by HandleTextColorChanged.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
             BindableProperty.Create(
                    "TextColor",
                    typeof(Microsoft.Maui.Graphics.Color),
                    typeof(PCPicker),
                   default(Microsoft.Maui.Graphics.Color),
                    BindingMode.TwoWay,
                     propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(HandleTextColorChanged));


        /// <summary>
        /// Created at field initialisation so the constructor can attach its tap recognizer and
        /// place it in column 2.
        /// </summary>
        private PickerArrowLabel ArrowLabel = new PickerArrowLabel();

        /// <summary>
        /// Stays set while one picker is open, so a second tap from the arrow or the overlay is
        /// ignored until the awaited picker returns.
        /// </summary>
        private bool Clicked;

        public PCPicker()
        {
            // One 30-unit row; column 0 takes the remaining width for the entry, column 1 is a
            // 5-unit gap and column 2 a 30-unit arrow, with no spacing between them.
            RowDefinition rd = new RowDefinition() { Height = new GridLength(30, GridUnitType.Absolute) };
            this.ColumnSpacing = 0;
            ColumnDefinition cdE = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition cdGap = new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Absolute) };
            ColumnDefinition cdA = new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Absolute) };

            this.RowDefinitions.Add(rd);
            this.ColumnDefinitions.Add(cdE);
            this.ColumnDefinitions.Add(cdGap);
            this.ColumnDefinitions.Add(cdA);
            // Same colour as the #E9EEF5 that PCPicker_PropertyChanged restores when the control
            // is enabled again.
            this.BackgroundColor = new Color(233, 238, 245);
            Entry = new IxsaNiaEntry() { HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true), VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true), FontSize = 12 };
            // Typing in the entry flows back into Value through EntryChangedEvent.
            Entry.TextChanged += EntryChangedEvent;
            GapView = new StackLayout() { HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true), VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true), BackgroundColor = Colors.White };

            TapGestureRecognizer pickerTap = new TapGestureRecognizer();
            pickerTap.Tapped += new EventHandler<TappedEventArgs>(Picker_Tapped);
            ArrowLabel.GestureRecognizers.Add(pickerTap);
            // Grid.Add takes column then row, so the gap goes in column 1, the entry in column 0
            // and the arrow in column 2.
            this.Add(GapView, 1, 0);
            this.Add(Entry, 0, 0);
            this.Add(ArrowLabel, 2, 0);

            // Listens to its own property changes so it can restyle when IsEnabled flips.
            this.PropertyChanged += PCPicker_PropertyChanged;
        }

        /// <summary>
        /// Raised only after a picker selection has set Value; it is not raised for typed text or
        /// when the picker returns null.
        /// </summary>
        public event EventHandler OnPickerSelected;

        public IxsaNiaEntry Entry { get; set; }

        public bool SelectOnly
        {
            get { return (bool)GetValue(SelectOnlyProperty); }
            set { SetValue(SelectOnlyProperty, value); }
        }

        public IList ItemSource
        {
            get { return (IList)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        /// <summary>
        /// Name of a public property read by reflection for each item's display string. When it is
        /// null or empty, each item's ToString() is shown, and Value receives the chosen string
        /// itself rather than the item.
        /// </summary>
        public string ItemDisplayBinding { get; set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Microsoft.Maui.Graphics.Color TextColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private StackLayout GapView { get; set; }

        /// <summary>
        /// Transparent overlay that SetSelectOnly creates on first use and then reuses across
        /// toggles.
        /// </summary>
        private StackLayout Tap { get; set; }

        public void PCPicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The enabled state is passed to the entry and shown by colour: light blue background,
            // white gap and green arrow when enabled, all grey when disabled.
            if (e.PropertyName == "IsEnabled")
            {
                Entry.SetEnabled(this.IsEnabled);
                if (this.IsEnabled)
                {
                    this.BackgroundColor = Color.FromArgb("#E9EEF5");
                    this.GapView.BackgroundColor = Color.FromArgb("#FFFFFF");
                    this.ArrowLabel.BackgroundColor = Color.FromArgb("#7FA621");
                }
                else
                {
                    this.BackgroundColor = Color.FromArgb("#c0c0c0");
                    this.GapView.BackgroundColor = Color.FromArgb("#c0c0c0");
                    this.ArrowLabel.BackgroundColor = Color.FromArgb("#c0c0c0");
                }
            }
        }

        private async void Picker_Tapped(object sender, TappedEventArgs e)
        {
            if (this.IsEnabled && !Clicked)
            {
                Clicked = true;
                // The item list and the display-string list are built in the same order, so an
                // index in one matches the other.
                List<object> tempList = ItemSource.Cast<object>().ToList();
                List<string> tempItemList = new List<string>();

                if (!string.IsNullOrEmpty(ItemDisplayBinding))
                {
                    // The null-conditional calls give a null display string for items that lack
                    // the named property, instead of throwing.
                    tempItemList = tempList.Select(f => f.GetType().GetProperty(ItemDisplayBinding)?.GetValue(f, null)?.ToString()).ToList();
                }
                else
                {
                    tempItemList = tempList.Select(f => f.ToString()).ToList();
                }

                // A null result means no selection, so Value stays unchanged and no event is
                // raised.
                string temp = await App.Instance.OpenPickerForResponse("", tempItemList, true);
                if (temp != null)
                {
                    if (!string.IsNullOrEmpty(ItemDisplayBinding))
                    {
                        // Maps the chosen string back to its item by position; if two items share
                        // a display string, IndexOf returns the first match, so the earlier item
                        // is selected.
                        this.Value = tempList[tempItemList.IndexOf(temp)];
                    }
                    else
                    {
                        this.Value = temp;
                    }

                    if (OnPickerSelected != null)
                    {
                        OnPickerSelected(this, EventArgs.Empty);
                    }
                }

                // Reset only after the await, so taps made while the picker is showing are
                // dropped.
                Clicked = false;
            }
        }

        public void SetSelectOnly()
        {
            // The overlay spans columns 0 and 1, covering the entry and the gap, so a tap anywhere
            // except the arrow also opens the picker; the entry is made read-only to stop typing.
            if (SelectOnly)
            {
                GapView.BackgroundColor = new Color(233, 238, 245);
                if (Tap == null)
                {
                    Tap = new StackLayout() { BackgroundColor = Colors.Transparent, VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true), HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true) };
                    TapGestureRecognizer pickerTap = new TapGestureRecognizer();
                    pickerTap.Tapped += new EventHandler<TappedEventArgs>(Picker_Tapped);
                    Tap.GestureRecognizers.Add(pickerTap);
                }

                this.Add(Tap, 0, 0);
                Microsoft.Maui.Controls.Grid.SetColumnSpan(Tap, 2);
                Entry.IsReadOnly = true;
            }
            else
            {
                GapView.BackgroundColor = Colors.White;
                this.Remove(Tap);
            }
        }

        /// <summary>
        /// Writes only the entry's display text and does not change Value itself; it is the target
        /// of Value's change callback. A string is shown as it is even when ItemDisplayBinding is
        /// set.
        /// </summary>
        public void SetValue(object value)
        {
            if (value == null)
            {
                Entry.Text = "";
            }
            else if (!(value is string) && !string.IsNullOrEmpty(ItemDisplayBinding))
            {
                Entry.Text = value.GetType().GetProperty(ItemDisplayBinding).GetValue(value, null).ToString();
            }
            else
            {
                Entry.Text = value.ToString();
            }
        }

        private void EntryChangedEvent(object sender, TextChangedEventArgs e)
        {
            // Works out Value's display text the same way SetValue(object) does, and assigns Value
            // only when the entry text differs. Example: Value is an item whose display property
            // gives "Pump" and the entry now reads "Pumpx", so Value becomes the string "Pumpx".
            // When SetValue(object) has just set the text, the two match and Value is left alone.
            // A non-string Value with no ItemDisplayBinding compares as "", so any non-empty entry
            // text replaces it with a string.
            var temp = Value;
            string text = "";
            if (temp != null && temp is string)
            {
                text = temp.ToString();
            }
            else if (temp != null && !string.IsNullOrEmpty(ItemDisplayBinding))
            {
                text = temp.GetType().GetProperty(ItemDisplayBinding).GetValue(temp, null).ToString();
            }

            if (text != Entry.Text)
            {
                Value = Entry.Text;
            }
        }

        private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The old and new values are compared by reference before the entry is updated.
            if (newValue != oldValue)
            {
                PCPicker picker = (PCPicker)bindable;
                picker.SetValue(newValue);
            }
        }

        private static void HandleTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue)
            {
                PCPicker picker = (PCPicker)bindable;
                picker.Entry.TextColor = (Microsoft.Maui.Graphics.Color)newValue;
            }
        }

        private static void HandleSelectOnlyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PCPicker picker = (PCPicker)bindable;
            picker.SetSelectOnly();
        }

        private static void HandleItemSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only PCDeviationPicker instances react to a new list, and the cast follows the type
            // check.
            if (bindable is PCDeviationPicker && oldValue != newValue)
            {
                PCDeviationPicker dev = (PCDeviationPicker)bindable;
                dev.CheckEnabled();
            }
        }
    }
}
