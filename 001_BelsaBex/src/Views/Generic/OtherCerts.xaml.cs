/*
 * Shows the company's certificates belonging to other users, fetched from the portal, and lets
 * this user copy one to the device. The row template is built in code, and each row's tap hands
 * its bound certificate to Row_Selected. Row_Selected asks for confirmation, requests the copy and
 * reloads the list on success. LoadCertificates replaces both collections, clears search and
 * order, and rebinds the page. A shared Clicked flag blocks overlapping taps, and Loaded limits
 * the automatic fetch to the first appearance.
 */
using System.Collections.ObjectModel;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using Maui.PDFView;
using BelsaBex.ViewModels.Generic;
namespace BelsaBex.Views.Generic;

public partial class OtherCerts : ContentPage
{
	/// <summary>
	/// Both collections start empty, so the list has something to bind to before the first fetch
	/// completes.
	/// </summary>
	readonly UserCertificateListViewModel ViewModel = new()
	{
		Title = "Cloud Certificates",
		OrderByValues = new() { "Certificate Reference", "UID", "User", "Client", "Installation", "Type", "Status", "Last Updated" },
		UserCertificates = new(),
		OriginalUserCertificates = new()
	};
	/// <summary>
	/// Set while a tap is being handled. The navigation handlers never reset it, so the page
	/// ignores taps once it has swapped App.Instance.Page.
	/// </summary>
	private bool Clicked = false;
	private bool Loaded = false;

	public OtherCerts()
	{
		InitializeComponent();
		certificates_list.ItemTemplate = CreateCertificateRowTemplate();
		BindingContext = ViewModel;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// The page appears again whenever a pop-up over it closes; the list is fetched the first
		// time only, and again on Refresh List or after a copy.
		if (Loaded)
			return;
		Loaded = true;
		_ = LoadCertificates();
	}

	/// <summary>
	/// Fetches the company's certificates of other users from the portal and shows them all, in
	/// the portal's order.
	/// </summary>
	private async Task LoadCertificates()
	{
		// Stops a second fetch from starting while one is running, such as a Refresh tap during
		// the initial load.
		if (ViewModel.Loading)
			return;
		ViewModel.Loading = true;
		await App.Instance.DisplayLoadingAsync("Getting cloud certificates...");
		var response = await DataService.GetOtherUserCerts();
		await App.Instance.DismissLoading();
		// Cleared before the response is checked, so a failed fetch does not block later attempts.
		ViewModel.Loading = false;

		// A null response, a non-200 status or a missing list all show the same alert and leave
		// the current list as it was.
		if (response == null || response.Status != 200 || response.OtherUserCertificates == null)
		{
			await App.Instance.DisplayAlert("", "There has been a problem getting the cloud certificates. Please try again soon.", "OK");
			return;
		}

		// A fresh list clears the search and order; the new binding context shows it.
		ViewModel.OriginalUserCertificates = new ObservableCollection<OtherUserCertificate>(response.OtherUserCertificates);
		// Two distinct collections are built from the same results, so adding to or removing from
		// one does not change the other.
		ViewModel.UserCertificates = new ObservableCollection<OtherUserCertificate>(response.OtherUserCertificates);
		if (!string.IsNullOrEmpty(ViewModel.Search))
			ViewModel.Search = "";
		ViewModel.OrderBy = null;
		// Assigning the same object again would not re-evaluate the bindings; passing through null
		// forces every binding to refresh.
		BindingContext = null;
		BindingContext = ViewModel;
	}

	/// <summary>
	/// A row offers to copy that certificate to this device: the portal makes the copy under this
	/// user, which is then downloaded, saved and confirmed.
	/// </summary>
	private async void Row_Selected(object sender, TappedEventArgs e)
	{
		// e.Parameter is the row's item, supplied by the CommandParameter binding set up in
		// CreateCertificateRow.
		if (Clicked || e.Parameter is not OtherUserCertificate cert)
			return;
		Clicked = true;
		ViewModel.Selected = cert;

		var message = cert.HasBeenCopied
			? "This certificate has already been copied. Copy it to this device again?"
			: "Copy certificate " + cert.CertificateReference + " to this device?";
		if (await App.Instance.DisplayAlert("", message, "Copy", "Cancel"))
		{
			await App.Instance.DisplayLoadingAsync("Copying certificate...");
			var result = await DataService.CopyCert(cert.ExternalReference);
			await App.Instance.DismissLoading();
			// Success here is judged by SynnStatus.Success, whereas LoadCertificates checks for
			// status 200.
			if (result != null && result.Status == SynnStatus.Success)
			{
				await App.Instance.DisplayAlert("", "The certificate has been copied to this device and is in My Certificates.", "OK");
				// The reload runs while Clicked is still set, so rows stay untappable until the
				// fresh list is shown.
				await LoadCertificates();
			}
			else
			{
				await App.Instance.DisplayAlert("", "There has been a problem copying the certificate. Please try again soon.", "OK");
			}
		}
		// Reached after Cancel, success or failure, so the page accepts taps again in every case.
		Clicked = false;
	}

