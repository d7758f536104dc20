/*
 * Builds the certificate overview screen in code as a scroll view around a vertical stack of white
 * panels. Each control is bound by path to the binding context's Certificate and to mode flags
 * such as EditMode and CreateMode, so whole sections show or hide with the mode. Buttons and taps
 * are wired to the class's handlers. DocumentRow is the template for each listed document,
 * AddBlankForm lays out each blank survey form entry, and FindStyle resolves named styles.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;

namespace BelsaBex.Views.Generic;

public partial class CertificateOverview : ContentView, Controls.ISliderView
{
    private static readonly Color FormIconColor = Color.FromArgb("#7FA621");
    private static readonly Color FormSeparatorColor = Color.FromArgb("#E9EEF5");

    private ScrollView scrollview;
    private Label title_label;
    /// <summary>
    /// Its TextChanged handler runs on every text change, including changes that arrive through the
    /// binding to Certificate.JobNo.
    /// </summary>
    private Controls.IxsaNiaGreyEntry CertRef;
    private Label validate_message;
    private Controls.IxsaNiaFieldLabel validate_date;
    private Image validate_image;
    private Label document_label;
    private CollectionView document_list;

    /// <summary>
    /// Resources is assigned before any control is built because FindStyle searches these local
    /// resources before the application's.
    /// </summary>
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "IntEnum", new IntEnumConverter() },
            { "StatusEnum", new SpaceCertificateStatusConverter() }
        };

        var page = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };

        // Title and certificate reference
        var header = new Grid
        {
            BackgroundColor = Colors.White,
            Padding = new Thickness(10),
            RowDefinitions = Rows(30),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(150),
                new ColumnDefinition(150)),
            ColumnSpacing = 10
        };

        title_label = new Label
        {
            Style = FindStyle("TitleLabel"),
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };
        header.Add(title_label, 0);

        var refLabel = new Controls.IxsaNiaFieldLabel
        {
            Text = "Certificate Reference:",
            TextColor = Colors.Black,
            HorizontalTextAlignment = TextAlignment.End
        };
        header.Add(refLabel, 1);

        var refBorder = new Border
        {
            Stroke = Brush.Red,
            WidthRequest = 150,
            HorizontalOptions = LayoutOptions.Center
        };
        refBorder.SetBinding(Border.StrokeThicknessProperty, "Certificate.RefStroke");

        CertRef = new Controls.IxsaNiaGreyEntry { MaxLength = 25, IsEnabled = true };
        CertRef.SetBinding(Entry.TextProperty, "Certificate.JobNo");
        CertRef.TextChanged += OnRefTextChanged;
        refBorder.Content = CertRef;
        header.Add(refBorder, 2);

        page.Children.Add(header);

        // Client, installation and type
        var details = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = Colors.White,
            ColumnSpacing = 20,
            Padding = new Thickness(10),
            RowSpacing = 10,
            RowDefinitions = Rows(30, 30),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(100),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(100),
                new ColumnDefinition(GridLength.Star))
        };

        details.Add(new Controls.IxsaNiaFieldLabel { Text = "Client:", VerticalOptions = LayoutOptions.Center }, 0, 0);

        var clientSelect = new Controls.PCClientSelect();
        clientSelect.SetBinding(Controls.PCAdminSelect.ValueProperty, "Certificate.client");
        details.Add(clientSelect, 1, 0);

        details.Add(new Controls.IxsaNiaFieldLabel { Text = "Installation:", VerticalOptions = LayoutOptions.Center }, 2, 0);

        var installSelect = new Controls.PCInstallSelect();
        installSelect.SetBinding(Controls.PCAdminSelect.ValueProperty, "Certificate.installation");
        installSelect.SetBinding(VisualElement.IsEnabledProperty, "Certificate.ClientIsNotInstallationBool");
        details.Add(installSelect, 3, 0);

        details.Add(new Controls.IxsaNiaFieldLabel { Text = "Installation is Client" }, 2, 1);

        var installIsClient = new Controls.IxsaNiaValueButton
        {
            HorizontalOptions = LayoutOptions.Start,
            AllowsLim = false,
            AllowsNa = false,
            AllowsYes = true,
            AllowsNo = false
        };
        installIsClient.SetBinding(Controls.IxsaNiaValueButton.ValueProperty, "Certificate.ClientIsInstallation");
        details.Add(installIsClient, 3, 1);

        details.Add(new Controls.IxsaNiaFieldLabel { Text = "Type:", VerticalOptions = LayoutOptions.Center }, 0, 1);

        var typePicker = new Controls.PCPicker { VerticalOptions = LayoutOptions.Center };
        typePicker.SetBinding(Controls.PCPicker.ItemSourceProperty, "CertificateTypes");
        typePicker.SetValue(Controls.PCPicker.SelectOnlyProperty, true);
        typePicker.SetBinding(VisualElement.IsEnabledProperty, "CreateMode");
        typePicker.SetBinding(Controls.PCPicker.ValueProperty, "Certificate.TypeString");
        details.Add(typePicker, 1, 1);

        page.Children.Add(details);

        // Validation
        var validation = new Grid
        {
            RowDefinitions = Rows(30, 20),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(150),
                new ColumnDefinition(100)),
            BackgroundColor = Colors.White,
            Padding = new Thickness(10),
            RowSpacing = 5,
            ColumnSpacing = 20
        };
        validation.SetBinding(VisualElement.IsVisibleProperty, "EditMode");

        validation.Add(new Label
        {
            Text = "Validation (Checks for blank fields)",
            FontSize = 20,
            TextColor = Colors.Black
        }, 0, 0);

        var validateButton = new Button { Text = "Validate", Style = FindStyle("GreenButton") };
        validateButton.Clicked += Validate_clicked;
        validation.Add(validateButton, 2, 0);

        validate_message = new Label { TextColor = Colors.Black };
        validate_message.SetBinding(Label.TextProperty, "ValidationInfo.ValidationMessage");
        validate_message.SetBinding(VisualElement.IsVisibleProperty, "HasValidationInfo");
        validation.Add(validate_message, 0, 1);

        validate_date = new Controls.IxsaNiaFieldLabel { TextColor = Colors.Black };
        validate_date.SetBinding(Label.TextProperty, "ValidationInfo.ValidationDate");
        validate_date.SetBinding(VisualElement.IsVisibleProperty, "HasValidationInfo");
        validation.Add(validate_date, 1, 1);

        validate_image = new Image { HorizontalOptions = LayoutOptions.Center };
        validate_image.SetBinding(Image.SourceProperty, "ValidationInfo.ValidationImage");
        validate_image.SetBinding(VisualElement.IsVisibleProperty, "HasValidationInfo");
        validation.Add(validate_image, 2, 1);

        page.Children.Add(validation);

        // Status, dates and documents
        var statusArea = new Grid
        {
            ColumnSpacing = 10,
            RowSpacing = 10,
            RowDefinitions = Rows(130, 20),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star))
        };
        statusArea.SetBinding(VisualElement.IsVisibleProperty, "EditMode");

        var statusGrid = new Grid
        {
            RowDefinitions = Rows(30, 30, 30),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(100),
                new ColumnDefinition(GridLength.Star)),
            RowSpacing = 10,
            BackgroundColor = Colors.White,
            Padding = new Thickness(10)
        };

        statusGrid.Add(new Controls.IxsaNiaFieldLabel { FontAttributes = FontAttributes.Bold, Text = "Status" }, 0, 0);

        var statusPicker = new Controls.Pickers.IxsaNiaStatuses();
        statusPicker.SetBinding(Controls.PCPicker.TextColorProperty, "Certificate.StatusColor");
        statusPicker.SetBinding(Controls.PCPicker.ValueProperty, new Binding("Certificate.StatusStr", BindingMode.TwoWay));
        statusPicker.SetValue(Controls.PCPicker.SelectOnlyProperty, true);
        statusGrid.Add(statusPicker, 1, 0);

        statusGrid.Add(new Controls.IxsaNiaFieldLabel { FontAttributes = FontAttributes.Bold, Text = "Date Modified" }, 0, 1);

        var modifiedDate = new Controls.IxsaNiaFieldLabel();
        modifiedDate.SetBinding(Label.TextProperty, "Certificate.ModifiedDate");
        statusGrid.Add(modifiedDate, 1, 1);

        statusGrid.Add(new Controls.IxsaNiaFieldLabel { FontAttributes = FontAttributes.Bold, Text = "Date Created" }, 0, 2);

        var createdDate = new Controls.IxsaNiaFieldLabel();
        createdDate.SetBinding(Label.TextProperty, "Certificate.CreatedDate");
        statusGrid.Add(createdDate, 1, 2);

        statusArea.Add(statusGrid, 0, 0);

        var documents = new Grid
        {
            BackgroundColor = Colors.White,
            RowSpacing = 10,
            ColumnSpacing = 2,
            Padding = new Thickness(10),
            RowDefinitions = Rows(30, 30, 30),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(120))
        };

        document_label = new Label
        {
            Text = "Create PDF",
            TextColor = Colors.Black,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.Start
        };
        documents.Add(document_label, 0, 0);

        var attachmentsButton = new Button { Text = "Attachments", Style = FindStyle("GreenButton"), IsVisible = false };
        attachmentsButton.Clicked += MakeBoardList;
        documents.Add(attachmentsButton, 1, 0);

        var boardScheduleButton = new Button { Text = "DB Schedule", Style = FindStyle("GreenButton") };
        boardScheduleButton.SetBinding(VisualElement.IsVisibleProperty, "Certificate.HasBoards");
        // The button carries no board, so CreateCircuitPDF asks which one.
        boardScheduleButton.Clicked += (s, e) => CreateCircuitPDF();
        documents.Add(boardScheduleButton, 1, 1);

        var certificatePdfButton = new Button { Text = "Certificate PDF", Style = FindStyle("GreenButton") };
        certificatePdfButton.Clicked += ProduceMaster;
        documents.Add(certificatePdfButton, 6, 2);

        statusArea.Add(documents, 1, 0);
        Grid.SetColumnSpan(documents, 3);

        var externalReference = new Label { FontSize = 12, TextColor = Colors.Black };
        externalReference.SetBinding(Label.TextProperty, "Certificate.ExternalReference");
        statusArea.Add(externalReference, 0, 1);
        Grid.SetColumnSpan(externalReference, 4);

        page.Children.Add(statusArea);

        // The certificate's PDFs, newest first
        var documentArea = new StackLayout { BackgroundColor = Colors.White, Padding = new Thickness(10), Spacing = 5 };
        documentArea.SetBinding(VisualElement.IsVisibleProperty, "EditMode");

        // Shown once a document is marked for deletion in its row.
        var deleteSelectedButton = new Button { Text = "Delete Selected", Style = FindStyle("RedButton"), HorizontalOptions = LayoutOptions.End };
        deleteSelectedButton.SetBinding(VisualElement.IsVisibleProperty, "HasDocuments");
        deleteSelectedButton.Clicked += (s, e) => DeleteSelectedPDFs();
        documentArea.Children.Add(deleteSelectedButton);

        document_list = new CollectionView { ItemTemplate = new DataTemplate(DocumentRow) };
        document_list.SetBinding(ItemsView.ItemsSourceProperty, "Certificate.documents");
        documentArea.Children.Add(document_list);

        page.Children.Add(documentArea);

        // Create mode actions
        var createActions = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(200),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(200)),
            RowDefinitions = Rows(30)
        };
        createActions.SetBinding(VisualElement.IsVisibleProperty, "CreateMode");

        var resetButton = new Button { Style = FindStyle("RedButton"), Text = "Reset Details", WidthRequest = 200 };
        resetButton.Clicked += Reset_Clicked;
        createActions.Add(resetButton, 0);

        var createButton = new Button { Style = FindStyle("GreenButton"), Text = "Create Certificate", WidthRequest = 200 };
        createButton.Clicked += Create_Clicked;
        createActions.Add(createButton, 2);

        page.Children.Add(createActions);

        // Blank survey forms
        var formsIntro = new StackLayout
        {
            BackgroundColor = Colors.White,
            Margin = new Thickness(0, 20, 0, 0),
            Padding = new Thickness(10)
        };
        formsIntro.SetBinding(VisualElement.IsVisibleProperty, "CreateMode");

        var formsTitle = new Label
        {
            Style = FindStyle("TitleLabel"),
            Text = "Site Survey Forms",
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 18
        };
        formsTitle.SetBinding(VisualElement.IsVisibleProperty, "CreateMode");
        formsIntro.Children.Add(formsTitle);

        formsIntro.Children.Add(new Controls.IxsaNiaFieldLabel
        {
            Text = "Click on one of the below to open a blank copy of the form in PDF.",
            Margin = new Thickness(0, 0, 0, 0)
        });

        page.Children.Add(formsIntro);

        var formsScroll = new ScrollView { BackgroundColor = Colors.White };
        formsScroll.SetBinding(VisualElement.IsVisibleProperty, "CreateMode");

        var forms = new Grid
        {
            ColumnSpacing = 20,
            RowSpacing = 0,
            Padding = new Thickness(0),
            RowDefinitions = Rows(50, 10, 50, 10, 50, 10, 50, 10, 50, 10, 50, 10, 50, 10, 50, 10, 50, 10, 50, 10, 50),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(50),
                new ColumnDefinition(GridLength.Star))
        };
        forms.SetBinding(VisualElement.IsVisibleProperty, "CreateMode");

        AddBlankForm(forms, 0, "cert_icon.png", new Thickness(0, 3, 0, 0), "Minor Works (MW)", BlankMWClick, true);
        AddBlankForm(forms, 2, "cert_icon.png", new Thickness(0, 3, 0, 0), "Electrical Installation Condition Report (EICR)", BlankEICRClick, true);
        AddBlankForm(forms, 4, "cert_icon.png", new Thickness(0, 3, 0, 0), "Electrical Installation Certificate (EIC)", BlankEICClick, true);
        AddBlankForm(forms, 6, "board.png", new Thickness(0, 0, 0, 0), "Distribution Board Page", BlankDBClick, true);
        AddBlankForm(forms, 8, "board_extended.png", new Thickness(5, 0, 5, 0), "Distribution Board Additional Circuits Page", BlankDBContinuationClick, true);
        AddBlankForm(forms, 10, "page1.png", new Thickness(5, 0, 5, 0), "Additional Observations Page", BlankObsClick, true);
        AddBlankForm(forms, 12, "cert_icon.png", new Thickness(5, 0, 5, 0), "Emergency Lighting Completion Certificate for Small Installations (EL-SM)", BlankEMSClick, true);
        AddBlankForm(forms, 14, "cert_icon.png", new Thickness(5, 0, 5, 0), "Emergency Lighting Completion Certificate for Large Installations (EL-LG)", BlankEMLClick, true);
        AddBlankForm(forms, 16, "cert_icon.png", new Thickness(5, 0, 5, 0), "Emergency Lighting Existing Site Compliance Certificate (EL-EXT)", BlankEMEXClick, true);
        AddBlankForm(forms, 18, "cert_icon.png", new Thickness(5, 0, 5, 0), "Emergency Lighting Periodic Inspection and Testing Certificate (EL-PIR)", BlankEMPIRClick, true);
        AddBlankForm(forms, 20, "page1.png", new Thickness(5, 0, 5, 0), "Additional Deviations Page", BlankDeviationsClick, false);

        formsScroll.Content = forms;
        page.Children.Add(formsScroll);

        scrollview = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = page };
        Content = scrollview;
    }

    /// <summary>
    /// Lays out one blank form entry across two grid rows. The icon goes in column 0 and the title
    /// in column 1 of the given row, and both call the same tap handler. When withSeparator is
    /// true, a separator fills row + 1 across both columns. For example, row 0 uses rows 0 and 1,
    /// which are 50 and 10 units high. The last call passes false at row 20 because the forms grid
    /// defines only rows 0 to 20.
    /// </summary>
    private void AddBlankForm(Grid grid, int row, string icon, Thickness iconMargin, string title, EventHandler<TappedEventArgs> onTapped, bool withSeparator)
    {
        var image = new Image { Source = ImageSource.FromFile(icon), Margin = iconMargin };
        var imageTap = new TapGestureRecognizer();
        imageTap.Tapped += onTapped;
        image.GestureRecognizers.Add(imageTap);

        var iconBorder = new Border
        {
            StrokeThickness = 0,
            BackgroundColor = FormIconColor,
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            Content = image
        };
        grid.Add(iconBorder, 0, row);

        var label = new Label
        {
            Text = title,
            VerticalTextAlignment = TextAlignment.Center,
            BackgroundColor = Colors.White,
            FontSize = 18,
            TextColor = Colors.Black
        };
        var labelTap = new TapGestureRecognizer();
        labelTap.Tapped += onTapped;
        label.GestureRecognizers.Add(labelTap);
        grid.Add(label, 1, row);

        if (withSeparator)
        {
            var separator = new BoxView { BackgroundColor = FormSeparatorColor };
            grid.Add(separator, 0, row + 1);
            Grid.SetColumnSpan(separator, 2);
        }
    }

    /// <summary>
    /// One row of the document list, its BindingContext the document. A tap on the row opens the
    /// document's options; the button sits directly in the row Grid, since DeletePdfs reads the
    /// document from the button's parent.
    /// </summary>
    private Grid DocumentRow()
    {
        // Its five columns hold the file name, MasterNo, IswMark, the delete toggle and the menu
        // button.
        var row = new Grid
        {
            Padding = new Thickness(5),
            ColumnSpacing = 10,
            RowDefinitions = Rows(30),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(100),
                new ColumnDefinition(100),
                new ColumnDefinition(50),
                new ColumnDefinition(40))
        };

        var fileName = new Label { TextColor = Colors.Black, VerticalOptions = LayoutOptions.Center };
        fileName.SetBinding(Label.TextProperty, "FileName");
        row.Add(fileName, 0);

        var masterNo = new Controls.IxsaNiaFieldLabel { VerticalOptions = LayoutOptions.Center };
        masterNo.SetBinding(Label.TextProperty, "MasterNo");
        row.Add(masterNo, 1);

        var watermark = new Controls.IxsaNiaFieldLabel { VerticalOptions = LayoutOptions.Center };
        watermark.SetBinding(Label.TextProperty, "IswMark");
        row.Add(watermark, 2);

        var deleteMe = new Controls.IxsaNiaValueButton
        {
            AllowsLim = false,
            AllowsNa = false,
            AllowsYes = true,
            AllowsNo = false
        };
        // Only the yes value is allowed, so the control can only set the document's DeleteMe flag.
        deleteMe.SetBinding(Controls.IxsaNiaValueButton.ValueProperty, "DeleteMe");
        row.Add(deleteMe, 3);

        var menuButton = new Button { Text = "...", WidthRequest = 40 };
        menuButton.Clicked += DeletePdfs;
        row.Add(menuButton, 4);

        var rowTap = new TapGestureRecognizer();
        // BindingContext is read when the row is tapped, not when it is built, so the cast picks
        // up whichever document the CollectionView has assigned to this row.
        rowTap.Tapped += (s, e) => DocumentRowClick((document)row.BindingContext);
        row.GestureRecognizers.Add(rowTap);
        return row;
    }

    /// <summary>
    /// Turns heights into fixed-height rows in order: Rows(30, 20) gives a 30-unit row 0 and a
    /// 20-unit row 1.
    /// </summary>
    private static RowDefinitionCollection Rows(params double[] heights)
    {
        return new RowDefinitionCollection(heights.Select(height => new RowDefinition(height)).ToArray());
    }

    /// <summary>
    /// Local resources take precedence over application resources. The method returns null when
    /// neither has the key or when the entry found is not a Style.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var local))
            return local as Style;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var shared))
            return shared as Style;
        return null;
    }
}
