using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Plugin.SimpleAudioPlayer;
using BelsaBex.Controls;
using Mivoza.Pdf;
using Mivoza.Pdf.Extraction;

namespace BelsaBex.Views.Generic;

public partial class CertificateShell : ContentPage
{
    
	public CertificateShell()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Builds the row template for the side list: one row per page, title on the left and board
	/// icons on the right, with a 1-unit separator row below a 44-unit content row.
	/// </summary>
	private DataTemplate CreateSliderPageTemplate()
	{
		return new DataTemplate(() =>
		{
			var rowGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(new GridLength(44)),
					new RowDefinition(new GridLength(1))
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto)
				}
			};

			// The tap recognizer sits on the whole row grid, so tapping anywhere on the row, not
			// only the title, opens the page.
			var navTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			navTap.Tapped += Nav_Tapped;
			// Binding to "." passes the row's own item as the command parameter, so the tap
			// handler can tell which page was tapped.
			navTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			rowGrid.GestureRecognizers.Add(navTap);

			var titleLabel = new Label
			{
				TextColor = Colors.White,
				FontSize = 12,
				LineBreakMode = LineBreakMode.WordWrap,
				Padding = new Thickness(10, 0),
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(titleLabel, 0);
			Grid.SetColumn(titleLabel, 0);
			titleLabel.SetBinding(Label.TextProperty, "PageTitle");
			rowGrid.Children.Add(titleLabel);

			var boardGrid = new Grid
			{
				ColumnSpacing = 5,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 10, 0),
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(25)),
					new ColumnDefinition(new GridLength(25)),
					new ColumnDefinition(new GridLength(25))
				},
				RowDefinitions =
				{
					new RowDefinition(new GridLength(25))
				}
			};
			Grid.SetRow(boardGrid, 0);
			Grid.SetColumn(boardGrid, 1);
			// The icon strip is shown only when the item's IsBoard is true; other rows keep the
			// Auto column empty.
			boardGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBoard");

			var addImage = new Image
			{
				Source = ImageSource.FromFile("bm_icons_plus.png"),
				Aspect = Aspect.AspectFit
			};
			Grid.SetRow(addImage, 0);
			Grid.SetColumn(addImage, 0);
			var addTap = new TapGestureRecognizer();
			addTap.Tapped += AddBoard_Tapped;
			// Each icon passes its row's item the same way, so add, settings and delete act on
			// that row's board.
			addTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			addImage.GestureRecognizers.Add(addTap);
			boardGrid.Children.Add(addImage);

			var cogImage = new Image
			{
				Source = ImageSource.FromFile("bm_icons_cog.png"),
				Aspect = Aspect.AspectFit
			};
			Grid.SetRow(cogImage, 0);
			Grid.SetColumn(cogImage, 1);
			var cogTap = new TapGestureRecognizer();
			cogTap.Tapped += BoardCog_Tapped;
			cogTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			cogImage.GestureRecognizers.Add(cogTap);
			boardGrid.Children.Add(cogImage);

			var deleteImage = new Image
			{
				Source = ImageSource.FromFile("bm_icons_cross.png"),
				Aspect = Aspect.AspectFit
			};
			Grid.SetRow(deleteImage, 0);
			Grid.SetColumn(deleteImage, 2);
			var deleteTap = new TapGestureRecognizer();
			deleteTap.Tapped += DeleteBoard_Tapped;
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			deleteImage.GestureRecognizers.Add(deleteTap);
			boardGrid.Children.Add(deleteImage);

			rowGrid.Children.Add(boardGrid);

			// Fills row 1 across both columns, drawing the thin white line between rows.
			var separator = new BoxView { Color = Colors.White };
			Grid.SetRow(separator, 1);
			Grid.SetColumnSpan(separator, 2);
			rowGrid.Children.Add(separator);

			return rowGrid;
		});
	}
}
