/*
 * A date field made of a native date picker with an arrow label over its right end, exposing a
 * two-way bindable Date that starts at today. Changes to Date are pushed into the inner picker
 * through SetDate, and dates the user picks are written back to Date. Both directions compare
 * before assigning, so one change does not bounce back and forth.
 */
using Colors = Microsoft.Maui.Graphics.Colors;

namespace BelsaBex.Controls;

public class PCDatePicker : Grid
{
	public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(PCDatePicker), 
			defaultBindingMode: BindingMode.TwoWay, 
			propertyChanged: DatePropertyChanged, 
			defaultValueCreator: bindable => DateTime.Today);

	public DateTime Date
	{
		get => (DateTime)GetValue(DateProperty);
		set => SetValue(DateProperty, value);
	}


	private PickerArrowLabel ArrowLabel = new(false);
	private IxsaNiaDatePicker DatePicker = new();
	
	public PCDatePicker()
	{

		BackgroundColor = new Color(233, 238, 245);
		
		RowDefinitions.Add(new RowDefinition(new GridLength(30)));
		ColumnDefinitions.Add(new ColumnDefinition(new GridLength(120)));
		ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
		
		// The picker is 150 wide and spans both columns (120 + 30), so it runs under the arrow.
		DatePicker.WidthRequest = 150;
		
		this.Add(ArrowLabel, 1, 0);
		
		this.Add(DatePicker, 0, 0);
		SetColumnSpan((IView)DatePicker, 2);
		ArrowLabel.InputTransparent = true;
		
		DatePicker.BackgroundColor = Colors.Transparent;
		
		var tapGestureRecognizer = new TapGestureRecognizer();
		tapGestureRecognizer.Tapped += Tap_Tapped;
		ArrowLabel.GestureRecognizers.Add(tapGestureRecognizer);
		
		HorizontalOptions = LayoutOptions.Start;
		
		if (DeviceInfo.Platform == DevicePlatform.WinUI)
		{
			ArrowLabel.Text = "";
		}
		
		DatePicker.DateSelected += DatePicker_DateSelected;
	}

	private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
	{
		// NewDate is nullable; a cleared date is ignored and Date keeps its last value.
		if (e.NewDate.HasValue && Date != e.NewDate.Value)
		{
			Date = e.NewDate.Value;
		}
	}

	private void Tap_Tapped(object sender, TappedEventArgs e)
	{
		DatePicker.Focus();
	}

	public void SetDate(DateTime date)
	{
		if (DatePicker.Date != date)
		{
			DatePicker.Date = date;
		}
	}

	private static void DatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (newValue != oldValue)
		{
			((PCDatePicker)bindable).SetDate((DateTime)newValue);
		}
	}
}
