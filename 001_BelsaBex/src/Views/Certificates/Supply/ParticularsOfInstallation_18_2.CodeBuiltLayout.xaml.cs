/*
 * Builds the supply-particulars form in code: a white header with the title and reference, then a
 * two-column grid of white panels on a tinted background, all inside a vertical scroll view. Small
 * helpers create each field, bind it to a path on the binding context, set its unit or length
 * limit, and place it in a grid cell. The four electrode fields also bind their enabled state
 * two-way to Supply.ElectrodeActive, so they switch on and off together.
 */
using System.Diagnostics;
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.ViewModels.Certificate;

namespace BelsaBex.Views.Certificates.Supply;

public partial class ParticularsOfInstallation_18_2 : ContentView, ISliderView
{
    /// <summary>
    /// Tint shared by the page background, the entry and button backgrounds, and the divider
    /// BoxViews in the main switch panel.
    /// </summary>
    private static readonly Color PanelColor = Color.FromRgb(233, 238, 245);

    #region Layout

    private void InitializeComponent()
    {
        BackgroundColor = PanelColor;

        // Header with the title and the certificate reference
        var header = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = Colors.White,
            Padding = new Thickness(10),
            ColumnSpacing = 10,
            ColumnDefinitions = new ColumnDefinitionCollection(Star(1), Fixed(150), Fixed(150)),
            RowDefinitions = Rows(30)
        };
        var title = new Label { Style = FindStyle("TitleLabel") };
        title.SetBinding(Label.TextProperty, new Binding("Title"));
        header.Children.Add(title);
        header.Children.Add(Place(new IxsaNiaFieldLabel { Text = "Certificate Reference:", HorizontalTextAlignment = TextAlignment.End }, 0, 1));
        var jobNo = new IxsaNiaGreyEntry { IsEnabled = false };
        jobNo.SetBinding(Entry.TextProperty, new Binding("JobNo"));
        header.Children.Add(Place(jobNo, 0, 2));

