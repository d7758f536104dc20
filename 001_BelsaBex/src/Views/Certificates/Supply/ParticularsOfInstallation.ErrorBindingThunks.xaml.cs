/*
 * Reads and writes individual fields of a SupplyCharacteristicsViewModel through getter and setter
 * pairs, each a one-line wrapper over four generic helpers. A getter passes an extract delegate
 * and a guard delegate, and a setter passes an assign delegate and the same kind of guard. Every
 * helper first checks that the view model is non-null and that the object returned by the guard is
 * non-null. A getter returns the value with true as its second item, or the default tuple when
 * either check fails. A setter writes only when both checks pass and otherwise leaves everything
 * unchanged.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.Supply
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticularsOfInstallation : ContentView, ISliderView
    {
        // BASIC INFO BINDINGS
        private ValueTuple<string, bool> Method_DirectAssignmentString_GetError(SupplyCharacteristicsViewModel r, Func<SupplyCharacteristicsViewModel, string> extract, Func<SupplyCharacteristicsViewModel, object> guard) => (r is not null && guard(r) is not null) ? new((extract(r)), true) : new();
        /// <summary>
        /// Writes v through the assign delegate only when r and guard(r) are both non-null;
        /// otherwise the call returns without writing anything. The guard must return the object
        /// that assign dereferences, because the assign lambdas below use d.Supply without a null
        /// check.
        /// </summary>
        private void Method_DirectAssignmentString_SetError(SupplyCharacteristicsViewModel r, string v, Action<SupplyCharacteristicsViewModel, string> assign, Func<SupplyCharacteristicsViewModel, object> guard) { if (r is not null && guard(r) is not null) { assign(r, v); } }
        /// <summary>
        /// Follows the same steps as the string getter but for bool. Convert.ChangeType boxes the
        /// bool and the cast unboxes it, so the value is unchanged. On a failed guard the result is
        /// (false, false), so callers must check the second item to tell a stored false from a
        /// missing view model or Supply.
        /// </summary>
        private ValueTuple<bool, bool> Method_DirectAssignmentBoolean_GetError(SupplyCharacteristicsViewModel r, Func<SupplyCharacteristicsViewModel, bool> extract, Func<SupplyCharacteristicsViewModel, object> guard) => (r is not null && guard(r) is not null) ? new(((bool)Convert.ChangeType(extract(r), typeof(bool))), true) : new();
        /// <summary>
        /// The guard is evaluated before assign runs, so assign is reached only with a non-null
        /// guard target.
        /// </summary>
        private void Method_DirectAssignmentBoolean_SetError(SupplyCharacteristicsViewModel r, bool v, Action<SupplyCharacteristicsViewModel, bool> assign, Func<SupplyCharacteristicsViewModel, object> guard) { if (r is not null && guard(r) is not null) { assign(r, v); } }


        /// <summary>
        /// The guard is d =&gt; d, the view model itself, so Title is read whenever r is non-null,
        /// even if Supply is null.
        /// </summary>
        private ValueTuple<string, bool> Particulars_Title_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Title, d => d);
        /// <summary>
        /// This setter writes Title directly on the view model, with the same guard as the getter,
        /// so it does not depend on Supply.
        /// </summary>
        private void Particulars_Title_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Title = t, d => d);

        /// <summary>
        /// JobNo works like Title: it is read from the view model itself and passes the guard
        /// whenever r is non-null.
        /// </summary>
        private ValueTuple<string, bool> Particulars_JobNo_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.JobNo, d => d);
        private void Particulars_JobNo_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.JobNo = t, d => d);

        /// <summary>
        /// This is the first of the pairs backed by Supply. Because the guard is d.Supply, a view
        /// model whose Supply is null yields (null, false). The ?. in the extract lambda never sees
        /// a null Supply, because the guard rejects that case first.
        /// </summary>
        private ValueTuple<string, bool> Particulars_MeansOfEarthing_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.MeansOfEarthing, d => d.Supply);
        /// <summary>
        /// The assign lambda dereferences d.Supply directly. It does not throw on a null Supply
        /// only because the helper checks the guard d.Supply before calling it.
        /// </summary>
        private void Particulars_MeansOfEarthing_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.MeansOfEarthing = t, d => d.Supply);

        private ValueTuple<string, bool> Particulars_ElectrodeType_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.ElectrodeType, d => d.Supply);
        private void Particulars_ElectrodeType_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.ElectrodeType = t, d => d.Supply);

        /// <summary>
        /// The ?? default turns a null Supply into false, but the guard has already rejected that
        /// case, so the getter returns the stored ElectrodeActive value with true.
        /// </summary>
        private ValueTuple<bool, bool> Particulars_ElectrodeActive_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentBoolean_GetError(r, d => d.Supply?.ElectrodeActive ?? default, d => d.Supply);
        private void Particulars_ElectrodeActive_SetError(SupplyCharacteristicsViewModel r, bool v) => Method_DirectAssignmentBoolean_SetError(r, v, (d, t) => d.Supply.ElectrodeActive = t, d => d.Supply);

        private ValueTuple<string, bool> Particulars_ElectrodeLocation_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.ElectrodeLocation, d => d.Supply);
        private void Particulars_ElectrodeLocation_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.ElectrodeLocation = t, d => d.Supply);

        /// <summary>
        /// Electrode1Active reads and writes the same Supply.ElectrodeActive as ElectrodeActive,
        /// Electrode2Active and Electrode3Active. Setting any one of them changes what all four
        /// getters return.
        /// </summary>
        private ValueTuple<bool, bool> Particulars_Electrode1Active_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentBoolean_GetError(r, d => d.Supply?.ElectrodeActive ?? default, d => d.Supply);
        private void Particulars_Electrode1Active_SetError(SupplyCharacteristicsViewModel r, bool v) => Method_DirectAssignmentBoolean_SetError(r, v, (d, t) => d.Supply.ElectrodeActive = t, d => d.Supply);

        /// <summary>
        /// Electrode1Resistance maps to Supply.ElectrodeResistance, a string, through the string
        /// helpers.
        /// </summary>
        private ValueTuple<string, bool> Particulars_Electrode1Resistance_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.ElectrodeResistance, d => d.Supply);
        private void Particulars_Electrode1Resistance_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.ElectrodeResistance = t, d => d.Supply);
        private ValueTuple<bool, bool> Particulars_Electrode2Active_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentBoolean_GetError(r, d => d.Supply?.ElectrodeActive ?? default, d => d.Supply);
        private void Particulars_Electrode2Active_SetError(SupplyCharacteristicsViewModel r, bool v) => Method_DirectAssignmentBoolean_SetError(r, v, (d, t) => d.Supply.ElectrodeActive = t, d => d.Supply);

        /// <summary>
        /// Electrode2Measurement maps to Supply.ElectrodeMeasurement.
        /// </summary>
        private ValueTuple<string, bool> Particulars_Electrode2Measurement_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.ElectrodeMeasurement, d => d.Supply);
        private void Particulars_Electrode2Measurement_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.ElectrodeMeasurement = t, d => d.Supply);

        private ValueTuple<bool, bool> Particulars_Electrode3Active_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentBoolean_GetError(r, d => d.Supply?.ElectrodeActive ?? default, d => d.Supply);
        private void Particulars_Electrode3Active_SetError(SupplyCharacteristicsViewModel r, bool v) => Method_DirectAssignmentBoolean_SetError(r, v, (d, t) => d.Supply.ElectrodeActive = t, d => d.Supply);

        /// <summary>
        /// None of these helpers parse or validate anything. Each string setter hands v to the
        /// property exactly as received, and each getter returns the property value as it is.
        /// </summary>
        private ValueTuple<string, bool> Particulars_SwitchDevice_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.SwitchDevice, d => d.Supply);
        private void Particulars_SwitchDevice_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.SwitchDevice = t, d => d.Supply);

        /// <summary>
        /// For example, with Supply null, Particulars_DeviceRating_GetError returns (null, false)
        /// and Particulars_DeviceRating_SetError(r, "32A") writes nothing. With Supply set, the
        /// setter stores "32A" and the getter then returns ("32A", true).
        /// </summary>
        private ValueTuple<string, bool> Particulars_DeviceRating_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.DeviceRating, d => d.Supply);
        private void Particulars_DeviceRating_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.DeviceRating = t, d => d.Supply);

        private ValueTuple<string, bool> Particulars_VoltageRating_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.VoltageRating, d => d.Supply);
        private void Particulars_VoltageRating_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.VoltageRating = t, d => d.Supply);

        /// <summary>
        /// NoPoles is held as a string on Supply, so these helpers do no numeric conversion.
        /// </summary>
        private ValueTuple<string, bool> Particulars_NoPoles_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.NoPoles, d => d.Supply);

        private void Particulars_NoPoles_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.NoPoles = t, d => d.Supply);
        private ValueTuple<string, bool> Particulars_Capacity_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.Capacity, d => d.Supply);
        private void Particulars_Capacity_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.Capacity = t, d => d.Supply);

        /// <summary>
        /// Material and CSA map to the Supply members supply_material and supply_csa.
        /// </summary>
        private ValueTuple<string, bool> Particulars_Material_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.supply_material, d => d.Supply);
        private void Particulars_Material_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.supply_material = t, d => d.Supply);

        private ValueTuple<string, bool> Particulars_CSA_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.supply_csa, d => d.Supply);

        private void Particulars_CSA_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.supply_csa = t, d => d.Supply);
        /// <summary>
        /// Location_SwitchDisconnector maps to Supply.switch_location and uses the same Supply
        /// guard as the other pairs.
        /// </summary>
        private ValueTuple<string, bool> Location_SwitchDisconnector_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.switch_location, d => d.Supply);

        private void Location_SwitchDisconnector_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.switch_location = t, d => d.Supply);

        /// <summary>
        /// RCD_Rating maps to Supply.CurrentRating, not to one of the rcd_-prefixed members used by
        /// the pairs that follow.
        /// </summary>
        private ValueTuple<string, bool> RCD_Rating_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.CurrentRating, d => d.Supply);

        private void RCD_Rating_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.CurrentRating = t, d => d.Supply);
        /// <summary>
        /// RCD_ResidualCurrent maps to Supply.rcd_current.
        /// </summary>
        private ValueTuple<string, bool> RCD_ResidualCurrent_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.rcd_current, d => d.Supply);

        private void RCD_ResidualCurrent_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.rcd_current = t, d => d.Supply);
        /// <summary>
        /// RCD_OperatingTime maps to Supply.rcd_operating_time and keeps it as a string.
        /// </summary>
        private ValueTuple<string, bool> RCD_OperatingTime_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.rcd_operating_time, d => d.Supply);

        private void RCD_OperatingTime_SetError(SupplyCharacteristicsViewModel r, string v) => Method_DirectAssignmentString_SetError(r, v, (d, t) => d.Supply.rcd_operating_time = t, d => d.Supply);
        /// <summary>
        /// RCD_TestButton reads Supply.test_button with the same Supply guard, so it returns (null,
        /// false) when Supply is null.
        /// </summary>
        private ValueTuple<string, bool> RCD_TestButton_GetError(SupplyCharacteristicsViewModel r) => Method_DirectAssignmentString_GetError(r, d => d.Supply?.test_button, d => d.Supply);
    }
}
