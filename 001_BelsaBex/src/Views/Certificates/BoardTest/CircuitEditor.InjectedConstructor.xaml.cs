/*
 * Builds the circuit editor page from its compiled XAML and binds it to a view model passed in by
 * the caller.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Models;
using BelsaBex.ViewModels;
using BelsaBex.ViewModels.Certificate;
using Button = Microsoft.Maui.Controls.Button;
using ContentPage = Microsoft.Maui.Controls.ContentPage;


namespace BelsaBex.Views.Certificates.BoardTest;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircuitEditor : ContentPage
{
    public CircuitEditor(IConnectionService connection, CircuitEditorViewModel circuitEditorViewModel)
    {
        InitializeComponent();
        // Controls created by InitializeComponent inherit this binding context, so their XAML
        // bindings read from the passed-in view model instance.
        BindingContext = circuitEditorViewModel;
    }
}
