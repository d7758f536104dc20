/*
 * Builds the layout for one circuit row in code. Each row is a two-row grid: the top band holds a
 * settings button followed by fourteen labels, each bound to one property of the row's item, and a
 * thin divider runs underneath. Every call creates new controls, so each row is independent and
 * its bindings resolve against whatever binding context its cell receives. Button clicks go to the
 * page's CircuitOptionsTapped handler.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows : ContentPage
{
	public object LoadDataTemplate()
    {
		// ColumnSpacing leaves 2 units between each of the 15 columns, 28 in all. RowSpacing 0
		// keeps the divider flush with the content row. The three fixed columns (30, 70 and 120)
		// and the spacing come out first, and twelve star columns share what remains; the
		// protective device column has weight 2 and the rest weight 1. A grid 1548 wide leaves
		// 1548 − 220 − 28 = 1300, which splits into 13 shares of 100, so that column gets 200.
		Grid results = new Grid { ColumnSpacing = 2, RowSpacing = 0 };
        #region Defining the columns and rows
        // The content row is 30 high, the same as the button column's width, so the settings
        // button fills a square.
        results.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
        // This one-unit row holds only the divider added at the end.
        results.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

		//Option button
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
        
        //Circuit Reference column
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
        
        //Designation
		results.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
		
        //Wiring Type
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        
        //Reference Method
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        //No Points
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        
        //CSALive
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        
        //CSAcpc
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        
        //Max_Disconnect
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        
        //PD
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
        
        //PD Type
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        //PD Rating
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        //P_cc
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        //P_n
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        
        //Zs
        results.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        #endregion

        #region Circuit parts
        ImageButton optionButton = new ImageButton
		{
			CornerRadius = 0,
			BackgroundColor = Colors.DarkGray,
			Source = ImageSource.FromFile("menu_icons_cog.png"),
			Padding = new Thickness(5),
			Aspect = Aspect.AspectFit
		};
		// Binding to "." gives the button's CommandParameter the whole item behind this row, so
		// the Clicked handler can tell from the sender which circuit was tapped.
		optionButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
		Grid.SetColumn(optionButton, 0);
		Grid.SetRow(optionButton, 0);
		optionButton.Clicked += CircuitOptionsTapped;
        results.Children.Add(optionButton);


        // Every label sits in row 0, and its column index must follow the order of the
        // ColumnDefinitions above. Inserting a column means renumbering the later labels and
        // widening the divider span.
        CircuitLabel circuitRefLab = new CircuitLabel
        {
            HorizontalTextAlignment = TextAlignment.Center
        };
		// Binding paths are resolved against the row's item at run time; a misspelt or absent
		// property leaves the label blank instead of throwing.
		circuitRefLab.SetBinding(Label.TextProperty, new Binding("CustomRef"));
		Grid.SetRow(circuitRefLab, 0);
		Grid.SetColumn(circuitRefLab, 1);
		results.Children.Add(circuitRefLab);

		CircuitLabel descLab = new CircuitLabel();
		descLab.SetBinding(Label.TextProperty, new Binding("Designation"));
		Grid.SetColumn(descLab, 2);
		Grid.SetRow(descLab, 0);
		results.Children.Add(descLab);

        CircuitLabel wiringTypeLab = new CircuitLabel();
		Grid.SetRow(wiringTypeLab, 0);
		Grid.SetColumn(wiringTypeLab, 3);
		wiringTypeLab.SetBinding(Label.TextProperty, new Binding("WiringType"));
        results.Children.Add(wiringTypeLab);

		CircuitLabel referenceMethodLab = new CircuitLabel();
		Grid.SetRow(referenceMethodLab, 0);
		Grid.SetColumn(referenceMethodLab, 4);
		referenceMethodLab.SetBinding(Label.TextProperty, new Binding("ReferenceMethod"));
		results.Children.Add(referenceMethodLab);

        CircuitLabel noPointsLab = new CircuitLabel();
		Grid.SetRow(noPointsLab, 0);
		Grid.SetColumn(noPointsLab, 5);
		noPointsLab.SetBinding(Label.TextProperty, new Binding("NoPoints"));
        results.Children.Add(noPointsLab);

        CircuitLabel csaLiveLab = new CircuitLabel();
		Grid.SetRow(csaLiveLab, 0);
		Grid.SetColumn(csaLiveLab, 6);
		// This binding is TwoWay, while the other labels keep Label.Text's default one-way mode,
		// so a change to this label's Text is written back into CSALive.
		csaLiveLab.SetBinding(Label.TextProperty, new Binding("CSALive", BindingMode.TwoWay));
        results.Children.Add(csaLiveLab);

        CircuitLabel csaCpcLab = new CircuitLabel();
		Grid.SetRow(csaCpcLab, 0);
		Grid.SetColumn(csaCpcLab, 7);
		csaCpcLab.SetBinding(Label.TextProperty, new Binding("CSAcpc"));
        results.Children.Add(csaCpcLab);

        CircuitLabel maxDisconnectionLab = new CircuitLabel();
		Grid.SetRow(maxDisconnectionLab, 0);
		Grid.SetColumn(maxDisconnectionLab, 8);
		maxDisconnectionLab.SetBinding(Label.TextProperty, new Binding("MaxDisconnection"));
        results.Children.Add(maxDisconnectionLab);

        CircuitLabel protectiveDeviceLab = new CircuitLabel();
		Grid.SetRow(protectiveDeviceLab, 0);
		Grid.SetColumn(protectiveDeviceLab, 9);
		protectiveDeviceLab.SetBinding(Label.TextProperty, new Binding("ProtectiveDevice"));
        results.Children.Add(protectiveDeviceLab);

        CircuitLabel protectiveTypeLab = new CircuitLabel();
		Grid.SetRow(protectiveTypeLab, 0);
		Grid.SetColumn(protectiveTypeLab, 10);
		protectiveTypeLab.SetBinding(Label.TextProperty, new Binding("ProtectiveType"));
        results.Children.Add(protectiveTypeLab);

        CircuitLabel protectiveRatingLab = new CircuitLabel();
		Grid.SetRow(protectiveRatingLab, 0);
		Grid.SetColumn(protectiveRatingLab, 11);
		protectiveRatingLab.SetBinding(Label.TextProperty, new Binding("ProtectiveRating"));
        results.Children.Add(protectiveRatingLab);

        CircuitLabel overcurrentCapacityLab = new CircuitLabel();
		Grid.SetRow(overcurrentCapacityLab, 0);
		Grid.SetColumn(overcurrentCapacityLab, 12);
		overcurrentCapacityLab.SetBinding(Label.TextProperty, new Binding("OvercurrentCapacity"));
        results.Children.Add(overcurrentCapacityLab);

        CircuitLabel operatingCurrentLab = new CircuitLabel();
		Grid.SetRow(operatingCurrentLab, 0);
		Grid.SetColumn(operatingCurrentLab, 13);
		// Uses the same two-way mode as the CSALive label and writes Text changes back into
		// OperatingCurrent.
		operatingCurrentLab.SetBinding(Label.TextProperty, new Binding("OperatingCurrent", BindingMode.TwoWay));
        results.Children.Add(operatingCurrentLab);

        CircuitLabel maxZsLab = new CircuitLabel();
		Grid.SetRow(maxZsLab, 0);
		Grid.SetColumn(maxZsLab, 14);
		maxZsLab.SetBinding(Label.TextProperty, new Binding("MaxZs"));
        results.Children.Add(maxZsLab);
        #endregion

        BoxView divider = new BoxView { Color = Colors.LightGray };
		Grid.SetRow(divider, 1);
		Grid.SetColumn(divider, 0);
		// Starting at column 0 and spanning all 15 columns makes the line run the full width of
		// the row.
		Grid.SetColumnSpan(divider, 15);
        results.Children.Add(divider);

        // The grid becomes the cell's view and inherits the cell's binding context, which is how
        // every binding above reaches the row's item.
        return new ViewCell { View = results };
	}
}
