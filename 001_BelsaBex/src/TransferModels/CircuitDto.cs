/*
 * Carries one circuit's test details between the circuit model and the transfer layer. The
 * parameterised constructor copies each field straight from the model. It takes the parent board's
 * external reference as a separate argument. The empty constructor leaves every property at its
 * default, for code that fills the object itself.
 */
namespace BelsaBex.TransferModels
{
    public class CircuitDto : BaseCertDto
    {
        /// <summary>
        /// Strings stay null, and number and board_id stay 0.
        /// </summary>
        public CircuitDto()
        {

        }

        /// <summary>
        /// Each value is assigned as it is, with no parsing or conversion. A null circuit throws
        /// NullReferenceException on the first read, so nothing gets assigned.
        /// </summary>
        public CircuitDto(BelsaBex.Models.circuit circuit, string boardRef)
        {
            // ExternalReference is the inherited BaseCertDto property and keeps the model's
            // reference.
            ExternalReference = circuit.ExternalReference;
            // The board reference comes from the boardRef argument, not from the circuit model.
            BoardExternalReference = boardRef;
            number = circuit.number;
            custom_ref = circuit.custom_ref;
            designation = circuit.designation;
            wiring_type = circuit.wiring_type;
            ref_method = circuit.ref_method;
            no_points = circuit.no_points;
            csa_live = circuit.csa_live;
            csa_cpc = circuit.csa_cpc;
            max_disc = circuit.max_disc;
            overcurrent_device = circuit.overcurrent_device;
            overcurrent_type = circuit.overcurrent_type;
            overcurrent_rating = circuit.overcurrent_rating;
            overcurrent_capacity = circuit.overcurrent_capacity;
            operating_current = circuit.operating_current;
            max_zs = circuit.max_zs;
            circuit_r1 = circuit.circuit_r1;
            circuit_r2 = circuit.circuit_r2;
            circuit_rn = circuit.circuit_rn;
            circuits_r1r2 = circuit.circuits_r1r2;
            circuits_r2 = circuit.circuits_r2;
            live_live = circuit.live_live;
            live_earth = circuit.live_earth;
            live_neutral = circuit.live_neutral;
            neutral_earth = circuit.neutral_earth;
            polarity = circuit.polarity;
            disc_time = circuit.disc_time;
            disc_time5 = circuit.disc_time5;
            test_button = circuit.test_button;
            phase = circuit.phase;
            afdd_test = circuit.afdd_test;
            test_voltage = circuit.test_voltage;
            rcd_device = circuit.rcd_device;
            rcd_rating = circuit.rcd_rating;
            rcd_type = circuit.rcd_type;
            earth_fault = circuit.earth_fault;
        }
        /// <summary>
        /// The model constructor never sets board_id, so it stays 0 unless the caller assigns it.
        /// </summary>
        public int board_id { get; set; }
        public string BoardExternalReference { get; set; }
        /// <summary>
        /// number is the only numeric circuit field. Every reading and rating below is text and
        /// passes through exactly as the model holds it.
        /// </summary>
        public int number { get; set; }
        public string custom_ref { get; set; }
        public string designation { get; set; }
        public string wiring_type { get; set; }
        public string ref_method { get; set; }
        public string no_points { get; set; }
        public string csa_live { get; set; }
        public string csa_cpc { get; set; }
        public string max_disc { get; set; }
        public string overcurrent_device { get; set; }
        public string overcurrent_type { get; set; }
        public string overcurrent_rating { get; set; }
        public string overcurrent_capacity { get; set; }
        public string operating_current { get; set; }
        public string max_zs { get; set; }
        public string circuit_r1 { get; set; }
        public string circuit_r2 { get; set; }
        public string circuit_rn { get; set; }
        public string circuits_r1r2 { get; set; }
        public string circuits_r2 { get; set; }
        public string live_live { get; set; }
        public string live_earth { get; set; }
        public string live_neutral { get; set; }
        public string neutral_earth { get; set; }
        public string polarity { get; set; }
        public string earth_fault { get; set; }
        public string disc_time { get; set; }
        public string disc_time5 { get; set; }
        public string test_button { get; set; }
        public string phase { get; set; }
        public string afdd_test { get; set; }
        public string test_voltage { get; set; }
        public string rcd_device { get; set; }
        public string rcd_rating { get; set; }
        public string rcd_type { get; set; }
    }
}
