/*
 * Combines a text entry with a list picker in one 30-unit-high row. Typed text and picked values
 * both end up in the bindable Text. Edits to the inner Entry flow into Text, and changes to Text
 * flow back into Entry, truncated to Entry.MaxLength. Tapping the arrow builds display strings
 * from ItemSource and awaits App.Instance.OpenPickerForResponse. SelectOnly adds an overlay that
 * sends taps to the inner Picker instead of the Entry. Enabled drives the colours and the Picker
 * through SetEnabled.
 */
using BelsaBex.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BelsaBex.Controls;

public class IxsaNiaAutoEntry : Grid
{
    public static readonly BindableProperty SelectOnlyProperty =
        BindableProperty.Create(nameof(SelectOnly), typeof(bool), typeof(IxsaNiaAutoEntry),false, BindingMode.TwoWay, propertyChanged: HandleSelectOnlyChanged);

    public static readonly BindableProperty EnabledProperty =
        BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(IxsaNiaAutoEntry),true, BindingMode.TwoWay, propertyChanged: HandleEnabledChanged);



    /// <summary>
    /// Must be non-null before the arrow is tapped, because Picker_Tapped enumerates it; changes
    /// are also passed to Picker.ItemsSource.
    /// </summary>
    public static readonly BindableProperty ItemSourceProperty =
        BindableProperty.Create(nameof(ItemSource), typeof(IList), typeof(IxsaNiaAutoEntry), defaultBindingMode: BindingMode.Default, propertyChanged: HandleSourceChanged);


    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(IxsaNiaAutoEntry), defaultBindingMode: BindingMode.TwoWay, propertyChanged: HandleTextChanged);

    public static readonly BindableProperty UnitProperty =
        BindableProperty.Create(nameof(Unit), typeof(string), typeof(IxsaNiaAutoEntry), defaultBindingMode: BindingMode.TwoWay, propertyChanged: HandleUnitChanged);

    public IxsaNiaEntry Entry { get; set; }
    public IxsaNiaPicker Picker { get; set; }

    private StackLayout GapView { get; set; }

    private StackLayout Tap { get; set; }
    
    private PickerArrowLabel ArrowLabel { get; set; }

    private IxsaNiaUnitLabel UnitLabel { get; set; }

    public bool SelectOnly {
        get => (bool)GetValue(SelectOnlyProperty);
        set => SetValue(SelectOnlyProperty, value);
    }
    public bool Enabled {
        get => (bool)GetValue(EnabledProperty);
        set => SetValue(EnabledProperty, value);
    }
    public IList ItemSource {
        get => (IList)GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }

    /// <summary>
    /// Name of a public property read from each item by reflection; when empty, ToString is used
    /// instead.
    /// </summary>
    public string ItemDisplayBinding { get; set; }
    public string Text {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string Unit {
        get => (string)GetValue(UnitProperty);
        set => SetValue(UnitProperty, value);
    }

    /// <summary>
    /// Raised with a null sender only after a picked value has been written to Text.
    /// </summary>
    public EventHandler PickerSelected;
    /// <summary>
    /// Set while the list is open, so a second tap cannot open another list before the first answer
    /// arrives.
    /// </summary>
    private bool Clicked = false;

    /// <summary>
    /// Columns are star, 30, 5 and 30 wide: Entry spans 0–1, the unit label sits in 1, the gap in
    /// 2, and Picker and arrow in 3.
    /// </summary>
    public IxsaNiaAutoEntry()
    {
        this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute)});
        this.ColumnSpacing = 0;
        this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
        this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) });
        this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });

        this.BackgroundColor = new Microsoft.Maui.Graphics.Color(233, 238, 245);

        Entry = new IxsaNiaEntry() {
            HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
            VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
            FontSize = 12,
            BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
            IsSpellCheckEnabled = true,
            IsTextPredictionEnabled = false
        };
        Entry.TextChanged += EntryChangedEvent;

        GapView = new StackLayout { HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true), VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true), BackgroundColor = Microsoft.Maui.Graphics.Colors.White };
        Picker = new IxsaNiaPicker() {
            HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
            VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
            IsVisible = true
        };
        ArrowLabel = new PickerArrowLabel(false);

        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += Picker_Tapped;

        ArrowLabel.GestureRecognizers.Add(tapGestureRecognizer);

        this.Add(Picker, 3, 0);
        this.Add(GapView, 2, 0);
        this.Add(Entry, 0, 0);
        Grid.SetColumnSpan(Entry, 2);
        // Added after Picker in the same cell, so the arrow is drawn over it and receives taps on
        // column 3.
        this.Add(ArrowLabel, 3, 0);

        // Applies the enabled colours at construction, using IsEnabled, which defaults to true.
        SetEnabled(IsEnabled);

    }

    private async void Picker_Tapped(object? sender, TappedEventArgs e)
    {
        if (!IsEnabled || Clicked) return;
        Clicked = true;
        var list = ItemSource.Cast<Object>().ToList();
        List<string> strings = new List<string>();
        // An item without the named property, or with a null value, gives a null string in the
        // list.
        if (!string.IsNullOrEmpty(ItemDisplayBinding))
            strings = list.Select((f) => f.GetType().GetProperty(ItemDisplayBinding)?.GetValue(f, null)?.ToString()).ToList();
        else
            strings = list.Select((f) => f.ToString()).ToList();

        // A null answer is treated as a cancel, and Text stays unchanged.
        var answer = await App.Instance.OpenPickerForResponse("", strings, true);
        if (answer != null)
        {
            LogManager.AddAction("Answer not null '" + answer + "'");
            // An answer longer than MaxLength is cut, e.g. "Granite" with MaxLength 5 becomes
            // "Grani".
            if (Entry.MaxLength < answer.Length)
            {
                answer = answer.Substring(0, Entry.MaxLength);
            }                    
            LogManager.AddAction("final answer '" + answer + "'");

            var bloo = MainThread.IsMainThread;
            LogManager.AddAction("is main = " + bloo.ToString());            
            // Setting Text runs HandleTextChanged, which writes Entry.Text; Entry's TextChanged
            // then writes the same value back to Text.
            Text = answer;
            
            if (PickerSelected != null)
                PickerSelected(null, EventArgs.Empty);
        }
        else
        {
            LogManager.AddAction("Answer is null");
            var bloo = MainThread.IsMainThread;
            LogManager.AddAction("is main = " + bloo.ToString());
        }
        // Released after either outcome, so the next tap can open the list again.
        Clicked = false;
    }
    /// <summary>
    /// Turning SelectOnly on covers the typing area with a tap layer that focuses the inner Picker;
    /// turning it off removes the layer.
    /// </summary>
    public void SetSelectOnly()
    {
        if (SelectOnly)
        {
            if (Tap == null)
            {
                Tap = new StackLayout { };
                // Spans columns 0–2 from column 0, covering the entry, unit and gap but leaving
                // the arrow column free.
                Grid.SetColumnSpan(Tap, 3);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    Picker.Focus();
                };
                Tap.GestureRecognizers.Add(tapGestureRecognizer);
            }
            // Added each time SelectOnly becomes true; GapView is re-added only if it is missing.
            this.Add(Tap, 0, 0);
            if (!this.Contains(GapView)) this.Add(GapView, 2, 0);

        }
        else
        {
            this.GapView.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
            this.Remove(Tap);
        }
    }
    /// <summary>
    /// Sets IsEnabled, which Picker_Tapped checks, and passes the state to Picker; disabled paints
    /// both the control and the arrow grey.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        IsEnabled = enabled;
        Picker.SetEnabled(enabled);
        if (IsEnabled)
        {
            BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#E9EEF5");
            ArrowLabel.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#7FA621");
        }
        else
        {
            BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#c0c0c0");
            ArrowLabel.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#c0c0c0");
        }
    }
    /// <summary>
    /// Empty Unit with an existing label removes the label; empty Unit with no label still creates
    /// and adds one with empty text.
    /// </summary>
    public void SetUnit()
    {
        if (String.IsNullOrEmpty(Unit) && UnitLabel != null)
        {
            Remove(UnitLabel);
            return;
        }
        if (UnitLabel == null)
            UnitLabel = new IxsaNiaUnitLabel();
        UnitLabel.Text = Unit;
        // Placed in column 1, the second column of Entry's span, so it overlaps the right end of
        // the text area.
        this.Add(UnitLabel, 1, 0);
    }
    /// <summary>
    /// Copies every keystroke into Text, so bindings see each edit.
    /// </summary>
    private void EntryChangedEvent(object sender, TextChangedEventArgs e)
    {
        Text = Entry.Text;
    }
    private static void HandleSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (oldValue != newValue) ((IxsaNiaAutoEntry)bindable).Picker.ItemsSource = (IList)newValue;
    }
    /// <summary>
    /// Null becomes an empty Entry; other values are truncated to Entry.MaxLength before being
    /// written to Entry.
    /// </summary>
    private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (oldValue != newValue)
        {
            if (newValue == null)
            {
                ((IxsaNiaAutoEntry)bindable).Entry.Text = "";
                return;
            }
            // With an all-caps keyboard, a change in letter case alone is ignored, e.g. "abc" to
            // "ABC", so Entry keeps its displayed text.
            if (((IxsaNiaAutoEntry)bindable).Entry.KeyboardType == KeyboardTypes.CapitalizeAll)
            {
                if (oldValue != null && oldValue.ToString().ToUpper() == newValue.ToString().ToUpper()) return;
            }
            string answer = (string)newValue;
            if (answer.Length > ((IxsaNiaAutoEntry)bindable).Entry.MaxLength)
            {
                answer = answer.Substring(0, ((IxsaNiaAutoEntry)bindable).Entry.MaxLength);
            }
            ((IxsaNiaAutoEntry)bindable).Entry.Text = answer;
        }
    }
    private static void HandleUnitChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Rebuilds the unit label for the new Unit value.
        if (oldValue != newValue) ((IxsaNiaAutoEntry)bindable).SetUnit();
    }
    private static void HandleEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Sends the new Enabled value through SetEnabled.
        if (oldValue != newValue) ((IxsaNiaAutoEntry)bindable).SetEnabled((bool)newValue);
    }
    private static void HandleSelectOnlyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Re-runs SetSelectOnly, which reads the current SelectOnly value.
        if (oldValue != newValue) ((IxsaNiaAutoEntry)bindable).SetSelectOnly();
    }
}
