using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Views.Generic;
using BelsaBex.Views.Settings;

namespace BelsaBex.Views.Certificates.MinorWorks182;

public partial class Page3_18_2 : ContentView, ISliderView
{
    private IxsaNiaSerialAutoEntry multifunction;
    private IxsaNiaSerialAutoEntry continuity;
    private IxsaNiaSerialAutoEntry resistance;
    private IxsaNiaSerialAutoEntry earth_fault;
    private IxsaNiaSerialAutoEntry rcd;
    private IxsaNiaSerialAutoEntry electrode;

    /// <summary>
    /// Minor-works page for essential tests and test instrument serial numbers; the fields bind to
    /// the certificate's minor_works, so edits go straight into the model.
    /// </summary>
    public Page3_18_2()
    {
        // Builds the scrollable header and the test grid in code; every input binds to a path
        // under Certificate.minor_works of the binding context, so the model itself holds the
        // values. Save asks the minor-works model to persist itself, and Load does nothing. The
        // earth-fault entry's MaxZsExceeded event runs EarthFaultBlur, which checks the typed
        // value against 80% of max_zs.
        InitializeComponent();
    }

    public void Load()
    {
    }

    public void Save()
    {
        // If the shell, its certificate or minor_works is null, the chain stops and nothing is
        // saved.
        CertificateShell.Instance?.ViewModel.Certificate?.minor_works?.Save(true, true);
    }

    /// <summary>
    /// Warns when the maximum measured Zs exceeds 80% of the certificate's max_zs.
    /// </summary>
    private async void EarthFaultBlur(object sender, EventArgs e)
    {
        // If either the entered Zs or max_zs fails to parse as a double, the method ends without a
        // warning.
        if (double.TryParse(((IxsaNiaMaxEarthFaultUnitEntry)sender).Entry.Text, out var zs))
        {
            if (double.TryParse(CertificateShell.Instance?.ViewModel.Certificate?.minor_works.max_zs, out var zsiv))
            {
                // For example, max_zs "1.37" gives 1.37 / 100 * 80 = 1.096, rounded to 1.1, so an
                // entered 1.2 shows the alert.
                var zsmax = Math.Round((zsiv / 100d) * 80, 2);
                if (zs > zsmax)
                {
                    await App.Instance.DisplayAlert("Warning", "Value exceeds max permitted 80% Zs value", "OK");
                }
            }
        }
    }

    /// <summary>
    /// Opens Engineer Management, where serial numbers are assigned to engineers for the serial
    /// lists of this page.
    /// </summary>
    private void SettingsClicked(object sender, EventArgs e)
    {
        Navigation.PushModalAsync(new Engineers(false, null, true));
    }

