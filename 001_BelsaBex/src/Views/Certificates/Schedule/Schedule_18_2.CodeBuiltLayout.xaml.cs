/*
 * Builds the inspected-items schedule in code: a title row showing the certificate reference,
 * column headers, a scrolling list of schedule items, and an engineer and date footer, all bound
 * through Certificate paths.
 */
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.Schedule;

/// <summary>
/// Schedule of Items Inspected.
/// Columns: ID (80) | Description (*) | Result (90) | Remarks (bound width).
/// </summary>
public partial class Schedule_18_2 : ContentView, ISliderView
{
    private CollectionView scroll;

    /// <summary>
    /// Yields null when there is no current application or the key is absent, so the control keeps
    /// its default look.
    /// </summary>
    private static Style GetStyle(string key) =>
        Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value)
            ? value as Style
            : null;

    /// <summary>
    /// Rows 1 and 4 are fixed 10-unit gaps, and row 3 takes the remaining height for the item list.
    /// </summary>
    private void InitializeComponent()
    {
        BackgroundColor = Color.FromRgb(233, 238, 245);

        var layout = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(30)),
                new RowDefinition(new GridLength(10)),
                new RowDefinition(new GridLength(30)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(10)),
                new RowDefinition(new GridLength(30))
            },
            RowSpacing = 0,
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
            Padding = new Thickness(10),
            BackgroundColor = Colors.White
        };

        // Title and certificate reference
        var titleGrid = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = Colors.White,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(150)),
                new ColumnDefinition(new GridLength(150))
            },
            RowDefinitions = { new RowDefinition(new GridLength(30)) },
            ColumnSpacing = 10
        };

        titleGrid.Add(new Label
        {
            Style = GetStyle("TitleLabel"),
            Text = "Schedule of Items Inspected"
        });

        titleGrid.Add(new IxsaNiaFieldLabel
        {
            Text = "Certificate Reference:",
            HorizontalTextAlignment = TextAlignment.End
        }, 1);

        var referenceEntry = new IxsaNiaGreyEntry { IsEnabled = false };
        referenceEntry.SetBinding(Entry.TextProperty, "Certificate.job_no");
        titleGrid.Add(referenceEntry, 2);

        layout.Add(titleGrid);

        // Column headers
        var headerGrid = new Grid
        {
            ColumnSpacing = 1,
            RowDefinitions = { new RowDefinition(new GridLength(30)) }
        };
        Grid.SetRow(headerGrid, 2);

        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
        var remarkColumn = new ColumnDefinition();
        remarkColumn.SetBinding(ColumnDefinition.WidthProperty, "Certificate.RemarkColWidth");
        headerGrid.ColumnDefinitions.Add(remarkColumn);

        headerGrid.Add(new Label { Style = GetStyle("Header"), Text = "ID" });
        headerGrid.Add(new Label { Style = GetStyle("Header"), Text = "Description" }, 1);
        headerGrid.Add(new Label { Style = GetStyle("Header"), Text = "Result" }, 2);
        headerGrid.Add(new Label { Style = GetStyle("Header"), Text = "Remarks" }, 3);

        layout.Add(headerGrid);

        // Schedule items
        scroll = new CollectionView
        {
            StyleId = "scroll",
            BackgroundColor = Colors.White,
            SelectionMode = SelectionMode.None,
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
        };
        Grid.SetRow(scroll, 3);
        scroll.SetBinding(ItemsView.ItemsSourceProperty, "Certificate.schedules", BindingMode.TwoWay);
        scroll.ItemTemplate = new DataTemplate(LoadItemTemplate);

        layout.Add(scroll);

        // Engineer and date
        var footerGrid = new Grid
        {
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.End,
            RowSpacing = 0,
            ColumnSpacing = 10,
            RowDefinitions = { new RowDefinition(GridLength.Star) },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(150)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(100)),
                new ColumnDefinition(new GridLength(150))
            },
            IsClippedToBounds = true
        };
        Grid.SetRow(footerGrid, 5);

        footerGrid.Add(new IxsaNiaFieldLabel { Text = "Tested By Engineer:" }, 0, 0);

        var engineerSelect = new PCEngineerSelect();
        engineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.certificate_details.schedule_eng");
        footerGrid.Add(engineerSelect, 1, 0);

        footerGrid.Add(new IxsaNiaFieldLabel { Text = "Date:" }, 2, 0);

        var datePicker = new PCDatePicker();
        datePicker.SetBinding(PCDatePicker.DateProperty, "Certificate.certificate_details.schedule_date");
        footerGrid.Add(datePicker, 3, 0);

        layout.Add(footerGrid);

        Content = layout;
    }
}
