/*
 * Holds one test-result row of a board as a SQLite-mapped record, and wraps each stored value in a
 * bound property that raises change notifications. The lowercase auto-properties are the persisted
 * columns. The [Ignore] PascalCase properties read and write those same columns for the UI, so a
 * write through a wrapper and a direct write to the column change the same data; only the wrapper
 * notifies. Some wrappers also enforce rules between fields. Changing the protective device,
 * rating, type or disconnection time recalculates max_zs through MaxZsHelper, and a placeholder
 * designation wipes the test values and saves the row.
 */
using BelsaBex.Helpers;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelsaBex.Models
{
    /// <summary>
    /// Both the columns and the wrappers are public, so callers choose whether a change notifies.
    /// The constructors and CopyCircuit write columns directly and then call Save. The setters
    /// write columns and notify without saving.
    /// </summary>
    public class circuit : base_model, INotifyPropertyChanged
    {
        /// <summary>
        /// Id of the parent board row; LoadParentBoardDetails reads it to fill the Board property.
        /// </summary>
        public int board_id { get; set; }

        public string board_external_reference { get; set; }

        public int number { get; set; }

        public string custom_ref { get; set; }

        public string designation { get; set; }

        public string wiring_type { get; set; }

        public string ref_method { get; set; }

        /// <summary>
        /// Kept as a string like the other readings, so an empty string stands for "not entered"
        /// and is never parsed here.
        /// </summary>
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

        /// <summary>
        /// The three rcd_ columns are the only string columns the parameterless constructor does
        /// not set to "", so they start as null on a fresh instance.
        /// </summary>
        public string rcd_device { get; set; }
        public string rcd_rating { get; set; }
        public string rcd_type { get; set; }
        /// <summary>
        /// Rebuilt on every read from overcurrent_device and overcurrent_type. ProtectiveDevice and
        /// ProtectiveType announce it because a binding cannot notice the change on its own.
        /// </summary>
        [Ignore]
        public string OverCurrentDevicePrint => CompositeCircuitType.MakeComposite(
            this.overcurrent_device,
            this.overcurrent_type);
        /// <summary>
        /// Rebuilt from rcd_device and rcd_type on each read; RcdDevice and RcdType raise its
        /// notification when either part changes.
        /// </summary>
        [Ignore]
        public string RCDDevicePrint
        {
            get => CompositeCircuitType.MakeComposite(
            this.rcd_device,
            this.rcd_type);
            // Writes are discarded, so the value shown always comes from the two underlying
            // columns.
            set { }
        }


        /// <summary>
        /// This hides the inherited member of the same name. Because the class lists
        /// INotifyPropertyChanged again, the interface maps to this event, and every notification
        /// in this class goes through it.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used when building an empty instance, for example when SQLite materialises a row. Every
        /// string column except the three rcd_ ones and board_external_reference starts as "", so
        /// the equality checks and ToLower calls in the wrappers see text rather than null. No Save
        /// is issued here.
        /// </summary>
        public circuit()
        {
            board_id = 0;
            designation = "";
            wiring_type = "";
            ref_method = "";
            no_points = "";
            custom_ref = "";
            csa_live = "";
            csa_cpc = "";
            max_disc = "";
            overcurrent_device = "";
            overcurrent_type = "";
            overcurrent_rating = "";
            overcurrent_capacity = "";
            operating_current = "";
            max_zs = "";
            circuit_r1 = "";
            circuit_r2 = "";
            circuit_rn = "";
            circuits_r1r2 = "";
            circuits_r2 = "";
            live_live = "";
            live_earth = "";
            live_neutral = "";
            neutral_earth = "";
            polarity = "";
            earth_fault = "";
            disc_time = "";
            disc_time5 = "";
            test_button = "";
            phase = "";
            test_voltage = "";
            afdd_test = "";
        }

        /// <summary>
        /// Creates a new row for slot line_number on a board and persists it straight away. Only
        /// designation, wiring_type and afdd_test are set to ""; the other string columns keep
        /// their default of null until they are written.
        /// </summary>
        public circuit(int line_number, int parent_board_id, string parent_phase)
        {
            board_id = parent_board_id;
            number = line_number;
            phase = parent_phase;
            // BoardPhase is a separate, unpersisted value. In this file it is set only here, so
            // later writes through Phase do not change it, even though Phase raises its
            // notification.
            BoardPhase = parent_phase;
            designation = "";
            wiring_type = "";
            afdd_test = "";
            // Save runs last so the row it writes already carries the board id, number and phase.
            Save(true, true);
        }

        /// <summary>
        /// Duplicates copy_circuit onto the board parent_board_id and saves the duplicate. number
        /// is copied, while custom_ref and board_external_reference are not. With no custom
        /// reference, the copy's PhaseLine falls back to "Circuit #" plus the copied number.
        /// </summary>
        public circuit(circuit copy_circuit, int parent_board_id)
        {
            board_id = parent_board_id;
            designation = copy_circuit.designation;
            wiring_type = copy_circuit.wiring_type;
            ref_method = copy_circuit.ref_method;
            no_points = copy_circuit.no_points;
            csa_live = copy_circuit.csa_live;
            csa_cpc = copy_circuit.csa_cpc;
            max_disc = copy_circuit.max_disc;
            overcurrent_device = copy_circuit.overcurrent_device;
            overcurrent_type = copy_circuit.overcurrent_type;
            overcurrent_rating = copy_circuit.overcurrent_rating;
            overcurrent_capacity = copy_circuit.overcurrent_capacity;
            operating_current = copy_circuit.operating_current;
            max_zs = copy_circuit.max_zs;
            circuit_r1 = copy_circuit.circuit_r1;
            circuit_r2 = copy_circuit.circuit_r2;
            circuit_rn = copy_circuit.circuit_rn;
            circuits_r1r2 = copy_circuit.circuits_r1r2;
            circuits_r2 = copy_circuit.circuits_r2;
            live_live = copy_circuit.live_live;
            live_earth = copy_circuit.live_earth;
            live_neutral = copy_circuit.live_neutral;
            neutral_earth = copy_circuit.neutral_earth;
            polarity = copy_circuit.polarity;
            earth_fault = copy_circuit.earth_fault;
            disc_time = copy_circuit.disc_time;
            disc_time5 = copy_circuit.disc_time5;
            test_button = copy_circuit.test_button;
            phase = copy_circuit.phase;
            number = copy_circuit.number;
            // The only field copied through its wrapper. No handler can be attached yet during
            // construction, so this has the same effect as writing test_voltage directly.
            TestVoltage = copy_circuit.test_voltage;
            afdd_test = copy_circuit.afdd_test;
            rcd_device = copy_circuit.rcd_device;
            rcd_type = copy_circuit.rcd_type;
            rcd_rating = copy_circuit.rcd_rating;
            // Everything is assigned before Save, so the persisted row holds the copied values.
            Save(true, true);
        }

        /// <summary>
        /// Display-only phase for the parent board, never stored. Phase raises a notification for
        /// it but does not assign it.
        /// </summary>
        [Ignore]
        public string BoardPhase { get; set; }
        /// <summary>
        /// False for the five placeholder designations, compared without regard to case; for
        /// example "Spare" or "SPACER" hide the control. designation must not be null, because
        /// ToLower is called on it.
        /// </summary>
        [Ignore]
        public bool ShowControl
        {
            get
            {
                return (this.designation.ToLower() != "spare" && this.designation.ToLower() != "spacer" && this.designation.ToLower() != "circuit not tested" && this.designation.ToLower() != "way not available" && this.designation.ToLower() != "rcd module covering");
            }
        }
        /// <summary>
        /// Unlike most wrappers, this setter has no equality check. Setting the same value again
        /// re-runs the rules below and raises all three notifications.
        /// </summary>
        [Ignore]
        public string Designation
        {
            get
            {
                return designation;
            }
            set
            {
                designation = value;
                // The switch and RCD rows get "-" as their reference through CustomRef, which
                // notifies. Because the branches are exclusive, those rows keep their test values.
                if (designation.ToLower() == "main switch" ||
                    designation.ToLower() == "rcd" ||
                    designation.ToLower() == "rcd main switch")
                {
                    CustomRef = "-";
                }
                else if(designation.ToLower() == "spare" ||
                    designation.ToLower() == "spacer" ||
                    designation.ToLower() == "circuit not tested" ||
                    designation.ToLower() == "way not available" ||
                    designation.ToLower() == "rcd module covering")
                {
                    // A placeholder way clears every reading through the wrappers, so bound fields
                    // empty at once, and Save then persists the cleared row. The placeholder
                    // designation itself stays in place because ResetCircuit does not touch
                    // designation.
                    ResetCircuit();
                    Save(true, true);
                }
                // ShowControl is derived from designation and has no setter of its own, so it has
                // to be announced here. Left is announced in the same batch.
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Designation"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ShowControl"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Left"));
                }
            }
        }
        /// <summary>
        /// Each wrapper from here on follows this pattern: the column is written and the
        /// notification raised only when the value actually differs (ordinary string equality, so
        /// "" and null count as different). Repeated writes of the same value stay silent.
        /// </summary>
        [Ignore]
        public string LiveLive
        {
            get
            {
                return live_live;
            }
            set
            {
                if (live_live != value)
                {
                    live_live = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("LiveLive"));
                    }
                }
            }
        }
        /// <summary>
        /// Read from the app-wide settings on every access. Nothing on the circuit changes it, so
        /// views learn of a new value only through CircuitUpdate or the Designation setter.
        /// </summary>
        [Ignore]
        public double Left => AppSettings.Left;
        [Ignore]
        public int AddObsWidth { get; set; }

        /// <summary>
        /// Re-announces Left so bound views re-read AppSettings.Left after the shared setting
        /// changes.
        /// </summary>
        public void CircuitUpdate()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Left"));
            }
        }
        /// <summary>
        /// Uses the custom reference when it has text, and otherwise falls back to the slot number.
        /// Example: custom_ref null and number 3 gives "Circuit #3", while custom_ref "L1/2" gives
        /// "L1/2".
        /// </summary>
        [Ignore]
        public string PhaseLine
        {
            get
            {
                if (custom_ref != "" && custom_ref != null)
                {
                    return custom_ref;
                }
                else
                {
                    return "Circuit #" + number.ToString();
                }
            }
        }
        /// <summary>
        /// Same choice as PhaseLine, but with different wording for each branch. Example: no
        /// custom_ref and number 3 gives "Copy data to Row #3".
        /// </summary>
        [Ignore]
        public string CopyText
        {
            get
            {
                if (custom_ref != "" && custom_ref != null)
                {
                    return "Copy data to Circuit " + custom_ref;
                }
                else
                {
                    return "Copy data to Row #" + number.ToString();
                }
            }
        }


        [Ignore]
        public string Phase
        {
            get
            {
                return phase;
            }
            set
            {
                if (phase != value)
                {
                    phase = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Phase"));
                        // Both names are announced, but only phase changes here; a view bound to
                        // BoardPhase re-reads the separate stored value.
                        PropertyChanged(this, new PropertyChangedEventArgs("BoardPhase"));
                    }
                }
            }
        }
        [Ignore]
        public string WiringType
        {
            get
            {
                return wiring_type;
            }
            set
            {
                if (value != wiring_type)
                {
                    wiring_type = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("WiringType"));
                    }
                }
            }
        }
        [Ignore]
        public string ReferenceMethod
        {
            get
            {
                return ref_method;
            }
            set
            {
                if (value != ref_method)
                {
                    ref_method = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ReferenceMethod"));
                    }
                }
            }
        }
        [Ignore]
        public string NoPoints
        {
            get
            {
                return no_points;
            }
            set
            {
                if (value != no_points)
                {
                    no_points = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("NoPoints"));
                    }
                }
            }
        }
        [Ignore]
        public string RcdRating
        {
            get
            {
                return rcd_rating;
            }
            set
            {
                if (value != rcd_rating)
                {
                    rcd_rating = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("RcdRating"));
                    }
                }
            }
        }
        [Ignore]
        public string RcdType
        {
            get
            {
                return rcd_type;
            }
            set
            {
                if (value != rcd_type)
                {
                    rcd_type = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("RcdType"));
                        // The composite print depends on this column, so it is announced together
                        // with the column's own name.
                        PropertyChanged(this, new PropertyChangedEventArgs("RCDDevicePrint"));
                    }
                }
            }
        }
        [Ignore]
        public string RcdDevice
        {
            get
            {
                return rcd_device;
            }
            set
            {
                if (value != rcd_device)
                {
                    rcd_device = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("RcdDevice"));
                        PropertyChanged(this, new PropertyChangedEventArgs("RCDDevicePrint"));
                    }
                }
            }
        }
        [Ignore]
        public string CSALive
        {
            get
            {
                return csa_live;
            }
            set
            {
                if (value != csa_live)
                {
                    csa_live = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CSALive"));
                    }
                }
            }
        }
        [Ignore]
        public string CSAcpc
        {
            get
            {
                return csa_cpc;
            }
            set
            {
                if (value != csa_cpc)
                {
                    csa_cpc = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CSAcpc"));
                    }
                }
            }
        }
        [Ignore]
        public string OvercurrentCapacity
        {
            get
            {
                return overcurrent_capacity;
            }
            set
            {
                if (value != overcurrent_capacity)
                {
                    overcurrent_capacity = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("OvercurrentCapacity"));
                    }
                }
            }
        }
        [Ignore]
        public string CircuitR1
        {
            get
            {
                return circuit_r1;
            }
            set
            {
                if (value != circuit_r1)
                {
                    circuit_r1 = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CircuitR1"));
                    }
                }
            }
        }

        [Ignore]
        public string CircuitRN
        {
            get
            {
                return circuit_rn;
            }
            set
            {
                if (value != circuit_rn)
                {
                    circuit_rn = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CircuitRN"));
                    }
                }
            }
        }

        [Ignore]
        public string CircuitR2
        {
            get
            {
                return circuit_r2;
            }
            set
            {
                if (value != circuit_r2)
                {
                    circuit_r2 = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CircuitR2"));
                    }
                }
            }
        }
        [Ignore]
        public string LiveNeutral
        {
            get
            {
                return live_neutral;
            }
            set
            {
                if (value != live_neutral)
                {
                    live_neutral = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("LiveNeutral"));
                    }
                }
            }
        }
        [Ignore]
        public string LiveEarth
        {
            get
            {
                return live_earth;
            }
            set
            {
                if (value != live_earth)
                {
                    live_earth = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("LiveEarth"));
                    }
                }
            }
        }
        [Ignore]
        public string TestVoltage
        {
            get
            {
                return test_voltage;
            }
            set
            {
                if (value != test_voltage)
                {
                    test_voltage = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("TestVoltage"));
                    }
                }
            }
        }
        [Ignore]
        public string Polarity
        {
            get
            {
                return polarity;
            }
            set
            {
                if (value != polarity)
                {
                    polarity = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Polarity"));
                    }
                }
            }
        }
        [Ignore]
        public string EarthFault
        {
            get
            {
                return earth_fault;
            }
            set
            {
                if (value != earth_fault)
                {
                    earth_fault = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("EarthFault"));
                    }
                }
            }
        }
        [Ignore]
        public string AfddTest
        {
            get
            {
                return afdd_test;
            }
            set
            {
                if (value != afdd_test)
                {
                    afdd_test = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("AfddTest"));
                        PropertyChanged(this, new PropertyChangedEventArgs("AFDDTestStr"));
                    }
                }
            }
        }
        /// <summary>
        /// Turns "yes" into "PASS" and "no" into "FAIL", ignoring case. Any other text, including
        /// "" and "N/A", is passed through as it is, and null stays null.
        /// </summary>
        [Ignore]
        public string AFDDTestStr
        {
            get
            {
                if (afdd_test != null && afdd_test.ToLower() == "yes")
                {
                    return "PASS";
                }
                else if (afdd_test != null && afdd_test.ToLower() == "no")
                {
                    return "FAIL";
                }
                else
                {
                    return afdd_test;
                }
            }
        }
        /// <summary>
        /// Same mapping as AFDDTestStr, applied to test_button: "Yes" gives "PASS", "NO" gives
        /// "FAIL", and other values pass through. TestButton announces this property when the
        /// column changes.
        /// </summary>
        [Ignore]
        public string RCDTestButtonStr
        {
            get
            {
                if (test_button != null && test_button.ToLower() == "yes")
                {
                    return "PASS";
                }
                else if (test_button != null && test_button.ToLower() == "no")
                {
                    return "FAIL";
                }
                else
                {
                    return test_button;
                }
            }
        }

        /// <summary>
        /// Lets max_zs be overwritten by hand. The next change to device, rating, type or
        /// disconnection time replaces it with a new lookup result.
        /// </summary>
        [Ignore]
        public string MaxZs
        {
            get
            {
                return max_zs;
            }
            set
            {
                if (value != max_zs)
                {
                    max_zs = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("MaxZs"));
                    }
                }
            }
        }
        /// <summary>
        /// Does not announce PhaseLine or CopyText, which both read custom_ref; UpdatePhaseLine
        /// exists to raise PhaseLine separately.
        /// </summary>
        [Ignore]
        public string CustomRef
        {
            get
            {
                return custom_ref;
            }
            set
            {
                if (value != custom_ref)
                {
                    custom_ref = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CustomRef"));
                    }
                }
            }
        }

        /// <summary>
        /// Changing the device also recalculates the permitted max_zs. Because every value in the
        /// lookup is read from the columns at call time, the order in which the four inputs are set
        /// does not affect the final result.
        /// </summary>
        [Ignore]
        public string ProtectiveDevice
        {
            get
            {
                return overcurrent_device;
            }
            set
            {
                if (value != overcurrent_device)
                {
                    overcurrent_device = value;
                    // Only this exact, case-sensitive text forces the type column to "N/A". It is
                    // written to the column directly, so the ProtectiveType setter's own
                    // recalculation does not run, and the lookup below already sees "N/A".
                    if (overcurrent_device == "3036 Fuse")
                    {
                        overcurrent_type = "N/A";
                    }
                    // The fixed 100 is passed unchanged by all four recalculating setters. A null
                    // or empty lookup result stores "", so a failed lookup clears any stale limit
                    // rather than keeping it.
                    string maxes =MaxZsHelper.GetMaxZsFor(overcurrent_device, overcurrent_rating, overcurrent_type, 100, max_disc);
                    if (!string.IsNullOrEmpty(maxes))
                    {
                        max_zs = maxes;
                    }
                    else
                    {
                        max_zs = "";
                    }
                    
                    // ProtectiveType is announced because the column may have just been forced to
                    // "N/A". OverCurrentDevicePrint is announced because it is built from device
                    // and type.
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveDevice"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveType"));
                        PropertyChanged(this, new PropertyChangedEventArgs("MaxZs"));
                        PropertyChanged(this, new PropertyChangedEventArgs("OverCurrentDevicePrint"));
                    }
                }
            }
        }
        /// <summary>
        /// Recalculates max_zs like ProtectiveDevice. The rating is not part of
        /// OverCurrentDevicePrint, so only ProtectiveRating and MaxZs are announced.
        /// </summary>
        [Ignore]
        public string ProtectiveRating
        {
            get
            {
                return overcurrent_rating;
            }
            set
            {
                if (value != overcurrent_rating)
                {
                    overcurrent_rating = value;
                    string maxes = MaxZsHelper.GetMaxZsFor(overcurrent_device, overcurrent_rating, overcurrent_type, 100, max_disc);
                    if (!string.IsNullOrEmpty(maxes))
                    {
                        max_zs = maxes;
                    }
                    else
                    {
                        max_zs = "";
                    }
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveRating"));
                        PropertyChanged(this, new PropertyChangedEventArgs("MaxZs"));
                    }
                }
            }
        }
        /// <summary>
        /// The type is part of both the max_zs lookup and OverCurrentDevicePrint, so both are
        /// refreshed. Note that a later change to the device to "3036 Fuse" overwrites this value
        /// with "N/A".
        /// </summary>
        [Ignore]
        public string ProtectiveType
        {
            get
            {
                return overcurrent_type;
            }
            set
            {
                if (value != overcurrent_type)
                {
                    overcurrent_type = value;
                    string maxes = MaxZsHelper.GetMaxZsFor(overcurrent_device, overcurrent_rating, overcurrent_type, 100, max_disc);
                    if (!string.IsNullOrEmpty(maxes))
                    {
                        max_zs = maxes;
                    }
                    else
                    {
                        max_zs = "";
                    }
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveType"));
                        PropertyChanged(this, new PropertyChangedEventArgs("MaxZs"));
                        PropertyChanged(this, new PropertyChangedEventArgs("OverCurrentDevicePrint"));
                    }
                }
            }
        }
        /// <summary>
        /// The disconnection time is the fifth lookup input, so changing it also replaces max_zs.
        /// </summary>
        [Ignore]
        public string MaxDisconnection
        {
            get
            {
                return max_disc;
            }
            set
            {
                if (value != max_disc)
                {
                    max_disc = value;
                    string maxes = MaxZsHelper.GetMaxZsFor(overcurrent_device, overcurrent_rating, overcurrent_type, 100, max_disc);
                    if (!string.IsNullOrEmpty(maxes))
                    {
                        max_zs = maxes;
                    }
                    else
                    {
                        max_zs = "";
                    }
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("MaxDisconnection"));
                        PropertyChanged(this, new PropertyChangedEventArgs("MaxZs"));
                    }
                }
            }
        }
        [Ignore]
        public string OperatingCurrent
        {
            get
            {
                return operating_current;
            }
            set
            {
                if (operating_current != value)
                {
                    operating_current = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("OperatingCurrent"));
                    }
                }
            }
        }
        [Ignore]
        public string DiscTime
        {
            get
            {
                return disc_time;
            }
            set
            {
                if (disc_time != value)
                {
                    disc_time = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("DiscTime"));
                    }
                }
            }
        }
        /// <summary>
        /// RCDTestButtonStr is announced as well, because it reads test_button.
        /// </summary>
        [Ignore]
        public string TestButton
        {
            get
            {
                return test_button;
            }
            set
            {
                if (test_button != value)
                {
                    test_button = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("TestButton"));
                        PropertyChanged(this, new PropertyChangedEventArgs("RCDTestButtonStr"));
                    }
                }
            }
        }
        /// <summary>
        /// Filled by LoadParentBoardDetails and never stored on the circuit row. The
        /// CircuitPickerSource setter also announces it.
        /// </summary>
        [Ignore]
        public virtual board Board { get; set; }
        /// <summary>
        /// Backing field for a circuit chosen in the UI (for example as a copy source), kept on
        /// this instance and not persisted.
        /// </summary>
        private circuit _selectedCircuit;
        [Ignore]
        public circuit SelectedCircuit
        {
            get { return _selectedCircuit; }
            set
            {
                if (value != _selectedCircuit)
                {
                    _selectedCircuit = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedCircuit"));
                    }
                }
            }
        }
        /// <summary>
        /// Holds the list offered for picking a circuit. The comparison is by reference, so
        /// assigning the same collection again raises nothing, even if its contents changed.
        /// </summary>
        private ObservableCollection<circuit> _circuitPickerSource;
        [Ignore]
        public ObservableCollection<circuit> CircuitPickerSource
        {
            get { return _circuitPickerSource; }
            set
            {
                if (value != _circuitPickerSource)
                {
                    _circuitPickerSource = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CircuitPickerSource"));
                        // Board is announced together with the list, so views bound to the parent
                        // board refresh when a new picker list is assigned.
                        PropertyChanged(this, new PropertyChangedEventArgs("Board"));
                    }
                }
            }
        }
        /// <summary>
        /// CircuitsR1R2 and CircuitsR2 are kept mutually exclusive. Giving one of them a real
        /// reading sets the other to "N/A" through its wrapper.
        /// </summary>
        [Ignore]
        public string CircuitsR1R2
        {
            get
            {
                return circuits_r1r2;
            }
            set
            {
                if (value != circuits_r1r2)
                {
                    circuits_r1r2 = value;
                    // The recursion ends after one step. Example: setting CircuitsR1R2 to "0.45"
                    // sets CircuitsR2 to "N/A"; that setter sees "N/A" as its value and does not
                    // set anything back. Setting "" or "N/A" leaves the other field untouched, so
                    // clearing one does not restore the other.
                    if (circuits_r1r2 != null && circuits_r1r2 != "" && circuits_r1r2 != "N/A")
                    {
                        CircuitsR2 = "N/A";
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CircuitsR1R2"));
                }
            }
        }
        [Ignore]
        public string CircuitsR2
        {
            get
            {
                return circuits_r2;
            }
            set
            {
                if (value != circuits_r2)
                {
                    circuits_r2 = value;
                    // Mirror of the rule in CircuitsR1R2. If CircuitsR1R2 is already "N/A", the
                    // equality check in its setter stops the write, and no notification is raised
                    // for it.
                    if (circuits_r2 != null && circuits_r2 != "" && circuits_r2 != "N/A")
                    {
                        CircuitsR1R2 = "N/A";
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CircuitsR2"));
                }
            }
        }
        


        /// <summary>
        /// Clears the test readings through the wrappers so that bound fields update. It does not
        /// save, and it leaves designation, custom_ref, phase, number, board_id, neutral_earth and
        /// the three rcd_ columns as they are.
        /// </summary>
        public void ResetCircuit()
        {
            WiringType = "";
            ReferenceMethod = "";
            NoPoints = "";
            CSALive = "";
            CSAcpc = "";
            // The four protective-device setters each recalculate max_zs from the columns that
            // have not yet been cleared, so the value can change several times during this
            // sequence.
            MaxDisconnection = "";
            ProtectiveDevice = "";
            ProtectiveType = "";
            ProtectiveRating = "";
            OvercurrentCapacity = "";
            OperatingCurrent = "";
            // Must come after the four recalculating setters. Their lookups may have written a
            // value, and this line leaves max_zs empty no matter what they produced.
            MaxZs = "";
            CircuitR1 = "";
            CircuitRN = "";
            CircuitR2 = "";
            // Both are cleared to "", which does not trigger the N/A pairing, so both end up
            // empty.
            CircuitsR1R2 = "";
            CircuitsR2 = "";
            LiveLive = "";
            LiveEarth = "";
            LiveNeutral = "";
            TestVoltage = "";
            Polarity = "";
            EarthFault = "";
            DiscTime = "";
            // Written to the column directly because this value has no wrapper, so no notification
            // is raised for it.
            disc_time5 = "";
            TestButton = "";
            AfddTest = "";
        }

        /// <summary>
        /// Looks up the parent board by board_id in the shared database and stores it in the
        /// unpersisted Board property. Call it again after board_id changes, because Board is not
        /// updated automatically.
        /// </summary>
        public void LoadParentBoardDetails()
        {
            Board = AppSettings.Database.Find<board>(board_id);
        }

        /// <summary>
        /// Checks the measured earth-fault reading against 80% of the permitted max_zs, rounded to
        /// two places. Example: max_zs "1.37" gives a limit of 1.1; an earth_fault of "1.2" returns
        /// false, while "1.05" or exactly "1.1" returns true.
        /// </summary>
        public bool MaxZsInRange()
        {
            double mxzs = 0;
            // Parsing uses the current culture. If max_zs is empty or not a number, there is no
            // limit to test against, and the result is true.
            if (Double.TryParse(max_zs, out mxzs))
            {
                // Math.Round with two digits uses its default midpoint rounding (to even), and the
                // comparison below is made against this rounded limit.
                mxzs = Math.Round((mxzs * 0.8), 2);
                double value = 0;
                // An earth_fault that is empty or not a number is not counted as a failure.
                if (Double.TryParse(earth_fault, out value))
                {
                    if (value > mxzs)
                    {
                        return false;
                    }
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// PhaseLine is derived from custom_ref and number, and no setter announces it, so callers
        /// raise it here after changing either value.
        /// </summary>
        public void UpdatePhaseLine()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("PhaseLine"));
            }
        }
        /// <summary>
        /// Copies the readings and the designation from Copythis onto this row, keeping this row's
        /// own custom_ref, number and board_id. Because the columns are written directly, no
        /// notification is raised and no max_zs lookup or N/A pairing runs; call UpdateCircuit
        /// afterwards to refresh bound views.
        /// </summary>
        public void CopyCircuit(circuit Copythis)
        {
            wiring_type = Copythis.wiring_type;
            circuits_r1r2 = Copythis.circuits_r1r2;
            circuits_r2 = Copythis.circuits_r2;
            circuit_r1 = Copythis.circuit_r1;
            circuit_r2 = Copythis.circuit_r2;
            circuit_rn = Copythis.circuit_rn;
            csa_cpc = Copythis.csa_cpc;
            csa_live = Copythis.csa_live;
            disc_time = Copythis.disc_time;
            disc_time5 = Copythis.disc_time5;
            earth_fault = Copythis.earth_fault;
            live_earth = Copythis.live_earth;
            live_live = Copythis.live_live;
            live_neutral = Copythis.live_neutral;
            max_disc = Copythis.max_disc;
            max_zs = Copythis.max_zs;
            // The modification time is set to the local clock before Save, so the saved row
            // carries the time of the copy.
            modified = DateTime.Now;
            neutral_earth = Copythis.neutral_earth;
            no_points = Copythis.no_points;
            operating_current = Copythis.operating_current;
            overcurrent_capacity = Copythis.overcurrent_capacity;
            overcurrent_device = Copythis.overcurrent_device;
            overcurrent_rating = Copythis.overcurrent_rating;
            overcurrent_type = Copythis.overcurrent_type;
            polarity = Copythis.polarity;
            ref_method = Copythis.ref_method;
            test_button = Copythis.test_button;
            designation = Copythis.designation;
            test_voltage = Copythis.test_voltage;
            afdd_test = Copythis.afdd_test;
            phase = Copythis.phase;
            rcd_device = Copythis.rcd_device;
            rcd_rating = Copythis.rcd_rating;
            rcd_type = Copythis.rcd_type;
            // Persists the row once all copied values are in place.
            Save(true, true);
        }
        /// <summary>
        /// Re-announces every wrapper and both print properties, for use after columns have been
        /// written directly (for example by CopyCircuit). ShowControl, PhaseLine, CopyText,
        /// AFDDTestStr and RCDTestButtonStr are not in this list, so those need their own
        /// notification; UpdatePhaseLine covers PhaseLine.
        /// </summary>
        public void UpdateCircuit()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("CustomRef"));
                PropertyChanged(this, new PropertyChangedEventArgs("WiringType"));
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitsR1R2"));
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitsR2"));
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitR1"));
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitR2"));
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitRN"));
                PropertyChanged(this, new PropertyChangedEventArgs("CSAcpc"));
                PropertyChanged(this, new PropertyChangedEventArgs("CSALive"));
                PropertyChanged(this, new PropertyChangedEventArgs("DiscTime"));
                PropertyChanged(this, new PropertyChangedEventArgs("MaxDisconnection"));
                PropertyChanged(this, new PropertyChangedEventArgs("MaxZs"));
                PropertyChanged(this, new PropertyChangedEventArgs("LiveNeutral"));
                PropertyChanged(this, new PropertyChangedEventArgs("LiveEarth"));
                PropertyChanged(this, new PropertyChangedEventArgs("LiveLive"));
                PropertyChanged(this, new PropertyChangedEventArgs("NoPoints"));
                PropertyChanged(this, new PropertyChangedEventArgs("OperatingCurrent"));
                PropertyChanged(this, new PropertyChangedEventArgs("EarthFault"));
                PropertyChanged(this, new PropertyChangedEventArgs("OvercurrentCapacity"));
                PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveRating"));
                PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveDevice"));
                PropertyChanged(this, new PropertyChangedEventArgs("ProtectiveType"));
                PropertyChanged(this, new PropertyChangedEventArgs("Polarity"));
                PropertyChanged(this, new PropertyChangedEventArgs("ReferenceMethod"));
                PropertyChanged(this, new PropertyChangedEventArgs("TestButton"));
                PropertyChanged(this, new PropertyChangedEventArgs("Designation"));
                PropertyChanged(this, new PropertyChangedEventArgs("TestVoltage"));
                PropertyChanged(this, new PropertyChangedEventArgs("AfddTest"));
                PropertyChanged(this, new PropertyChangedEventArgs("Phase"));
                PropertyChanged(this, new PropertyChangedEventArgs("RcdDevice"));
                PropertyChanged(this, new PropertyChangedEventArgs("RcdRating"));
                PropertyChanged(this, new PropertyChangedEventArgs("RcdType"));
                PropertyChanged(this, new PropertyChangedEventArgs("RCDDevicePrint"));
                PropertyChanged(this, new PropertyChangedEventArgs("OverCurrentDevicePrint"));
            }
        }
    }
}
