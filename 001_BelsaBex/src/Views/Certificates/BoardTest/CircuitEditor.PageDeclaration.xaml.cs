using BelsaBex.ViewModels.Certificate;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace BelsaBex.Views.Certificates.BoardTest;


/// <summary>
/// Code-behind logic for <c>CircuitEditor.xaml</c>.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircuitEditor : ContentPage
{
}
