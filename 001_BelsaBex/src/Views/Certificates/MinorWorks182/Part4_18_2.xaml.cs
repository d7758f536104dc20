using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;


using IxsaNia;
using BelsaBex.Models;

using BelsaBex.ViewModels.Generic;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.MinorWorks182;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Part4_18_2 : ContentView, ISliderView
{
    public Part4_18_2()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Every field on this page is bound in the XAML to Certificate, so Load does nothing and Save
    /// stores the certificate.
    /// </summary>
    public void Load()
    {

    }

    public void Save()
    {
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
    }
}