	private void Home_Clicked(object sender, TappedEventArgs e)
	{
		if (Clicked)
			return;
		Clicked = true;
		App.Instance.Page = new Home();
	}

	private void Back_Clicked(object sender, TappedEventArgs e)
	{
		if (Clicked)
			return;
		Clicked = true;
		App.Instance.Page = new CertificateList();
	}

	private async void Update_Clicked(object sender, TappedEventArgs e)
	{
		if (Clicked)
			return;
		Clicked = true;
		await LoadCertificates();
		Clicked = false;
	}

	private DataTemplate CreateCertificateRowTemplate()
	{
		return new DataTemplate(CreateCertificateRow);
	}

	private View CreateCertificateRow()
	{
		// Eight columns, one per cell below: three fixed widths, two star columns sharing the
		// leftover width, then three more fixed widths. The second row, 1 unit high, holds only
		// the divider.
		var row = new Grid
		{
			ColumnSpacing = 1,
			RowSpacing = 0,
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(100)),
				new ColumnDefinition(new GridLength(50)),
				new ColumnDefinition(new GridLength(120)),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(60)),
				new ColumnDefinition(new GridLength(80)),
				new ColumnDefinition(new GridLength(100))
			},
			RowDefinitions =
			{
				new RowDefinition(new GridLength(40)),
				new RowDefinition(new GridLength(1))
			}
		};

		var tap = new TapGestureRecognizer();
		tap.Tapped += Row_Selected;
		// "." binds the parameter to the whole certificate in the row, not to one of its
		// properties.
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
		row.GestureRecognizers.Add(tap);

		row.Add(CreateCell("FCell2", StackOrientation.Vertical, null, CreateCellLabel("CertificateReference")), 0, 0);
		row.Add(CreateCell("FCell", StackOrientation.Vertical, null, CreateCellLabel("LastFourID")), 1, 0);
		row.Add(CreateCell("FCell2", StackOrientation.Vertical, null, CreateCellLabel("CurrentUserName")), 2, 0);

		var clientLabel = CreateCellLabel("Client");
		clientLabel.VerticalOptions = LayoutOptions.Center;
		clientLabel.Margin = new Thickness(0, 0, 0, 0);
		// Horizontal cells pass a spacing of 0. Vertical cells pass null, which keeps the layout's
		// default spacing.
		row.Add(CreateCell("FCell", StackOrientation.Horizontal, 0, clientLabel), 3, 0);

		row.Add(CreateCell("FCell2", StackOrientation.Horizontal, 0, CreateCellLabel("Installation")), 4, 0);
		row.Add(CreateCell("FCell", StackOrientation.Horizontal, 0, CreateCellLabel("CertType")), 5, 0);
		row.Add(CreateCell("FCell2", StackOrientation.Horizontal, 0, CreateCellLabel("StatusStr")), 6, 0);
		row.Add(CreateCell("FCell", StackOrientation.Horizontal, 0, CreateCellLabel("LastUpdated")), 7, 0);

		var divider = new BoxView
		{
			Color = Color.FromRgb(0x7F, 0xA6, 0x21)
		};
		row.Add(divider, 0, 1);
		// Spans all eight columns so the divider runs the full width of the row.
		Grid.SetColumnSpan(divider, 8);

		return row;
	}

	private StackLayout CreateCell(string styleKey, StackOrientation orientation, double? spacing, View content)
	{
		var cell = new StackLayout
		{
			Orientation = orientation,
			Style = FindStyle(styleKey)
		};
		if (spacing.HasValue)
		{
			cell.Spacing = spacing.Value;
		}
		cell.Children.Add(content);
		return cell;
	}

	private IxsaNiaFieldLabel CreateCellLabel(string path)
	{
		var label = new IxsaNiaFieldLabel
		{
			Style = FindStyle("CellText"),
			HorizontalTextAlignment = TextAlignment.Center
		};
		label.SetBinding(Label.TextProperty, path);
		return label;
	}

	private Style FindStyle(string key)
	{
		// Page resources are searched first, then application resources. The result is null if
		// neither has the key or the value found is not a Style.
		if (Resources.TryGetValue(key, out var value) || Application.Current?.Resources.TryGetValue(key, out value) == true)
		{
			return value as Style;
		}
		return null;
	}
}
