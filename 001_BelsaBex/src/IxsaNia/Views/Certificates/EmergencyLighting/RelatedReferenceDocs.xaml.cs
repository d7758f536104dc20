/*
 * A slider page whose Load does nothing and whose Save writes the current certificate's details
 * through the shared certificate shell.
 */
using BelsaBex.ViewModels.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

// Models
using IxsaNia.ViewModels;
using BelsaBex.Models;
using BelsaBex.ViewModels;

public partial class RelatedReferenceDocs : ContentView, BelsaBex.Controls.ISliderView
{
    public RelatedReferenceDocs()
    {
        InitializeComponent();
    }

    public void Load()
    {

    }

    public void Save()
    {
        // Each null-conditional step turns Save into a silent no-op when the shell, certificate or
        // details are absent.
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