    /// <summary>
    /// These attributes tell the nullable checker that the six serial-entry fields are set once
    /// this method returns, so the constructor passes without warnings.
    /// </summary>
    [MemberNotNull("multifunction")]
    [MemberNotNull("continuity")]
    [MemberNotNull("resistance")]
    [MemberNotNull("earth_fault")]
    [MemberNotNull("rcd")]
    [MemberNotNull("electrode")]
    private void InitializeComponent()
    {
        var paleBlue = new Color(0.9137255f, 0.93333334f, 0.9607843f, 1f);
        const string minorWorks = "Certificate.minor_works.";

        this.SetValue(VisualElement.BackgroundColorProperty, paleBlue);

        var SvView = new ScrollView();
        SvView.SetValue(ScrollView.OrientationProperty, ScrollOrientation.Vertical);

        var StackWrapper = new StackLayout();
        StackWrapper.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
        StackWrapper.SetValue(StackBase.SpacingProperty, 10d);

        // Header with the page title and the certificate reference
        var RootGrid = new Grid();
        RootGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
        RootGrid.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
        RootGrid.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(10d));
        RootGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection(new ColumnDefinition[] { new ColumnDefinition(GridLength.Star), new ColumnDefinition(new GridLength(150d)), new ColumnDefinition(new GridLength(150d)) }));
        RootGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection(new RowDefinition[] { new RowDefinition(new GridLength(30d)) }));
        RootGrid.SetValue(Grid.ColumnSpacingProperty, 10d);

        var titleLabel = new Label();
        titleLabel.SetValue(VisualElement.StyleProperty, (Style)Application.Current!.Resources["TitleLabel"]);
        titleLabel.SetValue(Label.TextProperty, "Part 3 - Essential Tests");
        RootGrid.Children.Add(titleLabel);

        var referenceLabel = new IxsaNiaFieldLabel();
        referenceLabel.SetValue(Label.TextProperty, "Certificate Reference:");
        referenceLabel.SetValue(Grid.ColumnProperty, 1);
        referenceLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.End);
        RootGrid.Children.Add(referenceLabel);

        var jobNoEntry = new IxsaNiaGreyEntry();
        jobNoEntry.SetBinding(Entry.TextProperty, new Binding("Certificate.job_no"));
        jobNoEntry.SetValue(VisualElement.IsEnabledProperty, false);
        jobNoEntry.SetValue(Grid.ColumnProperty, 2);
        RootGrid.Children.Add(jobNoEntry);
        StackWrapper.Children.Add(RootGrid);

        // Test results
        var TestsGrid = new Grid();
        TestsGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
        TestsGrid.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
        TestsGrid.SetValue(Grid.ColumnSpacingProperty, 10d);
        TestsGrid.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(10d));
        TestsGrid.SetValue(Grid.RowSpacingProperty, 10d);
        for (int i = 0; i < 13; i++)
            TestsGrid.RowDefinitions.Add(new RowDefinition(new GridLength(30d)));
        TestsGrid.RowDefinitions.Add(new RowDefinition(new GridLength(2d)));
        TestsGrid.RowDefinitions.Add(new RowDefinition(new GridLength(50d)));
        for (int i = 0; i < 6; i++)
            TestsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        void Place(BindableObject view, int row, int column, int columnSpan = 1)
        {
            view.SetValue(Grid.RowProperty, row);
            view.SetValue(Grid.ColumnProperty, column);
            if (columnSpan > 1)
                view.SetValue(Grid.ColumnSpanProperty, columnSpan);
        }

        void FieldLabel(string text, int row, int column, int columnSpan = 1, TextAlignment? alignment = TextAlignment.End)
        {
            var label = new IxsaNiaFieldLabel();
            label.SetValue(Label.TextProperty, text);
            if (alignment.HasValue)
                label.SetValue(Label.HorizontalTextAlignmentProperty, alignment.Value);
            Place(label, row, column, columnSpan);
            TestsGrid.Children.Add(label);
        }

        void ValueButton(string path, int row, int column, bool allowsLim = true, bool allowsNo = true)
        {
            var button = new IxsaNiaValueButton();
            button.SetValue(VisualElement.BackgroundColorProperty, paleBlue);
            button.SetBinding(IxsaNiaValueButton.ValueProperty, new Binding(minorWorks + path));
            button.AllowsLim = allowsLim;
            button.AllowsNa = true;
            button.AllowsNo = allowsNo;
            button.AllowsYes = true;
            Place(button, row, column);
            TestsGrid.Children.Add(button);
        }

        void UnitEntry(IxsaNiaUnitEntry entry, string unit, string path, int row, int column)
        {
            entry.Keyboard = Keyboard.Numeric;
            entry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 7);
            entry.Unit = unit;
            entry.SetBinding(IxsaNiaUnitEntry.TextProperty, new Binding(minorWorks + path));
            Place(entry, row, column);
            TestsGrid.Children.Add(entry);
        }

        void AutoEntry(IxsaNiaAutoEntry entry, string? unit, string path, int row, int column)
        {
            if (unit != null)
                entry.SetValue(IxsaNiaAutoEntry.UnitProperty, unit);
            entry.SetBinding(IxsaNiaAutoEntry.TextProperty, new Binding(minorWorks + path));
            Place(entry, row, column);
            TestsGrid.Children.Add(entry);
        }

        void RingEntry(string path, int row, int column)
        {
            var entry = new IxsaNiaEntry();
            entry.SetValue(InputView.MaxLengthProperty, 7);
            entry.SetBinding(Entry.TextProperty, new Binding(minorWorks + path, BindingMode.TwoWay));
            entry.SetValue(Entry.KeyboardProperty, Keyboard.Numeric);
            Place(entry, row, column);
            entry.SetBinding(IxsaNiaEntry.EnabledProperty, new Binding(minorWorks + "ResistanceEnabled", BindingMode.OneWay));
            TestsGrid.Children.Add(entry);
        }

        IxsaNiaSerialAutoEntry SerialEntry(string name, string path, SerialNoTypes type, int row, int column)
        {
            var entry = new IxsaNiaSerialAutoEntry();
            entry.StyleId = name;
            entry.SetBinding(IxsaNiaAutoEntry.TextProperty, new Binding(minorWorks + path));
            entry.Type = type;
            Place(entry, row, column);
            TestsGrid.Children.Add(entry);
            return entry;
        }

        FieldLabel("Required inspections have been carried out and are satisfactory:", 0, 0, 2);
        FieldLabel("AFDD satisfactory test button operation**:", 1, 0, 2);
        FieldLabel("SPD functionality confirmed*:", 0, 3, 2);
        FieldLabel("Polarity satisfactory:", 1, 3, 2);
        FieldLabel("*Not all SPDs have visible functionality indication **Not all AFDDs have a test button", 2, 0, 6, null);
        FieldLabel("Circuit Resistance", 3, 0);
        FieldLabel("Insulation Resistance", 3, 3);
        FieldLabel("R1 + R2:", 3, 1);
        FieldLabel("or R2:", 4, 1);
        FieldLabel("Live - Live:", 3, 4);
        FieldLabel("Live - Earth:", 4, 4);
        FieldLabel("Test voltage:", 5, 4);
        FieldLabel("Maximum measured earth fault loop impedance Zs:", 5, 0, 2);
        FieldLabel("RCD Operation (if applicable):", 6, 3);
        FieldLabel("Disconnection time at lΔN:", 6, 4);
        FieldLabel("Disconnection time at 5lΔN:", 7, 4);
        FieldLabel("RCD test button operation:", 6, 0, 2);
        FieldLabel("Rated residual operating current:", 8, 4);

        ValueButton("necessary_inspections", 0, 2);
        ValueButton("afdd_satisfactory", 1, 2);
        ValueButton("spd_confirmed", 0, 5);
        ValueButton("polarity_satisfactory", 1, 5);

        UnitEntry(new IxsaNiaUnitEntry(), "Ω", "ResistanceR1R2", 3, 2);
        UnitEntry(new IxsaNiaUnitEntry(), "Ω", "ResistanceR2", 4, 2);
        AutoEntry(new IxsaNiaResistance(), "MΩ", "live_live", 3, 5);
        AutoEntry(new IxsaNiaResistance(), "MΩ", "live_earth", 4, 5);
        AutoEntry(new IxsaNiaTestVoltage(), null, "test_voltage", 5, 5);

        var earthFaultEntry = new IxsaNiaMaxEarthFaultUnitEntry();
        earthFaultEntry.MaxZsExceeded += EarthFaultBlur;
        UnitEntry(earthFaultEntry, "Ω", "earth_fault", 5, 2);

        UnitEntry(new IxsaNiaUnitEntry(), "ms", "disc_time", 6, 5);
        UnitEntry(new IxsaNiaMaxDiscTimeUnitEntry(), "ms", "disc_time5", 7, 5);
        UnitEntry(new IxsaNiaUnitEntry(), "mA", "rated_operating_current", 8, 5);

        ValueButton("test_button", 6, 2);

        // Ring final circuit
        FieldLabel("Ring Final Circuit Resistance:", 8, 0, 2);
        ValueButton("ResistanceOnOff", 8, 2, allowsLim: false, allowsNo: false);
        FieldLabel("r1+r1:", 9, 0);
        RingEntry("ResistanceR1R1", 9, 1);
        FieldLabel("rn+rn:", 9, 2);
        RingEntry("ResistanceRnRn", 9, 3);
        FieldLabel("r2+r2:", 9, 4);
        RingEntry("ResistanceR2R2", 9, 5);

        // Test instrument serial numbers
        FieldLabel("Test Instrument Serial Numbers:", 10, 0, 6, TextAlignment.Center);
        FieldLabel("Multifunctional:", 11, 0);
        multifunction = SerialEntry("multifunction", "Multifunction", SerialNoTypes.Multifunctional, 11, 1);
        FieldLabel("Continuity:", 11, 2);
        continuity = SerialEntry("continuity", "Continuity", SerialNoTypes.Continuity, 11, 3);
        FieldLabel("Insulation Resistance:", 11, 4);
        resistance = SerialEntry("resistance", "Resistance", SerialNoTypes.InsulationResistance, 11, 5);
        FieldLabel("Earth fault loop impedance:", 12, 0);
        earth_fault = SerialEntry("earth_fault", "EarthFault", SerialNoTypes.EarthFault, 12, 1);
        FieldLabel("RCD:", 12, 2);
        rcd = SerialEntry("rcd", "RCD", SerialNoTypes.RCD, 12, 3);
        FieldLabel("Other:", 12, 4);
        electrode = SerialEntry("electrode", "Other", SerialNoTypes.Other, 12, 5);

        var divider = new BoxView();
        divider.SetValue(BoxView.ColorProperty, Colors.DarkGray);
        Place(divider, 13, 0, 6);
        divider.SetValue(View.MarginProperty, new Thickness(0d, 0d, 0d, 0d));
        TestsGrid.Children.Add(divider);

        FieldLabel("You can allocate test instrument serial numbers to each engineer in Engineer Management, which will allow you to then select the test instrument from the drop down list.", 14, 0, 4, null);

        var settingsButton = new Button();
        settingsButton.SetValue(VisualElement.StyleProperty, (Style)Application.Current!.Resources["GreenButton"]);
        settingsButton.SetValue(Button.TextProperty, "Engineer Management");
        settingsButton.Clicked += SettingsClicked;
        Place(settingsButton, 14, 4, 2);
        settingsButton.SetValue(VisualElement.HeightRequestProperty, 30d);
        settingsButton.SetValue(Button.FontSizeProperty, 14d);
        TestsGrid.Children.Add(settingsButton);

        StackWrapper.Children.Add(TestsGrid);
        SvView.Content = StackWrapper;
        this.SetValue(ContentView.ContentProperty, SvView);
    }
}
