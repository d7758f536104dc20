/*
 * Builds the row layout for the circuit results list in code: a 16-column grid with a cog options
 * button, fifteen labels bound to properties of the row's item, and a thin separator line
 * underneath. AddCircuitLabel creates each label, binds its text to one property path and places
 * it in the top row.
 */
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows_18_2 : ContentPage
{
    private object LoadCircuitRowTemplate()
    {
        var grid = new Grid { ColumnSpacing = 2, RowSpacing = 0 };
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
        // The second row is only 1 unit high and holds the separator line, which divides one
        // circuit row from the next.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
        // Columns 3 to 15 split the remaining width equally, giving 16 columns in all. This count
        // matches the highest label column, 15, and the separator's span of 16.
        for (int column = 3; column < 16; column++)
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        var optionsButton = new ImageButton
        {
            CornerRadius = 0,
            BackgroundColor = Colors.DarkGray,
            Source = ImageSource.FromFile("menu_icons_cog.png"),
            Padding = new Thickness(5),
            Aspect = Aspect.AspectFit
        };
        // Binding to "." passes the row's whole data item as the command parameter.
        optionsButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
        optionsButton.Clicked += CircuitOptionsTapped;
        grid.Add(optionsButton, 0, 0);

        var refLabel = AddCircuitLabel(grid, 1, "CustomRef");
        refLabel.HorizontalTextAlignment = TextAlignment.Center;
        AddCircuitLabel(grid, 2, "Designation");
        AddCircuitLabel(grid, 3, "CircuitR1");
        AddCircuitLabel(grid, 4, "CircuitRN");
        AddCircuitLabel(grid, 5, "CircuitR2");
        AddCircuitLabel(grid, 6, "CircuitsR1R2", BindingMode.TwoWay);
        AddCircuitLabel(grid, 7, "CircuitsR2");
        AddCircuitLabel(grid, 8, "LiveLive");
        AddCircuitLabel(grid, 9, "LiveEarth");
        AddCircuitLabel(grid, 10, "TestVoltage");
        AddCircuitLabel(grid, 11, "Polarity");
        AddCircuitLabel(grid, 12, "EarthFault", BindingMode.TwoWay);
        AddCircuitLabel(grid, 13, "DiscTime");
        AddCircuitLabel(grid, 14, "RCDTestButtonStr", BindingMode.TwoWay);
        AddCircuitLabel(grid, 15, "AFDDTestStr");

        var separator = new BoxView { Color = Colors.LightGray };
        grid.Add(separator, 0, 1);
        // Without this span the separator would fill only the 30-unit cog column.
        Grid.SetColumnSpan(separator, 16);

        return new ViewCell { View = grid };
    }

    private static CircuitLabel AddCircuitLabel(Grid grid, int column, string path, BindingMode mode = BindingMode.Default)
    {
        var label = new CircuitLabel();
        // BindingMode.Default keeps Label.Text's own default mode unless the caller asks for
        // TwoWay.
        label.SetBinding(Label.TextProperty, new Binding(path, mode));
        grid.Add(label, column, 0);
        return label;
    }
}
