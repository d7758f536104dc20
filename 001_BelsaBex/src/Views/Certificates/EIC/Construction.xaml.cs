/*
 * Slider view whose Save saves the certificate held by the current shell, doing nothing when
 * either the shell or its certificate is null.
 */
namespace BelsaBex.Views.Certificates.EIC;

using Microsoft.Maui.Graphics;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

public partial class Construction : ContentView, ISliderView
{
	public Construction()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Empty body, so calling Load has no effect.
	/// </summary>
	public void Load()
	{
	}

	public void Save()
	{
		BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
	}
}
