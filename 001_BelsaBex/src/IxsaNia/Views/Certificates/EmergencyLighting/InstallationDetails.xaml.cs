/*
 * Code-behind for an emergency lighting certificate slider page: the constructor shows the type
 * label and value only for the small or large installation completion certificates, and Save
 * persists the current certificate's details through the shared shell instance.
 */
using BelsaBex.Controls.Pickers;
using BelsaBex.Enums;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;
using BelsaBex.Views.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class InstallationDetails : BelsaBex.Controls.ISliderView {
	public InstallationDetails() {
		InitializeComponent();

		// A missing shell or certificate makes both comparisons false, so the type fields stay
		// hidden.
		if (CertificateShell.Instance?.ViewModel.Certificate?.type == CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations ||
		    CertificateShell.Instance?.ViewModel.Certificate?.type == CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations) {
			this.typeLabel.IsVisible = true;
			this.typeValue.IsVisible = true;
			return;
		}

		this.typeLabel.IsVisible = false;
		this.typeValue.IsVisible = false;
	}

	public void Load() {
	}

	public void Save()
	{
		// If the shell, certificate or details are null, nothing is saved and no exception is
		// raised.
		BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
	}
}
