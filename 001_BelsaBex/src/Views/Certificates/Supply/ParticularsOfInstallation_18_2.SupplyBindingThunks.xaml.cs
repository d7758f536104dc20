/*
 * Static accessors that read and write string fields on the Supply object held by a
 * SupplyCharacteristicsViewModel. A getter walks from the view model to its Supply and returns the
 * field paired with true, or the default pair (null, false) when either step is null. A setter
 * walks the same path and writes the incoming string only when both are present; otherwise it
 * drops the value without error. Per field, two source functions return the view model and its
 * Supply, the two objects on that path, and unlike the getters and setters they do no null check.
 * No state is kept, and each function works only on the view model passed to it.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;
namespace BelsaBex.Views.Certificates.Supply;
public partial class ParticularsOfInstallation_18_2 : ContentView, ISliderView
{
    /// <summary>
    /// Writes the given string into Supply.RcdOperatingTime. For example, passing "30" with a view
    /// model whose Supply is set stores "30". A null view model or a null Supply leaves everything
    /// unchanged and raises no exception.
    /// </summary>
    private static void SetRcdOperatingTime(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.RcdOperatingTime = c;
                return;
            }
        }
    }

    /// <summary>
    /// Passes its argument straight through, giving the first object on the path to
    /// RcdOperatingTime, the view model itself.
    /// </summary>
    private static object RcdOperatingTimeViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    /// <summary>
    /// Returns the second object on the path, the Supply. It dereferences the argument directly, so
    /// a null view model throws NullReferenceException here instead of yielding null.
    /// </summary>
    private static object RcdOperatingTimeSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// The bool in the result tells an unreachable path apart from a null field. A missing Supply
    /// gives (null, false), while a present Supply whose TestButton is null gives (null, true).
    /// </summary>
    private static (string, bool) GetTestButton(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            // Supply is read once into the local, so the null test and the field read below use
            // the same instance even if the view model's Supply property is reassigned in between.
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.TestButton, true);
            }
        }
        // The default of a (string, bool) tuple is (null, false), which is what comes back when
        // the view model or its Supply is null.
        return default;
    }

    /// <summary>
    /// Uses the same walk as the getter above. The write happens exactly in the cases where that
    /// getter would report true, so a value set while the getter reports false is lost.
    /// </summary>
    private static void SetTestButton(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.TestButton = c;
                return;
            }
        }
    }

    private static object TestButtonViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    /// <summary>
    /// Has no null guard, so callers must pass a non-null view model; a null Supply is simply
    /// returned as null.
    /// </summary>
    private static object TestButtonSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// With a Supply whose RcdDelay holds "0.5", the result is ("0.5", true). The string comes back
    /// exactly as stored, with no parsing or trimming.
    /// </summary>
    private static (string, bool) GetRcdDelay(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.RcdDelay, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Replaces RcdDelay with the given string, null included. Passing null clears the field
    /// whenever the path exists.
    /// </summary>
    private static void SetRcdDelay(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.RcdDelay = c;
                return;
            }
        }
    }

    private static object RcdDelayViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object RcdDelaySupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Returns the stored RcdType text unchanged. No check is made here that it matches any fixed
    /// set of values.
    /// </summary>
    private static (string, bool) GetRcdType(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.RcdType, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Only RcdType on the Supply changes. The view model's Supply reference is never assigned, so
    /// it points to the same object after the call.
    /// </summary>
    private static void SetRcdType(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.RcdType = c;
                return;
            }
        }
    }

    private static object RcdTypeViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object RcdTypeSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Reads the snake_case field earthing_material. Each getter and setter names one Supply member
    /// directly, so renaming that member breaks the matching pair at compile time.
    /// </summary>
    private static (string, bool) GetEarthingMaterial(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.earthing_material, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Assigns earthing_material only; the other earthing fields on the same Supply keep their
    /// values.
    /// </summary>
    private static void SetEarthingMaterial(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.earthing_material = c;
                return;
            }
        }
    }

    private static object EarthingMaterialViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object EarthingMaterialSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// earthing_csa is held as a string, so a stored "16" comes back as ("16", true) with no
    /// numeric conversion or range check here.
    /// </summary>
    private static (string, bool) GetEarthingCsa(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.earthing_csa, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Accepts any string, including text that is not a number, because the setter only assigns.
    /// </summary>
    private static void SetEarthingCsa(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.earthing_csa = c;
                return;
            }
        }
    }

    private static object EarthingCsaViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object EarthingCsaSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// The field is typed as a string, so this returns whatever text is stored, not a bool. The
    /// bool in the pair only reports whether the Supply was reachable.
    /// </summary>
    private static (string, bool) GetEarthingConnectionVerified(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.earthing_connection_verified, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Stores the string as given. No normalisation to a fixed set of answers happens on this path.
    /// </summary>
    private static void SetEarthingConnectionVerified(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.earthing_connection_verified = c;
                return;
            }
        }
    }

    private static object EarthingConnectionVerifiedViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object EarthingConnectionVerifiedSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// earthing_resistance is returned as text, such as ("0.35", true). Any arithmetic on it needs
    /// a parse step outside these accessors.
    /// </summary>
    private static (string, bool) GetEarthingResistance(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.earthing_resistance, true);
            }
        }
        return default;
    }

    private static void SetEarthingResistance(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.earthing_resistance = c;
                return;
            }
        }
    }

    private static object EarthingResistanceViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object EarthingResistanceSupplySource(SupplyCharacteristicsViewModel b)
    {
        // Returns the same Supply instance that the earthing resistance getter reads from, so both
        // refer to one object.
        return b.Supply;
    }

    /// <summary>
    /// The bonding fields parallel the earthing fields but are separate members. Reading or writing
    /// bonding_material never touches earthing_material.
    /// </summary>
    private static (string, bool) GetBondingMaterial(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.bonding_material, true);
            }
        }
        return default;
    }

    private static void SetBondingMaterial(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.bonding_material = c;
                return;
            }
        }
    }

    private static object BondingMaterialViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object BondingMaterialSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Returns (bonding_csa, true) when the Supply is reachable. A null field still yields true, so
    /// callers must test the string itself for null.
    /// </summary>
    private static (string, bool) GetBondingCsa(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.bonding_csa, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Like the other setters, silently skips the write when the view model or Supply is null, and
    /// reports nothing back to the caller.
    /// </summary>
    private static void SetBondingCsa(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.bonding_csa = c;
                return;
            }
        }
    }

    private static object BondingCsaViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object BondingCsaSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Mirrors the earthing connection getter but reads bonding_connection_verified, a string of
    /// its own.
    /// </summary>
    private static (string, bool) GetBondingConnectionVerified(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.bonding_connection_verified, true);
            }
        }
        return default;
    }

    private static void SetBondingConnectionVerified(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.bonding_connection_verified = c;
                return;
            }
        }
    }

    private static object BondingConnectionVerifiedViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object BondingConnectionVerifiedSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Returns only the maximum_demand text. Its unit lives in maximum_demand_unit and needs a
    /// separate call to read.
    /// </summary>
    private static (string, bool) GetMaximumDemand(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.maximum_demand, true);
            }
        }
        return default;
    }

    /// <summary>
    /// Changing the demand value leaves maximum_demand_unit as it is. For example, setting "100"
    /// keeps whatever unit text was stored before.
    /// </summary>
    private static void SetMaximumDemand(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.maximum_demand = c;
                return;
            }
        }
    }

    private static object MaximumDemandViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object MaximumDemandSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Reads the unit field independently of the value. A pair such as ("100", true) from the value
    /// getter and (null, true) from this one means a value with no unit recorded.
    /// </summary>
    private static (string, bool) GetMaximumDemandUnit(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.maximum_demand_unit, true);
            }
        }
        return default;
    }

    private static void SetMaximumDemandUnit(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.maximum_demand_unit = c;
                return;
            }
        }
    }

    private static object MaximumDemandUnitViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object MaximumDemandUnitSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Returns protective_measures as one string. Any joining or splitting of several measures is
    /// not done here.
    /// </summary>
    private static (string, bool) GetProtectiveMeasures(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.protective_measures, true);
            }
        }
        return default;
    }

    private static void SetProtectiveMeasures(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.protective_measures = c;
                return;
            }
        }
    }

    private static object ProtectiveMeasuresViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object ProtectiveMeasuresSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Water and WaterResistance are separate strings, and nothing here derives one from the other.
    /// </summary>
    private static (string, bool) GetWater(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.Water, true);
            }
        }
        return default;
    }

    private static void SetWater(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.Water = c;
                return;
            }
        }
    }

    private static object WaterViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object WaterSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Reaches WaterResistance through a fresh read of the view model's Supply each call, so after
    /// the Supply object is replaced the next call reads the new instance.
    /// </summary>
    private static (string, bool) GetWaterResistance(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.WaterResistance, true);
            }
        }
        return default;
    }

    private static void SetWaterResistance(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.WaterResistance = c;
                return;
            }
        }
    }

    private static object WaterResistanceViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object WaterResistanceSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Gas follows the same pattern as Water, with its own entry and resistance fields on the same
    /// Supply.
    /// </summary>
    private static (string, bool) GetGas(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.Gas, true);
            }
        }
        return default;
    }

    private static void SetGas(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.Gas = c;
                return;
            }
        }
    }

    private static object GasViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object GasSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// For example, a Supply with GasResistance "0.2" yields ("0.2", true), and a view model with
    /// no Supply yields (null, false).
    /// </summary>
    private static (string, bool) GetGasResistance(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.GasResistance, true);
            }
        }
        return default;
    }

    private static void SetGasResistance(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.GasResistance = c;
                return;
            }
        }
    }

    private static object GasResistanceViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object GasResistanceSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Returns the Oil text when the path exists; the bool tells a missing Supply apart from an
    /// empty Oil entry.
    /// </summary>
    private static (string, bool) GetOil(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.Oil, true);
            }
        }
        return default;
    }

    private static void SetOil(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.Oil = c;
                return;
            }
        }
    }

    private static object OilViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object OilSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Independent of Oil: setting or clearing OilResistance through its setter does not change the
    /// Oil field.
    /// </summary>
    private static (string, bool) GetOilResistance(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.OilResistance, true);
            }
        }
        return default;
    }

    private static void SetOilResistance(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.OilResistance = c;
                return;
            }
        }
    }

    private static object OilResistanceViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object OilResistanceSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Steel is read like the other service fields, as raw text from the current Supply instance.
    /// </summary>
    private static (string, bool) GetSteel(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.Steel, true);
            }
        }
        return default;
    }

    private static void SetSteel(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.Steel = c;
                return;
            }
        }
    }

    private static object SteelViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    private static object SteelSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// SteelResistance is returned unconverted; a stored "abc" comes back as ("abc", true) because
    /// no validation happens here.
    /// </summary>
    private static (string, bool) GetSteelResistance(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.SteelResistance, true);
            }
        }
        return default;
    }

    private static void SetSteelResistance(SupplyCharacteristicsViewModel b, string c)
    {
        supply obj;
        if (b != null)
        {
            obj = b.Supply;
            if (obj != null)
            {
                obj.SteelResistance = c;
                return;
            }
        }
    }

    private static object SteelResistanceViewModelSource(SupplyCharacteristicsViewModel b)
    {
        return b;
    }

    /// <summary>
    /// Throws NullReferenceException for a null view model, as do the other Supply source
    /// functions, but returns null for a null Supply.
    /// </summary>
    private static object SteelResistanceSupplySource(SupplyCharacteristicsViewModel b)
    {
        return b.Supply;
    }

    /// <summary>
    /// Lightning is returned as a string field like the others: (Lightning, true) when the Supply
    /// is reachable, otherwise the default (null, false).
    /// </summary>
    private static (string, bool) GetLightning(SupplyCharacteristicsViewModel b)
    {
        supply obj2;
        if (b != null)
        {
            obj2 = b.Supply;
            if (obj2 != null)
            {
                return (obj2.Lightning, true);
            }
        }
        return default;
    }

}
