/*
 * Carries the supply and earthing details of a certificate between the local supply model and the
 * transfer layer. The parameterised constructor copies each value straight across with no
 * conversion. The empty constructor leaves properties at their defaults for code that fills them
 * itself. Every supply field is text, so voltages, resistances and ratings pass through exactly as
 * entered.
 */
namespace BelsaBex.TransferModels
{
    public class SupplyDto : BaseCertDto
    {
        /// <summary>
        /// Strings stay null and certificate_id stays 0.
        /// </summary>
        public SupplyDto()
        {

        }

        /// <summary>
        /// A null supply throws NullReferenceException at the first read, so nothing is assigned.
        /// Strings are assigned by reference, which causes no sharing problems because strings are
        /// immutable.
        /// </summary>
        public SupplyDto(BelsaBex.Models.supply supply)
        {
            // ExternalReference is the inherited BaseCertDto property and keeps the model's
            // reference.
            ExternalReference = supply.ExternalReference;
            system_type = supply.system_type;
            live_conductors = supply.live_conductors;
            other_conductor = supply.other_conductor;
            polarity_confirmation = supply.polarity_confirmation;
            nom_voltage_u = supply.nom_voltage_u;
            nom_voltage_uo = supply.nom_voltage_uo;
            nom_frequency = supply.nom_frequency;
            earth_fault = supply.earth_fault;
            prospective_fault = supply.prospective_fault;
            number_of_sources = supply.number_of_sources;
            protective_device = supply.protective_device;
            protective_type = supply.protective_type;
            protective_rating = supply.protective_rating;
            short_circuit = supply.short_circuit;
            phase_rotation = supply.phase_rotation;
            polarity = supply.polarity;
            distributors_facility = supply.distributors_facility;
            earth_electrode = supply.earth_electrode;
            electrode_type = supply.electrode_type;
            electrode_location = supply.electrode_location;
            electrode_resistance = supply.electrode_resistance;
            electrode_measurement = supply.electrode_measurement;
            // The unit travels next to the demand value, so the text of the number and its unit
            // stay paired.
            maximum_demand = supply.maximum_demand;
            maximum_demand_unit = supply.maximum_demand_unit;
            protective_measures = supply.protective_measures;
            measured_ze = supply.measured_ze;
            switch_device = supply.switch_device;
            switch_location = supply.switch_location;
            no_poles = supply.no_poles;
            current_rating = supply.current_rating;
            device_rating = supply.device_rating;
            capacity = supply.capacity;
            voltage_rating = supply.voltage_rating;
            supply_material = supply.supply_material;
            supply_csa = supply.supply_csa;
            rcd_current = supply.rcd_current;
            rcd_delay = supply.rcd_delay;
            rcd_operating_time = supply.rcd_operating_time;
            test_button = supply.test_button;
            earthing_material = supply.earthing_material;
            earthing_csa = supply.earthing_csa;
            // The verification answers are copied as text, not booleans, so whatever value the
            // model holds is sent unchanged.
            earthing_connection_verified = supply.earthing_connection_verified;
            earthing_continuity_verified = supply.earthing_continuity_verified;
            earthing_resistance = supply.earthing_resistance;
            bonding_material = supply.bonding_material;
            bonding_csa = supply.bonding_csa;
            bonding_connection_verified = supply.bonding_connection_verified;
            bonding_continuity_verified = supply.bonding_continuity_verified;
            // Each bonded service is copied as a presence field followed by its _resistance
            // reading. The pairs keep the same order as the declarations below.
            water = supply.water;
            water_resistance = supply.water_resistance;
            gas = supply.gas;
            gas_resistance = supply.gas_resistance;
            oil = supply.oil;
            oil_resistance = supply.oil_resistance;
            steel = supply.steel;
            steel_resistance = supply.steel_resistance;
            lightning = supply.lightning;
            lightning_resistance = supply.lightning_resistance;
            other_specify = supply.other_specify;
            other_resistance = supply.other_resistance;
            other_supply = supply.other_supply;
            rcd_type = supply.rcd_type;
            // This is assigned last but declared first. A new field needs both a property and an
            // assignment in this constructor, or it stays null after conversion.
            current_rating_2 = supply.current_rating_2;
        }

        /// <summary>
        /// Unlike the other supply strings, this one is not marked nullable, so nullable analysis
        /// gives no null warning when it is read.
        /// </summary>
        public string current_rating_2 { get; set; }
        /// <summary>
        /// The model constructor never sets certificate_id, so it stays 0 unless the caller assigns
        /// it.
        /// </summary>
        public int certificate_id { get; set; }
        public string? system_type { get; set; }
        public string? live_conductors { get; set; }
        public string? other_conductor { get; set; }
        public string? polarity_confirmation { get; set; }
        public string? nom_voltage_u { get; set; }
        public string? nom_voltage_uo { get; set; }
        public string? nom_frequency { get; set; }
        public string? earth_fault { get; set; }
        public string? prospective_fault { get; set; }
        public string? number_of_sources { get; set; }
        public string? protective_device { get; set; }
        public string? protective_type { get; set; }
        public string? protective_rating { get; set; }
        public string? short_circuit { get; set; }
        public string? phase_rotation { get; set; }
        public string? polarity { get; set; }
        public string? distributors_facility { get; set; }
        public string? earth_electrode { get; set; }
        public string? electrode_type { get; set; }
        public string? electrode_location { get; set; }
        public string? electrode_resistance { get; set; }
        public string? electrode_measurement { get; set; }
        public string? maximum_demand { get; set; }
        public string? maximum_demand_unit { get; set; }
        public string? protective_measures { get; set; }
        public string? measured_ze { get; set; }
        public string? switch_device { get; set; }
        public string? switch_location { get; set; }
        public string? no_poles { get; set; }
        public string? current_rating { get; set; }
        public string? device_rating { get; set; }
        public string? capacity { get; set; }
        public string? voltage_rating { get; set; }
        public string? supply_material { get; set; }
        public string? supply_csa { get; set; }
        public string? rcd_current { get; set; }
        public string? rcd_delay { get; set; }
        public string? rcd_operating_time { get; set; }
        public string? test_button { get; set; }
        public string? earthing_material { get; set; }
        public string? earthing_csa { get; set; }
        /// <summary>
        /// Like the other verification fields, these are strings, so any text is accepted.
        /// </summary>
        public string? earthing_connection_verified { get; set; }
        public string? earthing_continuity_verified { get; set; }
        public string? earthing_resistance { get; set; }
        public string? bonding_material { get; set; }
        public string? bonding_csa { get; set; }
        public string? bonding_connection_verified { get; set; }
        public string? bonding_continuity_verified { get; set; }
        public string? water { get; set; }
        public string? water_resistance { get; set; }
        public string? gas { get; set; }
        public string? gas_resistance { get; set; }
        public string? oil { get; set; }
        public string? oil_resistance { get; set; }
        public string? steel { get; set; }
        public string? steel_resistance { get; set; }
        public string? lightning { get; set; }
        public string? lightning_resistance { get; set; }
        public string? other_specify { get; set; }
        public string? other_resistance { get; set; }
        public string? other_supply { get; set; }
        public string? rcd_type { get; set; }
    }
}
