/*
 * Builds the circuits page, binding it to a view model made from the circuit name.
 */
using BelsaBex.Models;
using BelsaBex.Views.Certificates.BoardTest;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows : ContentPage
{
    public CircuitsWindows(string circuitname)
	{
		InitializeComponent();
        // The page's XAML bindings resolve against this view model.
        BindingContext = new CircuitsVM(circuitname);
    }
}
