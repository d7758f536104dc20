/*
 * Slider page that saves the open certificate's minor works section through the shared shell.
 */
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.MinorWorks;

public partial class Part1 : ContentView, ISliderView
{
	public Part1()
	{
		InitializeComponent();
	}

    public void Load()
    {
    }

    public void Save()
    {
        // Does nothing when the shell, certificate or section is null.
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.minor_works?.Save(true, true);
    }
}
