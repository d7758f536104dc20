/*
 * Builds, in code, the visual tree for one row of the circuit list. The row is a 16-column grid: a
 * cog image button in the first cell, fifteen labels in the next cells, and a one-unit-high
 * separator underneath. LoadDataTemplate creates every control first, then defines two rows and
 * sixteen columns, then places, binds and adds each control in column order, and finally wraps the
 * grid in a ViewCell. Each label binds to one property of the row's data item, and because the
 * bindings name no source they resolve against whatever BindingContext the returned cell receives.
 * The button's Clicked event is wired to CircuitOptionsTapped on root, so that one handler runs
 * for presses in every row built here.
 */
namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows_18_2
{
    private sealed partial class po
    {
        /// <summary>
        /// Returns a new ViewCell on each call, so each row gets its own grid, controls and
        /// bindings; nothing is shared between rows except the handler attached to the button's
        /// Clicked event.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // ColumnSpacing of 2 puts a gap between each pair of the 16 columns, 15 gaps or 30
            // units in all. RowSpacing of 0 lets the separator row sit directly under the content
            // row with no gap.
            var _grid_target = new Microsoft.Maui.Controls.Grid
            {
                ColumnSpacing = 2,
                RowSpacing = 0
            };
            // AspectFit inside a 5-unit padding scales the cog to fit within about 20 by 20 units
            // of the 30 by 30 cell without cropping; zero corner radius and the gray background
            // make the cell a square tile.
            var _ImageButton_0_target = new Microsoft.Maui.Controls.ImageButton
            {
                CornerRadius = 0,
                BackgroundColor = Microsoft.Maui.Graphics.Color.FromRgba(169, 169, 169, 255),
                Source = "menu_icons_cog.png",
                Padding = new Microsoft.Maui.Thickness(5),
                Aspect = Microsoft.Maui.Aspect.AspectFit
            };
            // Fifteen labels, one per data column; the number in each variable name matches the
            // grid column it is placed in.
            var _label_1_target = new BelsaBex.Controls.CircuitLabel();
            var _label_2_target = new BelsaBex.Controls.CircuitLabel();
            var _label_3_target = new BelsaBex.Controls.CircuitLabel();
            var _label_4_target = new BelsaBex.Controls.CircuitLabel();
            var _label_5_target = new BelsaBex.Controls.CircuitLabel();
            var _label_6_target = new BelsaBex.Controls.CircuitLabel();
            var _label_7_target = new BelsaBex.Controls.CircuitLabel();
            var _label_8_target = new BelsaBex.Controls.CircuitLabel();
            var _label_9_target = new BelsaBex.Controls.CircuitLabel();
            var _label_10_target = new BelsaBex.Controls.CircuitLabel();
            var _label_11_target = new BelsaBex.Controls.CircuitLabel();
            var _label_12_target = new BelsaBex.Controls.CircuitLabel();
            var _label_13_target = new BelsaBex.Controls.CircuitLabel();
            var _label_14_target = new BelsaBex.Controls.CircuitLabel();
            var _label_15_target = new BelsaBex.Controls.CircuitLabel();
            // Separator line under each row; it goes in row 1, whose height is 1.
            var _boxView_17_target = new Microsoft.Maui.Controls.BoxView();
            // Row 0 holds the content at a fixed 30 units, so label text does not change the row's
            // height and every row of the list is the same height.
            _grid_target.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition
            {
                Height = new Microsoft.Maui.GridLength(30.0)
            });
            // Row 1 is the 1-unit line that the BoxView fills.
            _grid_target.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition
            {
                Height = new Microsoft.Maui.GridLength(1.0)
            });
            // Columns are numbered in the order they are added here, so inserting or removing a
            // definition shifts every later label's column, and the separator's span must then
            // change to match. Column 0 matches row 0's 30 units, so the button cell is square.
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = new Microsoft.Maui.GridLength(30.0)
            });
            // Columns 1 and 2 are fixed at 70 and 120 for CustomRef and Designation. With the
            // 30-unit button column that takes 220 units, and with the 30 units of gaps, 250 units
            // in all. For example, a 1650-unit-wide row leaves 1400 units for the star columns.
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = new Microsoft.Maui.GridLength(70.0)
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = new Microsoft.Maui.GridLength(120.0)
            });
            // Columns 3 to 7 each take one star share.
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            // The star columns share the width left after the 30, 70 and 120 fixed columns and the
            // 2-unit gaps, in proportion to their weights. Eleven columns weigh 1 and two weigh 1.5,
            // so there are 14 shares in all. With 1400 units left, a 1* column gets 100 and this
            // one gets 150.
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = new Microsoft.Maui.GridLength(1.5, Microsoft.Maui.GridUnitType.Star)
            });
            // Columns 9 and 10 take one share each.
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            // Column 11, the second 1.5-share column, carries OvercurrentCapacity; column 8, the
            // first, carries MaxDisconnection. Columns 12 to 15 after it take one share each.
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = new Microsoft.Maui.GridLength(1.5, Microsoft.Maui.GridUnitType.Star)
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            _grid_target.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition
            {
                Width = Microsoft.Maui.GridLength.Star
            });
            // A path of "." binds to the BindingContext itself, so CommandParameter holds the
            // whole item for this row rather than one of its properties. No Command is set, so a
            // press reaches code only through the Clicked event wired below, whose sender is this
            // button.
            var _CompiledBinding_18 = new Microsoft.Maui.Controls.Binding(".");
            _ImageButton_0_target.SetBinding(Microsoft.Maui.Controls.ImageButton.CommandParameterProperty, _CompiledBinding_18);
            Microsoft.Maui.Controls.Grid.SetColumn(_ImageButton_0_target, 0);
            Microsoft.Maui.Controls.Grid.SetRow(_ImageButton_0_target, 0);
            // Each call adds one subscription to its own new button, so pressing the cog in any
            // row calls the same handler.
            _ImageButton_0_target.Clicked += root.CircuitOptionsTapped;
            _grid_target.Children.Add(_ImageButton_0_target);
            // Only this label is centred; the other labels keep CircuitLabel's default horizontal
            // alignment.
            var _CompiledBinding_19 = new Microsoft.Maui.Controls.Binding("CustomRef");
            _label_1_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_19);
            _label_1_target.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;
            Microsoft.Maui.Controls.Grid.SetRow(_label_1_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_1_target, 1);
            _grid_target.Children.Add(_label_1_target);
            var _CompiledBinding_20 = new Microsoft.Maui.Controls.Binding("Designation");
            _label_2_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_20);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_2_target, 2);
            Microsoft.Maui.Controls.Grid.SetRow(_label_2_target, 0);
            _grid_target.Children.Add(_label_2_target);
            // From here on the grid position is set before the binding. The order does not matter,
            // because Grid reads the attached Row and Column values when it lays out its children.
            Microsoft.Maui.Controls.Grid.SetRow(_label_3_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_3_target, 3);
            var _CompiledBinding_21 = new Microsoft.Maui.Controls.Binding("WiringType");
            _label_3_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_21);
            _grid_target.Children.Add(_label_3_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_4_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_4_target, 4);
            var _CompiledBinding_22 = new Microsoft.Maui.Controls.Binding("ReferenceMethod");
            _label_4_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_22);
            _grid_target.Children.Add(_label_4_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_5_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_5_target, 5);
            var _CompiledBinding_23 = new Microsoft.Maui.Controls.Binding("NoPoints");
            _label_5_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_23);
            _grid_target.Children.Add(_label_5_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_6_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_6_target, 6);
            // OneWay is stated here and for RCDDevicePrint, OperatingCurrent and RcdRating.
            // Label.Text already defaults to OneWay, so these behave like the labels with no
            // explicit mode: source changes update the text when the item raises property change
            // notifications, and nothing flows back.
            var _CompiledBinding_24 = new Microsoft.Maui.Controls.Binding("CSALive", Microsoft.Maui.Controls.BindingMode.OneWay);
            _label_6_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_24);
            _grid_target.Children.Add(_label_6_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_7_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_7_target, 7);
            var _CompiledBinding_25 = new Microsoft.Maui.Controls.Binding("CSAcpc");
            _label_7_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_25);
            _grid_target.Children.Add(_label_7_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_8_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_8_target, 8);
            var _CompiledBinding_26 = new Microsoft.Maui.Controls.Binding("MaxDisconnection");
            _label_8_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_26);
            _grid_target.Children.Add(_label_8_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_9_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_9_target, 9);
            var _CompiledBinding_27 = new Microsoft.Maui.Controls.Binding("OverCurrentDevicePrint");
            _label_9_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_27);
            _grid_target.Children.Add(_label_9_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_10_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_10_target, 10);
            var _CompiledBinding_28 = new Microsoft.Maui.Controls.Binding("ProtectiveRating");
            _label_10_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_28);
            _grid_target.Children.Add(_label_10_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_11_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_11_target, 11);
            var _CompiledBinding_29 = new Microsoft.Maui.Controls.Binding("OvercurrentCapacity");
            _label_11_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_29);
            _grid_target.Children.Add(_label_11_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_12_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_12_target, 12);
            // No converter or StringFormat is given here or on any other label, so a non-string
            // value is turned into text by the binding system's default conversion.
            var _CompiledBinding_30 = new Microsoft.Maui.Controls.Binding("RCDDevicePrint", Microsoft.Maui.Controls.BindingMode.OneWay);
            _label_12_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_30);
            _grid_target.Children.Add(_label_12_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_13_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_13_target, 13);
            var _CompiledBinding_31 = new Microsoft.Maui.Controls.Binding("OperatingCurrent", Microsoft.Maui.Controls.BindingMode.OneWay);
            _label_13_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_31);
            _grid_target.Children.Add(_label_13_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_14_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_14_target, 14);
            var _CompiledBinding_32 = new Microsoft.Maui.Controls.Binding("RcdRating", Microsoft.Maui.Controls.BindingMode.OneWay);
            _label_14_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_32);
            _grid_target.Children.Add(_label_14_target);
            Microsoft.Maui.Controls.Grid.SetRow(_label_15_target, 0);
            Microsoft.Maui.Controls.Grid.SetColumn(_label_15_target, 15);
            // Column 15 is the last column. The separator's span of 16 below covers columns 0 to
            // 15.
            var _CompiledBinding_33 = new Microsoft.Maui.Controls.Binding("MaxZs");
            _label_15_target.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, _CompiledBinding_33);
            _grid_target.Children.Add(_label_15_target);
            // Lighter gray than the button background (211 versus 169 per channel) and fully
            // opaque.
            _boxView_17_target.Color = Microsoft.Maui.Graphics.Color.FromRgba(211, 211, 211, 255);
            Microsoft.Maui.Controls.Grid.SetRow(_boxView_17_target, 1);
            Microsoft.Maui.Controls.Grid.SetColumn(_boxView_17_target, 0);
            // A span of 16 runs the line under the button and all fifteen labels; if columns are
            // added or removed above, this count must change to keep the line full width.
            Microsoft.Maui.Controls.Grid.SetColumnSpan(_boxView_17_target, 16);
            _grid_target.Children.Add(_boxView_17_target);
            // The grid becomes the cell's View. The cell is what the list shows and what receives
            // the row's BindingContext, which the grid and its children inherit.
            return new Microsoft.Maui.Controls.ViewCell
            {
                View = _grid_target
            };
        }
    }
}
