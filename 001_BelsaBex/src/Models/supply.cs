/*
 * Holds one certificate supply's stored columns and gives the supply pages change-notifying
 * wrappers over them. A wrapper's setter writes its column only when the new value differs, then
 * reports the change through Changed, naming both the wrapper and the column. MeansOfEarthing also
 * reports ElectrodeActive, the one flag here derived from a column. IsMainSupply is not stored or
 * cached: it asks the certificate table each time it is read.
 */
using System.ComponentModel;
using BelsaBex.Helpers;
using SQLite;

namespace BelsaBex.Models
{
    /// <summary>
    /// One supply of a certificate: the main supply (certificate.main_supply_id) or an additional
    /// one (certificate_id set, any other id). The lower-case properties are the stored columns and
    /// match SupplyDto one to one. The PascalCase [Ignore] wrappers are what the supply pages bind;
    /// they write the column and raise PropertyChanged.
    /// </summary>
    public class supply : base_model, INotifyPropertyChanged
    {
        /// <summary>
        /// ElectrodeActive compares this with distributors_facility by exact ordinal string
        /// equality, so a value differing only in case or trailing space, such as "installation
        /// earth electrode", leaves the electrode fields disabled.
        /// </summary>
        public const string InstallationEarthElectrode = "Installation earth electrode";

        /// <summary>
        /// Text columns start as "" so the pages and the PDF builders can read them without null
        /// checks. Rows read from the table overwrite them.
        /// </summary>
        public supply()
        {
            // 0 links the row to no certificate until the caller sets it. IsMainSupply does not
            // read this column; it looks this row's id up in certificate.main_supply_id.
            certificate_id = 0;
            current_rating_2 = "";
            system_type = "";
            live_conductors = "";
            other_conductor = "";
            polarity_confirmation = "";
            nom_voltage_u = "";
            nom_voltage_uo = "";
            nom_frequency = "";
            earth_fault = "";
            prospective_fault = "";
            number_of_sources = "";
            protective_device = "";
            protective_type = "";
            protective_rating = "";
            short_circuit = "";
            phase_rotation = "";
            polarity = "";
            distributors_facility = "";
            earth_electrode = "";
            electrode_type = "";
            electrode_location = "";
            electrode_resistance = "";
            electrode_measurement = "";
            maximum_demand = "";
            maximum_demand_unit = "";
            protective_measures = "";
            measured_ze = "";
            switch_device = "";
            switch_location = "";
            no_poles = "";
            current_rating = "";
            device_rating = "";
            capacity = "";
            voltage_rating = "";
            supply_material = "";
            supply_csa = "";
            rcd_current = "";
            rcd_delay = "";
            rcd_operating_time = "";
            test_button = "";
            earthing_material = "";
            earthing_csa = "";
            earthing_connection_verified = "";
            earthing_continuity_verified = "";
            earthing_resistance = "";
            bonding_material = "";
            bonding_csa = "";
            bonding_connection_verified = "";
            bonding_continuity_verified = "";
            water = "";
            water_resistance = "";
            gas = "";
            gas_resistance = "";
            oil = "";
            oil_resistance = "";
            steel = "";
            steel_resistance = "";
            lightning = "";
            lightning_resistance = "";
            other_specify = "";
            other_resistance = "";
            other_supply = "";
            rcd_type = "";
        }

        /// <summary>
        /// These are plain auto-properties with no notification. Assigning one directly raises no
        /// PropertyChanged, and neither does setting a column that has no wrapper below
        /// (system_type, live_conductors, earth_fault and others), so a bound page will not
        /// refresh.
        /// </summary>
        public int certificate_id { get; set; }
        public string current_rating_2 { get; set; }
        public string system_type { get; set; }
        public string live_conductors { get; set; }
        public string other_conductor { get; set; }
        public string polarity_confirmation { get; set; }
        public string nom_voltage_u { get; set; }
        public string nom_voltage_uo { get; set; }
        public string nom_frequency { get; set; }
        public string earth_fault { get; set; }
        public string prospective_fault { get; set; }
        public string number_of_sources { get; set; }
        public string protective_device { get; set; }
        public string protective_type { get; set; }
        public string protective_rating { get; set; }
        public string short_circuit { get; set; }
        public string phase_rotation { get; set; }
        public string polarity { get; set; }
        public string distributors_facility { get; set; }
        public string earth_electrode { get; set; }
        public string electrode_type { get; set; }
        public string electrode_location { get; set; }
        public string electrode_resistance { get; set; }
        public string electrode_measurement { get; set; }
        public string maximum_demand { get; set; }
        public string maximum_demand_unit { get; set; }
        public string protective_measures { get; set; }
        public string measured_ze { get; set; }
        public string switch_device { get; set; }
        public string switch_location { get; set; }
        public string no_poles { get; set; }
        public string current_rating { get; set; }
        public string device_rating { get; set; }
        public string capacity { get; set; }
        public string voltage_rating { get; set; }
        public string supply_material { get; set; }
        public string supply_csa { get; set; }
        public string rcd_current { get; set; }
        public string rcd_delay { get; set; }
        public string rcd_operating_time { get; set; }
        public string test_button { get; set; }
        public string earthing_material { get; set; }
        public string earthing_csa { get; set; }
        public string earthing_connection_verified { get; set; }
        public string earthing_continuity_verified { get; set; }
        public string earthing_resistance { get; set; }
        public string bonding_material { get; set; }
        public string bonding_csa { get; set; }
        public string bonding_connection_verified { get; set; }
        public string bonding_continuity_verified { get; set; }
        public string water { get; set; }
        public string water_resistance { get; set; }
        public string gas { get; set; }
        public string gas_resistance { get; set; }
        public string oil { get; set; }
        public string oil_resistance { get; set; }
        public string steel { get; set; }
        public string steel_resistance { get; set; }
        public string lightning { get; set; }
        public string lightning_resistance { get; set; }
        public string other_specify { get; set; }
        public string other_resistance { get; set; }
        public string other_supply { get; set; }
        public string rcd_type { get; set; }

