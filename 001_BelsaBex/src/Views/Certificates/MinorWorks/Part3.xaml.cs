using BelsaBex.Controls;
using BelsaBex.Views.Generic;
using BelsaBex.Views.Settings;

namespace BelsaBex.Views.Certificates.MinorWorks;

public partial class Part3 : ContentView, ISliderView
{
	/// <summary>
	/// Minor-works page for essential tests and test instrument serial numbers. The fields bind
	/// directly to the certificate's minor_works data, so any edits are written straight into the
	/// bound model.
	/// </summary>
	public Part3()
	{
		InitializeComponent();
	} 
	
	/// <summary>
	/// Load is empty because the bindings already load every field; Save stores them.
	/// </summary>
	public void Load()
	{
		
	}

	public void Save()
	{
		BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.minor_works?.Save(true, true);
	}
	
	/// <summary>
	/// Focus out of the "Max earth fault loop impedance Zs" field
	/// Displays a warning to the user if the value exceeds the maximum allowed 80% Zs.
	/// </summary>
	private async void EarthFaultBlur(object sender, EventArgs e)
	{
		// Attempt to convert the input field value to a double
		if (double.TryParse(((IxsaNiaMaxEarthFaultUnitEntry)sender).Entry.Text, out var zs))
		{
			// Attempt to convert the certificate's max_zs field to a double
			if (double.TryParse(CertificateShell.Instance?.ViewModel.Certificate?.minor_works.max_zs, out var zsiv))
			{
				// 80% of the maximum measured earth fault loop value
				var zsmax = Math.Round((zsiv / 100d) * 80, 2);
                    
				// If the entered value is greater than the 80% earth fault loop value
				if (zs > zsmax)
				{
					// Display a warning to the user
					await App.Instance.DisplayAlert("Warning", "Value exceeds max permitted 80% Zs value", "OK");
				}
			}
		}
	}

	private void SettingsClicked(object sender, EventArgs e)
	{
		// Opens Engineer Management modally, where serial numbers are assigned to engineers so
		// they appear in this page's serial lists.
		Navigation.PushModalAsync(new Engineers(false, null, true));
	}
}
