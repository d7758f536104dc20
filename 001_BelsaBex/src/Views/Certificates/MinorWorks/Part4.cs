/*
 * A compiled XAML content view whose Load does nothing and whose Save persists the certificate
 * held by the current CertificateShell instance.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using CommunityToolkit.Maui;
using BelsaBex;
using BelsaBex.Controls;
using BelsaBex.Models;

using System.Linq.Expressions;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.MinorWorks;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Part4 : ContentView, ISliderView
{
    public Part4()
	{
		InitializeComponent();
	}

    public void Load()
    {
    }

    public void Save()
    {
        // The null-conditional operators make this a no-op when there is no shell instance or no
        // certificate.
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
    }
}
