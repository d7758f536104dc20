using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace BelsaBex.Views.Certificates.EICR;

/// <summary>
/// Represents a Declaration view within the EICR module, implementing the ISliderView interface.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Declaration : ContentView, BelsaBex.Controls.ISliderView
{
    public Declaration()
    {
        this.InitializeComponent();

        // The declaration text is set here rather than in the XAML, and it must follow
        // InitializeComponent, which creates the declaration_text field; before that call the
        // field is null.
        this.declaration_text.Text = "I/We being the person responsible for the inspection and testing of the electrical installation (as indicated by my/our signatures below), particulars of which are descried in Details of the Installation, having exercised reasonable skill and care when carrying out the inspection and testing, hereby declare that the information in this report, including the observations and the attached schedules, provides an accurate assessment of the condition of the electrical installation taking into account the stated extent of the installation and limitations on the inspection and testing";
    }

    /// <summary>
    /// Left empty because every field on this page is bound to Certificate in the XAML; Save
    /// stores the certificate.
    /// </summary>
    public void Load()
    {
    }

    public void Save()
    {
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
    }
}
