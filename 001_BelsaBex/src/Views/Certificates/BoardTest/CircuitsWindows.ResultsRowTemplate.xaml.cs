/*
 * Builds, in code, the cell that shows one circuit per row in the CircuitsWindows page. A grid of
 * 17 columns holds a settings image button in column 0 and one CircuitLabel for each circuit
 * field, each bound to a property of the row's item. A 1-unit separator row sits underneath.
 * AddCircuitLabel is the shared helper that binds each label and places it.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.BoardTest
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("Views\\Certificates\\BoardTest\\CircuitsWindows.xaml")]
	public partial class CircuitsWindows : ContentPage
	{
		/// <summary>
		/// Each call builds a new grid and new controls, so no views are shared between cells.
		/// </summary>
		private ViewCell CreateCircuitCell()
		{
			var grid = new Grid { ColumnSpacing = 2, RowSpacing = 0 };

			// Row 0, 30 units tall, holds the content. Row 1, 1 unit tall, holds the separator
			// line.
			grid.RowDefinitions.Add(new RowDefinition(new GridLength(30)));
			grid.RowDefinitions.Add(new RowDefinition(new GridLength(1)));

			// Three fixed-width columns (30, 70, 120) plus the 14 star columns below give 17
			// columns, indexed 0 to 16 as used further down.
			grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
			grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(70)));
			grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(120)));
			for (int i = 0; i < 14; i++)
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
			}

			var optionsButton = new ImageButton
			{
				CornerRadius = 0,
				Margin = new Thickness(0),
				BackgroundColor = Colors.DarkGray,
				Source = ImageSource.FromFile("menu_icons_cog.png"),
				Padding = new Thickness(5),
				Aspect = Aspect.AspectFit
			};
			// Binding to "." makes the row's whole binding context the CommandParameter, so the
			// Clicked handler can tell from the button which circuit was chosen.
			optionsButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
			optionsButton.Clicked += CircuitOptionsTapped;
			grid.Add(optionsButton, 0, 0);

			AddCircuitLabel(grid, 1, "CustomRef").HorizontalTextAlignment = TextAlignment.Center;
			AddCircuitLabel(grid, 2, "Designation");
			AddCircuitLabel(grid, 3, "CircuitR1");
			AddCircuitLabel(grid, 4, "CircuitRN");
			AddCircuitLabel(grid, 5, "CircuitR2");
			// Only these three fields bind TwoWay. The rest use the default mode.
			AddCircuitLabel(grid, 6, "CircuitsR1R2", BindingMode.TwoWay);
			AddCircuitLabel(grid, 7, "CircuitsR2");
			AddCircuitLabel(grid, 8, "LiveLive");
			AddCircuitLabel(grid, 9, "LiveNeutral");
			AddCircuitLabel(grid, 10, "LiveEarth");
			AddCircuitLabel(grid, 11, "TestVoltage");
			AddCircuitLabel(grid, 12, "Polarity");
			AddCircuitLabel(grid, 13, "EarthFault", BindingMode.TwoWay);
			AddCircuitLabel(grid, 14, "DiscTime");
			AddCircuitLabel(grid, 15, "TestButton", BindingMode.TwoWay);
			AddCircuitLabel(grid, 16, "AfddTest");

			var separator = new BoxView { Color = Colors.LightGray };
			grid.Add(separator, 0, 1);
			// The span of 17 must match the column count above, or the line will not reach the
			// last columns.
			Grid.SetColumnSpan(separator, 17);

			return new ViewCell { View = grid };
		}

		/// <summary>
		/// Puts the label in row 0 of the given column and returns it, so a caller can adjust it
		/// further, as the CustomRef column does with centring.
		/// </summary>
		private static CircuitLabel AddCircuitLabel(Grid grid, int column, string path, BindingMode mode = BindingMode.Default)
		{
			var label = new CircuitLabel();
			label.SetBinding(Label.TextProperty, new Binding(path, mode));
			grid.Add(label, column, 0);
			return label;
		}
	}
}
