/*
 * Builds compiled TypedBinding objects that connect a CertificateShellViewModel to fields of its
 * Certificate, mostly on the minor_works section. One generic factory wraps a getter and an
 * optional setter in null checks and lists the property path whose change notifications refresh
 * the binding. Each per-field method only supplies a property name and matching lambdas. job_no
 * sits directly on the certificate, and ResistanceEnabled is read-only.
 */
namespace BelsaBex.Views.Certificates.MinorWorks182;

using CommunityToolkit.Maui.Alerts;
using global::Maui.PDFView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;
using System;
using Mivoza.Pdf;

public partial class Page3_18_2 : ISliderView
{
    /// <summary>
    /// Pairs one step of the source path with the property name whose PropertyChanged the binding
    /// listens for on the object that step returns.
    /// </summary>
    private static Tuple<Func<CertificateShellViewModel, object>, string> Handler(Func<CertificateShellViewModel, object> part, string property)
        => new Tuple<Func<CertificateShellViewModel, object>, string>(part, property);

    /// <summary>
    /// The getter returns a (value, success) tuple. If the view model, its Certificate or
    /// minor_works is null, it reports false with default(TValue), so a missing link does not
    /// throw. Passing a null set produces a binding with no setter. The three handlers mean that
    /// replacing Certificate, replacing minor_works, or changing the named property each re-run the
    /// getter.
    /// </summary>
    private static TypedBinding<CertificateShellViewModel, TValue> MinorWorksBinding<TValue>(string property, Func<minor_works, TValue> get, Action<minor_works, TValue> set)
        => new TypedBinding<CertificateShellViewModel, TValue>(
            vm => vm?.Certificate?.minor_works is { } works ? (get(works), true) : (default(TValue), false),
            set == null
                ? null
                : new Action<CertificateShellViewModel, TValue>((vm, value) =>
                {
                    // A write made while any link in the chain is null is dropped without error.
                    if (vm?.Certificate?.minor_works is { } works)
                        set(works, value);
                }),
            new[]
            {
                Handler(vm => vm, "Certificate"),
                Handler(vm => vm.Certificate, "minor_works"),
                Handler(vm => vm.Certificate.minor_works, property),
            });

    /// <summary>
    /// job_no belongs to the certificate itself, so its path has two steps instead of three. The
    /// null handling is the same as in MinorWorksBinding.
    /// </summary>
    private static TypedBinding<CertificateShellViewModel, string> JobNoBinding()
        => new TypedBinding<CertificateShellViewModel, string>(
            vm => vm?.Certificate is { } certificate ? (certificate.job_no, true) : (null, false),
            (vm, value) =>
            {
                // If Certificate is null when the target pushes a value, the value is discarded.
                if (vm?.Certificate is { } certificate)
                    certificate.job_no = value;
            },
            new[]
            {
                Handler(vm => vm, "Certificate"),
                Handler(vm => vm.Certificate, "job_no"),
            });

    /// <summary>
    /// The string must be the exact name minor_works raises in PropertyChanged, for example
    /// "necessary_inspections". If it differs, the value still reads and writes, but the bound
    /// control never updates after a change made in the model.
    /// </summary>
    private static TypedBinding<CertificateShellViewModel, string> NecessaryInspectionsBinding()
        => MinorWorksBinding<string>("necessary_inspections", w => w.necessary_inspections, (w, v) => w.necessary_inspections = v);

    private static TypedBinding<CertificateShellViewModel, string> AfddSatisfactoryBinding()
        => MinorWorksBinding<string>("afdd_satisfactory", w => w.afdd_satisfactory, (w, v) => w.afdd_satisfactory = v);

    private static TypedBinding<CertificateShellViewModel, string> SpdConfirmedBinding()
        => MinorWorksBinding<string>("spd_confirmed", w => w.spd_confirmed, (w, v) => w.spd_confirmed = v);

    private static TypedBinding<CertificateShellViewModel, string> PolaritySatisfactoryBinding()
        => MinorWorksBinding<string>("polarity_satisfactory", w => w.polarity_satisfactory, (w, v) => w.polarity_satisfactory = v);

    /// <summary>
    /// These names use PascalCase rather than the snake_case of the other fields, so the string
    /// follows each model property's own casing.
    /// </summary>
    private static TypedBinding<CertificateShellViewModel, string> ResistanceR1R2Binding()
        => MinorWorksBinding<string>("ResistanceR1R2", w => w.ResistanceR1R2, (w, v) => w.ResistanceR1R2 = v);

    private static TypedBinding<CertificateShellViewModel, string> ResistanceR2Binding()
        => MinorWorksBinding<string>("ResistanceR2", w => w.ResistanceR2, (w, v) => w.ResistanceR2 = v);

    private static TypedBinding<CertificateShellViewModel, string> LiveLiveBinding()
        => MinorWorksBinding<string>("live_live", w => w.live_live, (w, v) => w.live_live = v);

    private static TypedBinding<CertificateShellViewModel, string> LiveEarthBinding()
        => MinorWorksBinding<string>("live_earth", w => w.live_earth, (w, v) => w.live_earth = v);

    private static TypedBinding<CertificateShellViewModel, string> TestVoltageBinding()
        => MinorWorksBinding<string>("test_voltage", w => w.test_voltage, (w, v) => w.test_voltage = v);

    private static TypedBinding<CertificateShellViewModel, string> EarthFaultBinding()
        => MinorWorksBinding<string>("earth_fault", w => w.earth_fault, (w, v) => w.earth_fault = v);

    private static TypedBinding<CertificateShellViewModel, string> DiscTimeBinding()
        => MinorWorksBinding<string>("disc_time", w => w.disc_time, (w, v) => w.disc_time = v);

    private static TypedBinding<CertificateShellViewModel, string> DiscTime5Binding()
        => MinorWorksBinding<string>("disc_time5", w => w.disc_time5, (w, v) => w.disc_time5 = v);

    private static TypedBinding<CertificateShellViewModel, string> RatedOperatingCurrentBinding()
        => MinorWorksBinding<string>("rated_operating_current", w => w.rated_operating_current, (w, v) => w.rated_operating_current = v);

    private static TypedBinding<CertificateShellViewModel, string> TestButtonBinding()
        => MinorWorksBinding<string>("test_button", w => w.test_button, (w, v) => w.test_button = v);

    private static TypedBinding<CertificateShellViewModel, string> ResistanceOnOffBinding()
        => MinorWorksBinding<string>("ResistanceOnOff", w => w.ResistanceOnOff, (w, v) => w.ResistanceOnOff = v);

    private static TypedBinding<CertificateShellViewModel, string> ResistanceR1R1Binding()
        => MinorWorksBinding<string>("ResistanceR1R1", w => w.ResistanceR1R1, (w, v) => w.ResistanceR1R1 = v);

    /// <summary>
    /// The null setter makes this binding one-way. When the chain is incomplete, the getter yields
    /// false, which is default(bool).
    /// </summary>
    private static TypedBinding<CertificateShellViewModel, bool> ResistanceEnabledBinding()
        => MinorWorksBinding<bool>("ResistanceEnabled", w => w.ResistanceEnabled, null);
}
