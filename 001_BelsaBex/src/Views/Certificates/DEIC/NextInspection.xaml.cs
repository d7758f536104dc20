using BelsaBex.Controls;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.DEIC;

/// <summary>
/// The recommended interval before the next inspection (certificate_details.next_inspection),
/// shared by the EIC, EICR and emergency-lighting certificates.
/// </summary>
public partial class NextInspection : ContentView, ISliderView
{
    public NextInspection()
    {
        InitializeComponent();
    }

    public void Load()
    {
    }

    public void Save()
    {
        CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
