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
	/// Intentionally empty, so saving this page writes no data.
	/// </summary>
	public void Save()
	{
	}
}
