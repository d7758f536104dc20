/*
 * Models one distribution board on a certificate. Plain public properties are the stored columns,
 * and the [Ignore] members are left out of the table. Wrapper properties raise PropertyChanged so
 * bound views refresh, and several setters (Phase, MainBoard, SubBoard, Multifunction, RCDDevice)
 * push defaults into related fields. SupplyCircuit links the board to the circuit that feeds it.
 * The constructors build an empty board, a copy of another board and its circuits, or a new
 * numbered board with a unique name, one saved default circuit and a populated circuit list.
 * LoadWays fills the circuit list from the database. AddCircuit, MoveCircuit and DeleteCircuit all
 * finish with RenumberCircuits, which rewrites every circuit number and saves each circuit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using SQLite;

using BelsaBex.Helpers;
using System.Collections.ObjectModel;
using BelsaBex.TransferModels;

namespace BelsaBex.Models
{
    /// <summary>
    /// The lower-case fields are what gets persisted; the PascalCase wrappers over the same fields
    /// exist for binding, so code that writes a lower-case field directly must raise the matching
    /// notification itself, as MainBoard and SubBoard do at their ends.
    /// </summary>
    public class board : base_model, INotifyPropertyChanged
    {
        /// <summary>
        /// Links the board to its installation; set by the numbered and copy constructors, left 0
        /// by the parameterless one.
        /// </summary>
        public int installation_id { get; set; }
        /// <summary>
        /// Scopes GetDesignation's uniqueness check and names the PDF folder that log looks in.
        /// </summary>
        public int certificate_id { get; set; }

        /// <summary>
        /// Raw column. Writing it directly skips the supply-circuit rename that the Designation
        /// wrapper performs.
        /// </summary>
        public string designation { get; set; }     

        /// <summary>
        /// The circuit schedule last made for the board (CertificateOverview.MakeCircuitPdf writes
        /// it as PDFs/&lt;certificate id&gt;/&lt;designation&gt;_Schedule.pdf), if it is still there.
        /// </summary>
        [Ignore]
        public board_log log
        {
            get
            {
                // UrlEncode makes the designation usable as a file name, for example "DB 1"
                // becomes "DB+1", so the file looked for is "DB+1_Schedule.pdf".
                var path = Path.Combine(FileSystem.AppDataDirectory, "PDFs", certificate_id.ToString(), System.Net.WebUtility.UrlEncode(designation) + "_Schedule.pdf");
                // Rebuilt on every read, so the file's existence is checked each time; ccf is an
                // empty string, not null, when the file is absent.
                return new board_log { ccf = File.Exists(path) ? path : "" };
            }
        }
        public string location { get; set; }

        public string prospective_fault { get; set; }

        public string wiring_type { get; set; }

        /// <summary>
        /// Id of the feeding circuit, 0 when there is none; CanChangePhase and Designation both
        /// test it.
        /// </summary>
        public int supply_from { get; set; }

        /// <summary>
        /// The numbered constructor sets this to 10, the others leave it at 0 or copy it.
        /// </summary>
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

        public int number { get; set; }        // board number (number of DB in sequence)

        public string phase { get; set; }

        /// <summary>
        /// Holds "Yes" or an empty string; IsMainBoard compares against "Yes" exactly.
        /// </summary>
        public string main_board { get; set; }

        /// <summary>
        /// Same "Yes" convention as main_board. SubBoard and MainBoard each clear the other flag
        /// when set to "Yes".
        /// </summary>
        public string sub_board { get; set; }

        public DateTime signed_date { get; set; }

        public int engineer_id { get; set; }

        public string wiring_type_others { get; set; }

        public string spd_details { get; set; }

        public string spd_confirmed { get; set; }


        /// <summary>
        /// Cached engineer object behind the engineer property; only engineer_id is stored, and
        /// LoadWays or SetDefaultEngineer fill this cache.
        /// </summary>
        private engineer _engineer;

        private bool loading = false;

        /// <summary>
        /// Backing field for Left; its value is also mirrored into AppSettings.Left.
        /// </summary>
        private double left;

        /// <summary>
        /// Nullable, so null means the question was never answered, as distinct from false.
        /// </summary>
        public bool? tp_warning_given { get; set; }

        [Ignore]
        public string RcdNaText { get; set; }

        [Ignore]
        public string SpdNaText { get; set; }

        [Ignore]
        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    // Both names are raised because NotLoading is computed from the same field.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Loading"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NotLoading"));
                }
            }    
        }

        public bool NotLoading
        {
            get { return !loading; }
            set { }     // setting does nothing..
        }

    /// <summary>
    /// Picks the engineer record that is not deleted, belongs to the current local user, and whose
    /// contact email matches the stored username. When no record matches, the board is left
    /// untouched and nothing is saved.
    /// </summary>
    public void SetDefaultEngineer()
    {
        // Lower-cased once so the email comparison below ignores case on both sides.
        var username = AppSettings.GetSetting("username").ToLowerInvariant();

        engineer engineer = AppSettings.Database.Table<engineer>()
            .Where(e => !e.IsDeleted && e.LocalUserId == Globals.UserProfile.id && e.contact_email.ToLower() == username)
            .FirstOrDefault();

        if (engineer != null)
        {
            this.engineer = engineer;
            engineer_id = engineer.id;
            // Serials are copied before Save so they reach storage in the same write.
            SetSerialNos();
            Save();
        }
    }

    /// <summary>
    /// Copies the engineer's instrument serials through the wrappers so each one raises its
    /// notification; engineer.serial_other feeds Electrode. Multifunction is set first and can fill
    /// blank fields with "N/A", and the lines after it overwrite those fills. For example, with
    /// listeners attached and an engineer whose multifunction is "MF1" and resistance is "",
    /// Resistance first becomes "N/A" and then returns to "".
    /// </summary>
    public void SetSerialNos()
    {
        if (engineer != null)
        {
            Multifunction = engineer.serial_multifunction;
            Resistance = engineer.serial_resistance;
            RCD = engineer.serial_rcd;
            Electrode = engineer.serial_other;
            EarthFault = engineer.serial_earth_fault;
            Continuity = engineer.serial_continuity;
        }
    }

    /// <summary>
    /// Changing the value stores it in AppSettings.Left and calls CircuitUpdate on every circuit,
    /// so circuits must be non-null. Each constructor sets it.
    /// </summary>
    [Ignore]
    public double Left
    {
        get { return left; }
        set
        {
            if (left != value)
            {
                left = value;
                AppSettings.Left = value;
                foreach (circuit ccc in circuits)
                {
                    ccc.CircuitUpdate();
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Left"));
                }
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A different non-null engineer (compared with Equals) also sets engineer_id, and null resets
    /// engineer_id to 0. The notification is raised even when nothing changed.
    /// </summary>
    [Ignore]
    public engineer engineer
    {
        get { return _engineer; }
        set
        {
            if (value != null)
            {
                if (!value.Equals(_engineer))
                {
                    _engineer = value;
                    engineer_id = _engineer.id;
                }
            }
            else
            {
                _engineer = null;
                engineer_id = 0;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("engineer"));
            }
        }
    }

    /// <summary>
    /// When the value changes, the board is saved first and blank NoPhases and NomVoltages are then
    /// filled, so those defaults stay in memory until the next save. For example, a sub board set
    /// to "TP" with both blank gets NoPhases "3" and NomVoltages "400". A board that is not a sub
    /// board gets NoPhases "N/A".
    /// </summary>
    [Ignore]
    public string Phase
    {
        get { return phase; }
        set
        {
            if (phase != value)
            {
                phase = value;
                Save();

                if (string.IsNullOrEmpty(NoPhases))
                {
                    if (IsSubBoard)
                    {
                        if (phase == "TP")
                        {
                            NoPhases = "3";
                        }
                        else
                        {
                            NoPhases = "1";
                        }
                    }
                    else
                    {
                        NoPhases = "N/A";
                    }
                }

                if (string.IsNullOrEmpty(NomVoltages))
                {
                    if (phase == "TP")
                    {
                        NomVoltages = "400";
                    }
                    else
                    {
                        NomVoltages = "230";
                    }
                }
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Phase"));
            }
        }
    }

    /// <summary>
    /// There are three outcomes. Null clears supply_from. A saved circuit on a board adopts its id
    /// and copies its device and rating. A saved circuit with board_id 0 adopts only its id. A
    /// circuit whose id is 0 or less, such as MainBoard's placeholder, leaves supply_from
    /// unchanged. CanChangePhase is notified because it reads supply_from.
    /// </summary>
    [Ignore]
    public circuit SupplyCircuit
    {
        get { return supply_circuit; }
        set
        {
            supply_circuit = value;

            if (supply_circuit == null)
            {
                supply_from = 0;
            }
            else if (supply_circuit.id > 0 && supply_circuit.board_id > 0)
            {
                supply_from = supply_circuit.id;
                // Device and type are joined with a space, for example "MCB" and "B" give "MCB B".
                SupplyDevice = supply_circuit.overcurrent_device + " " + supply_circuit.overcurrent_type;
                SupplyRating = supply_circuit.overcurrent_rating;
            }
            else if (supply_circuit.id > 0 && supply_circuit.board_id == 0)
            {
                supply_from = supply_circuit.id;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SupplyCircuit"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanChangePhase"));
            }
        }
    }

    /// <summary>
    /// Not a column. LoadWays, CreateDefaultWays and DeleteCircuits each replace it with a new
    /// instance, and only LoadWays subscribes to the new instance's changes.
    /// </summary>
    [Ignore]
    public ObservableCollection<circuit> circuits { get; set; }

    [Ignore]
    public bool CanChangePhase
    {
        get { return supply_from < 1; }     // can only change phase if no supply circuit is defined
    }

    /// <summary>
    /// The heights are fixed pixel values. Opening the details also sets the tests rows (row 6 to
    /// 200), and closing collapses them, while the tests_open flag and TestsImage stay as they
    /// were.
    /// </summary>
    [Ignore]
    public bool DetailsOpen
    {
        get { return details_open; }
        set
        {
            details_open = value;

            if (details_open)
            {
                row1_height = 230;
                row2_height = 100;
                row5_height = 290;
                row6_height = 200;
                row7_height = 100;
                details_image = "thick_minus";
            }
            else
            {
                row1_height = 0;
                row2_height = 0;
                row5_height = 0;
                row6_height = 0;
                row7_height = 0;
                details_image = "thick_plus";
            }
                
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("DetailsOpen"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row1Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row2Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("DetailsImage"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row5Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row6Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row7Height"));
            }
        }
    }

    /// <summary>
    /// A collapsed circuits section keeps 100 rather than 0, so part of it stays visible.
    /// </summary>
    [Ignore]
    public bool CircuitsOpen
    {
        get { return circuits_open; }
        set
        {
            circuits_open = value;

            if (circuits_open)
            {
                row3_height = 510;
                circuits_image = "thick_minus";
            }
            else
            {
                row3_height = 100;
                circuits_image = "thick_plus";
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitsOpen"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row3Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("CircuitsImage"));
            }
        }
    }

    /// <summary>
    /// Sets row 6 to 160, while DetailsOpen sets it to 200, so the row's height depends on which
    /// toggle ran last.
    /// </summary>
    [Ignore]
    public bool TestsOpen
    {
        get { return tests_open; }
        set
        {
            tests_open = value;

            if (tests_open)
            {
                row5_height = 290;
                row6_height = 160;
                row7_height = 100;
                tests_image = "thick_minus";
            }
            else
            {
                row5_height = 0;
                row6_height = 0;
                row7_height = 0;
                tests_image = "thick_plus";
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("TestsOpen"));
                PropertyChanged(this, new PropertyChangedEventArgs("TestsImage"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row5Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row6Height"));
                PropertyChanged(this, new PropertyChangedEventArgs("Row7Height"));
            }
        }
    }

    /// <summary>
    /// The row heights are read-only; only the three toggles change them, starting from the initial
    /// values declared near the constructors.
    /// </summary>
    [Ignore]
    public double Row1Height
    {
        get { return row1_height; }
    }

    [Ignore]
    public double Row2Height
    {
        get { return row2_height; }
    }

    [Ignore]
    public double Row3Height
    {
        get { return row3_height; }
    }

    [Ignore]
    public double Row5Height
    {
        get { return row5_height; }
    }

    [Ignore]
    public double Row6Height
    {
        get { return row6_height; }
    }

    [Ignore]
    public double Row7Height
    {
        get { return row7_height; }
    }

    [Ignore]
    public string DetailsImage
    {
        get { return details_image; }
    }

    [Ignore]
    public string CircuitsImage
    {
        get { return circuits_image; }
    }

    [Ignore]
    public string TestsImage
    {
        get { return tests_image; }
    }

    /// <summary>
    /// When a supply circuit exists, renaming the board renames that circuit to match and saves it,
    /// for example "DB 2" gives "Sub Mains(DB 2)". SupplyCircuit is expected to have been loaded by
    /// LoadSupplyCircuit whenever supply_from is set.
    /// </summary>
    [Ignore]
    public string Designation
    {
        get { return designation; }
        set
        {
            if (designation != value)
            {
                designation = value;
                if (supply_from > 0)    // Adjust the supply circuit if it exists
                {
                    SupplyCircuit.designation = "Sub Mains(" + designation + ")";
                    SupplyCircuit.Save(true, true);
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Designation"));
                }
            }
        }
    }

    /// <summary>
    /// The count is reported as a string; the setter is empty, and Circuits_CollectionChanged
    /// raises the refresh.
    /// </summary>
    [Ignore]
    public string CircuitCount
    {
        get { return circuits.Count.ToString(); }
        set { }
    }

    /// <summary>
    /// Holds the number of distinct circuit numbers, so the phase rows of a split circuit count
    /// once; it is not stored.
    /// </summary>
    [Ignore]
    public string NoWays
    {
        get { return _no_ways; }
        set
        {
            if (_no_ways != value)
            {
                _no_ways = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("NoWays"));
                }
            }
        }
    }

    [Ignore]
    public bool IsMainBoard
    {
        get { return main_board == "Yes"; }
    }

    /// <summary>
    /// "Yes" turns the board into a main board. Any other value is stored as an empty string, and
    /// the change check runs before that normalising, so setting "No" on an empty field still
    /// raises every notification.
    /// </summary>
    [Ignore]
    public string MainBoard
    {
        get { return main_board; }
        set
        {
            if (main_board != value)
            {
                main_board = value;

                if (main_board == "Yes")
                {
                    // These fields are written directly, without their wrappers, which is why the
                    // notification list at the end includes them.
                    no_phases = "";
                    sub_board = "";
                        // Releases the feeding circuit's sub-mains text before the link is
                        // dropped.
                        if (SupplyCircuit != null) // Clear the sub-main text on the supply circuit if it exists
                    {
                        SupplyCircuit.Designation = "Sub Mains()";
                        SupplyCircuit.Save(true, true); // Update the circuit object to ensure the sub-board text gets cleared when this board changes back to main board from supply board
                    }
                    supply_from = 0;
                    // The placeholder's id of -1 falls through every branch of the SupplyCircuit
                    // setter, so supply_from stays 0 and no device or rating is copied; the lines
                    // below blank those fields.
                    SupplyCircuit = new circuit() { id = -1, number = 0, designation = "", overcurrent_device = "N/A", overcurrent_rating = "N/A" };
                    DiscTime = "";
                    DiscTime5 = "";
                    Ipf = "";
                    Zs = "";
                    SupplyDevice = "";
                    SupplyRating = "";
                }
                else
                {
                    main_board = "";
                }

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("MainBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsMainBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("SubBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSubBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("SupplyCircuit"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NoPhases"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NomVoltages"));
                }
            }
        }
    }

    [Ignore]
    public string NoPhases
    {
        get { return no_phases; }
        set
        {
            if (value != no_phases)
            {
                no_phases = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoPhases"));
            }
        }
    }

    [Ignore]
    public string NomVoltages
    {
        get { return nom_voltage; }
        set
        {
            if (value != nom_voltage)
            {
                nom_voltage = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NomVoltages"));
            }
        }
    }

    /// <summary>
    /// Unlike MainBoard, values other than "Yes" are stored exactly as given. "Yes" clears
    /// main_board and derives no_phases from phase: "TP" gives "3", anything else gives "1". Any
    /// other value clears the supply measurements, sets "N/A", and detaches the feeding circuit.
    /// </summary>
    [Ignore]
    public string SubBoard
        {
        get { return sub_board; }
        set
        {
            if (sub_board != value)
            {
                sub_board = value;

                if (sub_board == "Yes")
                {
                    main_board = "";

                    if (phase == "TP")
                    {
                        no_phases = "3";
                    }
                    else
                    {
                        no_phases = "1";
                    }
                }
                else
                {
                    Ipf = "";
                    Zs = "";
                    SupplyDevice = "";
                    SupplyRating = "";
                    DiscTime = "";
                    DiscTime5 = "";
                    no_phases = "N/A";

                    if (SupplyCircuit != null)
                    {
                        SupplyCircuit.Designation = "Sub Mains()";
                        SupplyCircuit.Save(true, true); // Update the circuit object to ensure the sub-board text gets cleared when this board changes back to main board from supply board
                        // Passing null through the setter also resets supply_from to 0, which
                        // makes CanChangePhase true again.
                        SupplyCircuit = null;
                    }
                }

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("MainBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsMainBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("SubBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSubBoard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("SupplyCircuit"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NoPhases"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NomVoltages"));
                }
            }
        }
    }

    [Ignore]
    public bool IsSubBoard
    {
        get { return sub_board == "Yes"; }
        set { }
    }

    /// <summary>
    /// The blank-to-"N/A" fill runs only when a handler is attached and the new value is not empty.
    /// The nested setters raise their own notifications as well, so each field that gets filled is
    /// announced twice.
    /// </summary>
    [Ignore]
    public string Multifunction
    {
        get { return serial_multifunction; }
        set
        {
            if (value != serial_multifunction)
            {
                serial_multifunction = value;

                // Set blank serial numbers to N/A
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Multifunction"));

                    if (serial_multifunction != "")
                    {
                        if (string.IsNullOrEmpty(Resistance))
                        {
                            Resistance = "N/A";
                            PropertyChanged(this, new PropertyChangedEventArgs("Resistance"));
                        }
                        if (string.IsNullOrEmpty(Continuity))
                        {
                            Continuity = "N/A";
                            PropertyChanged(this, new PropertyChangedEventArgs("Continuity"));
                        }
                        if (string.IsNullOrEmpty(RCD))
                        {
                            RCD = "N/A";
                            PropertyChanged(this, new PropertyChangedEventArgs("RCD"));
                        }
                        if (string.IsNullOrEmpty(EarthFault))
                        {
                            EarthFault = "N/A";
                            PropertyChanged(this, new PropertyChangedEventArgs("EarthFault"));
                        }
                        if (string.IsNullOrEmpty(Electrode))
                        {
                            Electrode = "N/A";
                            PropertyChanged(this, new PropertyChangedEventArgs("Electrode"));
                        }
                    }
                }
            }
        }
    }

    [Ignore]
    public string Resistance
    {
        get { return serial_resistance; }
        set
        {
            if (value != serial_resistance)
            {
                serial_resistance = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Resistance"));
                }
            }
        }
    }

    [Ignore]
    public string Continuity
    {
        get { return serial_continuity; }
        set
        {
            if (value != serial_continuity)
            {
                serial_continuity = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Continuity"));
                }
            }
        }
    }

    [Ignore]
    public string RCD
    {
        get { return serial_rcd; }
        set
        {
            if (value != serial_rcd)
            {
                serial_rcd = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RCD"));
                }
            }
        }
    }

    [Ignore]
    public string EarthFault
    {
        get { return serial_earth_fault; }
        set
        {
            if (value != serial_earth_fault)
            {
                serial_earth_fault = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("EarthFault"));
                }
            }
        }
    }

    /// <summary>
    /// Backs serial_electrode, which SetSerialNos fills from the engineer's serial_other.
    /// </summary>
    [Ignore]
    public string Electrode
    {
        get { return serial_electrode; }
        set
        {
            if (value != serial_electrode)
            {
                serial_electrode = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Electrode"));
                }
            }
        }
    }

    [Ignore]
    public string SupplyDevice
    {
        get { return supply_device; }
        set
        {
            if (supply_device != value)
            {
                supply_device = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SupplyDevice"));
                }
            }
        }
    }

    [Ignore]
    public string SupplyRating
    {
        get { return supply_rating; }
        set
        {
            if (supply_rating != value)
            {
                supply_rating = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SupplyRating"));
                }
            }
        }
    }

    /// <summary>
    /// Setting "N/A" cascades the same value to the poles and rating through their wrappers; any
    /// other device value leaves them as they are.
    /// </summary>
    [Ignore]
    public string RCDDevice
    {
        get { return rcd_device; }
        set
        {
            if (value != rcd_device)
            {
                rcd_device = value;

                if (rcd_device == "N/A")
                {
                    RCDPoles = "N/A";
                    RCDRating = "N/A";
                }

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RCDDevice"));
                }
            }
        }
    }

    [Ignore]
    public string RCDPoles
    {
        get { return rcd_poles; }
        set
        {
            if (value != rcd_poles)
            {
                rcd_poles = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RCDPoles"));
                }
            }
        }
    }

    [Ignore]
    public string RCDRating
    {
        get { return rcd_rating; }
        set
        {
            if (value != rcd_rating)
            {
                rcd_rating = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RCDRating"));
                }
            }
        }
    }

    [Ignore]
    public string DiscTime
    {
        get { return disc_time; }
        set
        {
            if (value != disc_time)
            {
                disc_time = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DiscTime"));
                }
            }
        }
    }

    [Ignore]
    public string DiscTime5
    {
        get { return disc_time5; }
        set
        {
            if (value != disc_time5)
            {
                disc_time5 = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DiscTime5"));
                }
            }
        }
    }

    [Ignore]
    public string Ipf
    {
        get { return ipf; }
        set
        {
            if (value != ipf)
            {
                ipf = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Ipf"));
                }
            }
        }
    }

    [Ignore]
    public string Zs
    {
        get { return zs; }
        set
        {
            if (value != zs)
            {
                zs = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Zs"));
                }
            }
        }
    }

    /// <summary>
    /// Built fresh on every read from each circuit's PhaseLine; UpdateCircuitStringList tells
    /// bindings to read it again.
    /// </summary>
    [Ignore]
    public List<string> CircuitNameList { get => circuits.Select(e => e.PhaseLine).ToList(); }

        [Ignore]
        public string SpdDetails
        {
            get { return spd_details; }
            set
            {
                if (value != spd_details)
                {
                    spd_details = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SpdDetails"));
                }
            }
        }

        [Ignore]
        public string SpdConfirmed
        {
            get { return spd_confirmed; }
            set
            {
                if (value != spd_confirmed)
                {
                    spd_confirmed = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SpdConfirmed"));
                }
            }
        }

        /// <summary>
        /// These starting heights differ from the ones DetailsOpen assigns (210 against 230 for row
        /// 1), and they apply until the first toggle even though details_open starts true.
        /// </summary>
        private double row1_height = 210;
        private double row2_height = 105;
        private double row3_height = 100;
        private double row5_height = 180;
        private double row6_height = 190;
        private double row7_height = 50;

        private string details_image = "thick_minus";
        private string circuits_image = "thick_plus";
        private string tests_image = "thick_plus";

        private bool details_open = true;
        private circuit supply_circuit;

        private bool circuits_open;
        private bool tests_open;

        /// <summary>
        /// Null until LoadWays, CreateDefaultWays or DeleteCircuits assigns it.
        /// </summary>
        string _no_ways;

        /// <summary>
        /// sqlite-net needs a parameterless constructor to build rows it reads, and the column
        /// values then replace these defaults. Nothing is saved here and no circuits are loaded.
        /// </summary>
        public board()
        {
            installation_id = 0;
            certificate_id = 0;
            circuits = new ObservableCollection<circuit>();

            designation = "";
            location = "";
            prospective_fault = "";
            wiring_type = "N/A";
            supply_from = 0;
            default_no_circuits = 0;
            supply_polarity = "";
            zs = "";
            ipf = "";
            disc_time = "";
            disc_time5 = "";
            nom_voltage = "";
            rcd_device = "";
            rcd_poles = "";
            rcd_rating = "";
            vulnerable = "";
            no_phases = "";
            serial_multifunction = "";
            serial_resistance = "";
            serial_continuity = "";
            serial_rcd = "";
            serial_earth_fault = "";
            serial_electrode = "";
            phase_sequence = "";
            phase = "";
            main_board = "";
            sub_board = "";
            wiring_type_others = "N/A";
            signed_date = DateTime.Now;
            engineer_id = 0;
        }

        /// <summary>
        /// Copies the settings but not the id, the supply link or the schedule. The copy's number
        /// is the original's plus one.
        /// </summary>
        public board(board copy_board)  // copy board defaults/factory details
        {
            installation_id = copy_board.installation_id;
            certificate_id = copy_board.certificate_id;

            // Keeps the name within 35 characters. For example, "Ground floor distribution board
            // A12" (35 characters) becomes 43 with the prefix, then 37 as "C-Ground…", and is then
            // cut to "C-Ground floor distribution board A".
            string copyText = "Copy of "+copy_board.designation;
            if (copyText.Length > 35)
            {
                copyText = copyText.Replace("Copy of ", "C-");  // If we exceed the character limit anyhow, just shorten longer original boards..
            }
            if (copyText.Length > 35)
            {
                copyText = copyText.Substring(0, 35);
            }
            designation = copyText;
            location = copy_board.location;
            prospective_fault = copy_board.prospective_fault;
            wiring_type = copy_board.wiring_type;
            default_no_circuits = copy_board.default_no_circuits;
            supply_polarity = copy_board.supply_polarity;
            zs = copy_board.zs;
            ipf = copy_board.ipf;
            disc_time = copy_board.disc_time;
            disc_time5 = copy_board.disc_time5;
            nom_voltage = copy_board.nom_voltage;
            rcd_device = copy_board.rcd_device;
            rcd_poles = copy_board.rcd_poles;
            rcd_rating = copy_board.rcd_rating;
            supply_from = 0;
            phase = copy_board.phase;
            main_board = copy_board.main_board;
            sub_board = copy_board.sub_board;
            number = copy_board.number + 1;
            phase_sequence = copy_board.phase_sequence;
            no_phases = copy_board.no_phases;
            vulnerable = copy_board.vulnerable;
            serial_multifunction = copy_board.serial_multifunction;
            serial_resistance = copy_board.serial_resistance;
            serial_continuity = copy_board.serial_continuity;
            serial_rcd = copy_board.serial_rcd;
            serial_earth_fault = copy_board.serial_earth_fault;
            serial_electrode = copy_board.serial_electrode;
            wiring_type_others = copy_board.wiring_type_others;
            spd_confirmed = copy_board.spd_confirmed;
            spd_details = copy_board.spd_details;
            signed_date = copy_board.signed_date;
            // The engineer object is reused only when the original has both an id and a loaded
            // engineer; the serials were already copied above.
            if (copy_board.engineer_id > 0 && copy_board.engineer != null)
            {
                this.engineer = copy_board.engineer; // Use the enegineer object, since the same engineer is being used so the serial numbers will be the same anyhow
            }

            // circuits is still null at this point, so Save writes only the board row. It runs
            // before the circuit copies because each copy is given this.id.
            Save();

            circuits = new ObservableCollection<circuit>();
            foreach (circuit circuit in copy_board.circuits)
            {
                circuits.Add(new circuit(circuit, this.id));
            }
        }

        // constructor for a new board with its defaults..
        public board(int cert_id, int inst_id, int order_number, string default_phase = "")
        {
            // Starts from the same blank defaults as the parameterless constructor, except that
            // wiring_type is an empty string rather than "N/A".
            designation = "";
            location = "";
            prospective_fault = "";
            wiring_type = "";
            supply_from = 0;
            default_no_circuits = 0;
            supply_polarity = "";
            zs = "";
            ipf = "";
            disc_time = "";
            disc_time5 = "";
            nom_voltage = "";
            rcd_device = "";
            rcd_poles = "";
            rcd_rating = "";
            vulnerable = "";
            no_phases = "";
            serial_multifunction = "";
            serial_resistance = "";
            serial_continuity = "";
            serial_rcd = "";
            serial_earth_fault = "";
            serial_electrode = "";
            phase_sequence = "";
            phase = "";
            main_board = "";
            sub_board = "";
            wiring_type_others = "N/A";
            signed_date = DateTime.Now;
            engineer_id = 0;

            certificate_id = cert_id;
            installation_id = inst_id;
            number = order_number;
            phase = default_phase;
            // Ten is only recorded here; CreateDefaultWays below adds a single circuit.
            default_no_circuits = 10;

            GetDesignation(); // Ensure no duplicate designations - done before saving to avoid being included
            // circuits is still null at this point, so only the board is written. It must come
            // before CreateDefaultWays, which builds its circuit with this board's id.
            Save();
            CreateDefaultWays();
        }

        /// <summary>
        /// Deletes each stored circuit, then swaps in an empty collection. Replacing the
        /// collection, rather than removing items, avoids changing the collection while iterating
        /// over it. The new collection has no CollectionChanged handler and no "circuits"
        /// notification is raised.
        /// </summary>
        public void DeleteCircuits()
        {
            foreach (circuit circuit in circuits)
            {
                circuit.Delete(true);
            }

            circuits = new ObservableCollection<circuit>();

            NoWays = "0";
        }

   

    /// <summary>
    /// If the stored circuit no longer exists, Find yields null, and the setter then resets
    /// supply_from to 0. For example, supply_from 12 pointing at a deleted row ends up as 0.
    /// </summary>
    public void LoadSupplyCircuit()
    {
        if (supply_from > 0)
        {
            SupplyCircuit = AppSettings.Database.Find<circuit>(supply_from);
            SupplyCircuit?.LoadParentBoardDetails();
        }
    }

    /// <summary>
    /// Creates one circuit numbered 1 that uses the board's phase, so NoWays becomes "1". It needs
    /// the board's id, so the board must already have been saved.
    /// </summary>
    public void CreateDefaultWays()
    {
        circuits = new ObservableCollection<circuit>();
        circuits.Add(new circuit(1, id, phase));
        NoWays = circuits.Select(f => f.number).Distinct().Count().ToString();
    }

    /// <summary>
    /// Circuits are loaded in number order and each is given the board's phase. NoWays counts
    /// distinct numbers, so numbers 1, 2, 2, 2, 3 give "3". The engineer is fetched by id. The
    /// CollectionChanged subscription comes last and attaches to the collection created in this
    /// call.
    /// </summary>
    public void LoadWays()
    {
        circuits = new ObservableCollection<circuit>(AppSettings.Database.Table<circuit>().Where(e => e.board_id == id).OrderBy(e => e.number).ToList());
        foreach (circuit c in circuits)
        {
            c.BoardPhase = phase;
        }
        NoWays = circuits.Select(f => f.number).Distinct().Count().ToString();

        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("circuits"));
        }

        if (engineer_id > 0)
        {
            this.engineer = AppSettings.Database.Find<engineer>(engineer_id);
        }

        circuits.CollectionChanged += Circuits_CollectionChanged;
    }

    /// <summary>
    /// Keeps CircuitCount's binding in step with adds and removes on the collection that LoadWays
    /// attached this handler to.
    /// </summary>
    private void Circuits_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("CircuitCount"));
        }
    }

        /// <summary>
        /// Tries "DB &lt;number&gt;" and counts upward until no board on the same certificate uses
        /// the name. For example, number 2 with "DB 2" and "DB 3" taken gives "DB 4". The board
        /// list is read once, and each attempt goes through the Designation setter.
        /// </summary>
        public void GetDesignation() // Ensure this is unique
        {
            Designation = "DB " + number.ToString();
            int NextNumber = number;
            bool isValid = false;
            var boardList = AppSettings.Database.Table<board>().Where(e=>e.certificate_id == certificate_id).ToList();
            while (!isValid)
            {
                if (boardList.Where(e=>e.designation == designation).Count() == 0)
                {
                    isValid = true;
                    return;
                }
                else
                {
                    NextNumber++;
                    Designation = "DB " + NextNumber.ToString();
                }
            }
        }

        /// <summary>
        /// Looks up the row by number and phase. A single-phase row gets the two missing phases
        /// added and saved, all sharing its number and placed in L1, L2, L3 order. For example, L2
        /// at index 4 inserts L1 at 4, which moves L2 to 5, and then inserts L3 at 6. A "TP" row
        /// instead removes and deletes the first two non-"TP" rows with that number, so it expects
        /// two such rows to exist.
        /// </summary>
        public void SplitCircuit(object sender, SplitCircuitEventArgs e)
    {
        circuit cct = circuits.Where(f => f.number == e.Number && f.phase == e.Phase).FirstOrDefault();
        if (cct != null)
        {
            int Index = circuits.IndexOf(cct);
            if (cct.phase == "L1")
            {
                circuit cct2 = new circuit(cct.number, cct.board_id, "L2");
                cct2.BoardPhase = phase;
                cct2.Save(true, true);
                circuits.Insert(Index + 1, cct2);

                cct2 = new circuit(cct.number, cct.board_id, "L3");
                cct2.BoardPhase = phase;
                cct2.Save(true, true);
                circuits.Insert(Index + 2, cct2);
            }
            else if (cct.phase == "L2")
            {
                circuit cct2 = new circuit(cct.number, cct.board_id, "L1");
                cct2.BoardPhase = phase;
                cct2.Save(true, true);
                circuits.Insert(Index, cct2);

                cct2 = new circuit(cct.number, cct.board_id, "L3");
                cct2.BoardPhase = phase;
                cct2.Save(true, true);
                circuits.Insert(Index + 2, cct2);
            }
            else if (cct.phase == "L3")
            {
                circuit cct2 = new circuit(cct.number, cct.board_id, "L1");
                cct2.BoardPhase = phase;
                cct2.Save(true, true);
                circuits.Insert(Index, cct2);

                cct2 = new circuit(cct.number, cct.board_id, "L2");
                cct2.BoardPhase = phase;
                cct2.Save(true, true);
                circuits.Insert(Index + 1, cct2);
            }
            else if (cct.phase == "TP")
            {
                circuit cct2 = circuits.Where(f => f.number == e.Number && f.phase != "TP").FirstOrDefault();
                circuits.Remove(cct2);
                cct2.Delete(true);

                cct2 = circuits.Where(f => f.number == e.Number && f.phase != "TP").FirstOrDefault();
                circuits.Remove(cct2);
                cct2.Delete(true);
            }
        }
    }

    /// <summary>
    /// Writes the board, then each in-memory circuit, through the two-argument Save. When circuits
    /// is null, only the board is written.
    /// </summary>
    public WSResult Save()
    {
        Save(true, true);

        if (circuits != null)
        {
            foreach (circuit c in circuits)
            {
                c.Save(true, true);
            }
        }

        return null;
    }

    /// <summary>
    /// Count+1 is only a temporary number; RenumberCircuits fixes it. For example, three circuits
    /// and an insert at index 1 give numbers 1, 4, 2, 3, which become 1, 2, 3, 4.
    /// </summary>
    public void AddCircuit(int index)
    {
        circuit newCircuit = new circuit(circuits.Count + 1, id, phase);
        circuits.Insert(index, newCircuit);
        RenumberCircuits();
    }

    /// <summary>
    /// number is an offset, not a position. The target index is clamped to the list bounds, for
    /// example index 2 with -5 gives 0. Rows of a split circuit move one at a time.
    /// </summary>
    public void MoveCircuit(int number, circuit circuit)
    {
        int index = circuits.IndexOf(circuit);

        int newIndex = index + number;

        if (newIndex < 0)
        {
            newIndex = 0;
        }
        else if (newIndex >= circuits.Count - 1)
        {
            newIndex = circuits.Count - 1;
        }

        circuits.RemoveAt(index);
        circuits.Insert(newIndex, circuit);

        RenumberCircuits();
    }

    /// <summary>
    /// Numbers are 1-based positions in the collection. A row that shared a number with the row
    /// before it (the phase rows of a split circuit) keeps sharing its new number. Each circuit is
    /// saved, so this costs one write per row.
    /// </summary>
    public void RenumberCircuits()
    {
        int pos = 0;
        int prevNumber = -1;

        foreach (circuit circuit in circuits)
        {
            // The position advances only when the number changes from the previous row, so 3, 3,
            // 3, 5 become 1, 1, 1, 2.
            if (circuit.number != prevNumber)
            {
                pos++;
            }
            prevNumber = circuit.number;
            circuit.number = pos;
            // The phase line is refreshed before saving, and UpdateCircuitStringList then lets
            // CircuitNameList pick up the new lines.
            circuit.UpdatePhaseLine();
            circuit.Save(true, true);
        }
        UpdateCircuitStringList();
    }

    /// <summary>
    /// Lets callers announce edits that the collection itself does not report, such as changes
    /// inside a circuit.
    /// </summary>
    public void CircuitsUpdated()
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("circuits"));
        }
    }

    public void UpdateCircuitStringList()
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("CircuitNameList"));
        }
    }

    /// <summary>
    /// Deletes the circuit from storage, then removes it from the list, and renumbering closes the
    /// gap, so numbers 1, 2, 3 with 2 deleted become 1, 2.
    /// </summary>
    public void DeleteCircuit(circuit circuit)
    {
        circuit.Delete(true);
        circuits.Remove(circuit);
        RenumberCircuits();
    }
}
}
