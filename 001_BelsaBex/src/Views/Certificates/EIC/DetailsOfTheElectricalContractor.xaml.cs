using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.EIC;

public partial class DetailsOfTheElectricalContractor : ContentView, ISliderView
{
    public DetailsOfTheElectricalContractor()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Fields bind straight to Certificate, so Load has nothing to copy and Save stores it.
    /// </summary>
    public void Load() { }
    public void Save()
    {
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
    }
}
