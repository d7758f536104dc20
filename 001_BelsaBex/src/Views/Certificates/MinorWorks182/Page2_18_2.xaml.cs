namespace BelsaBex.Views.Certificates.MinorWorks182;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels;
using BelsaBex.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Page2_18_2 : ContentView, ISliderView
{
    public Page2_18_2()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Called by the swipeable page sequence through ISliderView; this page currently loads
	/// nothing.
	/// </summary>
	public void Load()
	{

    }

	/// <summary>
	/// Stores the minor works details the fields are bound to.
	/// </summary>
	public void Save()
	{
		BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.minor_works?.Save(true, true);
	}
}
