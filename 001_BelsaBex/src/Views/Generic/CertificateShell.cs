using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Plugin.SimpleAudioPlayer;
using BelsaBex.Controls;
using Mivoza.Pdf;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;
using BelsaBex.Views.Certificates.Boards;

namespace BelsaBex.Views.Generic;

public partial class CertificateShell : ContentPage
{
    
	/// <summary>
	/// The D.B. position options, shown in the board menu and matched against its answer.
	/// </summary>
	public const string ADD_BOARD = "Add Board";
	public const string COPY_BOARD = "Copy Board";
	public const string DELETE_BOARD = "Delete Board";
	public const string MOVE_UP = "Move Up";
	public const string MOVE_DOWN = "Move Down";
	public const string INSERT_ABOVE = "Insert Board Above";
	public const string INSERT_BELOW = "Insert Board Below";

	/// <summary>
	/// The open certificate editor; the certificate's views reach their certificate through it.
	/// </summary>
	public static CertificateShell Instance { get; private set; }

	public CertificateShellViewModel ViewModel { get; } = new CertificateShellViewModel();

	/// <summary>
	/// Set while a board action runs, so a second tap on a board icon is ignored until it ends.
	/// </summary>
	private bool Clicked = false;

	public CertificateShell()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Opens the certificate: a certificate not yet stored shows only the overview in create mode;
	/// a stored one is loaded in full and shows its pages, starting at the overview.
	/// </summary>
	public CertificateShell(certificate cert) : this()
	{
		Instance = this;
		if (cert.id > 0)
		{
			cert.LoadDetails(false, false);
		}
		ViewModel.Certificate = cert;
		BindingContext = ViewModel;
		nav_list.ItemTemplate = CreateSliderPageTemplate();
		LoadPages(0);
	}

	/// <summary>
	/// Builds the page list again from the certificate and shows the page at index.
	/// </summary>
	private void LoadPages(int index)
	{
		var pages = ViewModel.CreateMode
			? new List<SliderPage> { new SliderPage(new CertificateOverview(true), "Create New Certificate", "Create Certificate") }
			: ViewModel.Certificate.GetPages();
		ViewModel.Pages.Clear();
		foreach (var page in pages)
		{
			ViewModel.Pages.Add(page);
		}
		ViewModel.CurrentIndex = index;
	}

	/// <summary>
	/// Saves the page shown and, once it is stored, the certificate.
	/// </summary>
	public void SaveCertificate(bool updateModified = true)
	{
		(ViewModel.CurrentPage?.View as ISliderView)?.Save();
		if (!ViewModel.CreateMode)
		{
			ViewModel.Certificate.Save(true, updateModified);
		}
	}

	/// <summary>
	/// The number of sources went from oldNumber to newNumber (the main supply counts as one): adds
	/// or removes the last additional supplies to match, each with its two pages.
	/// </summary>
	public void ChangeAdditionalSupply(int oldNumber, int newNumber)
	{
		var cert = ViewModel.Certificate;
		if (cert == null || ViewModel.CreateMode || oldNumber == newNumber)
		{
			return;
		}
		cert.additional_supplies ??= new System.Collections.ObjectModel.ObservableCollection<supply>();
		var wanted = Math.Max(newNumber - 1, 0);
		if (cert.additional_supplies.Count == wanted)
		{
			return;
		}
		(ViewModel.CurrentPage?.View as ISliderView)?.Save();
		while (cert.additional_supplies.Count < wanted)
		{
			var added = new supply { certificate_id = cert.id };
			added.Save(true, true);
			cert.additional_supplies.Add(added);
		}
		while (cert.additional_supplies.Count > wanted)
		{
			var last = cert.additional_supplies[cert.additional_supplies.Count - 1];
			last.Delete(true);
			cert.additional_supplies.Remove(last);
		}
		LoadPages(ViewModel.CurrentIndex);
	}

	/// <summary>
	/// Adds the page of a board at index of the page list.
	/// </summary>
	public void AddBoardView(board brd, int index)
	{
		View view = ViewModel.Certificate.Version == "18.2" ? new DistributionBoard_18_2(brd) : new DistributionBoard(brd);
		ViewModel.Pages.Insert(Math.Clamp(index, 0, ViewModel.Pages.Count), new SliderPage(view, brd.designation, brd.designation));
		ViewModel.UpdateBottomNav();
	}

	/// <summary>
	/// Takes a board's page out of the page list; when it was the page shown, the page before it
	/// is shown.
	/// </summary>
	public void RemoveBoardView(SliderPage page, bool wasCurrent)
	{
		var index = ViewModel.Pages.IndexOf(page);
		if (index < 0)
		{
			return;
		}
		ViewModel.Pages.Remove(page);
		if (wasCurrent)
		{
			ViewModel.CurrentIndex = index - 1;
		}
		ViewModel.UpdateBottomNav();
	}

	private void Nav_Tapped(object sender, TappedEventArgs e)
	{
		if (e.Parameter is SliderPage page && ViewModel.Pages.Contains(page))
		{
			ViewModel.CurrentIndex = ViewModel.Pages.IndexOf(page);
		}
	}

	private void Prev_Tapped(object sender, TappedEventArgs e)
	{
		ViewModel.CurrentIndex--;
	}

	private void Next_Tapped(object sender, TappedEventArgs e)
	{
		ViewModel.CurrentIndex++;
	}

	private async void AddBoard_Tapped(object sender, TappedEventArgs e)
	{
		if (Clicked)
			return;
		await BoardActions(e.Parameter as SliderPage, ADD_BOARD);
		Clicked = false;
	}

	private async void DeleteBoard_Tapped(object sender, TappedEventArgs e)
	{
		if (Clicked)
			return;
		await BoardActions(e.Parameter as SliderPage, DELETE_BOARD);
		Clicked = false;
	}

	private void BoardCog_Tapped(object sender, TappedEventArgs e)
	{
		if (Clicked)
			return;
		MoreActions_Tapped(sender, e);
	}

	/// <summary>
	/// Saves and goes back to the certificate list.
	/// </summary>
	private void Back_Tapped(object sender, TappedEventArgs e)
	{
		SaveCertificate();
		if (Instance == this)
		{
			Instance = null;
		}
		App.Instance.Page = new CertificateList();
	}

	protected override bool OnBackButtonPressed()
	{
		Back_Tapped(this, null);
		return true;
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
