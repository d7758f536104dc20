/*
 * Static helpers read and write four string fields (Lightning, LightningResistance, OtherSpecify,
 * OtherResistance) on the Supply object held by a SupplyCharacteristicsViewModel. Each setter
 * writes its field only when both the view model and its Supply are non-null. Each reader returns
 * a (value, settable) pair, or default when Supply can't be reached. The source helpers hand back
 * the view model as the root, and the node helpers step from it to Supply. All members are static
 * and keep no state.
 */
using BelsaBex.Controls;
using BelsaBex.ViewModels.Certificate;

namespace BelsaBex.Views.Certificates.Supply;

public partial class ParticularsOfInstallation_18_2 : ContentView, ISliderView
{
    /// <summary>
    /// If the view model or its Supply is null, the value is dropped without error.
    /// </summary>
    private static void CODE1_BindingSet0a(SupplyCharacteristicsViewModel? @this, string? value)
    {
        if (@this?.Supply is {} obj0)
        {
            obj0.Lightning = value;
        }
    }
    /// <summary>
    /// The view model itself is the start of the path, and Supply is reached from it.
    /// </summary>
    private static object? CODE1_BindingSource0a(SupplyCharacteristicsViewModel? @this)
    {
        return @this;
    }
    private static object? CODE1_BindingPathNode0a(SupplyCharacteristicsViewModel? @this) => @this.Supply;
    /// <summary>
    /// Reads Supply.LightningResistance. When Supply is unreachable, default yields (null, false),
    /// so a broken path differs from a field that is merely null, which gives (null, true).
    /// </summary>
    private static (string? Value, bool IsSettable) CODE1_BindingPathLast0a(SupplyCharacteristicsViewModel? @this)
    {
        if (@this?.Supply is {} obj0)
        {
            return (obj0.LightningResistance, true);
        }
        return default;
    }
    private static void CODE1_BindingSet0a_LightningResistance(SupplyCharacteristicsViewModel? @this, string? value)
    {
        if (@this?.Supply is {} obj0)
        {
            obj0.LightningResistance = value;
        }
    }
    private static object? CODE1_BindingSource0a_LightningResistance(SupplyCharacteristicsViewModel? @this)
    {
        return @this;
    }
    private static object? CODE1_BindingPathNode0a_LightningResistance(SupplyCharacteristicsViewModel? @this) => @this.Supply;
    /// <summary>
    /// Reads Supply.OtherSpecify with the same (value, settable) result as the other readers.
    /// </summary>
    private static (string? Value, bool IsSettable) CODE1_BindingPathLast0a_LightningResistance(SupplyCharacteristicsViewModel? @this)
    {
        if (@this?.Supply is {} obj0)
        {
            return (obj0.OtherSpecify, true);
        }
        return default;
    }
    private static void CODE1_BindingSet0a_OtherSpecify(SupplyCharacteristicsViewModel? @this, string? value)
    {
        if (@this?.Supply is {} obj0)
        {
            obj0.OtherSpecify = value;
        }
    }
    private static object? CODE1_BindingSource0a_OtherSpecify(SupplyCharacteristicsViewModel? @this)
    {
        return @this;
    }
    private static object? CODE1_BindingPathNode0a_OtherSpecify(SupplyCharacteristicsViewModel? @this) => @this.Supply;

    /// <summary>
    /// Reads Supply.OtherResistance and falls back to (null, false) when the view model or Supply
    /// is null.
    /// </summary>
    private static (string? Value, bool IsSettable) CODE1_BindingPathLast0a_OtherSpecify(SupplyCharacteristicsViewModel? @this)
    {
        if (@this?.Supply is {} obj0)
        {
            return (obj0.OtherResistance, true);
        }
        return default;
    }
    /// <summary>
    /// Like the other setters, this is a no-op when Supply is missing.
    /// </summary>
    private static void CODE1_BindingSet0a_OtherResistance(SupplyCharacteristicsViewModel? @this, string? value)
    {
        if (@this?.Supply is {} obj0)
        {
            obj0.OtherResistance = value;
        }
    }
    private static object? CODE1_BindingSource0a_OtherResistance(SupplyCharacteristicsViewModel? @this)
    {
        return @this;
    }
    private static object? CODE1_BindingPathNode0a_OtherResistance(SupplyCharacteristicsViewModel? @this) => @this.Supply;
}
