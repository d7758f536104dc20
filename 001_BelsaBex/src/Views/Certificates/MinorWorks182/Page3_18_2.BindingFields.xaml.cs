/*
 * Creates, once per type, the compiled bindings that link this certificate page's values and
 * enabled states to properties under Certificate.minor_works on a CertificateShellViewModel
 * source. The string values bind two-way, so edits are written back into the certificate model.
 * The status flags bind one-way, so only the model sets them.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.MinorWorks182;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Page3_18_2 : ContentView, ISliderView
{
    /// <summary>
    /// Built from a typed lambda, so the property path is checked at compile time instead of being
    /// resolved by reflection from a string path.
    /// </summary>
    private static readonly BindingBase ResistanceRnRnBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.ResistanceRnRn, BindingMode.TwoWay);

    /// <summary>
    /// Reads the same ResistanceEnabled flag as ResistanceR2R2StatusBinding, so both resistance
    /// readings share one enabled state.
    /// </summary>
    private static readonly BindingBase ResistanceRnRnStatusBinding =
        BindingBase.Create<CertificateShellViewModel, bool>(viewModel => viewModel.Certificate.minor_works.ResistanceEnabled, BindingMode.OneWay);

    private static readonly BindingBase ResistanceR2R2Binding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.ResistanceR2R2, BindingMode.TwoWay);

    private static readonly BindingBase ResistanceR2R2StatusBinding =
        BindingBase.Create<CertificateShellViewModel, bool>(viewModel => viewModel.Certificate.minor_works.ResistanceEnabled, BindingMode.OneWay);

    /// <summary>
    /// Like the other text fields, this binds a string with no converter, so any reading is stored
    /// as the text the user enters.
    /// </summary>
    private static readonly BindingBase MultifunctionBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.Multifunction, BindingMode.TwoWay);

    private static readonly BindingBase ContinuityBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.Continuity, BindingMode.TwoWay);

    private static readonly BindingBase ResistanceBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.Resistance, BindingMode.TwoWay);

    private static readonly BindingBase EarthFaultBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.EarthFault, BindingMode.TwoWay);

    private static readonly BindingBase RCDBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.RCD, BindingMode.TwoWay);

    private static readonly BindingBase OtherBinding =
        BindingBase.Create<CertificateShellViewModel, string>(viewModel => viewModel.Certificate.minor_works.Other, BindingMode.TwoWay);
}
