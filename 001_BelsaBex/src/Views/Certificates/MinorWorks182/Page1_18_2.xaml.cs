using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.MinorWorks182;

public partial class Page1_18_2 : ContentView, ISliderView
{
    public Page1_18_2()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Load stays empty because every field binds directly to the current certificate; Save stores
    /// its minor works details.
    /// </summary>
    public void Load()
    {
    }

    public void Save()
    {
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.minor_works?.Save(true, true);
    }
}
