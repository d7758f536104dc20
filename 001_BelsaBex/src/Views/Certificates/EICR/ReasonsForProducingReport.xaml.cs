using BelsaBex.Controls;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.EICR;

/// <summary>
/// Why the condition report is produced and when the inspection was carried out
/// (certificate_details.report_reasons, inspection_date).
/// </summary>
public partial class ReasonsForProducingReport : ContentView, ISliderView
{
    public ReasonsForProducingReport()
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
