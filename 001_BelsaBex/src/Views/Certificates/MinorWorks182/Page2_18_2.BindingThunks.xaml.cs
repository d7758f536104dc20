/*
 * Static getter and setter pairs read and write single string fields of the certificate held by a
 * CertificateShellViewModel, one pair per field, each with adapter functions that return the
 * objects along the path to that field. job_no sits directly on Certificate, while every other
 * field sits one level deeper on Certificate.minor_works. Each getter returns a tuple whose Ok
 * flag separates a missing parent object, which gives default, that is (null, false), from a field
 * that exists but holds null, which gives (null, true). Each setter drops the write without error
 * when the parent is missing. The adapters have no null guards, so they assume the chain is
 * already filled in.
 */
using BelsaBex.Controls;           // ISliderView
using BelsaBex.ViewModels.Generic; // CertificateShellViewModel
using System.Linq.Expressions;
using SQLite;

namespace BelsaBex.Views.Certificates.MinorWorks182;

public partial class Page2_18_2 : ContentView, ISliderView
{
    /* Rebindable properties for job information */
    private static (string? Val, bool Ok) Get_job_no(CertificateShellViewModel b) =>
        b?.Certificate is { } c ? (c.job_no, true) : default;

    /// <summary>
    /// When b or b.Certificate is null this does nothing and throws nothing, so a value written
    /// before a certificate is attached is lost, not kept for later.
    /// </summary>
    private static void Set_job_no(CertificateShellViewModel b, string? v)
    {
        // The pattern `is { } c` tests Certificate for null and captures it in one read, so the
        // assignment goes to the same instance that passed the test.
        if (b?.Certificate is { } c) c.job_no = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_job_no(CertificateShellViewModel b) => b;
    /// <summary>
    /// Unlike the getter and setter, this dereferences b without ?., so a null b throws
    /// NullReferenceException; a non-null b with a null Certificate just returns null.
    /// </summary>
    private static object Cert_job_no(CertificateShellViewModel b) => b.Certificate;

    /* Rebindable properties for system type */
    private static (string? Val, bool Ok) Get_system_type(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.system_type, true) : default;

    /// <summary>
    /// The guard needs two levels here: both b.Certificate and its minor_works must be non-null, or
    /// the write is skipped.
    /// </summary>
    private static void Set_system_type(CertificateShellViewModel b, string? v)
    {
        // The write goes to the minor_works object itself, so any other holder of that same
        // instance sees the new system_type.
        if (b?.Certificate?.minor_works is { } c) c.system_type = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_system_type(CertificateShellViewModel b) => b;
    /// <summary>
    /// Returns the certificate that owns minor_works, one level above the object that actually
    /// holds system_type.
    /// </summary>
    private static object Cert_system_type(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Needs both b and b.Certificate to be non-null or it throws; the minor_works it returns may
    /// itself be null.
    /// </summary>
    private static object MW_system_type(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for system type ze */
    private static (string? Val, bool Ok) Get_system_type_ze(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.system_type_ze, true) : default;

    /// <summary>
    /// Example: with Certificate set but minor_works null, the getter above returns (null, false)
    /// and this call writes nothing; once minor_works exists, writing "x" makes the getter return
    /// ("x", true).
    /// </summary>
    private static void Set_system_type_ze(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.system_type_ze = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_system_type_ze(CertificateShellViewModel b) => b;
    private static object Cert_system_type_ze(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Returns the object whose system_type_ze field the getter and setter reach, so a caller
    /// working on this result sees the same data.
    /// </summary>
    private static object MW_system_type_ze(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for fault protection */
    private static (string? Val, bool Ok) Get_fault_protection(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.fault_protection, true) : default;

    /// <summary>
    /// Mirrors its getter: a missing minor_works yields (null, false) on read and a skipped write
    /// here, while a present minor_works with a null fault_protection reads as (null, true) and
    /// accepts the write.
    /// </summary>
    private static void Set_fault_protection(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.fault_protection = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_fault_protection(CertificateShellViewModel b) => b;
    private static object Cert_fault_protection(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Has the same precondition as every MW_ adapter: b and b.Certificate must be non-null.
    /// </summary>
    private static object MW_fault_protection(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for earthing conductor */
    private static (string? Val, bool Ok) Get_earthing_conductor(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.earthing_conductor, true) : default;

    /// <summary>
    /// Passing null for v is allowed and clears earthing_conductor, because only the parent chain
    /// is checked, not the value.
    /// </summary>
    private static void Set_earthing_conductor(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.earthing_conductor = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_earthing_conductor(CertificateShellViewModel b) => b;
    private static object Cert_earthing_conductor(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// The adapter follows the same path as the getter, b.Certificate.minor_works, but without
    /// null-conditional operators.
    /// </summary>
    private static object MW_earthing_conductor(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for water */
    private static (string? Val, bool Ok) Get_water(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.water, true) : default;

    /// <summary>
    /// water, gas, oil and the two other fields below are separate string fields, so setting one
    /// never changes another.
    /// </summary>
    private static void Set_water(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.water = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_water(CertificateShellViewModel b) => b;
    private static object Cert_water(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// A null b.Certificate here throws rather than returning null, unlike Cert_water, which only
    /// needs b.
    /// </summary>
    private static object MW_water(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for gas */
    private static (string? Val, bool Ok) Get_gas(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.gas, true) : default;

    /// <summary>
    /// The guard gives writes made before minor_works exists the same effect as no write at all.
    /// </summary>
    private static void Set_gas(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.gas = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_gas(CertificateShellViewModel b) => b;
    private static object Cert_gas(CertificateShellViewModel b) => b.Certificate;
    private static object MW_gas(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for oil */
    private static (string? Val, bool Ok) Get_oil(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.oil, true) : default;

    /// <summary>
    /// Same two-level guard; the value is stored unchanged, with no trimming or checks.
    /// </summary>
    private static void Set_oil(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.oil = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_oil(CertificateShellViewModel b) => b;
    private static object Cert_oil(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Returns the object that holds oil, or throws if the certificate is missing.
    /// </summary>
    private static object MW_oil(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for other */
    private static (string? Val, bool Ok) Get_other(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.other, true) : default;

    /// <summary>
    /// Writing other leaves other_specify as it is; any link between the two is not kept by this
    /// code.
    /// </summary>
    private static void Set_other(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.other = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_other(CertificateShellViewModel b) => b;
    private static object Cert_other(CertificateShellViewModel b) => b.Certificate;
    private static object MW_other(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for other specify */
    private static (string? Val, bool Ok) Get_other_specify(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.other_specify, true) : default;

    /// <summary>
    /// Stores free text in other_specify on the same minor_works instance that the getter above
    /// reads.
    /// </summary>
    private static void Set_other_specify(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.other_specify = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_other_specify(CertificateShellViewModel b) => b;
    private static object Cert_other_specify(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// This is the last adapter before the fields whose names use PascalCase.
    /// </summary>
    private static object MW_other_specify(CertificateShellViewModel b) => b.Certificate.minor_works;
    /* Rebindable properties for protective_device */
    private static (string? Val, bool Ok) Get_ProtectiveDevice(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.ProtectiveDevice, true) : default;

    /// <summary>
    /// The fields from here through ProtectiveRating use PascalCase names on minor_works, unlike
    /// the snake_case fields around them, so a rename on either side must be matched in both getter
    /// and setter.
    /// </summary>
    private static void Set_ProtectiveDevice(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.ProtectiveDevice = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_ProtectiveDevice(CertificateShellViewModel b) => b;
    private static object Cert_ProtectiveDevice(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Same precondition: throws when b or b.Certificate is null.
    /// </summary>
    private static object MW_ProtectiveDevice(CertificateShellViewModel b) => b.Certificate.minor_works;
    /* Rebindable properties for protective_Type */
    private static (string? Val, bool Ok) Get_ProtectiveType(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.ProtectiveType, true) : default;

    /// <summary>
    /// Works the same way as Set_ProtectiveDevice, using the ProtectiveType field on the same
    /// minor_works object.
    /// </summary>
    private static void Set_ProtectiveType(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.ProtectiveType = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_ProtectiveType(CertificateShellViewModel b) => b;
    private static object Cert_ProtectiveType(CertificateShellViewModel b) => b.Certificate;
    private static object MW_ProtectiveType(CertificateShellViewModel b) => b.Certificate.minor_works;
    /* Rebindable properties for protective_rating */
    private static (string? Val, bool Ok) Get_ProtectiveRating(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.ProtectiveRating, true) : default;

    /// <summary>
    /// ProtectiveRating is held as a string, so any number is stored exactly as given, with no
    /// parsing or range check.
    /// </summary>
    private static void Set_ProtectiveRating(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.ProtectiveRating = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_ProtectiveRating(CertificateShellViewModel b) => b;
    private static object Cert_ProtectiveRating(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Returns minor_works, the holder of ProtectiveRating, without a null guard.
    /// </summary>
    private static object MW_ProtectiveRating(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for residual device */
    private static (string? Val, bool Ok) Get_residual_device(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.residual_device, true) : default;

    /// <summary>
    /// The residual_device, residual_type and residual_rating fields are three separate strings,
    /// each written on its own.
    /// </summary>
    private static void Set_residual_device(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.residual_device = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_residual_device(CertificateShellViewModel b) => b;
    private static object Cert_residual_device(CertificateShellViewModel b) => b.Certificate;
    private static object MW_residual_device(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for residual_type */
    private static (string? Val, bool Ok) Get_residual_type(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.residual_type, true) : default;

    /// <summary>
    /// A write is skipped when minor_works is missing, so nothing here creates the minor_works
    /// object.
    /// </summary>
    private static void Set_residual_type(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.residual_type = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_residual_type(CertificateShellViewModel b) => b;
    private static object Cert_residual_type(CertificateShellViewModel b) => b.Certificate;
    private static object MW_residual_type(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for residual_rating */
    private static (string? Val, bool Ok) Get_residual_rating(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.residual_rating, true) : default;

    /// <summary>
    /// As with ProtectiveRating, the rating is a string and is stored unchanged, including null or
    /// empty text.
    /// </summary>
    private static void Set_residual_rating(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.residual_rating = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_residual_rating(CertificateShellViewModel b) => b;
    private static object Cert_residual_rating(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// Assumes b and b.Certificate are non-null, like every MW_ adapter in this class.
    /// </summary>
    private static object MW_residual_rating(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for spd_device */
    private static (string? Val, bool Ok) Get_spd_device(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.spd_device, true) : default;

    /// <summary>
    /// spd_device follows the same read and write path as the fields above: b, then Certificate,
    /// then minor_works.
    /// </summary>
    private static void Set_spd_device(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.spd_device = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_spd_device(CertificateShellViewModel b) => b;
    private static object Cert_spd_device(CertificateShellViewModel b) => b.Certificate;
    private static object MW_spd_device(CertificateShellViewModel b) => b.Certificate.minor_works;

    /* Rebindable properties for spd_type */
    private static (string? Val, bool Ok) Get_spd_type(CertificateShellViewModel b) =>
        b?.Certificate?.minor_works is { } c ? (c.spd_type, true) : default;

    /// <summary>
    /// A null or missing parent makes this a silent no-op, and the matching getter then reports Ok
    /// as false.
    /// </summary>
    private static void Set_spd_type(CertificateShellViewModel b, string? v)
    {
        if (b?.Certificate?.minor_works is { } c) c.spd_type = v;
    }

    // Generic path adapters for styles/bindings:
    private static object Model_spd_type(CertificateShellViewModel b) => b;
    private static object Cert_spd_type(CertificateShellViewModel b) => b.Certificate;
    /// <summary>
    /// The last adapter; like the others it returns minor_works as an object, which may be null,
    /// and throws if Certificate is null.
    /// </summary>
    private static object MW_spd_type(CertificateShellViewModel b) => b.Certificate.minor_works;
}
