using System.ComponentModel;

namespace BelsaBex.Views.Generic;

/// <summary>
/// A small pop-up menu shown at a point of the screen, one button per item. Setting IsVisible to
/// true opens it over the current page; picking an item closes it and raises Clicked with that
/// item as sender; tapping beside it closes it. It sits in this namespace, not in Controls, so
/// that the pages here find it before MAUI's own MenuFlyout.
/// </summary>
public class MenuFlyout : ContentView
{
	private readonly VerticalStackLayout ItemList = new VerticalStackLayout { Spacing = 1 };
	private ContentPage Host;

	public event EventHandler Clicked;

	public MenuFlyout(float x, float y, IList<MenuItem> items, IList<MenuFlyoutItem> subMenus)
	{
		X0 = x;
		Y0 = y;
		Padding = new Thickness(1);
		foreach (var item in items.Concat(subMenus ?? new List<MenuFlyoutItem>()))
		{
			var button = new Button
			{
				Text = item.Text,
				ImageSource = item.IconImageSource,
				TextColor = Colors.Black,
				BackgroundColor = Colors.Transparent,
				FontSize = 14
			};
			button.Clicked += (s, e) => Pick(item);
			ItemList.Add(button);
		}
		Content = ItemList;
		// Hidden until the caller sets IsVisible, which opens the menu.
		IsVisible = false;
		PropertyChanged += VisibilityChanged;
	}

	public float X0 { get; }

	public float Y0 { get; }

	public IReadOnlyList<Button> Buttons => ItemList.Children.OfType<Button>().ToList();

	private void Pick(MenuItem item)
	{
		IsVisible = false;
		Clicked?.Invoke(item, EventArgs.Empty);
	}

	private async void VisibilityChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName != nameof(IsVisible))
		{
			return;
		}
		var navigation = Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation;
		if (IsVisible && Host == null)
		{
			var layer = new AbsoluteLayout();
			var close = new TapGestureRecognizer();
			close.Tapped += (s, a) => IsVisible = false;
			layer.GestureRecognizers.Add(close);
			AbsoluteLayout.SetLayoutBounds(this, new Rect(X0, Y0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			layer.Add(this);
			Host = new ContentPage { BackgroundColor = Colors.Transparent, Content = layer };
			if (navigation != null)
			{
				await navigation.PushModalAsync(Host, false);
			}
		}
		else if (!IsVisible && Host != null)
		{
			var host = Host;
			Host = null;
			if (navigation != null && navigation.ModalStack.Contains(host))
			{
				await host.Navigation.PopModalAsync(false);
			}
		}
	}
}
