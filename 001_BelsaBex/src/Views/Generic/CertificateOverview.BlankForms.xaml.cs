/*
 * Tap handlers that produce blank PDF forms from the certificate overview. Each handler first
 * makes sure storage can be written: this only matters on Android versions below 13. Most handlers
 * also need an open certificate in CertificateShell.Instance, and some load its images with
 * PopulateByteArrays before building, stopping with an alert if that returns null. The handler
 * then asks TemplateManager.Builder for a stream and passes it to TemplateManager.OpenFile under a
 * fixed file name.
 */
using BelsaBex.Controls;
using BelsaBex.Helpers;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace BelsaBex.Views.Generic
{
	public partial class CertificateOverview : ContentView, ISliderView
	{
		/// <summary>
		/// Returns true on any non-Android platform, on Android major version 13 or higher, or when
		/// StorageWrite is already granted or is granted on request. It returns false only after
		/// the request is refused, and it shows an alert before doing so.
		/// </summary>
		private static async Task<bool> CheckAndroidStoragePermission()
		{
            if(DeviceInfo.Platform == DevicePlatform.Android)
			{
				//Android 13 doesn't use this
				if (DeviceInfo.Version.Major >= 13)
					return true;
				
				// The status is checked first, so the system prompt appears only when the
				// permission is not already granted.
				PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

				if (status != PermissionStatus.Granted)
				{
					// The request result replaces status, so a grant here falls through to the
					// final return true.
					status = await Permissions.RequestAsync<Permissions.StorageWrite>();

					if (status != PermissionStatus.Granted)
					{
						await App.Instance.DisplayAlert("Permission Required", "You must give this application permission to use your storage to use this feature", "OK");
						return false;
					}
				}
			}
            return true;
		}
		

		/// <summary>
		/// Opens the form built by CreateBlankMinorWorks as BlankMW.pdf. It returns silently when
		/// there is no shell or certificate. It stops before building if permission is refused or
		/// image loading returns null.
		/// </summary>
		private async void BlankMWClick(object sender, TappedEventArgs e)
		{
			// Both null checks run before the permission prompt, so the user is never asked for
			// storage access when there is nothing to build.
			if (CertificateShell.Instance == null)
				return;

            if (CertificateShell.Instance.ViewModel.Certificate == null)
                return;

			//Android requires permission to write to user data
			if (!await CheckAndroidStoragePermission())
				return;

            // Only whether the result is null matters here; the returned value is not passed on to
            // the builder.
            var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				// LastMessage is read after PopulateByteArrays has returned, so the alert names
				// whatever that member holds at that point.
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankMinorWorks(CertificateShell.Instance.ViewModel.Certificate);

			// If the builder returns a null stream, the handler ends without an alert.
			if (ms != null)
				TemplateManager.OpenFile("BlankMW.pdf", ms);
		}

		/// <summary>
		/// Same sequence as the minor works handler, but it builds with CreateBlankEIC and opens
		/// BlankEIC.pdf.
		/// </summary>
		private async void BlankEICClick(object sender, TappedEventArgs e)
		{
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

            var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankEIC(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankEIC.pdf", ms);
		}

		/// <summary>
		/// Same image-checked sequence, but it builds with CreateBlankEICR.
		/// </summary>
		private async void BlankEICRClick(object sender, TappedEventArgs e)
		{
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

            var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankEICR(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankEIC.pdf", ms);
		}

		/// <summary>
		/// Needs no shell or certificate, so the permission check is the only guard before
		/// building.
		/// </summary>
		private async void BlankDBClick(object sender, TappedEventArgs e)
		{
            if (!await CheckAndroidStoragePermission())
				return;

			var ms = await TemplateManager.Builder.CreateBlankDB();

			if (ms != null)
				TemplateManager.OpenFile("BlankDB.pdf", ms);
		}

		/// <summary>
		/// Like the handler above, but it calls CreateBlankDBCont and opens the result under the
		/// same BlankDB.pdf name.
		/// </summary>
		private async void BlankDBContinuationClick(object sender, TappedEventArgs e)
		{
            if (!await CheckAndroidStoragePermission())
				return;

			var ms = await TemplateManager.Builder.CreateBlankDBCont();

			if (ms != null)
				TemplateManager.OpenFile("BlankDB.pdf", ms);
		}

        /// <summary>
        /// Passes the certificate to the builder but skips PopulateByteArrays, so this handler
        /// never shows the image error alert.
        /// </summary>
        private async void BlankObsClick(object sender, TappedEventArgs e)
        {
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

			var ms = await TemplateManager.Builder.CreateBlankObsCont(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankDB.pdf", ms);
		}

        /// <summary>
        /// Follows the same shape as the handler above, with no image step, and opens
        /// BlankDevs.pdf.
        /// </summary>
        private async void BlankDeviationsClick(object sender, TappedEventArgs e)
        {
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

			var ms = await TemplateManager.Builder.CreateBlankDeviations(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankDevs.pdf", ms);
		}

        /// <summary>
        /// Image-checked sequence that builds with CreateBlankEMS.
        /// </summary>
        private async void BlankEMSClick(object sender, TappedEventArgs e)
		{
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;
			
			if (!await CheckAndroidStoragePermission())
				return;

            var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankEMS(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankEMS.pdf", ms);
		}

		/// <summary>
		/// Image-checked sequence that builds with CreateBlankEML.
		/// </summary>
		private async void BlankEMLClick(object sender, TappedEventArgs e)
		{
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

            var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankEML(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankEML.pdf", ms);
		}

		/// <summary>
		/// Image-checked sequence that builds with CreateBlankEMEX.
		/// </summary>
		private async void BlankEMEXClick(object sender, TappedEventArgs e)
		{
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

			var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankEMEX(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankEMEX.pdf", ms);
		}

		/// <summary>
		/// Image-checked sequence that builds with CreateBlankEMPIR and opens BlankEMPIR.pdf.
		/// </summary>
		private async void BlankEMPIRClick(object sender, TappedEventArgs e)
		{
			if (CertificateShell.Instance == null)
				return;

			if (CertificateShell.Instance.ViewModel.Certificate == null)
				return;

			if (!await CheckAndroidStoragePermission())
				return;

			var images = await PopulateByteArrays(CertificateShell.Instance.ViewModel.Certificate);
			if (images == null)
			{
				await App.Instance.DisplayAlert("Error", $"There is an issue with {LastMessage}. Please check the image is a valid png/jpg file.", "OK");
				return;
			}

			var ms = await TemplateManager.Builder.CreateBlankEMPIR(CertificateShell.Instance.ViewModel.Certificate);

			if (ms != null)
				TemplateManager.OpenFile("BlankEMPIR.pdf", ms);
		}
	}
}
