using BelsaBex.Controls;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.DEIC;

/// <summary>
/// What the installation work is, the extent it covers and comments on the existing installation
/// (certificate_details.eic_type, labc_no, installation_extent, comments).
/// </summary>
public partial class DetailsExtentInstallation : ContentView, ISliderView
{
    public DetailsExtentInstallation()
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
