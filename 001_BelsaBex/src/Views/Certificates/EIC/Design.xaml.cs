/*
 * Provides a slider view whose Save persists the open certificate, then its details, through the
 * shell's view model.
 */
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.EIC;

public partial class Design : ContentView, ISliderView
{
	public Design()
	{
		InitializeComponent();
	}


	public void Load()
	{
        
    }

    public void Save()
    {
        // Does nothing when no shell instance or certificate exists.
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
