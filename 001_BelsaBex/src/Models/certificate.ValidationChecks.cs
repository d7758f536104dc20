/*
 * Checks an electrical inspection certificate for blank required fields, one section at a time,
 * stopping at the first gap it finds. Each check method returns true when its section is complete.
 * On the first blank field it returns false after writing two shared members: ValidateFailPage
 * gets the page number of the section and ValidateMessage gets text shaped as "section > field is
 * blank", which a caller can read after a false result. The installation, extent and supply checks
 * use fixed pages 2 to 5, while the board, next-inspection, summary and declaration checks take
 * their page from the caller. Boards are walked by ValidateBoards, which hands each board to
 * ValidateBoard, which in turn hands each circuit to ValidateCircuit, all using the same page
 * number.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;
using Plugin.SimpleAudioPlayer;
using BelsaBex.Enums;
using System.ComponentModel;

namespace BelsaBex.Models
{
    public partial class certificate : base_model, INotifyPropertyChanged
    {
        /// <summary>
        /// Checks the details-of-installation fields on page 2 in a fixed order and returns false
        /// at the first blank one, so ValidateMessage names only one field even when several are
        /// empty. On success it returns true without touching ValidateFailPage or ValidateMessage,
        /// so any values left by an earlier failed run stay in place.
        /// </summary>
        private bool ValidateEICRDetailsOfInstallation()
        {
            // IsNullOrEmpty treats null and the empty string as blank, but a value of only spaces
            // passes here. Most circuit checks further down use IsNullOrWhiteSpace instead.
            if (string.IsNullOrEmpty(certificate_details.estimated_age))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > estimated age of installation is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.RecordsAvailable))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > records of installation available is blank";
                return false;
            }
            // Records held by is required only when records_available equals "Yes" exactly. The
            // comparison is case-sensitive, so "yes", "No" or a blank value all skip this check.
            if (certificate_details.records_available == "Yes" && string.IsNullOrEmpty(certificate_details.records_held_by))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > records held by is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.premises_description))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > type of premises is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.alterations_made))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > evidence of alterations is blank";
                return false;
            }
            // Same pattern as records held by: the age of alterations is demanded only when
            // alterations_made is exactly "Yes", so any other answer lets a blank age pass.
            if (certificate_details.alterations_made == "Yes" && string.IsNullOrEmpty(certificate_details.alterations_age))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > estimated age of alterations is blank";
                return false;
            }
            // Both previous-inspection fields are required outright, with no condition linking
            // them, so each must hold some text whatever the other contains.
            if (string.IsNullOrEmpty(certificate_details.previous_date_known))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > previous inspection date known is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.previous_report_no))
            {
                ValidateFailPage = 2;
                ValidateMessage = $"Details of installation > previous report no is blank";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates every board in the order of the boards collection, giving each its own page.
        /// Page is passed by reference and goes up by one after each board that passes, so when all
        /// pass the caller's variable ends one past the last board page. For example, starting at 6
        /// with three boards, the boards are checked as pages 6, 7 and 8 and Page comes back as 9.
        /// On a failure the loop stops with Page left at the failing board's page, and later boards
        /// are not checked. An empty collection returns true with Page unchanged.
        /// </summary>
        private bool ValidateBoards(ref int Page)
        {
            foreach (board b in boards)
            {
                // ValidateBoard has already set ValidateFailPage and ValidateMessage when it
                // returns false, so they pass through unchanged.
                if(!ValidateBoard(b,Page)) 
                    return false;
                // Incremented only after a board passes, so each board's page stays its position
                // in the collection counted from the starting page.
                Page++;
            }
            return true;
        }

        /// <summary>
        /// Checks one board's header and RCD fields, then its sub-board supply fields when
        /// IsSubBoard is set, then its vulnerable-equipment, test-instrument and engineer fields,
        /// and finally every circuit on it. Messages start with the board's designation so that one
        /// board's failure can be told apart from another's.
        /// </summary>
        private bool ValidateBoard(board b, int Page)
        {
            // Set before any check so every early return below carries this board's page without
            // repeating the assignment. It is cleared to 0 only when the whole board, circuits
            // included, passes.
            ValidateFailPage = Page;
            // Location is tested before designation, so a board with both blank reports the
            // location. Because the message embeds b.designation, it then begins with an empty
            // name and reads " > Location is blank".
            if (string.IsNullOrEmpty(b.location))
            {
                ValidateMessage = $"{b.designation} > Location is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.designation))
            {
                ValidateMessage = $"{b.designation} > Designation is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.rcd_device))
            {
                ValidateMessage = $"{b.designation} > RCD BS(EN) is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.rcd_poles))
            {
                ValidateMessage = $"{b.designation} > RCD no of poles is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.rcd_rating))
            {
                ValidateMessage = $"{b.designation} > RCD operating current is blank";
                return false;
            }
            // The supply-from, Zs, Ifp, operating-time, polarity and phase-sequence fields are
            // required only for sub boards. For any other board this whole block is skipped and
            // checking continues with vulnerable equipment.
            if (b.IsSubBoard)
            {
                // supply_from is an integer, so 0 is the value that counts as not chosen. Any
                // non-zero value passes, with no check here that it matches an existing board.
                if (b.supply_from == 0)
                {
                    ValidateMessage = $"{b.designation} > Sub main board, supply from is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(b.zs))
                {
                    ValidateMessage = $"{b.designation} > Characteristics Zs is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(b.ipf))
                {
                    ValidateMessage = $"{b.designation} > Characteristics Ifp is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(b.disc_time))
                {
                    ValidateMessage = $"{b.designation} > Characteristics at l delta n is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(b.disc_time5))
                {
                    ValidateMessage = $"{b.designation} > Characteristics at 5 l delta n is blank";
                    return false;
                }

                if (string.IsNullOrEmpty(b.supply_polarity))
                {
                    ValidateMessage = $"{b.designation} > Correct supply polarity is blank";
                    return false;
                }

                if (string.IsNullOrEmpty(b.phase_sequence))
                {
                    ValidateMessage = $"{b.designation} > Phase sequence confirmed is blank";
                    return false;
                }
            
            }

            // From here the checks apply to every board, sub board or not. The
            // vulnerable-equipment details must hold some text, because any empty value fails.
            if (string.IsNullOrEmpty(b.vulnerable))
            {
                ValidateMessage = $"{b.designation} > Details of circuits/equipment vulnerable to damage is blank";
                return false;
            }
            // Each of the six test-instrument serial fields is required on its own, including the
            // one the message calls "other", so a board fails if any single instrument box is
            // empty.
            if (string.IsNullOrEmpty(b.serial_multifunction))
            {
                ValidateMessage = $"{b.designation} > Test instruments multifunction is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.serial_continuity))
            {
                ValidateMessage = $"{b.designation} > Test instruments continuity is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.serial_resistance))
            {
                ValidateMessage = $"{b.designation} > Test instruments insulation resistance is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.serial_earth_fault))
            {
                ValidateMessage = $"{b.designation} > Test instruments earth fault loop impedance is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.serial_rcd))
            {
                ValidateMessage = $"{b.designation} > Test instruments RCD is blank";
                return false;
            }
            if (string.IsNullOrEmpty(b.serial_electrode))
            {
                ValidateMessage = $"{b.designation} > Test instruments other is blank";
                return false;
            }
            // engineer_id is an integer reference, so 0 is what stands for no engineer selected.
            if (b.engineer_id == 0)
            {
                ValidateMessage = $"{b.designation} > Tested by engineer is blank";
                return false;
            }

            // Circuits are checked only after every board-level field passes, and in the order of
            // b.circuits. The first failing circuit ends the board's check. A board with no
            // circuits passes once its own fields do.
            foreach (circuit c in b.circuits)
            {
                // The board's designation is passed down so circuit messages read "board > Circuit
                // line > field is blank". The same Page is passed, so a circuit failure points at
                // its board's page.
                if (!ValidateCircuit(b.designation, c, Page))
                    return false;
            }
            // Reached only when the board and all its circuits pass. ValidateCircuit already
            // resets this to 0 on its own success, so this line matters most for a board with no
            // circuits, where ValidateFailPage would otherwise still hold the page set at the top.
            ValidateFailPage = 0;
            return true;
        }


        /// <summary>
        /// Checks one circuit's schedule fields and returns false at the first blank one. The
        /// message is built from the board name b_name, the circuit's PhaseLine and the field name.
        /// Circuits whose designation names one of the listed categories skip every check after the
        /// designation itself.
        /// </summary>
        private bool ValidateCircuit(string b_name, circuit c, int Page)
        {
            // Set up front so every early return carries the board's page. Both successful exits
            // reset it to 0.
            ValidateFailPage = Page;

            // This must come before the category comparisons below, which call ToLower on
            // designation and would throw on null. Unlike the later checks it uses IsNullOrEmpty,
            // so a designation of only spaces passes here. Because it matches no category, such a
            // circuit then goes on to the full checks.
            if (string.IsNullOrEmpty(c.designation ))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit designation is blank";
                return false;
            }
            // skip the rest of fields if below categories
            if (c.designation.ToLower() == "spare" ||
                c.Designation.ToLower() == "spacer" ||
                c.designation.ToLower() == "rcd" ||
                c.designation.ToLower() == "spd" ||
                c.designation.ToLower() == "main switch" ||
                c.designation.ToLower() == "circuit not tested" ||
                c.designation.ToLower() == "rcd module covering" ||
                c.designation.ToLower() == "way not available" )
            {
                // Comparisons are case-insensitive through ToLower but otherwise exact. "Spare"
                // and "SPARE" are therefore skipped, while "Spare " with a trailing space, or
                // "spare way", is validated in full. A skipped circuit counts as valid and clears
                // ValidateFailPage.
                ValidateFailPage = 0;
                return true;
            }
   
    
            // wiring_type still uses IsNullOrEmpty, so spaces alone pass it. Every later circuit
            // field uses IsNullOrWhiteSpace, so there a value of only spaces counts as blank.
            if (string.IsNullOrEmpty(c.wiring_type))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Wiring type is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.ref_method))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Ref. method is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.no_points))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > No. of points served is blank";
                return false;
            }
            
            
            if (string.IsNullOrWhiteSpace(c.csa_live))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit conductors CSA live is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.csa_cpc))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit conductors CSA CPC is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.max_disc ))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Max disc. time perm. is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.overcurrent_device))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Overcurrent protective devices BS (EN) is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.overcurrent_rating) )
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Overcurrent protective devices rating is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.overcurrent_capacity))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Overcurrent protective devices short circuit capacity is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.operating_current))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > RCD operating current is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.max_zs))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Max Zs perm. by BS 7671 is blank";
                return false;
            }
            // The ring-circuit readings r1, rn and r2 are required on every non-skipped circuit,
            // since nothing here looks at the circuit type. Any circuit therefore needs some entry
            // in all three to pass.
            if (string.IsNullOrWhiteSpace(c.circuit_r1))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit impedance ring circuits r1 is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.circuit_rn))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit impedance ring circuits rn is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.circuit_r2))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit impedance ring circuits r2 is blank";
                return false;
            }
            // Both the r1+r2 field and the all-circuits r2 field are required; filling one does
            // not excuse the other.
            if (string.IsNullOrWhiteSpace(c.circuits_r1r2))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit impedance all circuits r1+r2 is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.circuits_r2))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Circuit impedance all circuits r2 is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.live_live))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Insulation resistance line/line is blank";
                return false;
            }


            // The line/neutral insulation reading is enforced only when Version compares equal to
            // an empty string. For any other Version, "18.2" included, or when Version is null, a
            // blank line/neutral value passes. The line/line and line/earth readings on either
            // side are required regardless of Version.
            if (string.IsNullOrWhiteSpace(c.live_neutral) && Version == "")
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Insulation resistance line/neutral is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.live_earth))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Insulation resistance line/earth is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.test_voltage))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Test voltage is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.polarity))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Polarity is blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(c.earth_fault))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Max measured earth fault loop impedance is blank";
                return false;
            }
            // These last three fields are required for every non-skipped circuit, and no other
            // field's value relaxes them.
            if (string.IsNullOrWhiteSpace(c.disc_time))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Operating times at l delta n is blank";
                return false;
            }

            if (string.IsNullOrWhiteSpace(c.test_button))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > Test button is blank";
                return false;
            }

            if (string.IsNullOrWhiteSpace(c.afdd_test))
            {
                ValidateMessage = b_name + " > Circuit " + c.PhaseLine + " > AFDD Test button is blank";
                return false;
            }

            // Reached only when every field is filled. Clearing the page here matches the
            // skipped-category exit above.
            ValidateFailPage = 0;
            return true;
        }
        /// <summary>
        /// Checks the four extent-and-limitations fields on page 3 in order. None of them is
        /// conditional, so each must hold some text.
        /// </summary>
        private bool ValidateEICRExtentOfReport()
        {
            if(string.IsNullOrEmpty(certificate_details.report_extent))
            {
                ValidateFailPage = 3;
                ValidateMessage = "Extent of the installation > Extent of the electrical installation covered by this report is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.agreed_limitations))
            {
                ValidateFailPage = 3;
                ValidateMessage = "Extent of the installation > Agreed limitation including the reasons is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.agreed_with))
            {
                ValidateFailPage = 3;
                ValidateMessage = "Extent of the installation > Agreed with is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.operation_limits))
            {
                ValidateFailPage = 3;
                ValidateMessage = "Extent of the installation > Operational limits including the reasons is blank";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the supply characteristics on page 4 and the particulars of the installation on
        /// page 5, both read from main_supply, and returns false at the first blank field. The
        /// whole check is skipped and true returned when main_supply is null or its id is not
        /// positive, so a certificate without such a supply record passes this step.
        /// </summary>
        private bool ValidateMainSupply()
        {
            // The null test comes first in the && so main_supply.id is never read through a null
            // reference.
            if(main_supply != null && main_supply.id > 0)
            {
                if (string.IsNullOrEmpty(main_supply.system_type))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > earthing arrangements is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.other_conductor))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Number & type of live conductors is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.nom_voltage_u))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Nominal voltage U is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.nom_voltage_uo))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Nominal voltage Uo is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.nom_frequency))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Nominal frequency is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.prospective_fault))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Prospective fault current is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.earth_fault))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > External loop impedance is blank";
                    return false;
                }
                // The number of supplies is required only when IsMainSupply is set; for other
                // supply records a blank value passes.
                if (main_supply.IsMainSupply && string.IsNullOrEmpty(main_supply.number_of_sources))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Number of supplies is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.phase_rotation))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Phase rotation is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.polarity))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Confirmation of supply polarity is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.protective_device))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Protective Device BS(EN) is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.protective_type))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Protective device type is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.protective_rating))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Protective device rated current is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.short_circuit))
                {
                    ValidateFailPage = 4;
                    ValidateMessage = "Supply Characteristics > Protective device short circuit capacity is blank";
                    return false;
                }
                // From here the messages point at page 5. Because the page-4 fields are all tested
                // first, a gap on page 4 is always reported before any gap on page 5.
                if(string.IsNullOrEmpty(main_supply.distributors_facility))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Means of earthing is blank";
                    return false;
                }
                // The four earth electrode fields are required only when distributors_facility is
                // exactly "Installation earth electrode", compared case-sensitively; with any
                // other means of earthing they may stay blank. They are tested one after another,
                // so the type is reported before location, resistance and method.
                if(main_supply.distributors_facility == "Installation earth electrode" && string.IsNullOrEmpty(main_supply.electrode_type))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Earth electrode type is blank";
                    return false;
                }
                if (main_supply.distributors_facility == "Installation earth electrode" && string.IsNullOrEmpty(main_supply.electrode_location))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Earth electrode location is blank";
                    return false;
                }
                if (main_supply.distributors_facility == "Installation earth electrode" && string.IsNullOrEmpty(main_supply.electrode_resistance))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Earth electrode resistance is blank";
                    return false;
                }
                if (main_supply.distributors_facility == "Installation earth electrode" && string.IsNullOrEmpty(main_supply.electrode_measurement))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Earth electrode method of measurement is blank";
                    return false;
                }
                // The main switch fields are all unconditional and are reported in the order
                // device, rating, voltage, poles, capacity.
                if (string.IsNullOrEmpty(main_supply.switch_device))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Main switch BS(EN) is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.device_rating))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Main switch fuse/device rating is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.voltage_rating))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Main switch voltage rating is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.no_poles))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Main switch no. of poles is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.capacity))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Main switch kA capacity is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.supply_material))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Supply conductors material is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.supply_csa))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Supply conductors CSA is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.switch_location))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > Location is blank";
                    return false;
                }
                // The RCD fields, from rated current through time delay, are checked in that order
                // and all unconditionally, so each must hold text whatever the other fields say.
                if (string.IsNullOrEmpty(main_supply.current_rating))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > RCD rated current is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.rcd_current))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > RCD operating current is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.rcd_operating_time))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > RCD measured operating time is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.test_button))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > RCD test button operation is blank";
                    return false;
                }
                if (string.IsNullOrEmpty(main_supply.rcd_delay))
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of the Installation > RCD rated time delay is blank";
                    return false;
                }
                // RCD type is required only when Version is exactly "18.2". The else branch runs
                // whenever this test does not fail, that is when rcd_type is filled or Version is
                // anything else. The earthing, bonding, demand and extraneous-part checks inside
                // it therefore apply under every Version; they are passed over only when this line
                // has already returned false.
                if(string.IsNullOrEmpty(main_supply.rcd_type) && Version == "18.2")
                {
                    ValidateFailPage = 5;
                    ValidateMessage = "Particulars of Installation > RCD type is blank";
                    return false;
                }
                else
                {
                    // Main earthing and bonding conductors each need material, size and a
                    // verification answer, and the earthing conductor also needs a resistance;
                    // every one is checked unconditionally.
                    if (string.IsNullOrEmpty(main_supply.earthing_material))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Main earthing material is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.earthing_csa))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Main earthing conductor CSA is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.earthing_connection_verified))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Main earthing connection/continuity verified is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.earthing_resistance))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Main earthing conductor resistance is blank";
                        return false;
                    }

                    if (string.IsNullOrEmpty(main_supply.bonding_material))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Bonding conductor material is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.bonding_csa))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Bonding conductor CSAis blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.bonding_connection_verified))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Bonding connection/continuity verified is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.maximum_demand))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Maximum demand is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.maximum_demand_unit))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Maximum demand unit is blank";
                        return false;
                    }

                    if (string.IsNullOrEmpty(main_supply.protective_measures))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Protective measures against electric shock is blank";
                        return false;
                    }
                    // Each extraneous-conductive part is checked as a pair, its answer and then
                    // its resistance, with no condition linking the two. A filled answer with a
                    // blank resistance still fails, and the parts are reported in the order water,
                    // gas, oil, steel, lightning, other.
                    if (string.IsNullOrEmpty(main_supply.water))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > To water installation pipes is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.water_resistance))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > To water installation pipes resistance is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.gas))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > To gas installation pipes is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.gas_resistance))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > To gas installation pipes resistance is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.oil))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > To oil installation pipes is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.oil_resistance))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > To oil installation pipes resistance is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.steel))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Structural steel is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.steel_resistance))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Structural steel resistance is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.lightning))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Lightning protection is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.other_specify))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Extraneous-Conductive parts other is blank";
                        return false;
                    }
                    if (string.IsNullOrEmpty(main_supply.other_resistance))
                    {
                        ValidateFailPage = 5;
                        ValidateMessage = "Particulars of the Installation > Extraneous-Conductive parts other resistance is blank";
                        return false;
                    }
                }
                
            }
            // Reached when main_supply is absent or every supply field is filled. As with the
            // installation checks, success leaves ValidateFailPage and ValidateMessage untouched.
            return true;
        }

        /// <summary>
        /// Unlike the page 2 to 5 checks, the page number comes from the Page argument, the same
        /// kind of counter ValidateBoards advances. Only the next-inspection interval field is
        /// checked.
        /// </summary>
        private bool ValidateNextInspection(int Page)
        {
            if (string.IsNullOrEmpty(certificate_details.next_inspection))
            {
                ValidateFailPage = Page;
                ValidateMessage = "Next Inspection > Next inspection and tested interval is blank";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires the overall assessment and then the general condition, both reported against
        /// the caller's Page. The overall assessment is checked first, so it is the one named when
        /// both are blank.
        /// </summary>
        private bool ValidateSummary(int Page)
        {
            if (string.IsNullOrEmpty(certificate_details.overall_condition))
            {
                ValidateFailPage = Page;
                ValidateMessage = "Summary of the Condition > Overall assessment is blank";
                return false;
            }
            if (string.IsNullOrEmpty(certificate_details.general_condition))
            {
                ValidateFailPage = Page;
                ValidateMessage = "Summary of the Condition > General condition is blank";
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The declaration is checked through integer ids rather than text, so 0 stands for nothing
        /// selected. con_inspection_id is tested before eng_inspection1_id, so it is the one
        /// reported when both are 0.
        /// </summary>
        private bool ValidateDeclaration(int Page)
        {
            // A zero con_inspection_id is reported to the user as a blank trading title.
            if (con_inspection_id == 0)
            {
                ValidateFailPage = Page;
                ValidateMessage = "Declaration > Trading title is blank";
                return false;
            }
            if (eng_inspection1_id == 0)
            {
                ValidateFailPage = Page;
                ValidateMessage = "Declaration > Inspection, testing & assessment by is blank";
                return false;
            }
            return true;
        }
    }
}
