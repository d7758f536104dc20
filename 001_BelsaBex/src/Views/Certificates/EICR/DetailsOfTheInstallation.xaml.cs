using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.EICR;

[XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class DetailsOfTheInstallation : ContentView, ISliderView
{
	/// <summary>
	/// Form view with no code-behind state; every field binds through the CertificateShellViewModel
	/// set as BindingContext.
	/// </summary>
	public DetailsOfTheInstallation()
	{
		InitializeComponent();
	}

    public void Load()
    {

    }

    /// <summary>
    /// The two-way bindings write edits straight into Certificate.certificate_details,
    /// which is stored here.
    /// </summary>
    public void Save()
    {
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
