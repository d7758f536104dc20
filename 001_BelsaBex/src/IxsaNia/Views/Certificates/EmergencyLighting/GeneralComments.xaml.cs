/*
 * Slider page whose Load does nothing and whose Save persists the open certificate's details
 * through the shared shell instance.
 */
using BelsaBex.Controls;
using BelsaBex.ViewModels.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class GeneralComments : ContentView, ISliderView
{
	public GeneralComments()
	{
		InitializeComponent();
	}

    public void Load()
    {

    }

    public void Save()
    {
        // Does nothing if the shell instance, its certificate or certificate_details is null.
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