        var sections = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            ColumnSpacing = 10,
            RowSpacing = 10,
            RowDefinitions = Rows(155, 310, 210, 100),
            ColumnDefinitions = new ColumnDefinitionCollection(Star(3), Star(2))
        };

        // Means of earthing and earth electrode
        var earthing = Panel(0, 0, 2);
        earthing.RowDefinitions = Rows(30, 15, 30, 30);
        earthing.ColumnDefinitions = new ColumnDefinitionCollection(Star(1), Star(1), Star(1), Star(1));
        var meansLabel = Heading("Means of Earthing:", 0, 0, 2);
        meansLabel.VerticalOptions = LayoutOptions.Start;
        earthing.Children.Add(meansLabel);
        var meansOfEarthing = Place(new IxsaNiaMeansOfEarthing { VerticalOptions = LayoutOptions.Start }, 0, 2, 2);
        meansOfEarthing.SetBinding(PCPicker.ValueProperty, new Binding("Supply.MeansOfEarthing", BindingMode.TwoWay));
        earthing.Children.Add(meansOfEarthing);
        earthing.Children.Add(Heading("Details of the Installation Earth Electrode (where applicable)", 1, 0, 4));
        earthing.Children.Add(FieldLabel("Type:", 2, 0));
        earthing.Children.Add(FieldLabel("Location:", 2, 2));
        earthing.Children.Add(FieldLabel("Resistance to earth:", 3, 0));
        earthing.Children.Add(FieldLabel("Method of measurement:", 3, 2));
        var electrodeType = AutoEntry(new IxsaNiaElectrodeType(), "Supply.ElectrodeType", 2, 1);
        electrodeType.SetBinding(IxsaNiaAutoEntry.EnabledProperty, new Binding("Supply.ElectrodeActive", BindingMode.TwoWay));
        earthing.Children.Add(electrodeType);
        var electrodeLocation = UnitEntry("Supply.ElectrodeLocation", 50, 2, 3);
        electrodeLocation.SetBinding(IxsaNiaUnitEntry.EnabledProperty, new Binding("Supply.ElectrodeActive", BindingMode.TwoWay));
        earthing.Children.Add(electrodeLocation);
        var electrodeResistance = UnitEntry("Supply.ElectrodeResistance", 7, 3, 1, unit: "Ω", numeric: true);
        electrodeResistance.SetBinding(IxsaNiaUnitEntry.EnabledProperty, new Binding("Supply.ElectrodeActive", BindingMode.TwoWay));
        earthing.Children.Add(electrodeResistance);
        var electrodeMethod = AutoEntry(new IxsaNiaElectrodeMethod(), "Supply.ElectrodeMeasurement", 3, 3);
        electrodeMethod.SetBinding(IxsaNiaAutoEntry.EnabledProperty, new Binding("Supply.ElectrodeActive", BindingMode.TwoWay));
        earthing.Children.Add(electrodeMethod);
        sections.Children.Add(earthing);

        // Main switch and associated RCD
        var mainSwitch = Panel(1, 0, 2);
        mainSwitch.RowDefinitions = Rows(20, 15, 30, 30, 30, 30, 30, 30);
        mainSwitch.ColumnDefinitions = new ColumnDefinitionCollection(Star(2), Star(3), Fixed(5), Star(2), Star(3), Fixed(5), Star(2), Star(3));
        mainSwitch.Children.Add(Place(new BoxView { Color = PanelColor }, 1, 2, rowSpan: 8));
        mainSwitch.Children.Add(Place(new BoxView { Color = PanelColor }, 1, 5, rowSpan: 8));
        var mainSwitchTitle = Heading("Main Switch", 0, 0, 8);
        mainSwitchTitle.FontSize = 16;
        mainSwitch.Children.Add(mainSwitchTitle);
        mainSwitch.Children.Add(FieldLabel("Type BS (EN):", 2, 0));
        mainSwitch.Children.Add(FieldLabel("Fuse/device rating or setting:", 3, 0));
        mainSwitch.Children.Add(FieldLabel("Voltage rating:", 4, 0));
        mainSwitch.Children.Add(FieldLabel("No. of poles:", 5, 0));
        mainSwitch.Children.Add(FieldLabel("kA Capacity (if applicable):", 6, 0));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaProtectiveDevices(), "Supply.SwitchDevice", 2, 1));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaRatedCurrent(), "Supply.DeviceRating", 3, 1, BindingMode.TwoWay, "A"));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaVoltageRating(), "Supply.VoltageRating", 4, 1, BindingMode.TwoWay));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaNoOfPoles(), "Supply.NoPoles", 5, 1, BindingMode.TwoWay));
        mainSwitch.Children.Add(UnitEntry("Supply.Capacity", 7, 6, 1, BindingMode.TwoWay, "kA"));
        mainSwitch.Children.Add(FieldLabel("Supply conductors material:", 2, 3));
        mainSwitch.Children.Add(FieldLabel("Supply conductors csa:", 3, 3));
        mainSwitch.Children.Add(FieldLabel("Location of main switch:", 4, 3));
        mainSwitch.Children.Add(FieldLabel("Current Rating:", 5, 3));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaMatierals(), "Supply.supply_material", 2, 4));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaCSA(), "Supply.supply_csa", 3, 4, unit: "mm²"));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaSwitchLocationAutoEntry(), "Supply.switch_location", 4, 4));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaRatedCurrent(), "Supply.CurrentRating", 5, 4, BindingMode.TwoWay, "A"));
        mainSwitch.Children.Add(Heading("Associated RCD (if applicable)", 1, 6, 2));
        mainSwitch.Children.Add(FieldLabel("Current rating:", 2, 6));
        mainSwitch.Children.Add(FieldLabel("Rated residual operation current:", 3, 6));
        mainSwitch.Children.Add(FieldLabel("RCD operating time (at lΔn):", 4, 6));
        mainSwitch.Children.Add(FieldLabel("Test button operation:", 5, 6));
        mainSwitch.Children.Add(FieldLabel("Rated time delay:", 6, 6));
        mainSwitch.Children.Add(FieldLabel("RCD Type:", 7, 6));
        var setToNa = new Button
        {
            Text = "Set to N/A",
            Style = FindStyle("GreenButton"),
            Padding = new Thickness(10, 3),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End
        };
        setToNa.Clicked += MakeNa;
        mainSwitch.Children.Add(Place(setToNa, 0, 7, rowSpan: 2));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaRatedCurrent(), "Supply.CurrentRating2", 2, 7, BindingMode.TwoWay, "A"));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaDeviceRatings3(), "Supply.RcdCurrent", 3, 7));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaRatedCurrent(), "Supply.RcdOperatingTime", 4, 7, unit: "ms"));
        mainSwitch.Children.Add(ValueButton("Supply.TestButton", 5, 7));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaRatedCurrent(), "Supply.RcdDelay", 6, 7, unit: "ms"));
        mainSwitch.Children.Add(AutoEntry(new IxsaNiaRCDType(), "Supply.RcdType", 7, 7, BindingMode.TwoWay));
        sections.Children.Add(mainSwitch);

        // Main earthing and bonding conductors
        var conductors = Panel(2, 0);
        conductors.RowDefinitions = Rows(20, 30, 30, 30, 30);
        conductors.ColumnDefinitions = new ColumnDefinitionCollection(Star(2), Star(3), Star(2), Star(3));
        conductors.Children.Add(Heading("Main Earthing Conductors", 0, 0, 2));
        conductors.Children.Add(FieldLabel("Conductor material:", 1, 0));
        conductors.Children.Add(AutoEntry(new IxsaNiaMatierals(), "Supply.earthing_material", 1, 1));
        conductors.Children.Add(FieldLabel("Conductor csa:", 2, 0));
        conductors.Children.Add(AutoEntry(new IxsaNiaCSA(), "Supply.earthing_csa", 2, 1, unit: "mm²"));
        conductors.Children.Add(FieldLabel("Connection/continuity verified:", 3, 0));
        conductors.Children.Add(ValueButton("Supply.earthing_connection_verified", 3, 1, allowsNa: false));
        conductors.Children.Add(FieldLabel("Resistance:", 4, 0));
        conductors.Children.Add(UnitEntry("Supply.earthing_resistance", 7, 4, 1, unit: "Ω"));
        conductors.Children.Add(Heading("Bonding Conductors", 0, 2, 2));
        conductors.Children.Add(FieldLabel("Conductor material:", 1, 2));
        conductors.Children.Add(AutoEntry(new IxsaNiaMatieralsNa(), "Supply.bonding_material", 1, 3));
        conductors.Children.Add(FieldLabel("Conductor csa:", 2, 2));
        conductors.Children.Add(AutoEntry(new IxsaNiaCSA(), "Supply.bonding_csa", 2, 3, unit: "mm²"));
        conductors.Children.Add(FieldLabel("Connection/continuity verified:", 3, 2));
        conductors.Children.Add(ValueButton("Supply.bonding_connection_verified", 3, 3));
        sections.Children.Add(conductors);

        // Maximum demand and protective measures
        var demand = Panel(3, 0);
        demand.RowDefinitions = Rows(30, 30);
        demand.ColumnDefinitions = new ColumnDefinitionCollection(Star(1), Star(1));
        demand.Children.Add(FieldLabel("Maximum demand (load):", 0, 0));
        demand.Children.Add(FieldLabel("Protective measures against electric shock:", 1, 0));
        var maximumDemand = Place(new Grid { ColumnSpacing = 10, ColumnDefinitions = new ColumnDefinitionCollection(Star(1), Fixed(100)) }, 0, 1);
        var demandEntry = new IxsaNiaEntry { BackgroundColor = PanelColor, MaxLength = 7 };
        demandEntry.SetBinding(Entry.TextProperty, new Binding("Supply.maximum_demand"));
        maximumDemand.Children.Add(demandEntry);
        var demandUnit = Place(new IxsaNiaMaximumDemandUnit(), 0, 1);
        demandUnit.SetBinding(PCPicker.ValueProperty, new Binding("Supply.maximum_demand_unit"));
        maximumDemand.Children.Add(demandUnit);
        demand.Children.Add(maximumDemand);
        demand.Children.Add(AutoEntry(new IxsaNiaFaultProtection(), "Supply.protective_measures", 1, 1));
        sections.Children.Add(demand);

        // Bonding of extraneous-conductive parts
        var bonding = Panel(2, 1);
        Grid.SetRowSpan(bonding, 2);
        bonding.RowDefinitions = Rows(20, 30, 30, 30, 30, 30, 30, 30);
        bonding.ColumnDefinitions = new ColumnDefinitionCollection(Star(3), Star(1), Star(2), Star(2));
        bonding.Children.Add(Heading("Bonding of Extraneous-Conductive Parts", 0, 0, 4));
        bonding.Children.Add(FieldLabel("To water installation pipes:", 1, 0));
        bonding.Children.Add(ValueButton("Supply.Water", 1, 1));
        bonding.Children.Add(ResistanceLabel(1));
        bonding.Children.Add(UnitEntry("Supply.WaterResistance", 7, 1, 3, BindingMode.TwoWay, "Ω", true));
        bonding.Children.Add(FieldLabel("To gas installation pipes:", 2, 0));
        bonding.Children.Add(ValueButton("Supply.Gas", 2, 1));
        bonding.Children.Add(ResistanceLabel(2));
        bonding.Children.Add(UnitEntry("Supply.GasResistance", 7, 2, 3, BindingMode.TwoWay, "Ω", true));
        bonding.Children.Add(FieldLabel("To oil installation pipes:", 3, 0));
        bonding.Children.Add(ValueButton("Supply.Oil", 3, 1));
        bonding.Children.Add(ResistanceLabel(3));
        bonding.Children.Add(UnitEntry("Supply.OilResistance", 7, 3, 3, BindingMode.TwoWay, "Ω", true));
        bonding.Children.Add(FieldLabel("Structural steel:", 4, 0));
        bonding.Children.Add(ValueButton("Supply.Steel", 4, 1));
        bonding.Children.Add(ResistanceLabel(4));
        bonding.Children.Add(UnitEntry("Supply.SteelResistance", 7, 4, 3, BindingMode.TwoWay, "Ω", true));
        bonding.Children.Add(FieldLabel("Lightning protection:", 5, 0));
        bonding.Children.Add(ValueButton("Supply.Lightning", 5, 1));
        bonding.Children.Add(ResistanceLabel(5));
        bonding.Children.Add(UnitEntry("Supply.LightningResistance", 7, 5, 3, BindingMode.TwoWay, "Ω", true));
        bonding.Children.Add(FieldLabel("Other (specify):", 6, 0));
        bonding.Children.Add(UnitEntry("Supply.OtherSpecify", 20, 6, 1, columnSpan: 3));
        bonding.Children.Add(FieldLabel("Other resistance:", 7, 0));
        bonding.Children.Add(UnitEntry("Supply.OtherResistance", 7, 7, 1, unit: "Ω", numeric: true, columnSpan: 3));
        sections.Children.Add(bonding);

        var stack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };
        stack.Children.Add(header);
        stack.Children.Add(sections);

        Content = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = stack };
    }

    /// <summary>
    /// Yields null when there is no application, the key is missing or the resource is not a Style,
    /// so the control keeps its default style.
    /// </summary>
    private static Style? FindStyle(string key) =>
        Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value as Style : null;

    /// <summary>
    /// Each height becomes an absolute row, so Rows(30, 15) gives rows of 30 and 15 units.
    /// </summary>
    private static RowDefinitionCollection Rows(params double[] heights) =>
        new RowDefinitionCollection(heights.Select(height => new RowDefinition(new GridLength(height))).ToArray());

    private static ColumnDefinition Star(double weight) => new ColumnDefinition(new GridLength(weight, GridUnitType.Star));

    private static ColumnDefinition Fixed(double width) => new ColumnDefinition(new GridLength(width));

    /// <summary>
    /// Sets all four attached properties on every call, so omitted spans reset to 1; it returns the
    /// same view so it can be used inline.
    /// </summary>
    private static T Place<T>(T view, int row, int column, int columnSpan = 1, int rowSpan = 1) where T : BindableObject
    {
        Grid.SetRow(view, row);
        Grid.SetColumn(view, column);
        Grid.SetColumnSpan(view, columnSpan);
        Grid.SetRowSpan(view, rowSpan);
        return view;
    }

    /// <summary>
    /// Row span is left at 1 here, which is why the bonding panel calls Grid.SetRowSpan only after
    /// Panel.
    /// </summary>
    private static Grid Panel(int row, int column, int columnSpan = 1) =>
        Place(new Grid { BackgroundColor = Colors.White, Padding = new Thickness(10), ColumnSpacing = 10, RowSpacing = 10 }, row, column, columnSpan);

    private static IxsaNiaFieldLabel FieldLabel(string text, int row, int column, int columnSpan = 1) =>
        Place(new IxsaNiaFieldLabel { Text = text }, row, column, columnSpan);

    private static IxsaNiaFieldLabel Heading(string text, int row, int column, int columnSpan)
    {
        var label = FieldLabel(text, row, column, columnSpan);
        label.FontAttributes = FontAttributes.Bold;
        return label;
    }

    private static IxsaNiaFieldLabel ResistanceLabel(int row) =>
        Place(new IxsaNiaFieldLabel { Text = "Resistance:", HorizontalTextAlignment = TextAlignment.End }, row, 2);

    private static T AutoEntry<T>(T entry, string path, int row, int column, BindingMode mode = BindingMode.Default, string? unit = null) where T : View
    {
        entry.SetBinding(IxsaNiaAutoEntry.TextProperty, new Binding(path, mode));
        if (unit != null)
            entry.SetValue(IxsaNiaAutoEntry.UnitProperty, unit);
        return Place(entry, row, column);
    }

    private static IxsaNiaUnitEntry UnitEntry(string path, int maxLength, int row, int column, BindingMode mode = BindingMode.Default, string? unit = null, bool numeric = false, int columnSpan = 1)
    {
        var entry = new IxsaNiaUnitEntry();
        entry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, maxLength);
        entry.SetBinding(IxsaNiaUnitEntry.TextProperty, new Binding(path, mode));
        if (numeric)
            entry.Keyboard = Keyboard.Numeric;
        if (unit != null)
            entry.Unit = unit;
        return Place(entry, row, column, columnSpan);
    }

    private static IxsaNiaValueButton ValueButton(string path, int row, int column, bool allowsNa = true)
    {
        // Yes, No and LIM are always offered; only N/A can be turned off.
        var button = new IxsaNiaValueButton { BackgroundColor = PanelColor };
        button.SetBinding(IxsaNiaValueButton.ValueProperty, new Binding(path));
        button.AllowsLim = true;
        button.AllowsNa = allowsNa;
        button.AllowsNo = true;
        button.AllowsYes = true;
        return Place(button, row, column);
    }

    #endregion
}
