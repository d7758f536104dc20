/*
 * Carries a minor works certificate between the local model and the transfer layer. The
 * parameterised constructor copies each field from the model. Only completed and next_inspection
 * are converted, using ToString; every other value is assigned as it is, which is why all
 * properties here are nullable strings. The empty constructor leaves everything null for code that
 * fills the object itself.
 */
namespace BelsaBex.TransferModels
{
    public class MinorWorksDto : BaseCertDto
    {
        /// <summary>
        /// Every property stays null, because nothing is initialised here.
        /// </summary>
        public MinorWorksDto()
        {

        }

        /// <summary>
        /// A null minor argument throws NullReferenceException at the first read, before any
        /// property is assigned.
        /// </summary>
        public MinorWorksDto (BelsaBex.Models.minor_works minor)
        {
            // ExternalReference is the inherited BaseCertDto property and keeps the model's
            // reference.
            ExternalReference = minor.ExternalReference;
            description = minor.description;
            details_departures = minor.details_departures;
            details_exceptions = minor.details_exceptions;
            // The model value goes through ToString, so the text follows the model's type. If it
            // is a bool, for example, true becomes "True". A nullable value type with no value
            // gives an empty string.
            completed = minor.completed.ToString();
            risk_assessment = minor.risk_assessment;
            system_type = minor.system_type;
            system_type_ze = minor.system_type_ze;
            fault_protection = minor.fault_protection;
            protective_device = minor.protective_device;
            protective_type = minor.protective_type;
            protective_rating = minor.protective_rating;
            residual_device = minor.residual_device;
            residual_type = minor.residual_type;
            residual_rating = minor.residual_rating;
            wiring_type = minor.wiring_type;
            ref_method = minor.ref_method;
            live_csa = minor.live_csa;
            cpc_csa = minor.cpc_csa;
            max_disconnection = minor.max_disconnection;
            max_zs = minor.max_zs;
            comments = minor.comments;
            necessary_inspections = minor.necessary_inspections;
            earth_continuity = minor.earth_continuity;
            protective_bonding = minor.protective_bonding;
            polarity_satisfactory = minor.polarity_satisfactory;
            resistance_r1r2 = minor.resistance_r1r2;
            resistance_r2 = minor.resistance_r2;
            resistance_onoff = minor.resistance_onoff;
            resistance_r1_r1 = minor.resistance_r1_r1;
            resistance_rn_rn = minor.resistance_rn_rn;
            resistance_r2_r2 = minor.resistance_r2_r2;
            live_live = minor.live_live;
            live_earth = minor.live_earth;
            earth_fault = minor.earth_fault;
            disc_time = minor.disc_time;
            disc_time5 = minor.disc_time5;
            rated_operating_current = minor.rated_operating_current;
            test_button = minor.test_button;
            serial_multifunction = minor.serial_multifunction;
            serial_continuity = minor.serial_continuity;
            serial_resistance = minor.serial_resistance;
            serial_earth_fault = minor.serial_earth_fault;
            serial_rcd = minor.serial_rcd;
            serial_other = minor.serial_other;
            test_voltage = minor.test_voltage;
            circuit_ref = minor.circuit_ref;
            // This is also turned into text with ToString. If the model holds a DateTime, the
            // format follows the current culture, so devices with different locales produce
            // different text.
            next_inspection = minor.next_inspection.ToString();
            db_reference = minor.db_reference;
            circuit_description = minor.circuit_description;
            db_location = minor.db_location;
            earthing_conductor = minor.earthing_conductor;
            water = minor.water;
            gas = minor.gas;
            oil = minor.oil;
            other = minor.other;
            other_specify = minor.other_specify;
            spd_device = minor.spd_device;
            spd_type = minor.spd_type;
            afdd_device = minor.afdd_device;
            afdd_rating = minor.afdd_rating;
            spd_confirmed = minor.spd_confirmed;
            // A property added below must also get an assignment here; otherwise it stays null
            // whenever the DTO is built from a model.
            afdd_satisfactory = minor.afdd_satisfactory;
        }



        /// <summary>
        /// Measurements, ratings and yes/no answers are all nullable strings, so readings pass
        /// through as entered, without parsing or range checks.
        /// </summary>
        public string? description { get; set; }
        public string? details_departures { get; set; }
        public string? details_exceptions { get; set; }
        /// <summary>
        /// Holds the ToString text made by the constructor, not the model's own value type.
        /// </summary>
        public string? completed { get; set; }
        public string? risk_assessment { get; set; }
        public string? system_type { get; set; }
        public string? system_type_ze { get; set; }
        public string? fault_protection { get; set; }
        public string? protective_device { get; set; }
        public string? protective_type { get; set; }
        public string? protective_rating { get; set; }
        public string? residual_device { get; set; }
        public string? residual_type { get; set; }
        public string? residual_rating { get; set; }
        public string? wiring_type { get; set; }
        public string? ref_method { get; set; }
        public string? live_csa { get; set; }
        public string? cpc_csa { get; set; }
        public string? max_disconnection { get; set; }
        public string? max_zs { get; set; }
        public string? comments { get; set; }
        public string? necessary_inspections { get; set; }
        public string? earth_continuity { get; set; }
        public string? protective_bonding { get; set; }
        public string? polarity_satisfactory { get; set; }
        public string? resistance_r1r2 { get; set; }
        public string? resistance_r2 { get; set; }
        public string? resistance_onoff { get; set; }
        public string? resistance_r1_r1 { get; set; }
        public string? resistance_rn_rn { get; set; }
        public string? resistance_r2_r2 { get; set; }
        public string? live_live { get; set; }
        public string? live_earth { get; set; }
        public string? earth_fault { get; set; }
        public string? disc_time { get; set; }
        public string? disc_time5 { get; set; }
        public string? rated_operating_current { get; set; }
        public string? test_button { get; set; }
        /// <summary>
        /// Instrument serial numbers are stored on each certificate here, separately from any
        /// engineer profile.
        /// </summary>
        public string? serial_multifunction { get; set; }
        public string? serial_continuity { get; set; }
        public string? serial_resistance { get; set; }
        public string? serial_earth_fault { get; set; }
        public string? serial_rcd { get; set; }
        public string? serial_other { get; set; }
        public string? test_voltage { get; set; }
        public string? circuit_ref { get; set; }
        /// <summary>
        /// Like completed, this is text even though the constructor derives it from a model value
        /// that is not a string.
        /// </summary>
        public string? next_inspection { get; set; }
        public string? db_reference { get; set; }
        public string? circuit_description { get; set; }
        public string? db_location { get; set; }
        public string? earthing_conductor { get; set; }
        public string? water { get; set; }
        public string? gas { get; set; }
        public string? oil { get; set; }
        public string? other { get; set; }
        public string? other_specify { get; set; }
        public string? spd_device { get; set; }
        public string? spd_type { get; set; }
        public string? afdd_device { get; set; }
        public string? afdd_rating { get; set; }
        public string? spd_confirmed { get; set; }
        public string? afdd_satisfactory { get; set; }
    }
}