        /// <summary>
        /// Only Changed raises this event. Nothing in the class raises it for the unwrapped columns
        /// or for IsMainSupply.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises one PropertyChanged per name, in the order given, with this supply as the sender.
        /// With no subscriber, the null-conditional call makes each step do nothing.
        /// </summary>
        void Changed(params string[] names)
        {
            foreach (var name in names)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The means of earthing is stored in distributors_facility: "Distributor's Facility" or
        /// "Installation earth electrode". The electrode fields are only in use for the latter.
        /// </summary>
        [Ignore]
        public string MeansOfEarthing
        {
            // MeansOfEarthing has no storage of its own, so reading it returns the column as
            // stored: "" for a new row.
            get => distributors_facility;
            set
            {
                // The != test compares string values ordinally, so choosing the same option again
                // writes nothing and raises no events. A null assignment differs from "" and is
                // stored as null.
                if (distributors_facility != value)
                {
                    distributors_facility = value;
                    // ElectrodeActive is named here because its getter reads
                    // distributors_facility; without it, a page bound to ElectrodeActive would
                    // keep the old enabled state. Example: changing "Distributor's Facility" to
                    // "Installation earth electrode" raises MeansOfEarthing,
                    // distributors_facility, then ElectrodeActive, which now reads true. The
                    // electrode columns are not cleared when the flag turns false.
                    Changed(nameof(MeansOfEarthing), nameof(distributors_facility), nameof(ElectrodeActive));
                }
            }
        }

        /// <summary>
        /// True when the installation has its own earth electrode, which enables the electrode
        /// fields. The setter exists only for two-way bindings and changes nothing.
        /// </summary>
        [Ignore]
        public bool ElectrodeActive
        {
            // A null or "" distributors_facility gives false, so a new supply starts with the
            // electrode fields disabled.
            get => distributors_facility == InstallationEarthElectrode;
            set { }
        }

        /// <summary>
        /// True for the supply a certificate holds as its main supply; only that one shows the
        /// number of supplies.
        /// </summary>
        [Ignore]
        public bool IsMainSupply
        {
            // For a supply not yet inserted, id > 0 short-circuits, so no query runs and the
            // result is false. Otherwise every read counts the certificates whose main_supply_id
            // equals this id, and any match, even more than one, gives true. No PropertyChanged is
            // raised for this flag, so a binding shows the value from its last read.
            get => id > 0 && AppSettings.Database.Table<certificate>().Where(e => e.main_supply_id == id).Count() > 0;
        }

        /// <summary>
        /// The wrappers below share one pattern. The getter reads the column; on a differing value
        /// the setter writes the column, then raises the wrapper's name followed by the column's
        /// name, so bindings to either form refresh.
        /// </summary>
        [Ignore]
        public string Capacity
        {
            get => capacity;
            set
            {
                if (capacity != value)
                {
                    capacity = value;
                    // Example: setting Capacity from "" to "100" raises Capacity, then capacity.
                    // Setting "100" again raises nothing.
                    Changed(nameof(Capacity), nameof(capacity));
                }
            }
        }

        /// <summary>
        /// CurrentRating and CurrentRating2 write separate columns, current_rating and
        /// current_rating_2, and neither setter touches the other.
        /// </summary>
        [Ignore]
        public string CurrentRating
        {
            get => current_rating;
            set
            {
                if (current_rating != value)
                {
                    current_rating = value;
                    Changed(nameof(CurrentRating), nameof(current_rating));
                }
            }
        }

        [Ignore]
        public string CurrentRating2
        {
            get => current_rating_2;
            set
            {
                if (current_rating_2 != value)
                {
                    current_rating_2 = value;
                    Changed(nameof(CurrentRating2), nameof(current_rating_2));
                }
            }
        }

        /// <summary>
        /// DeviceRating, like every wrapper here, stores the text as typed. No number parsing or
        /// unit check happens, so both "100" and "100A" are kept.
        /// </summary>
        [Ignore]
        public string DeviceRating
        {
            get => device_rating;
            set
            {
                if (device_rating != value)
                {
                    device_rating = value;
                    Changed(nameof(DeviceRating), nameof(device_rating));
                }
            }
        }

        /// <summary>
        /// The four electrode wrappers only matter while ElectrodeActive is true, but their setters
        /// do not check it. Values written while it is false are stored and raised like any other.
        /// </summary>
        [Ignore]
        public string ElectrodeLocation
        {
            get => electrode_location;
            set
            {
                if (electrode_location != value)
                {
                    electrode_location = value;
                    Changed(nameof(ElectrodeLocation), nameof(electrode_location));
                }
            }
        }

        [Ignore]
        public string ElectrodeMeasurement
        {
            get => electrode_measurement;
            set
            {
                if (electrode_measurement != value)
                {
                    electrode_measurement = value;
                    Changed(nameof(ElectrodeMeasurement), nameof(electrode_measurement));
                }
            }
        }

        [Ignore]
        public string ElectrodeResistance
        {
            get => electrode_resistance;
            set
            {
                if (electrode_resistance != value)
                {
                    electrode_resistance = value;
                    Changed(nameof(ElectrodeResistance), nameof(electrode_resistance));
                }
            }
        }

        [Ignore]
        public string ElectrodeType
        {
            get => electrode_type;
            set
            {
                if (electrode_type != value)
                {
                    electrode_type = value;
                    Changed(nameof(ElectrodeType), nameof(electrode_type));
                }
            }
        }

        /// <summary>
        /// Gas and GasResistance are independent columns: clearing Gas leaves gas_resistance
        /// unchanged. The same holds for the water, oil, steel, lightning and other pairs below.
        /// </summary>
        [Ignore]
        public string Gas
        {
            get => gas;
            set
            {
                if (gas != value)
                {
                    gas = value;
                    Changed(nameof(Gas), nameof(gas));
                }
            }
        }

        [Ignore]
        public string GasResistance
        {
            get => gas_resistance;
            set
            {
                if (gas_resistance != value)
                {
                    gas_resistance = value;
                    Changed(nameof(GasResistance), nameof(gas_resistance));
                }
            }
        }

        [Ignore]
        public string Lightning
        {
            get => lightning;
            set
            {
                if (lightning != value)
                {
                    lightning = value;
                    Changed(nameof(Lightning), nameof(lightning));
                }
            }
        }

        [Ignore]
        public string LightningResistance
        {
            get => lightning_resistance;
            set
            {
                if (lightning_resistance != value)
                {
                    lightning_resistance = value;
                    Changed(nameof(LightningResistance), nameof(lightning_resistance));
                }
            }
        }

        [Ignore]
        public string NoPoles
        {
            get => no_poles;
            set
            {
                if (no_poles != value)
                {
                    no_poles = value;
                    Changed(nameof(NoPoles), nameof(no_poles));
                }
            }
        }

        /// <summary>
        /// NoSources has a different name from its column, number_of_sources. Because the column's
        /// name is raised second, a binding written against number_of_sources also refreshes.
        /// </summary>
        [Ignore]
        public string NoSources
        {
            get => number_of_sources;
            set
            {
                if (number_of_sources != value)
                {
                    number_of_sources = value;
                    Changed(nameof(NoSources), nameof(number_of_sources));
                }
            }
        }

        [Ignore]
        public string Oil
        {
            get => oil;
            set
            {
                if (oil != value)
                {
                    oil = value;
                    Changed(nameof(Oil), nameof(oil));
                }
            }
        }

        [Ignore]
        public string OilResistance
        {
            get => oil_resistance;
            set
            {
                if (oil_resistance != value)
                {
                    oil_resistance = value;
                    Changed(nameof(OilResistance), nameof(oil_resistance));
                }
            }
        }

        /// <summary>
        /// OtherResistance pairs with OtherSpecify in the same way Gas pairs with GasResistance:
        /// each is written and raised on its own.
        /// </summary>
        [Ignore]
        public string OtherResistance
        {
            get => other_resistance;
            set
            {
                if (other_resistance != value)
                {
                    other_resistance = value;
                    Changed(nameof(OtherResistance), nameof(other_resistance));
                }
            }
        }

        [Ignore]
        public string OtherSpecify
        {
            get => other_specify;
            set
            {
                if (other_specify != value)
                {
                    other_specify = value;
                    Changed(nameof(OtherSpecify), nameof(other_specify));
                }
            }
        }

        /// <summary>
        /// ProtectiveRating and ProtectiveType wrap two of the three protective columns.
        /// protective_device has no wrapper, so setting it raises nothing.
        /// </summary>
        [Ignore]
        public string ProtectiveRating
        {
            get => protective_rating;
            set
            {
                if (protective_rating != value)
                {
                    protective_rating = value;
                    Changed(nameof(ProtectiveRating), nameof(protective_rating));
                }
            }
        }

        [Ignore]
        public string ProtectiveType
        {
            get => protective_type;
            set
            {
                if (protective_type != value)
                {
                    protective_type = value;
                    Changed(nameof(ProtectiveType), nameof(protective_type));
                }
            }
        }

        /// <summary>
        /// RcdCurrent, RcdDelay, RcdOperatingTime, RcdType and TestButton are independent text
        /// columns. None derives a flag, so each raises only its own two names.
        /// </summary>
        [Ignore]
        public string RcdCurrent
        {
            get => rcd_current;
            set
            {
                if (rcd_current != value)
                {
                    rcd_current = value;
                    Changed(nameof(RcdCurrent), nameof(rcd_current));
                }
            }
        }

        [Ignore]
        public string RcdDelay
        {
            get => rcd_delay;
            set
            {
                if (rcd_delay != value)
                {
                    rcd_delay = value;
                    Changed(nameof(RcdDelay), nameof(rcd_delay));
                }
            }
        }

        [Ignore]
        public string RcdOperatingTime
        {
            get => rcd_operating_time;
            set
            {
                if (rcd_operating_time != value)
                {
                    rcd_operating_time = value;
                    Changed(nameof(RcdOperatingTime), nameof(rcd_operating_time));
                }
            }
        }

        [Ignore]
        public string RcdType
        {
            get => rcd_type;
            set
            {
                if (rcd_type != value)
                {
                    rcd_type = value;
                    Changed(nameof(RcdType), nameof(rcd_type));
                }
            }
        }

        /// <summary>
        /// short_circuit is a separate column from prospective_fault, which has no wrapper. Setting
        /// ShortCircuit leaves prospective_fault unchanged.
        /// </summary>
        [Ignore]
        public string ShortCircuit
        {
            get => short_circuit;
            set
            {
                if (short_circuit != value)
                {
                    short_circuit = value;
                    Changed(nameof(ShortCircuit), nameof(short_circuit));
                }
            }
        }

        [Ignore]
        public string Steel
        {
            get => steel;
            set
            {
                if (steel != value)
                {
                    steel = value;
                    Changed(nameof(Steel), nameof(steel));
                }
            }
        }

        [Ignore]
        public string SteelResistance
        {
            get => steel_resistance;
            set
            {
                if (steel_resistance != value)
                {
                    steel_resistance = value;
                    Changed(nameof(SteelResistance), nameof(steel_resistance));
                }
            }
        }

        /// <summary>
        /// SwitchDevice wraps switch_device only. switch_location, declared beside it among the
        /// columns, has no wrapper.
        /// </summary>
        [Ignore]
        public string SwitchDevice
        {
            get => switch_device;
            set
            {
                if (switch_device != value)
                {
                    switch_device = value;
                    Changed(nameof(SwitchDevice), nameof(switch_device));
                }
            }
        }

        [Ignore]
        public string TestButton
        {
            get => test_button;
            set
            {
                if (test_button != value)
                {
                    test_button = value;
                    Changed(nameof(TestButton), nameof(test_button));
                }
            }
        }

        /// <summary>
        /// VoltageRating writes voltage_rating only. The nominal voltage columns nom_voltage_u and
        /// nom_voltage_uo have no wrappers.
        /// </summary>
        [Ignore]
        public string VoltageRating
        {
            get => voltage_rating;
            set
            {
                if (voltage_rating != value)
                {
                    voltage_rating = value;
                    Changed(nameof(VoltageRating), nameof(voltage_rating));
                }
            }
        }

        /// <summary>
        /// The != test compares string contents, not references, so a new string instance holding
        /// the same text counts as unchanged and raises nothing.
        /// </summary>
        [Ignore]
        public string Water
        {
            get => water;
            set
            {
                if (water != value)
                {
                    water = value;
                    Changed(nameof(Water), nameof(water));
                }
            }
        }

        [Ignore]
        public string WaterResistance
        {
            get => water_resistance;
            set
            {
                if (water_resistance != value)
                {
                    // A new column needs three things: a "" default in the constructor to keep the
                    // no-null start, an auto-property, and, if a page binds it, a wrapper of this
                    // form that raises both names.
                    water_resistance = value;
                    Changed(nameof(WaterResistance), nameof(water_resistance));
                }
            }
        }
    }
}
