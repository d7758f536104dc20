using BelsaBex.Controls;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.EICR;

/// <summary>
/// The general condition of the installation and the overall assessment
/// (certificate_details.general_condition, overall_condition).
/// </summary>
public partial class SummaryOfTheCondition : ContentView, ISliderView
{
    public SummaryOfTheCondition()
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
