/*
 * Code-behind for a reusable view whose content is built from its XAML markup in the constructor.
 */
using Microsoft.Maui.Controls;

namespace IxsaNia.Views.Certificates.Partials;

public partial class PageTitle : ContentView
{
	public PageTitle()
	{
		InitializeComponent();
	}
}
