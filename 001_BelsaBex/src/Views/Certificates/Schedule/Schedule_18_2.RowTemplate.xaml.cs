/*
 * Builds, in code, the visual row for one schedule item: a grid with a content row and a separator
 * row across five columns, whose cells bind to properties of the row's data item. Bound visibility
 * flags such as IsFreetext, IsNotFreetext, NotFreeText and ShowValueButtonControl decide whether
 * the row shows item number, description, outcome picker and comment entry, or a "Locations:"
 * heading with a wide location editor. Edits flow back through two-way bindings on result paths,
 * and picker, comment and location changes also call the view's Picker_Changed, Comment_Changed
 * and Location_Changed handlers. FindStyleResource supplies the cell styles.
 */
using BelsaBex.Controls;
using BelsaBex.Enums;
using BelsaBex.Models;

namespace BelsaBex.Views.Certificates.Schedule;

public partial class Schedule_18_2 : ContentView, Controls.ISliderView
{
    /// <summary>
    /// Looks up the key first in this view's resources, then in the application's; returns null
    /// when neither holds it or the value is not a Style, so callers then assign a null Style.
    /// </summary>
    private Style FindStyleResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value as Style;
        // Comparing with true makes a null Application.Current count as not found instead of
        // throwing.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value as Style;
        return null;
    }

    /// <summary>
    /// Each call creates a new grid; no binding here sets a source, so every path resolves against
    /// the BindingContext the grid inherits, normally the row's item.
    /// </summary>
    private Grid LoadItemTemplate()
    {
        var rowGrid = new Grid
        {
            ColumnSpacing = 1,
            Background = new SolidColorBrush(Color.FromArgb("#E9EEF5"))
        };
        // Row 0 holds the 53-unit content cells; row 1 is the 1-unit line filled by the separator
        // at the end.
        rowGrid.RowDefinitions.Add(new RowDefinition(new GridLength(53)));
        rowGrid.RowDefinitions.Add(new RowDefinition(new GridLength(1)));
        // Columns in order: 0 item number (80), 1 description (star), 2 bound width, 3 outcome
        // (90), 4 bound width; no cell sits only in column 2.
        rowGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(80)));
        rowGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        // Column widths come from the item, so each row can size or collapse these columns; the
        // bound values must be GridLength.
        var remark2Column = new ColumnDefinition();
        remark2Column.SetBinding(ColumnDefinition.WidthProperty, "Remark2ColWidth");
        rowGrid.ColumnDefinitions.Add(remark2Column);
        rowGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(90)));
        var remarkColumn = new ColumnDefinition();
        remarkColumn.SetBinding(ColumnDefinition.WidthProperty, "RemarkColWidth");
        rowGrid.ColumnDefinitions.Add(remarkColumn);

        // Both labels share this cell, and their visibility bindings decide which one appears.
        var itemNoCell = new Grid { Style = FindStyleResource("FCell2") };
        Grid.SetRow(itemNoCell, 0);
        Grid.SetColumn(itemNoCell, 0);
        itemNoCell.SetBinding(VisualElement.BackgroundColorProperty, "Cell1BGColor");

        var itemNoLabel = new IxsaNiaFieldLabel { FontAttributes = FontAttributes.Bold };
        itemNoLabel.SetBinding(Label.TextProperty, "ItemNo");
        itemNoLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotFreetext");
        itemNoLabel.VerticalTextAlignment = TextAlignment.Center;
        itemNoLabel.HorizontalTextAlignment = TextAlignment.Center;
        itemNoCell.Children.Add(itemNoLabel);

        var locationsLabel = new IxsaNiaFieldLabel
        {
            FontAttributes = FontAttributes.Bold,
            Text = "Locations:"
        };
        locationsLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFreetext");
        locationsLabel.VerticalTextAlignment = TextAlignment.Center;
        locationsLabel.HorizontalTextAlignment = TextAlignment.Center;
        itemNoCell.Children.Add(locationsLabel);
        rowGrid.Children.Add(itemNoCell);

        // No row is set, so the label stays in the default row 0.
        var descriptionLabel = new IxsaNiaFieldLabel();
        descriptionLabel.SetBinding(Label.TextProperty, "description");
        descriptionLabel.Padding = new Thickness(5);
        descriptionLabel.FontSize = 11;
        Grid.SetColumn(descriptionLabel, 1);
        descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "NotFreeText");
        descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
        descriptionLabel.SetBinding(VisualElement.BackgroundColorProperty, "Cell2BGColor");
        rowGrid.Children.Add(descriptionLabel);

        // Column 3 of row 0 is also used by the value button cell added later, which draws above
        // this one when both are visible.
        var outcomeCell = new Grid { Style = FindStyleResource("FCell2") };
        Grid.SetRow(outcomeCell, 0);
        Grid.SetColumn(outcomeCell, 3);
        outcomeCell.SetBinding(VisualElement.BackgroundColorProperty, "Cell1BGColor");
        outcomeCell.Padding = new Thickness(5, 0, 5, 0);
        outcomeCell.SetBinding(VisualElement.IsVisibleProperty, "NotFreeText");

        var outcomePicker = new IxsaNiaOutcomePicker();
        outcomePicker.SetBinding(IxsaNiaOutcomePicker.CertTypeProperty, "cert_type");
        outcomePicker.VerticalOptions = LayoutOptions.Center;
        outcomePicker.SetBinding(IxsaNiaOutcomePicker.AllowXProperty, "AllowX");
        outcomePicker.OnPickerSelected += Picker_Changed;
        // The "." path hands the whole row item to the picker.
        outcomePicker.SetBinding(IxsaNiaOutcomePicker.ItemProperty, ".");
        // Two-way, so a picked outcome is written back into result.Result.
        outcomePicker.SetBinding(IxsaNiaOutcomePicker.ValueProperty, "result.Result", BindingMode.TwoWay);
        outcomePicker.SetBinding(VisualElement.IsVisibleProperty, "ShowOutcome2");
        outcomeCell.Children.Add(outcomePicker);
        rowGrid.Children.Add(outcomeCell);

        var commentCell = new Grid { Style = FindStyleResource("FCell") };
        Grid.SetRow(commentCell, 0);
        Grid.SetColumn(commentCell, 4);
        commentCell.SetBinding(VisualElement.BackgroundColorProperty, "Cell2BGColor");
        commentCell.Padding = new Thickness(5, 0, 5, 0);
        // A 30-unit column for the flood-fill arrow and a star column for its message; the entry
        // spans both.
        commentCell.ColumnDefinitions = new ColumnDefinitionCollection(
            new ColumnDefinition(new GridLength(30)),
            new ColumnDefinition(GridLength.Star));
        commentCell.SetBinding(VisualElement.IsVisibleProperty, "NotFreeText");

        var commentEntry = new IxsaNiaScheduleEntry { MaxLength = 3000 };
        commentEntry.SetBinding(VisualElement.BackgroundColorProperty, "TextboxColor");
        // Comment_Changed runs when the entry loses focus, not on each keystroke.
        commentEntry.Unfocused += Comment_Changed;
        commentEntry.SetBinding(IxsaNiaEntry.ItemProperty, ".");
        Grid.SetColumnSpan(commentEntry, 2);
        commentEntry.SetBinding(Entry.TextProperty, "result.Comment", BindingMode.TwoWay);
        commentEntry.VerticalOptions = LayoutOptions.Center;
        commentEntry.HeightRequest = 30;
        commentEntry.SetBinding(VisualElement.IsVisibleProperty, "ShowTextbox");
        commentCell.Children.Add(commentEntry);

        var floodFillArrow = new Image
        {
            Source = ImageSource.FromFile("arrow_left.png"),
            Margin = new Thickness(2)
        };
        floodFillArrow.SetBinding(VisualElement.IsVisibleProperty, "IsFloodFill");
        Grid.SetColumn(floodFillArrow, 0);
        commentCell.Children.Add(floodFillArrow);

        var floodFillLabel = new IxsaNiaFieldLabel();
        floodFillLabel.SetBinding(Label.TextProperty, "FloodFillMessage");
        floodFillLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFloodFill");
        Grid.SetColumn(floodFillLabel, 1);
        commentCell.Children.Add(floodFillLabel);
        rowGrid.Children.Add(commentCell);

        var locationCell = new Grid { Style = FindStyleResource("FCell") };
        Grid.SetRow(locationCell, 0);
        Grid.SetColumn(locationCell, 1);
        // Spans columns 1 to 4, covering the description, outcome and comment cells.
        Grid.SetColumnSpan(locationCell, 4);
        locationCell.SetBinding(VisualElement.BackgroundColorProperty, "Cell2BGColor");
        locationCell.SetBinding(VisualElement.IsVisibleProperty, "IsFreetext");

        var locationEditor = new IxsaNiaEditor { MaxLength = 3000 };
        // This editor binds the lowercase result.comment path, not the result.Comment path used by
        // the comment entry.
        locationEditor.SetBinding(Editor.TextProperty, "result.comment", BindingMode.TwoWay);
        // Location_Changed fires on every text change, including ones made through the binding.
        locationEditor.TextChanged += Location_Changed;
        locationEditor.SetBinding(IxsaNiaEditor.ItemProperty, ".");
        locationEditor.Margin = new Thickness(0, 3, 3, 3);
        locationEditor.SetBinding(VisualElement.IsVisibleProperty, "IsFreetext");
        locationCell.Children.Add(locationEditor);
        rowGrid.Children.Add(locationCell);

        var valueButtonCell = new StackLayout
        {
            Padding = new Thickness(20, 10, 0, 0),
            Orientation = StackOrientation.Vertical,
            Style = FindStyleResource("FCell")
        };
        Grid.SetRow(valueButtonCell, 0);
        Grid.SetColumn(valueButtonCell, 3);
        valueButtonCell.SetBinding(VisualElement.BackgroundColorProperty, "Cell2BGColor");
        valueButtonCell.SetBinding(VisualElement.IsVisibleProperty, "ShowValueButtonControl");

        // The button reads result.comment with the property's default binding mode, and is set to
        // offer only Yes and NA.
        var valueButton = new IxsaNiaValueButton { BackgroundColor = Color.FromArgb("#E9EEF5") };
        valueButton.SetBinding(IxsaNiaValueButton.ValueProperty, "result.comment");
        valueButton.AllowsLim = false;
        valueButton.AllowsNa = true;
        valueButton.AllowsNo = false;
        valueButton.AllowsYes = true;
        valueButtonCell.Children.Add(valueButton);
        rowGrid.Children.Add(valueButtonCell);

        var separator = new BoxView();
        Grid.SetRow(separator, 1);
        Grid.SetColumn(separator, 0);
        // Spans all five columns so the line crosses the whole row.
        Grid.SetColumnSpan(separator, 5);
        separator.Color = Colors.Gray;
        rowGrid.Children.Add(separator);

        return rowGrid;
    }
}
