/*
 * Defines a XAML-compiled content view that implements ISliderView.
 */
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.MinorWorks182;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Page2_18_2 : ContentView, ISliderView
{
	public Page2_18_2()
	{
        // Loads the XAML layout; named elements stay null until this call runs.
        InitializeComponent();
    }
}
