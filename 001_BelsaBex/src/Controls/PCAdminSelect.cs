/*
 * A tappable selector row that shows the chosen client, installation, contractor or engineer and
 * holds that object in the two-way bindable Value. Tapping the row, its overlay box or its arrow
 * opens a modal list page picked by the concrete subclass, and that page's callback writes the
 * chosen item into Value. The Value change handler rewrites the label and schedules the remove
 * cross. Tapping the cross sets Value to null, which brings back the placeholder. Enabling or
 * disabling the control swaps its colour, arrow, cross and placeholder text.
 */
using BelsaBex.Models;
using BelsaBex.Views.Generic;
using BelsaBex.Views.Settings;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace BelsaBex.Controls;

public class PCAdminSelect : Grid
{
	/// <summary>
	/// Typed as object so one control can carry any of the four model types; two-way so a pick made
	/// in the modal page flows back to the bound source.
	/// </summary>
	public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(PCAdminSelect), defaultBindingMode: BindingMode.TwoWay, propertyChanged: HandleValueChanged);
	public PickerArrowLabel ArrowLabel;
	/// <summary>
	/// Stops a second tap from opening another modal while a push is still awaited; it is cleared
	/// when PushModalAsync returns, not when the modal closes.
	/// </summary>
	private bool clicked;
	public Label RemoveLabel;

	public Entry SelectedLabel;
	public BoxView TapBox;
	public RedCrossButton? RemoveBtn;

	public object Value
	{
		get => GetValue(ValueProperty);
		set => SetValue(ValueProperty, value);
	}

	public PCAdminSelect()
	{
		// Column 0 stretches for the text, column 1 holds the remove cross and column 2 the arrow;
		// the label spans columns 0 and 1, so the cross sits over its right end.
		ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
		ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
		ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));

		RowDefinitions.Add(new RowDefinition(new GridLength(30)));
		
		BackgroundColor = new Color(233, 238, 245);

		var tapGestureRecognizer = new TapGestureRecognizer();
		tapGestureRecognizer.Tapped += Tap_Tapped;

		// The Entry is disabled so it only displays text; the transparent TapBox in the same cell
		// catches taps over it.
		SelectedLabel = new Entry
		{
			TextColor = Colors.Black,
			FontSize = 12,
			Text = "Please Select",
			VerticalTextAlignment = TextAlignment.Center,
			Margin = new Thickness(5, 0),
			BackgroundColor = Colors.Transparent,
			IsEnabled = false
		};
		TapBox = new BoxView
		{
			BackgroundColor = Colors.Transparent
		};
		TapBox.GestureRecognizers.Add(tapGestureRecognizer);
		// One recognizer is shared by the grid, the box and the arrow, so a tap anywhere on the
		// row runs Tap_Tapped.
		GestureRecognizers.Add(tapGestureRecognizer);
		Add(SelectedLabel);
		Add(TapBox);
		SetColumnSpan((IView)SelectedLabel, 2);
		
		ArrowLabel = new PickerArrowLabel(true);
		ArrowLabel.GestureRecognizers.Add(tapGestureRecognizer);
		this.Add(ArrowLabel, 2, 0);
		
		PropertyChanged += PCAdminSelect_PropertyChanged;

			RemoveBtn = new RedCrossButton
			{
				IsVisible = false
			};
			var removeTaprecognizer = new TapGestureRecognizer();
			removeTaprecognizer.Tapped += Remove_Tapped;
			RemoveBtn.GestureRecognizers.Add(removeTaprecognizer);
			this.Add(RemoveBtn, 1, 0);
	}

	/// <summary>
	/// Keeps the look in step with IsEnabled: disabling turns it grey, hides the arrow and cross,
	/// and blanks the placeholder so a disabled empty field shows nothing; enabling reverses each
	/// step and restores the placeholder only if the text is empty.
	/// </summary>
	private void PCAdminSelect_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(IsEnabled))
		{
			SelectedLabel.IsEnabled = IsEnabled;
			
			if (IsEnabled)
			{
				BackgroundColor = new Color(233, 238, 245);
				ArrowLabel.IsVisible = true;

				if (SelectedLabel.Text == "")
				{
					SelectedLabel.Text = "Please Select";
				}

				if (RemoveBtn != null)
				{
					RemoveBtn.IsVisible = true;
				}
			}
			else
			{
				BackgroundColor = Color.FromArgb("#c0c0c0");
				ArrowLabel.IsVisible = false;

				if (SelectedLabel.Text == "Please Select")
				{
					SelectedLabel.Text = "";
				}

				if (RemoveBtn != null)
				{
					RemoveBtn.IsVisible = false;
				}
			}
		}
	}

	private async void Tap_Tapped(object? sender, TappedEventArgs e)
	{
		if (!IsEnabled)
		{
			return;
		}

		if (clicked) return;
		clicked = true;

		SelectedLabel.Focus();

			// Only the runtime subclass decides which list page opens, so a plain PCAdminSelect
			// opens nothing.
			if (this is PCClientSelect)
			{
				await CertificateShell.Instance.Navigation.PushModalAsync(new Clients(true, (s, c) =>
				{
					if (c != Value)
					{
						Value = c;
					}
				}));
			}
		
			else if (this is PCInstallSelect)
			{
				await CertificateShell.Instance.Navigation.PushModalAsync(new Installations(true, (s, i) =>
				{
					if (i != Value)
					{
						Value = i;
					}
				}));
			}
		
			else if (this is PCCompanySelect)
			{
				await CertificateShell.Instance.Navigation.PushModalAsync(new Contractors(true, (s, c) =>
				{
					if (c != Value)
					{
						Value = c;
					}
				}));
			}
		
			else if (this is PCEngineerSelect)
			{
				await CertificateShell.Instance.Navigation.PushModalAsync(new Engineers(true, async (s, b) =>
				{
					if (b != Value)
					{
						Value = b;

						// If the engineer just picked has at least one instrument serial number,
						// the user is asked whether to copy them to the board on the current page.
						// DistributionBoard_18_2 is tried first, then DistributionBoard, and no
						// prompt appears if neither matches.
						if (!string.IsNullOrEmpty(b.serial_multifunction) ||
						    !string.IsNullOrEmpty(b.serial_earth_fault) ||
						    !string.IsNullOrEmpty(b.serial_continuity) ||
						    !string.IsNullOrEmpty(b.serial_other) ||
						    !string.IsNullOrEmpty(b.serial_rcd) ||
						    !string.IsNullOrEmpty(b.serial_resistance))
						{
							var view = CertificateShell.Instance.ViewModel.CurrentPage.View as Views.Certificates.Boards.DistributionBoard_18_2;

							if (view != null)
							{
								var result = await App.Instance.DisplayAlert("Notice",
									"This engineer has test instrument serial numbers. Would you like to use these serial numbers for this board?",
									"Yes", "No");

								if (result)
								{
									view.Board.SetSerialNos();
								}
							}
							else
							{
								var odlView = CertificateShell.Instance.ViewModel.CurrentPage.View as Views.Certificates.Boards.DistributionBoard;

								if (odlView != null)
								{
									var result = await App.Instance.DisplayAlert("Notice",
										"This engineer has test instrument serial numbers. Would you like to use these serial numbers for this board?",
										"Yes", "No");

									if (result)
									{
										odlView.Board.SetSerialNos();
									}
								}
							}
						}
					}
				}, false));
			}

		clicked = false;
	}
	
	/// <summary>
	/// After 0.3 s on the main thread, the cross is shown only if the control is enabled when the
	/// timer fires.
	/// </summary>
	private void AddRemoveBtn()
		{
			Helpers.Timer.StartTimer(TimeSpan.FromSeconds(0.3), () =>
			{
				MainThread.InvokeOnMainThreadAsync((() =>
				{
					if(RemoveBtn != null)
					{
						RemoveBtn.IsVisible = IsEnabled;
					}
				}));
			}, false);
		}

		/// <summary>
		/// Clearing Value runs HandleValueChanged, which resets the label to the placeholder and
		/// hides the cross.
		/// </summary>
		private void Remove_Tapped(object? sender, TappedEventArgs e)
		{
			Value = null;
		}

		private void RemoveRemoveBtn()
		{
			Helpers.Timer.StartTimer(TimeSpan.FromSeconds(0.3), () =>
			{
				MainThread.InvokeOnMainThreadAsync((() =>
				{
					if(RemoveBtn != null)
					{
						RemoveBtn.IsVisible = false;
					}
				}));
			}, false);
		}

		/// <summary>
		/// This overload takes a value only and maps the model type to the text shown; an
		/// installation shows its occupiers field, and null or any other type shows the
		/// placeholder.
		/// </summary>
		private void SetValue(object? val)
		{
			if (SelectedLabel is null)
			{
				return;
			}

			if (val is client c)
			{
				SelectedLabel.Text = c.name;
			}
			else if (val is installation i)
			{
				SelectedLabel.Text = i.occupiers;
				AddRemoveBtn();
			}
			else if (val is contractor comp)
			{
				SelectedLabel.Text = comp.name;
				AddRemoveBtn();
			}
			else if (val is engineer eng)
			{
				SelectedLabel.Text = eng.name;
				AddRemoveBtn();
			}
			else
			{
				SelectedLabel.Text = "Please Select";
				RemoveRemoveBtn();
			}
		}

	/// <summary>
	/// Static callback required by BindableProperty.Create; it passes the new value to the
	/// instance's SetValue(object?) overload to refresh the display.
	/// </summary>
	private static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (newValue != oldValue)
		{
			((PCAdminSelect)bindable).SetValue(newValue);
		}
	}
}

/// <summary>
/// These empty subclasses only mark the type that Tap_Tapped checks to choose the list page.
/// </summary>
public class PCClientSelect : PCAdminSelect
{
	
}

public class PCInstallSelect : PCAdminSelect
{

}

public class PCCompanySelect : PCAdminSelect
{
	
}

public class PCEngineerSelect : PCAdminSelect
{
	
}
