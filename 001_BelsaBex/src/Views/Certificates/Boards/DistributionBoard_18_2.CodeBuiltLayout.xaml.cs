using Microsoft.Maui.Graphics;
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Models;

namespace BelsaBex.Views.Certificates.Boards;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Thread Safety", "MA0105:Your method/property should be thread-safe",
    Justification = "<Pending>")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Making Your Code Less Buggy", "RCS1225:Make class sealed.",
    Justification = "<Pending>")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "RCS1169:Make field read-only.",
    Justification = "<Pending>")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Roslynator", "RCS1225:Make class sealed.",
    Justification = "<Pending>")]
public partial class DistributionBoard_18_2 : ContentView, ISliderView
{
    private ScrollView scrollview;
    private Label board_title;
    private IxsaNiaSupplyCircuit supplycircuit;
    /// <summary>
    /// Held as a field so the instrument grid's last row height can be changed after it is built.
    /// </summary>
    private RowDefinition engineer_row;
    private IxsaNiaSerialAutoEntry multifunction;
    private IxsaNiaSerialAutoEntry continuity;
    private IxsaNiaSerialAutoEntry resistance;
    private IxsaNiaSerialAutoEntry earth_fault;
    private IxsaNiaSerialAutoEntry rcd;
    private IxsaNiaSerialAutoEntry electrode;
    private IxsaNiaResidualDevices rcdDevicePicker;
    private IxsaNiaNoOfPoles rcdPolesPicker;
    private IxsaNiaDeviceRatings3 rcdRatingPicker;
    private IxsaNiaSPDDetails spdDetailsPicker;
    private IxsaNiaValueButton spdConfirmedButton;

    public DistributionBoard_18_2()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Throws if Application.Current is null or the key is missing from the app resources, so every
    /// style name used below must exist there before this view is built.
    /// </summary>
    private static Style GetStyle(string key)
    {
        return (Style)Application.Current!.Resources[key];
    }

    /// <summary>
    /// Builds the whole layout in code. Bindings use string paths against the BindingContext, so
    /// renaming a bound property breaks its field silently, with no compile error.
    /// </summary>
    private void InitializeComponent()
    {
        var lightBackground = Color.FromRgb(233, 238, 245);
        var purple = Color.FromRgb(61, 6, 88);
        var green = Color.FromRgb(127, 166, 33);

        BackgroundColor = lightBackground;

        var stack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 10
        };

