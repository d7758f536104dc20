/*
 * Builds, in code, the layout for one row of the certificate list: a grid whose first row shows
 * certificate fields and whose second row is a thin divider line. Every cell binds to a property
 * path on the row's binding context, so the grid holds no data until an item is assigned to it.
 * Tapping the row raises RowSelected with that same item. Styles and converters are looked up by
 * key, first in the page's resources and then in the application's.
 */
namespace BelsaBex.Views.Generic;

using IxsaNia.Controls;
using BelsaBex.Controls;
using System;
using CommunityToolkit.Maui;

public partial class CertificateList : ContentPage, ISyncablePage
{
    /// <summary>
    /// Builds a new grid and set of controls on each call, so each row gets its own. A missing
    /// resource key leaves that label without a style or converter instead of failing.
    /// </summary>
    private object LoadDataTemplate()
    {
        var cellText = FindResource("CellText") as Style;

        // Columns 4 and 5 split the leftover width equally. The fixed columns total 505 and the
        // nine 1-unit gaps add 9, so at a width of 1015 each star column gets (1015 - 514) / 2 =
        // 250.5.
        var grid = new Grid()
        {
            RowSpacing = 0,
            ColumnSpacing = 1,
            BackgroundColor = Colors.White,
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                // 0 spacer
                new ColumnDefinition(5),

                // 1 image
                new ColumnDefinition(30),

                // 2 Job Number
                new ColumnDefinition(100),

                // 3 Last4ID
                new ColumnDefinition(50),

                // 4 Company Name
                new ColumnDefinition(GridLength.Star),

                // 5 Address
                new ColumnDefinition(GridLength.Star),

                // 6 Type and Version
                new ColumnDefinition(60),

                // 7 Status
                new ColumnDefinition(80),

                // 8 Modified on Date
                new ColumnDefinition(100),

                // 9 Next Due Date
                new ColumnDefinition(80),
            },
        };

        var contentRow = new RowDefinition();
        // The content row's height comes from the item's RowHeight, so each item decides its own
        // row height.
        contentRow.SetBinding(RowDefinition.HeightProperty, "RowHeight");
        grid.RowDefinitions.Add(contentRow);
        // This fixed 1-unit row holds only the bottom divider.
        grid.RowDefinitions.Add(new RowDefinition()
        {
            Height = new GridLength(1),
        });

        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += RowSelected;
        // Binding the parameter to "." hands the whole row item to RowSelected through the tap's
        // Parameter.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        grid.GestureRecognizers.Add(tapGesture);

        var leftBox = new BoxView()
        {
            BackgroundColor = Color.FromArgb("#E9EEF5"),
        };
        // The shaded box sits behind both the spacer and the image columns.
        Grid.SetColumnSpan(leftBox, 2);
        grid.Add(leftBox, 0, 0);

        // sync state
        var syncLabel = new IxsaNiaFieldLabel()
        {
            FontAutoScalingEnabled = true, LineHeight = 1,
            Text = "",
            Margin = new Thickness(0, 1),
        };
        syncLabel.SetBinding(VisualElement.BackgroundColorProperty, "SyncColor");
        // This label is added after the box in the same cell, so it draws on top. It shows
        // SyncColor as a 5-wide strip, inset by 1 at the top and bottom.
        grid.Add(syncLabel, 0, 0);

        var receivedImage = new Image()
        {
            Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center,
            WidthRequest = 28,
        };
        receivedImage.SetBinding(ToolTipProperties.TextProperty, "ReceivedImageTip");
        receivedImage.SetBinding(Image.SourceProperty, "ReceivedImage");
        grid.Add(receivedImage, 1, 0);

        // job #
        var jobNumberLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, HorizontalTextAlignment = TextAlignment.Center, LineHeight = 1, FontAutoScalingEnabled = true,
        };
        jobNumberLabel.SetBinding(Label.TextProperty, "CertModifiedJobNumber");
        grid.Add(jobNumberLabel, 2, 0);

        // Last
        var lastFourLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromArgb("#E9EEF5"),
        };
        // Columns 3, 5, 7 and 9 share the box's pale fill, so shaded and white columns alternate
        // across the row.
        lastFourLabel.SetBinding(Label.TextProperty, "LastFourID");
        grid.Add(lastFourLabel, 3, 0);

        // Company Name
        var companyLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, HorizontalTextAlignment = TextAlignment.Center,
        };
        // The path goes through the item's client object to reach its name.
        companyLabel.SetBinding(Label.TextProperty, "client.name");
        grid.Add(companyLabel, 4, 0);

        // Address
        var addressLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, BackgroundColor = Color.FromArgb("#E9EEF5"),
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 0, 0, 0),
        };
        addressLabel.SetBinding(Label.TextProperty, "InstallationAddressList");
        grid.Add(addressLabel, 5, 0);

        // type and Version
        var typeLabel = new IxsaNiaFieldLabel()
        {
            StyleId = "type_label",
            Style = cellText, HorizontalTextAlignment = TextAlignment.Center,
        };
        typeLabel.SetBinding(IxsaNiaFieldLabel.InfoProperty, "Version");
        // Info is bound from Version, and the TypeEnum converter receives the label itself as its
        // parameter along with the type value.
        typeLabel.SetBinding(Label.TextProperty, new Binding("type", converter: FindResource("TypeEnum") as IValueConverter, converterParameter: typeLabel));
        grid.Add(typeLabel, 6, 0);

        // Status
        var statusLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, BackgroundColor = Color.FromArgb("#E9EEF5"),
            HorizontalTextAlignment = TextAlignment.Center,
        };
        statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
        // Text colour and text are separate bindings, with the status value passing through the
        // StatusEnum converter.
        statusLabel.SetBinding(Label.TextProperty, new Binding("status", converter: FindResource("StatusEnum") as IValueConverter));
        grid.Add(statusLabel, 7, 0);

        // Last Modified on Date
        var modifiedLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, HorizontalTextAlignment = TextAlignment.Center,
        };
        modifiedLabel.SetBinding(Label.TextProperty, "ModifiedDate");
        grid.Add(modifiedLabel, 8, 0);

        // next due
        var nextDueLabel = new IxsaNiaFieldLabel()
        {
            Style = cellText, HorizontalTextAlignment = TextAlignment.Center,
            BackgroundColor = Color.FromArgb("#E9EEF5"),
        };
        nextDueLabel.SetBinding(Label.TextProperty, "NextDueDate");
        grid.Add(nextDueLabel, 9, 0);

        var bottomLine = new BoxView()
        {
            Color = Color.FromArgb("#7FA621"),
        };
        // Spanning all ten columns in the 1-unit row draws the divider across the full width.
        Grid.SetColumnSpan(bottomLine, 10);
        grid.Add(bottomLine, 0, 1);

        return grid;

        // Checks the page's resources first, so a page entry overrides an application entry with
        // the same key. It returns null when neither has the key, and callers cast with "as", so
        // an entry of the wrong type also becomes null.
        object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
