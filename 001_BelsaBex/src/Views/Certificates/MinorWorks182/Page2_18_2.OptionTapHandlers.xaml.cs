/*
 * Page-bound tap handlers copy a chosen option into the certificate being edited. Each handler
 * finds the page's BindingContext as a CertificateShellViewModel, follows it to Certificate and
 * then to its minor_works record, and writes the tapped option into one field there. If any link
 * in that chain is null, the tap is ignored and nothing is stored.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.MinorWorks182
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page2_18_2 : ContentView, ISliderView
    {
        public Page2_18_2()
        {
            // Builds the controls declared in this page's compiled XAML, so it must run before any
            // control on the page exists.
            InitializeComponent();
        }
        private void AfddDeviceOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            // The as cast gives null when the BindingContext is unset or of another type, and the
            // null-conditional steps below then carry that null through instead of throwing.
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            // Stores the option exactly as the event gives it, with no check, so tapping the same
            // option twice just writes the same value again.
            if (mw != null) { mw.afdd_device = e.Option; }
        }
        private void AfddRatingOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            if (mw != null) { mw.afdd_rating = e.Option; }
        }
        private void WiringTypeOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            if (mw != null) { mw.wiring_type = e.Option; }
        }
        private void RefMethodOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            if (mw != null) { mw.ref_method = e.Option; }
        }
        private void LiveCsaOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            if (mw != null) { mw.live_csa = e.Option; }
        }
        private void CpcCsaOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            if (mw != null) { mw.cpc_csa = e.Option; }
        }
        /// <summary>
        /// Follows the same lookup as the handlers above, writing to the MaxDisconnection property.
        /// </summary>
        private void MaxDisconnectionOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            if (mw != null) { mw.MaxDisconnection = e.Option; }
        }
        private void MaxZsOptions_ItemTapped(object sender, OptionSelectionEventArgs e)
        {
            var ctx = (this.BindingContext as BelsaBex.ViewModels.Generic.CertificateShellViewModel);
            var cert = ctx?.Certificate; var mw = cert?.minor_works;
            // The final handler sets MaxZs only when the minor_works record can be reached.
            if (mw != null) { mw.MaxZs = e.Option; }
        }
    }
}