        // Header
        var header = new Grid
        {
            BackgroundColor = Colors.White,
            Padding = 10,
            ColumnSpacing = 10,
            RowDefinitions = { new RowDefinition(30) },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(100),
                new ColumnDefinition(100),
                new ColumnDefinition(100),
                new ColumnDefinition(30),
                new ColumnDefinition(100),
                new ColumnDefinition(30),
                new ColumnDefinition(150)
            }
        };
        Grid.SetColumnSpan(header, 3);

        board_title = new Label { Style = GetStyle("TitleLabel") };
        board_title.SetBinding(Label.TextProperty, "Designation", BindingMode.TwoWay);
        header.Add(board_title);

        header.Add(new IxsaNiaFieldLabel { Text = "Phase:", HorizontalTextAlignment = TextAlignment.End }, 1);

        var phasePicker = new IxsaNiaPhasePicker();
        phasePicker.SetBinding(IsEnabledProperty, "CanChangePhase");
        phasePicker.SetBinding(PCPicker.ValueProperty, "Phase");
        phasePicker.OnPickerSelected += BoardPhaseChanged;
        header.Add(phasePicker, 2);

        header.Add(new IxsaNiaFieldLabel { Text = "Main board:", HorizontalTextAlignment = TextAlignment.End }, 3);

        var mainBoardButton = new IxsaNiaValueButton { AllowsLim = false, AllowsNa = false, AllowsNo = false, AllowsYes = true };
        mainBoardButton.SetBinding(IxsaNiaValueButton.ValueProperty, "MainBoard");
        header.Add(mainBoardButton, 4);

        header.Add(new IxsaNiaFieldLabel { Text = "Sub main board:", HorizontalTextAlignment = TextAlignment.End }, 5);

        var subBoardButton = new IxsaNiaValueButton { AllowsLim = false, AllowsNa = false, AllowsNo = false, AllowsYes = true };
        subBoardButton.SetBinding(IxsaNiaValueButton.ValueProperty, "SubBoard");
        header.Add(subBoardButton, 6);

        var circuitsButton = new Button
        {
            Style = GetStyle("PurpleButton"),
            FontSize = 13,
            HeightRequest = 30,
            Text = "Circuits"
        };
        circuitsButton.SetBinding(IsVisibleProperty, "NotLoading");
        circuitsButton.Clicked += CircuitsClicked;
        header.Add(circuitsButton, 7);

        var loadingIndicator = new ActivityIndicator { Color = purple, IsRunning = true };
        loadingIndicator.SetBinding(IsVisibleProperty, "Loading");
        header.Add(loadingIndicator, 7);

        stack.Add(header);

        // Location and supply details
        var detailsGrid = new Grid
        {
            ColumnSpacing = 10,
            RowDefinitions = { new RowDefinition(GridLength.Auto) },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            }
        };

        var locationGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            RowDefinitions =
            {
                new RowDefinition(20),
                new RowDefinition(30),
                new RowDefinition(20),
                new RowDefinition(30),
                new RowDefinition(20),
                new RowDefinition(30)
            },
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star) }
        };
        locationGrid.SetBinding(IsVisibleProperty, "DetailsOpen");

        locationGrid.Add(new IxsaNiaFieldLabel { Text = "Location of consumer unit(s):", FontAttributes = FontAttributes.Bold }, 0, 0);

        var locationEntry = new IxsaNiaGreyEntry { MaxLength = 100 };
        locationEntry.SetBinding(Entry.TextProperty, "location");
        locationGrid.Add(locationEntry, 0, 1);

        locationGrid.Add(new IxsaNiaFieldLabel { Text = "Designation of consumer unit(s):", FontAttributes = FontAttributes.Bold }, 0, 2);

        var designationEntry = new IxsaNiaGreyEntry { MaxLength = 35 };
        designationEntry.SetBinding(Entry.TextProperty, "Designation", BindingMode.TwoWay);
        designationEntry.Unfocused += DesignationCheck;
        locationGrid.Add(designationEntry, 0, 3);

        locationGrid.Add(new IxsaNiaFieldLabel { Text = "No of ways:", FontAttributes = FontAttributes.Bold }, 0, 4);

        var waysEntry = new IxsaNiaGreyEntry { MaxLength = 3, Keyboard = Keyboard.Numeric };
        waysEntry.SetBinding(Entry.TextProperty, "NoWays");
        waysEntry.TextChanged += NoWaysChanged;
        locationGrid.Add(waysEntry, 0, 5);

        detailsGrid.Add(locationGrid, 0, 0);

        var supplyGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            RowDefinitions =
            {
                new RowDefinition(30),
                new RowDefinition(30),
                new RowDefinition(30),
                new RowDefinition(20),
                new RowDefinition(30)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            }
        };
        supplyGrid.SetBinding(IsVisibleProperty, "DetailsOpen");

        var notAtOriginLabel = new IxsaNiaFieldLabel
        {
            Text = "To be completed ONLY if the distribution board is not connected directly to the origin:",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetColumnSpan(notAtOriginLabel, 4);
        supplyGrid.Add(notAtOriginLabel, 0, 0);

        var supplyFromGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(220),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetColumnSpan(supplyFromGrid, 4);

        var supplyFromLabel = new IxsaNiaFieldLabel { Text = "Supply to distribution board is from:", FontAttributes = FontAttributes.Bold };
        Grid.SetColumnSpan(supplyFromLabel, 4);
        supplyFromGrid.Add(supplyFromLabel, 0);

        supplycircuit = new IxsaNiaSupplyCircuit();
        supplycircuit.SetBinding(IxsaNiaSupplyCircuit.BoardIdProperty, "id");
        supplycircuit.SetBinding(IxsaNiaSupplyCircuit.SupplyCircuitProperty, "SupplyCircuit", BindingMode.TwoWay);
        supplycircuit.SetBinding(IxsaNiaSupplyCircuit.EnabledProperty, "IsSubBoard");
        supplycircuit.OnChangePhase += OnSupplyChangePhase;
        supplyFromGrid.Add(supplycircuit, 1);

        supplyGrid.Add(supplyFromGrid, 0, 1);

        supplyGrid.Add(new IxsaNiaFieldLabel { Text = "No of phases:", FontAttributes = FontAttributes.Bold }, 0, 2);

        var phasesEntry = new IxsaNiaUnitEntry();
        phasesEntry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 3);
        phasesEntry.SetBinding(IxsaNiaUnitEntry.EnabledProperty, "IsSubBoard");
        phasesEntry.SetBinding(IxsaNiaUnitEntry.TextProperty, "NoPhases", BindingMode.TwoWay);
        supplyGrid.Add(phasesEntry, 1, 2);

        supplyGrid.Add(new IxsaNiaFieldLabel { Text = "Nominal voltage(s):", FontAttributes = FontAttributes.Bold }, 2, 2);

        var voltagesEntry = new IxsaNiaUnitEntry();
        voltagesEntry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 5);
        voltagesEntry.SetBinding(IxsaNiaUnitEntry.EnabledProperty, "IsSubBoard");
        voltagesEntry.SetBinding(IxsaNiaUnitEntry.TextProperty, "NomVoltages");
        supplyGrid.Add(voltagesEntry, 3, 2);

        var overcurrentLabel = new IxsaNiaFieldLabel
        {
            Text = "Overcurrent protective device for the distribution circuit:",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetColumnSpan(overcurrentLabel, 4);
        supplyGrid.Add(overcurrentLabel, 0, 3);

        supplyGrid.Add(new IxsaNiaFieldLabel { Text = "Type BS(EN):", FontAttributes = FontAttributes.Bold }, 0, 4);

        var supplyDevicePicker = new IxsaNiaBoardProtectiveDevices();
        supplyDevicePicker.SetBinding(IxsaNiaAutoEntry.EnabledProperty, "IsSubBoard");
        supplyDevicePicker.SetBinding(IxsaNiaAutoEntry.TextProperty, "SupplyDevice", BindingMode.TwoWay);
        supplyGrid.Add(supplyDevicePicker, 1, 4);

        supplyGrid.Add(new IxsaNiaFieldLabel { Text = "Rating:", FontAttributes = FontAttributes.Bold }, 2, 4);

        var supplyRatingPicker = new IxsaNiaDeviceRatings();
        supplyRatingPicker.SetBinding(IxsaNiaAutoEntry.EnabledProperty, "IsSubBoard");
        supplyRatingPicker.SetBinding(IxsaNiaAutoEntry.TextProperty, "SupplyRating", BindingMode.TwoWay);
        supplyGrid.Add(supplyRatingPicker, 3, 4);

        detailsGrid.Add(supplyGrid, 1, 0);

        stack.Add(detailsGrid);

        // Characteristics and vulnerable equipment
        var characteristicsGrid = new Grid
        {
            ColumnSpacing = 10,
            IsVisible = true,
            RowDefinitions = { new RowDefinition(GridLength.Auto) },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var measurementsGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            RowDefinitions =
            {
                new RowDefinition(30),
                new RowDefinition(30),
                new RowDefinition(30),
                new RowDefinition(30)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            }
        };
        measurementsGrid.SetBinding(IsVisibleProperty, "DetailsOpen");

        var measurementsTitle = new IxsaNiaFieldLabel
        {
            Text = "To be completed ONLY if the distribution board is not connected directly to the origin:",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetColumnSpan(measurementsTitle, 5);
        measurementsGrid.Add(measurementsTitle, 0, 0);

        measurementsGrid.Add(new IxsaNiaFieldLabel { Text = "Characteristics at the distribution board:" }, 0, 1);

        measurementsGrid.Add(new IxsaNiaFieldLabel { Text = "Zs at DB (zdb):", TextColor = green }, 1, 1);

        var zsEntry = new IxsaNiaUnitEntry
        {
            Unit = "Ω",
            Keyboard = Keyboard.Numeric,
            VerticalOptions = LayoutOptions.Center
        };
        zsEntry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 7);
        zsEntry.SetBinding(IxsaNiaUnitEntry.EnabledProperty, "IsSubBoard");
        zsEntry.SetBinding(IxsaNiaUnitEntry.TextProperty, "Zs");
        measurementsGrid.Add(zsEntry, 2, 1);

        measurementsGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "lfp:",
            TextColor = green,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End
        }, 3, 1);

        var ipfEntry = new IxsaNiaUnitEntry
        {
            Unit = "kA",
            Keyboard = Keyboard.Numeric,
            VerticalOptions = LayoutOptions.Center
        };
        ipfEntry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 7);
        ipfEntry.SetBinding(IxsaNiaUnitEntry.EnabledProperty, "IsSubBoard");
        ipfEntry.SetBinding(IxsaNiaUnitEntry.TextProperty, "Ipf");
        measurementsGrid.Add(ipfEntry, 4, 1);

        measurementsGrid.Add(new IxsaNiaFieldLabel { Text = "Measured RCD operating time:" }, 0, 2);

        measurementsGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "At lΔn:",
            VerticalOptions = LayoutOptions.Center,
            TextColor = green
        }, 1, 2);

        var discTimeEntry = new IxsaNiaUnitEntry
        {
            Unit = "ms",
            Keyboard = Keyboard.Numeric,
            VerticalOptions = LayoutOptions.Center
        };
        discTimeEntry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 7);
        discTimeEntry.SetBinding(IxsaNiaUnitEntry.EnabledProperty, "IsSubBoard");
        discTimeEntry.SetBinding(IxsaNiaUnitEntry.TextProperty, "DiscTime");
        measurementsGrid.Add(discTimeEntry, 2, 2);

        measurementsGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "at 5lΔn:",
            TextColor = green,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End
        }, 3, 2);

        var discTime5Entry = new IxsaNiaMaxDiscTimeUnitEntry
        {
            Unit = "ms",
            Keyboard = Keyboard.Numeric,
            VerticalOptions = LayoutOptions.Center
        };
        discTime5Entry.SetValue(IxsaNiaUnitEntry.MaxLengthProperty, 7);
        discTime5Entry.SetBinding(IxsaNiaUnitEntry.EnabledProperty, "IsSubBoard");
        discTime5Entry.SetBinding(IxsaNiaUnitEntry.TextProperty, "DiscTime5");
        measurementsGrid.Add(discTime5Entry, 4, 2);

        measurementsGrid.Add(new IxsaNiaFieldLabel { Text = "Correct supply polarity:" }, 0, 3);

        var polarityButton = new IxsaNiaValueButton
        {
            AllowsYes = true,
            AllowsLim = false,
            AllowsNo = true,
            AllowsNa = false,
            BackgroundColor = lightBackground
        };
        polarityButton.SetBinding(IxsaNiaValueButton.EnabledProperty, "IsSubBoard");
        polarityButton.SetBinding(IxsaNiaValueButton.ValueProperty, "supply_polarity");
        measurementsGrid.Add(polarityButton, 2, 3);

        measurementsGrid.Add(new IxsaNiaFieldLabel { Text = "Phase sequence confirmed (where applicable):" }, 3, 3);

        var phaseSequenceButton = new IxsaNiaValueButton
        {
            AllowsYes = true,
            AllowsLim = true,
            AllowsNo = true,
            AllowsNa = true,
            BackgroundColor = lightBackground
        };
        phaseSequenceButton.SetBinding(IxsaNiaValueButton.EnabledProperty, "IsSubBoard");
        phaseSequenceButton.SetBinding(IxsaNiaValueButton.ValueProperty, "phase_sequence");
        measurementsGrid.Add(phaseSequenceButton, 4, 3);

        characteristicsGrid.Add(measurementsGrid, 0, 1);

        var vulnerableGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star) }
        };
        Grid.SetColumnSpan(vulnerableGrid, 1);
        vulnerableGrid.SetBinding(IsVisibleProperty, "DetailsOpen");

        vulnerableGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "Details of circuits and/or installed equipment vulnerable to damage when testing:",
            FontAttributes = FontAttributes.Bold
        }, 0, 0);

        var vulnerableEditor = new IxsaNiaEditor { MaxLength = 1000 };
        vulnerableEditor.SetBinding(Editor.TextProperty, "vulnerable");
        vulnerableGrid.Add(vulnerableEditor, 0, 1);

        characteristicsGrid.Add(vulnerableGrid, 2, 1);

        stack.Add(characteristicsGrid);

        // Associated RCD
        var rcdGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            IsVisible = true,
            RowDefinitions =
            {
                new RowDefinition(20),
                new RowDefinition(35)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(50),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(rcdGrid, 2);
        Grid.SetColumnSpan(rcdGrid, 3);

        var rcdTitle = new IxsaNiaFieldLabel { Text = "Associated RCD (if applicable):", FontAttributes = FontAttributes.Bold };
        Grid.SetColumnSpan(rcdTitle, 3);
        rcdGrid.Add(rcdTitle, 0, 0);

        var rcdNaButton = new Button
        {
            Text = "Set to N/A",
            Style = GetStyle("GreenButton"),
            Padding = 5,
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Center
        };
        rcdNaButton.Clicked += MakeRcdNa;
        rcdGrid.Add(rcdNaButton, 0, 1);

        rcdGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "BS(EN):",
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.End
        }, 1, 1);

        rcdDevicePicker = new IxsaNiaResidualDevices { VerticalOptions = LayoutOptions.Center };
        rcdDevicePicker.SetBinding(IxsaNiaAutoEntry.TextProperty, "RCDDevice", BindingMode.TwoWay);
        rcdGrid.Add(rcdDevicePicker, 2, 1);

        rcdGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "No. of poles:",
            HorizontalTextAlignment = TextAlignment.End,
            FontAttributes = FontAttributes.Bold
        }, 3, 1);

        rcdPolesPicker = new IxsaNiaNoOfPoles { VerticalOptions = LayoutOptions.Center };
        rcdPolesPicker.SetBinding(IxsaNiaAutoEntry.TextProperty, "RCDPoles", BindingMode.TwoWay);
        rcdGrid.Add(rcdPolesPicker, 4, 1);

        rcdGrid.Add(new IxsaNiaFieldLabel
        {
            HorizontalTextAlignment = TextAlignment.End,
            Text = "Residual operating current:",
            FontAttributes = FontAttributes.Bold
        }, 5, 1);

        rcdRatingPicker = new IxsaNiaDeviceRatings3 { VerticalOptions = LayoutOptions.Center };
        rcdRatingPicker.SetBinding(IxsaNiaAutoEntry.TextProperty, "RCDRating", BindingMode.TwoWay);
        rcdGrid.Add(rcdRatingPicker, 6, 1);

        stack.Add(rcdGrid);

        // SPD
        var spdGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            IsVisible = true,
            RowDefinitions =
            {
                new RowDefinition(20),
                new RowDefinition(35)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(50),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(spdGrid, 2);
        Grid.SetColumnSpan(spdGrid, 3);

        var spdTitle = new IxsaNiaFieldLabel { Text = "SPD (if applicable):", FontAttributes = FontAttributes.Bold };
        Grid.SetColumnSpan(spdTitle, 3);
        spdGrid.Add(spdTitle, 0, 0);

        var spdNaButton = new Button
        {
            Text = "Set to N/A",
            Style = GetStyle("GreenButton"),
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Center,
            Padding = 5
        };
        spdNaButton.Clicked += MakeSpdNa;
        spdGrid.Add(spdNaButton, 0, 1);

        spdGrid.Add(new IxsaNiaFieldLabel { Text = "Details:", FontAttributes = FontAttributes.Bold }, 1, 1);

        spdDetailsPicker = new IxsaNiaSPDDetails { VerticalOptions = LayoutOptions.Center };
        spdDetailsPicker.SetBinding(IxsaNiaAutoEntry.TextProperty, "SpdDetails", BindingMode.TwoWay);
        spdGrid.Add(spdDetailsPicker, 2, 1);

        spdGrid.Add(new IxsaNiaFieldLabel
        {
            HorizontalTextAlignment = TextAlignment.End,
            Text = "Operational Status Confirmed*:",
            FontAttributes = FontAttributes.Bold
        }, 3, 3);

        spdConfirmedButton = new IxsaNiaValueButton
        {
            BackgroundColor = lightBackground,
            HorizontalOptions = LayoutOptions.Start,
            AllowsLim = true,
            AllowsNa = true,
            AllowsYes = true,
            AllowsNo = true
        };
        spdConfirmedButton.SetBinding(IxsaNiaValueButton.ValueProperty, "SpdConfirmed");
        spdGrid.Add(spdConfirmedButton, 4, 1);

        var spdNoteLabel = new IxsaNiaFieldLabel
        {
            Text = "*Not all SPDs have visibile functionality indication",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetColumnSpan(spdNoteLabel, 2);
        spdGrid.Add(spdNoteLabel, 5, 3);

        stack.Add(spdGrid);

        // Engineer
        var engineerGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            IsVisible = true,
            RowDefinitions = { new RowDefinition(30) },
            ColumnDefinitions =
            {
                new ColumnDefinition(150),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(100),
                new ColumnDefinition(150)
            }
        };

        engineerGrid.Add(new IxsaNiaFieldLabel { Text = "Tested by Engineer:" }, 0, 0);

        var engineerSelect = new PCEngineerSelect();
        engineerSelect.SetBinding(PCAdminSelect.ValueProperty, "engineer");
        engineerGrid.Add(engineerSelect, 1, 0);

        engineerGrid.Add(new IxsaNiaFieldLabel { Text = "Date:" }, 2, 0);

        var signedDatePicker = new PCDatePicker();
        signedDatePicker.SetBinding(PCDatePicker.DateProperty, "signed_date");
        engineerGrid.Add(signedDatePicker, 3, 0);

        stack.Add(engineerGrid);

        // Test instruments
        engineer_row = new RowDefinition(45);

        var instrumentsGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = 10,
            IsVisible = true,
            RowDefinitions =
            {
                new RowDefinition(20),
                new RowDefinition(30),
                new RowDefinition(30),
                new RowDefinition(2),
                engineer_row
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var instrumentsTitle = new IxsaNiaFieldLabel { Text = "Test instruments (serial numbers) used:", FontAttributes = FontAttributes.Bold };
        Grid.SetColumnSpan(instrumentsTitle, 6);
        instrumentsGrid.Add(instrumentsTitle, 0, 0);

        instrumentsGrid.Add(new IxsaNiaFieldLabel { Text = "Multifunctional:" }, 0, 1);

        multifunction = new IxsaNiaSerialAutoEntry { Type = SerialNoTypes.Multifunctional };
        multifunction.SetBinding(IxsaNiaAutoEntry.TextProperty, "Multifunction");
        instrumentsGrid.Add(multifunction, 1, 1);

        instrumentsGrid.Add(new IxsaNiaFieldLabel { Text = "Continuity:" }, 2, 1);

        continuity = new IxsaNiaSerialAutoEntry { Type = SerialNoTypes.Continuity };
        continuity.SetBinding(IxsaNiaAutoEntry.TextProperty, "Continuity");
        instrumentsGrid.Add(continuity, 3, 1);

        instrumentsGrid.Add(new IxsaNiaFieldLabel { Text = "Insulation Resistance:" }, 4, 1);

        resistance = new IxsaNiaSerialAutoEntry { Type = SerialNoTypes.InsulationResistance };
        resistance.SetBinding(IxsaNiaAutoEntry.TextProperty, "Resistance");
        instrumentsGrid.Add(resistance, 5, 1);

        instrumentsGrid.Add(new IxsaNiaFieldLabel { Text = "Earth fault loop impedance:" }, 0, 2);

        earth_fault = new IxsaNiaSerialAutoEntry { Type = SerialNoTypes.EarthFault };
        earth_fault.SetBinding(IxsaNiaAutoEntry.TextProperty, "EarthFault");
        instrumentsGrid.Add(earth_fault, 1, 2);

        instrumentsGrid.Add(new IxsaNiaFieldLabel { Text = "RCD:" }, 2, 2);

        rcd = new IxsaNiaSerialAutoEntry { Type = SerialNoTypes.RCD };
        rcd.SetBinding(IxsaNiaAutoEntry.TextProperty, "RCD");
        instrumentsGrid.Add(rcd, 3, 2);

        instrumentsGrid.Add(new IxsaNiaFieldLabel { Text = "Other:" }, 4, 2);

        electrode = new IxsaNiaSerialAutoEntry { Type = SerialNoTypes.Other };
        electrode.SetBinding(IxsaNiaAutoEntry.TextProperty, "Electrode");
        instrumentsGrid.Add(electrode, 5, 2);

        var separator = new BoxView { Color = Colors.DarkGray, Margin = new Thickness(0, 0, 0, 0) };
        Grid.SetColumnSpan(separator, 6);
        instrumentsGrid.Add(separator, 0, 3);

        var instrumentsHint = new IxsaNiaFieldLabel
        {
            Text = "You can allocate test instrument serial no.s to each engineer in Engineer Management, which will allow you to then select the test instrument from the drop down list."
        };
        Grid.SetColumnSpan(instrumentsHint, 4);
        instrumentsGrid.Add(instrumentsHint, 2, 4);

        var settingsButton = new Button
        {
            Style = GetStyle("GreenButton"),
            Text = "Engineer Management",
            HeightRequest = 30
        };
        settingsButton.Clicked += SettingsClicked;
        Grid.SetColumnSpan(settingsButton, 2);
        instrumentsGrid.Add(settingsButton, 0, 4);

        stack.Add(instrumentsGrid);

        scrollview = new ScrollView
        {
            Orientation = ScrollOrientation.Vertical,
            VerticalScrollBarVisibility = ScrollBarVisibility.Always,
            Content = stack
        };

        Content = scrollview;
    }

    // Handlers of another version, on a _viewModel this class does not have; they repeat the main
    // file's handlers (DistributionBoard_18_2.xaml.cs), which InitializeComponent above wires.
#if DISTRIBUTIONBOARD_VIEWMODEL
    private void CircuitsClicked(object _, EventArgs __)
    {
        _viewModel.ViewCircuits();
    }

    private void BoardPhaseChanged(object _, EventArgs __)
    {
        _viewModel.CheckPhasesAndSupplyCircuit();
    }

    /// <summary>
    /// Runs on Unfocused rather than on each keystroke, so the designation is checked once per
    /// edit.
    /// </summary>
    private void DesignationCheck(object _, FocusEventArgs __)
    {
        _viewModel.CheckSupplyCircuitDesignation();
    }

    private void OnSupplyChangePhase(string phase)
    {
        _viewModel.Board.setPhase(phase);
    }

    private void SettingsClicked(object _, EventArgs __)
    {
        _viewModel.ViewEngineerManagement();
    }

    private void MakeRcdNa(object _, EventArgs __)
    {
        rcdDevicePicker.SetValue(IxsaNiaAutoEntry.TextProperty, Constants.NA);
        rcdPolesPicker.SetValue(IxsaNiaAutoEntry.TextProperty, Constants.NA);
        rcdRatingPicker.SetValue(IxsaNiaAutoEntry.TextProperty, Constants.NA);
    }

    private void MakeSpdNa(object _, EventArgs __)
    {
        spdDetailsPicker.SetValue(IxsaNiaAutoEntry.TextProperty, Constants.NA);
        spdConfirmedButton.SetValue(IxsaNiaValueButton.ValueProperty, IxsaNiaValueButton.NA);
    }
#endif
}
