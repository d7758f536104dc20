/*
 * Serves as one sliding page of the electrical installation certificate, whose Save call stores
 * the certificate held by the shared certificate shell.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Views.Certificates.EIC;


namespace BelsaBex.Views.Certificates.EIC {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionAndTesting : ContentView, Controls.ISliderView
    {
        public InspectionAndTesting() {
            InitializeComponent();
        }

        /// <summary>
        /// The bindings write through to the certificate; Save stores it.
        /// </summary>
        public void Load() { }

        public void Save()
        {
            // If no shell instance exists or it holds no certificate, the null-conditional
            // accesses skip the call silently.
            BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
        }
    }
}
