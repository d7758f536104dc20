/*
 * Builds the certificate list page in code: a top bar with home, search, sync and logout, then
 * tabs, sortable column headers, a body row and a pager with a sync legend. Loading, empty and
 * list panels share the body row, and the view model's flags decide which one is visible. Each
 * header tap passes its sort key as CommandParameter to SortList_Tapped.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Generic
{
	/// <summary>
	/// A view for managing certificates, including sorting, paging, sync, and log viewing.
	/// </summary>
	public partial class CertificateList : ContentPage, global::IxsaNia.Controls.ISyncablePage
	{
		/// <summary>
		/// These header fields are also registered in the page's NameScope under the same names, so
		/// lookups by name return these instances.
		/// </summary>
		private Label title_label;
		private Label SyncCol;
		private Label RefCol;
		private Label UIDCol;
		private Label ClientCol;
		private Label InstCol;
		private Label TypeCol;
		private Label StatusCol;
		private Label ModifiedCol;
		private Label NextDueCol;

		/// <summary>
		/// Every listed field is assigned before the method returns, which lets the compiler treat
		/// them as non-null afterwards.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(title_label))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(SyncCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(RefCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(UIDCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(ClientCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(InstCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(TypeCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(StatusCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(ModifiedCol))]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(NextDueCol))]
		private void InitializeComponent()
		{
			var brandGreen = new Color(0.49803922f, 0.6509804f, 0.12941177f, 1f);
			var tabGrey = new Color(0.5019608f, 0.5019608f, 0.5019608f, 1f);
			var fieldBackground = new Color(0.9137255f, 0.93333334f, 0.9607843f, 1f);

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			void RegisterName(Element element, string name)
			{
				nameScope.RegisterName(name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}

			Resources = new ResourceDictionary
			{
				{ "TypeEnum", new CertificateTypeAbbrConverter() },
				{ "StatusEnum", new SpaceCertificateStatusConverter() }
			};
			BackgroundColor = fieldBackground;
			Title = "CertificateList";

			var rootGrid = new Grid
			{
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(new GridLength(50)),
					new RowDefinition(GridLength.Star))
			};

			// Top bar
			var topBar = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(new GridLength(50)),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(20)),
					new ColumnDefinition(new GridLength(180)),
					new ColumnDefinition(new GridLength(20)),
					new ColumnDefinition(new GridLength(50)),
					new ColumnDefinition(new GridLength(50))),
				BackgroundColor = Colors.White
			};

			var homeBox = new BoxView { Color = brandGreen };
			var homeBoxTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			homeBoxTap.Tapped += Home_Clicked;
			homeBox.GestureRecognizers.Add(homeBoxTap);
			topBar.Children.Add(homeBox);

			var homeImage = new Image
			{
				Source = ImageSource.FromFile("menu_icons_home.png"),
				Margin = new Thickness(15),
				VerticalOptions = LayoutOptions.Center
			};
			var homeImageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			homeImageTap.Tapped += Home_Clicked;
			homeImage.GestureRecognizers.Add(homeImageTap);
			topBar.Children.Add(homeImage);

			var titleLabel = new Label
			{
				Style = (Style)Application.Current!.Resources["TitleLabel"],
				Padding = new Thickness(10, 0, 0, 0),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(titleLabel, 1);
			var logsTap = new TapGestureRecognizer();
			logsTap.Tapped += ViewLogs;
			titleLabel.GestureRecognizers.Add(logsTap);
			topBar.Children.Add(titleLabel);
			RegisterName(titleLabel, "title_label");
			title_label = titleLabel;

			var searchImage = new Image
			{
				Source = ImageSource.FromFile("menu_icons_search.png"),
				Margin = new Thickness(0, 15)
			};
			Grid.SetColumn(searchImage, 2);
			topBar.Children.Add(searchImage);

			var searchBox = new IxsaNiaEntry
			{
				TextColor = Colors.Black,
				Margin = new Thickness(10),
				BackgroundColor = fieldBackground,
				KeyboardType = KeyboardTypes.Default
			};
			searchBox.SetBinding(Entry.TextProperty, nameof(CertificateListViewModel.Search));
			Grid.SetColumnSpan(searchBox, 2);
			Grid.SetColumn(searchBox, 3);
			topBar.Children.Add(searchBox);

			var syncImage = new Image
			{
				Source = ImageSource.FromFile("synch.png"),
				Margin = new Thickness(5)
			};
			Grid.SetColumn(syncImage, 5);
			var syncTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			syncTap.Tapped += Cert_Sync_Clicked;
			syncImage.GestureRecognizers.Add(syncTap);
			topBar.Children.Add(syncImage);

			var logoutImage = new Image
			{
				Source = ImageSource.FromFile("log_out.png"),
				Margin = new Thickness(5)
			};
			Grid.SetColumn(logoutImage, 6);
			var logoutTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			logoutTap.Tapped += Logout_Clicked;
			logoutImage.GestureRecognizers.Add(logoutTap);
			topBar.Children.Add(logoutImage);

			rootGrid.Children.Add(topBar);

			// Main content
			var contentGrid = new Grid
			{
				Margin = new Thickness(10),
				BackgroundColor = Colors.White,
				Padding = new Thickness(10),
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(new GridLength(30)),
					new RowDefinition(new GridLength(10)),
					new RowDefinition(new GridLength(30)),
					new RowDefinition(GridLength.Star),
					new RowDefinition(new GridLength(10)),
					new RowDefinition(new GridLength(30)),
					new RowDefinition(new GridLength(10)),
					new RowDefinition(new GridLength(15))),
				ColumnSpacing = 1,
				RowSpacing = 0,
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(new GridLength(5)),
					new ColumnDefinition(new GridLength(30)),
					new ColumnDefinition(new GridLength(100)),
					new ColumnDefinition(new GridLength(50)),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(60)),
					new ColumnDefinition(new GridLength(80)),
					new ColumnDefinition(new GridLength(100)),
					new ColumnDefinition(new GridLength(80)))
			};
			Grid.SetRow(contentGrid, 1);

			// Tabs
			var tabsGrid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(1)),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(1)),
					new ColumnDefinition(GridLength.Star)),
				ColumnSpacing = 10
			};
			Grid.SetColumnSpan(tabsGrid, 10);

			var my_certs = new IxsaNiaFieldLabel
			{
				Text = "My Certificates",
				BackgroundColor = new Color(0.7529412f, 0.7529412f, 0.7529412f, 0.14509805f),
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = brandGreen,
				FontSize = 16
			};
			tabsGrid.Children.Add(my_certs);

			var firstDivider = new BoxView { Color = tabGrey };
			Grid.SetColumn(firstDivider, 1);
			tabsGrid.Children.Add(firstDivider);

			var cloud_certs = new IxsaNiaFieldLabel
			{
				Text = "Cloud Certificates",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = tabGrey,
				FontSize = 16
			};
			Grid.SetColumn(cloud_certs, 2);
			var cloudCertsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			cloudCertsTap.Tapped += Other_Certs_Clicked;
			cloud_certs.GestureRecognizers.Add(cloudCertsTap);
			tabsGrid.Children.Add(cloud_certs);

			var secondDivider = new BoxView { Color = tabGrey };
			Grid.SetColumn(secondDivider, 3);
			tabsGrid.Children.Add(secondDivider);

			var create_cert = new IxsaNiaFieldLabel
			{
				Text = "Create New Certificate",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = tabGrey,
				FontSize = 16
			};
			Grid.SetColumn(create_cert, 4);
			var createCertTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			createCertTap.Tapped += Add_Clicked;
			create_cert.GestureRecognizers.Add(createCertTap);
			tabsGrid.Children.Add(create_cert);

			contentGrid.Children.Add(tabsGrid);

			// Column headers
			var headerStyle = (Style)Application.Current!.Resources["Header"];
			Label CreateHeader(string text, int column, string sortKey, string name)
			{
				var header = new Label { Style = headerStyle, Text = text };
				Grid.SetRow(header, 2);
				Grid.SetColumn(header, column);
				var sortTap = new TapGestureRecognizer { CommandParameter = sortKey };
				sortTap.Tapped += SortList_Tapped;
				header.GestureRecognizers.Add(sortTap);
				contentGrid.Children.Add(header);
				RegisterName(header, name);
				return header;
			}

			SyncCol = CreateHeader("", 0, "Sync", "SyncCol");
			Grid.SetColumnSpan(SyncCol, 2);
			RefCol = CreateHeader("Cert. Ref.", 2, "Ref", "RefCol");
			UIDCol = CreateHeader("UID", 3, "UID", "UIDCol");
			ClientCol = CreateHeader("Client", 4, "Client", "ClientCol");
			InstCol = CreateHeader("Installation", 5, "Installation", "InstCol");
			TypeCol = CreateHeader("Type", 6, "Type", "TypeCol");
			StatusCol = CreateHeader("Status", 7, "Status", "StatusCol");
			ModifiedCol = CreateHeader("Last Updated ▼", 8, "Updated", "ModifiedCol");
			NextDueCol = CreateHeader("Next Due", 9, "NextDue", "NextDueCol");

			// Loading indicator
			var loadingGrid = new Grid { VerticalOptions = LayoutOptions.Fill };
			loadingGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.Loading));
			Grid.SetRow(loadingGrid, 3);
			Grid.SetColumnSpan(loadingGrid, 10);
			loadingGrid.Children.Add(new ActivityIndicator
			{
				IsRunning = true,
				Color = brandGreen,
				Margin = new Thickness(0, 0, 0, 20),
				WidthRequest = 30,
				HeightRequest = 30,
				VerticalOptions = LayoutOptions.Center
			});
			loadingGrid.Children.Add(new Label
			{
				Text = "Loading Certificate List...",
				TextColor = brandGreen,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 70, 0, 0)
			});
			contentGrid.Children.Add(loadingGrid);

			// Empty list message
			var emptyGrid = new Grid { VerticalOptions = LayoutOptions.Fill };
			emptyGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.ShowEmpty));
			Grid.SetRow(emptyGrid, 3);
			Grid.SetColumnSpan(emptyGrid, 10);
			emptyGrid.Children.Add(new Label
			{
				Text = "You currently have no certificates",
				TextColor = brandGreen,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0)
			});
			contentGrid.Children.Add(emptyGrid);

			// Certificate rows
			var certificateStack = new StackLayout();
			certificateStack.SetBinding(BindableLayout.ItemsSourceProperty, nameof(CertificateListViewModel.Certificates));
			Grid.SetRow(certificateStack, 3);
			Grid.SetColumnSpan(certificateStack, 10);
			certificateStack.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.ShowList));
			var certificateTemplate = new DataTemplate();
			certificateTemplate.LoadTemplate = LoadDataTemplate;
			BindableLayout.SetItemTemplate(certificateStack, certificateTemplate);
			contentGrid.Children.Add(certificateStack);

			// Paging
			var pagerGrid = new Grid
			{
				ColumnSpacing = 10,
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(60)),
					new ColumnDefinition(new GridLength(60)),
					new ColumnDefinition(new GridLength(40)),
					new ColumnDefinition(new GridLength(40)),
					new ColumnDefinition(new GridLength(50)),
					new ColumnDefinition(new GridLength(40)),
					new ColumnDefinition(new GridLength(40)),
					new ColumnDefinition(new GridLength(60)),
					new ColumnDefinition(new GridLength(60)),
					new ColumnDefinition(GridLength.Star))
			};
			Grid.SetRow(pagerGrid, 5);
			Grid.SetColumnSpan(pagerGrid, 10);

			IxsaNiaFieldLabel CreatePagerLink(int column, EventHandler<TappedEventArgs> tapped)
			{
				var link = new IxsaNiaFieldLabel
				{
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = brandGreen,
					FontSize = 14,
					FontAttributes = FontAttributes.Bold
				};
				Grid.SetColumn(link, column);
				var linkTap = new TapGestureRecognizer();
				linkTap.Tapped += tapped;
				link.GestureRecognizers.Add(linkTap);
				pagerGrid.Children.Add(link);
				return link;
			}

			var totalLabel = new IxsaNiaFieldLabel { HorizontalTextAlignment = TextAlignment.Start };
			totalLabel.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.TotalStr));
			Grid.SetColumn(totalLabel, 0);
			pagerGrid.Children.Add(totalLabel);

			var firstLink = CreatePagerLink(1, First_Tapped);
			firstLink.Text = "First";
			firstLink.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.ShowPrev));

			var prevLink = CreatePagerLink(2, Prev_Tapped);
			prevLink.Text = "Prev";
			prevLink.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.ShowPrev));

			var page2BeforeLink = CreatePagerLink(3, Number2Before_Tapped);
			page2BeforeLink.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.Page2Before));

			var page1BeforeLink = CreatePagerLink(4, Prev_Tapped);
			page1BeforeLink.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.Page1Before));

			var currentPageLabel = new IxsaNiaFieldLabel
			{
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 18,
				FontAttributes = FontAttributes.Bold
			};
			currentPageLabel.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.CurrentPageStr));
			Grid.SetColumn(currentPageLabel, 5);
			pagerGrid.Children.Add(currentPageLabel);

			var page1AfterLink = CreatePagerLink(6, Next_Tapped);
			page1AfterLink.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.Page1After));

			var page2AfterLink = CreatePagerLink(7, Number2After_Tapped);
			page2AfterLink.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.Page2After));

			var nextLink = CreatePagerLink(8, Next_Tapped);
			nextLink.Text = "Next";
			nextLink.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.ShowNext));

			var lastLink = CreatePagerLink(9, Last_Tapped);
			lastLink.Text = "Last";
			lastLink.SetBinding(VisualElement.IsVisibleProperty, nameof(CertificateListViewModel.ShowNext));

			var showingLabel = new IxsaNiaFieldLabel
			{
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 0, 5, 0)
			};
			showingLabel.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.ShowingStr));
			Grid.SetColumn(showingLabel, 10);
			pagerGrid.Children.Add(showingLabel);

			contentGrid.Children.Add(pagerGrid);

			// Sync legend
			var legendGrid = new Grid
			{
				ColumnSpacing = 10,
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(15)),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(new GridLength(15)),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(new GridLength(15)),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(new GridLength(15)),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(new GridLength(30)),
					new ColumnDefinition(GridLength.Star)),
				RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(15)))
			};
			Grid.SetRow(legendGrid, 7);
			Grid.SetColumnSpan(legendGrid, 10);

			void AddLegendSwatch(Color color, int column)
			{
				var swatch = new BoxView { Color = color };
				Grid.SetColumn(swatch, column);
				legendGrid.Children.Add(swatch);
			}

			void AddLegendText(string text, int column)
			{
				var legendText = new IxsaNiaFieldLabel { Text = text, Padding = new Thickness(0, 0, 0, 2) };
				Grid.SetColumn(legendText, column);
				legendGrid.Children.Add(legendText);
			}

			AddLegendSwatch(brandGreen, 1);
			AddLegendText("Successful sync.", 2);
			AddLegendSwatch(new Color(0.8f, 0.54509807f, 0f, 1f), 3);
			AddLegendText("Awaiting sync.", 4);
			AddLegendSwatch(new Color(0.6509804f, 0.12941177f, 0.12941177f, 1f), 5);
			AddLegendText("Failed sync.", 6);
			AddLegendSwatch(new Color(0f, 0.54509807f, 0.85882354f, 1f), 7);
			AddLegendText("Awaiting download", 8);
			AddLegendText("Auto data sync is ", 9);

			var syncStatusLabel = new IxsaNiaFieldLabel
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = 10,
				Padding = new Thickness(5, 0, 5, 1),
				TextColor = Colors.White
			};
			syncStatusLabel.SetBinding(Label.TextProperty, nameof(CertificateListViewModel.SyncStatus));
			syncStatusLabel.SetBinding(VisualElement.BackgroundColorProperty, nameof(CertificateListViewModel.SyncColor));
			Grid.SetColumn(syncStatusLabel, 10);
			legendGrid.Children.Add(syncStatusLabel);

			contentGrid.Children.Add(legendGrid);
			rootGrid.Children.Add(contentGrid);

			Content = rootGrid;
		}
	}
}
