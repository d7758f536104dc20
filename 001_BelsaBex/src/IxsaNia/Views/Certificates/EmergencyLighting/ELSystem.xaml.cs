/*
 * Slider view with an empty Load, whose Save persists the shell's current certificate details.
 */
using BelsaBex.Controls;
using BelsaBex.ViewModels.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class ELSystem : ContentView, ISliderView
{
    public ELSystem()
	{
		InitializeComponent();
	}

    public void Load()
    {

    }

    public void Save()
    {
        // Skips silently if the shell, certificate or details is null.
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
