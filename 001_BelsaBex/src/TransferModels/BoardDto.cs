/*
 * Carries one distribution board of a certificate: supply readings, RCD values, serial_* fields,
 * numbering and main or sub board markers, plus a CircuitDto list. One constructor leaves
 * everything at defaults, and the other copies fields from a board model. The engineer travels as
 * an external reference string rather than an object. The references to the installation, the
 * certificate and the feeding board or circuit are not derived here, so whoever builds the DTO
 * must set them.
 */
using BelsaBex.Models;
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class BoardDto: BaseCertDto
    {
        public BoardDto() { }

        /// <summary>
        /// Copies the board's fields one by one. It leaves installation_external_reference,
        /// certificate_external_reference, supply_from_external_reference,
        /// supply_from_circuit_external_reference, engineer_id and Circuits untouched, so they keep
        /// null or 0 until set elsewhere.
        /// </summary>
        public BoardDto(board item)
        {
            ExternalReference = item.ExternalReference;
            // A board with no engineer yields a null reference here instead of throwing.
            this.engineer_external_reference = item.engineer?.ExternalReference;
            this.designation = item.designation;
            this.location = item.location;
            this.prospective_fault = item.prospective_fault;
            this.wiring_type = item.wiring_type;
            this.supply_from = item.supply_from;
            this.default_no_circuits = item.default_no_circuits;
            this.supply_polarity = item.supply_polarity;
            zs = item.zs;
            ipf = item.ipf;
            disc_time = item.disc_time;
            disc_time5 = item.disc_time5;
            nom_voltage = item.nom_voltage;
            rcd_device = item.rcd_device;
            rcd_poles = item.rcd_poles;
            rcd_rating = item.rcd_rating;
            no_phases = item.no_phases;
            vulnerable = item.vulnerable;
            serial_multifunction = item.serial_multifunction;
            serial_resistance = item.serial_resistance;
            serial_continuity = item.serial_continuity;
            serial_rcd = item.serial_rcd;
            serial_earth_fault = item.serial_earth_fault;
            serial_electrode = item.serial_electrode;
            phase_sequence = item.phase_sequence;
            supply_device = item.supply_device;
            supply_rating = item.supply_rating;
            number = item.number;
            phase = item.phase;
            main_board = item.main_board;
            sub_board = item.sub_board;
            // Converted with the parameterless ToString rather than the fixed dd/MM/yyyy HH:mm:ss
            // pattern that CertificateDto uses, so this text can be laid out differently from the
            // certificate dates.
            this.signed_date = item.signed_date.ToString();
            this.wiring_type_others = item.wiring_type_others;
            this.spd_confirmed = item.spd_confirmed;
            this.spd_details = item.spd_details;
        }
        public string installation_external_reference { get; set; }
        public string certificate_external_reference { get; set; }
        public string supply_from_external_reference { get; set; }
        public string designation { get; set; }
        public string location { get; set; }
        public string prospective_fault { get; set; }
        public string wiring_type { get; set; }
        public int supply_from { get; set; }
        public string supply_from_circuit_external_reference { get; set; }
        public int default_no_circuits { get; set; }
        public string supply_polarity { get; set; }
        public string zs { get; set; }
        public string ipf { get; set; }
        public string disc_time { get; set; }
        public string disc_time5 { get; set; }
        public string nom_voltage { get; set; }
        public string rcd_device { get; set; }
        public string rcd_poles { get; set; }
        public string rcd_rating { get; set; }
        public string no_phases { get; set; }
        public string vulnerable { get; set; }
        public string serial_multifunction { get; set; }
        public string serial_resistance { get; set; }
        public string serial_continuity { get; set; }
        public string serial_rcd { get; set; }
        public string serial_earth_fault { get; set; }
        public string serial_electrode { get; set; }
        public string phase_sequence { get; set; }
        public string supply_device { get; set; }
        public string supply_rating { get; set; }
        public int number { get; set; }
        public string phase { get; set; }
        public string main_board { get; set; }
        public string sub_board { get; set; }
        public string signed_date { get; set; }
        public int engineer_id { get; set; }
        public string engineer_external_reference { get; set; }
        public string wiring_type_others { get; set; }
        /// <summary>
        /// Null after either constructor, so a caller must assign the list before iterating it.
        /// </summary>
        public List<CircuitDto> Circuits { get; set; }
        public string spd_details { get; set; }
        public string spd_confirmed { get; set; }
    }
}
