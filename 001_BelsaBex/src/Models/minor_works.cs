/*
 * Holds a minor works record whose plain string and date fields carry the stored values, while
 * wrapper properties marked Ignore and NotMapped read and write those same fields and raise change
 * notifications for bound UI. Several setters cascade: changing the protective device, rating,
 * type or disconnection time recomputes MaxZs through MaxZsHelper, a multifunction serial fills
 * blank instrument serials with N/A, and the two continuity readings clear each other. The
 * multifunction and continuity cascades, and the MaxZs notifications, run only while a
 * PropertyChanged handler is attached.
 */
using System.ComponentModel;
using SQLite;
using System.ComponentModel.DataAnnotations.Schema;
using BelsaBex.Helpers;



namespace BelsaBex.Models;

public class minor_works : base_model, INotifyPropertyChanged
{
    /// <summary>
    /// Re-entry guard for the ResistanceR1R2 and ResistanceR2 pair. It is set while one setter
    /// writes N/A into the other, so the second setter does not write back.
    /// </summary>
    private bool changingresistance;
    /// <summary>
    /// The wrapper properties below store into these same fields, so a value set through a wrapper
    /// is the value the field holds.
    /// </summary>
    public string description { get; set; }
    public string details_departures { get; set; }
    public string details_exceptions { get; set; }
    public DateTime completed { get; set; }
    public string risk_assessment { get;  set; }
    public string system_type { get;  set; }
    public string system_type_ze { get; set; }
    public string fault_protection { get; set; }
    public string protective_device { get; set; }
    public string protective_type { get; set; }
    public string protective_rating { get; set; }
    public string residual_device { get; set; }
    public string residual_type { get; set; }
    public string residual_rating { get; set; }
    public string wiring_type { get; set; }
    public string ref_method { get; set; }
    public string live_csa { get; set; }
    public string cpc_csa { get;  set; }
    public string max_disconnection { get;  set; }
    public string max_zs { get; set; }
    public string comments { get; set; }
    public string necessary_inspections { get; set; }
    public string earth_continuity { get; set; }
    public string protective_bonding { get; set; }
    public string polarity_satisfactory { get; set; }
    /// <summary>
    /// These are the continuity readings. resistance_r1r2 and resistance_r2 are kept mutually
    /// exclusive by their wrapper setters, and the three ring readings start at N/A.
    /// </summary>
    public string resistance_r1r2 { get; set; }
    public string resistance_r2 { get; set; }
    public string resistance_onoff { get; set; }
    public string resistance_r1_r1 { get; set; }
    public string resistance_rn_rn { get; set; }
    public string resistance_r2_r2 { get; set; }
    public string live_live { get; set; }
    public string live_earth { get; set; }
    public string earth_fault { get; set; }
    public string disc_time { get; set; }
    public string disc_time5 { get; set; }
    public string rated_operating_current { get; set; }
    public string test_button { get; set; }
    /// <summary>
    /// Instrument serial numbers, written through the Multifunction, Continuity, Resistance,
    /// EarthFault, RCD and Other wrappers.
    /// </summary>
    public string serial_multifunction { get; set; }
    public string serial_continuity { get;  set; }
    public string serial_resistance { get;  set; }
    public string serial_earth_fault { get; set; }
    public string serial_rcd { get;  set; }
    public string serial_other { get;  set; }
    public string test_voltage { get; set; }
    public string circuit_ref { get;  set; }
    public DateTime next_inspection { get; set; }
    public string db_reference { get;  set; }
    public string circuit_description { get;  set; }
    public string db_location { get;  set; }
    public string earthing_conductor { get; set; }
    public string water { get; set; }
    public string gas { get;  set; }
    public string oil { get;  set; }
    public string other { get; set; }
    public string other_specify { get; set; }
    public string spd_device { get; set; }
    public string spd_type { get; set; }
    public string afdd_device { get; set; }
    public string afdd_rating { get; set; }
    public string spd_confirmed { get; set; }
    public string afdd_satisfactory { get; set; }

    /// <summary>
    /// Starts a new record with empty strings, the three ring readings at N/A, and completed,
    /// created and modified at the current time. next_inspection is set one year later. Fields not
    /// assigned here stay null, including system_type_ze, earthing_conductor, water, gas, oil,
    /// other, other_specify, the spd_ and afdd_ fields and the db_ and circuit_description fields.
    /// </summary>
    public minor_works()
    {
        comments = "";
        completed = DateTime.Now;
        cpc_csa = "";
        created = DateTime.Now;
        description = "";
        details_departures = "";
        details_exceptions = "";
        disc_time = "";
        disc_time5 = "";
        rated_operating_current = "";
        earth_continuity = "";
        earth_fault = "";
        fault_protection = "";
        id = 0;
        live_csa = "";
        live_earth = "";
        live_live = "";
        max_disconnection = "";
        max_zs = "";
        modified = DateTime.Now;
        necessary_inspections = "";
        polarity_satisfactory = "";
        protective_bonding = "";
        protective_device = "";
        protective_rating = "";
        protective_type = "";
        ref_method = "";
        residual_device = "";
        residual_rating = "";
        residual_type = "";
        resistance_r1r2 = "";
        resistance_r2 = "";
        resistance_r1_r1 = "N/A";
        resistance_r2_r2 = "N/A";
        resistance_rn_rn = "N/A";
        resistance_onoff = "";
        risk_assessment = "";
        serial_continuity = "";
        serial_earth_fault = "";
        serial_multifunction = "";
        serial_rcd = "";
        serial_resistance = "";
        system_type = "";
        test_button = "";
        wiring_type = "";
        serial_other = "";
        test_voltage = "";
        next_inspection = DateTime.Now.AddYears(1);
        circuit_ref = "";
    }
    /// <summary>
    /// Wraps resistance_onoff. Only the exact value NA forces the three ring readings to N/A, each
    /// through its own notifying setter; N/A or lower case na does not. ResistanceEnabled is
    /// re-notified on every change because it derives from this value.
    /// </summary>
    [Ignore,NotMapped]
    public string ResistanceOnOff 
	{
		get
		{
			return resistance_onoff;
		}
		set
		{
			if (value != resistance_onoff)
			{
                resistance_onoff = value;
                if (resistance_onoff == "NA")
                {
                    ResistanceR1R1 = "N/A";
                    ResistanceRnRn = "N/A";
                    ResistanceR2R2 = "N/A";
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceOnOff)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceEnabled)));
            }
		}
	}
    /// <summary>
    /// Notifying wrapper for resistance_r1_r1. Like ResistanceRnRn and ResistanceR2R2, it raises
    /// its event only when the value actually changes, so assigning N/A twice notifies once.
    /// </summary>
    [Ignore, NotMapped]
    public string ResistanceR1R1
    {
        get
        {
            return resistance_r1_r1;
        }
        set
        {
            if (value != resistance_r1_r1)
            {
                resistance_r1_r1 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceR1R1)));
            }
        }
    }
    [Ignore, NotMapped]
    public string ResistanceRnRn
    {
        get
        {
            return resistance_rn_rn;
        }
        set
        {
            if (value != resistance_rn_rn)
            {
                resistance_rn_rn = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceRnRn)));
            }
        }
    }
    [Ignore, NotMapped]
    public string ResistanceR2R2
    {
        get
        {
            return resistance_r2_r2;
        }
        set
        {
            if (value != resistance_r2_r2)
            {
                resistance_r2_r2 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceR2R2)));
            }
        }
    }
    /// <summary>
    /// True only when resistance_onoff is YES in any letter case, such as Yes or yes. ToUpper is
    /// called on the field, so the field must not be null; the constructor sets it to an empty
    /// string.
    /// </summary>
    [Ignore, NotMapped]
    public bool ResistanceEnabled
    {
        get
        {
            return ResistanceOnOff.ToUpper() == "YES";
        }
    }
    /// <summary>
    /// Hides the inherited member of the same name, so every notification raised in this class goes
    /// to handlers on this event, not on the base one.
    /// </summary>
    public new event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Stores max_zs. Only when a PropertyChanged handler is attached does it notify MaxZs and then
    /// raise MaxZsChanged with the new value; without a handler the field still changes but neither
    /// event fires.
    /// </summary>
    [Ignore, NotMapped]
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
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(MaxZs)));
                    MaxZsChanged?.Invoke(max_zs);
                }
            }
        }
    }
    /// <summary>
    /// Raised from the MaxZs setter with the new string, under the same handler condition described
    /// there.
    /// </summary>
    public event MaxZsChangedEventHandler MaxZsChanged;
    /// <summary>
    /// The field is assigned before the lookup, so MaxZsHelper sees the new device together with
    /// the stored rating, type and max_disconnection, plus the fixed 100 as shown. A null or empty
    /// result clears MaxZs to an empty string, so an incomplete selection wipes any earlier value.
    /// MaxZs notifies before ProtectiveDevice does.
    /// </summary>
    [Ignore, NotMapped]
    public string ProtectiveDevice
    {
        get
        {
            return protective_device;
        }
        set
        {
            if (value != protective_device)
            {
                protective_device = value;
                string mxZs = MaxZsHelper.GetMaxZsFor(protective_device, protective_rating, protective_type, 100, max_disconnection);
                if (!string.IsNullOrEmpty(mxZs))
                {
                    MaxZs = mxZs;
                }
                else
                {
                    MaxZs = "";
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProtectiveDevice)));
            }
        }
    }

    /// <summary>
    /// Same recompute as ProtectiveDevice, run with the new rating and the stored device, type and
    /// max_disconnection. An empty answer clears MaxZs.
    /// </summary>
    [Ignore, NotMapped]
    public string ProtectiveRating
    {
        get
        {
            return protective_rating;
        }
        set
        {
            if (value != protective_rating)
            {
                protective_rating = value;
                string mxZs = MaxZsHelper.GetMaxZsFor(protective_device, protective_rating, protective_type, 100, max_disconnection);
                if (!string.IsNullOrEmpty(mxZs))
                {
                    MaxZs = mxZs;
                }
                else
                {
                    MaxZs = "";
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProtectiveRating)));
            }
        }
    }
    /// <summary>
    /// Same recompute as ProtectiveDevice, run with the new type and the stored device, rating and
    /// max_disconnection.
    /// </summary>
    [Ignore, NotMapped]
    public string ProtectiveType
    {
        get
        {
            return protective_type;
        }
        set
        {
            if (value != protective_type)
            {
                protective_type = value;
                string mxZs = MaxZsHelper.GetMaxZsFor(protective_device, protective_rating, protective_type, 100, max_disconnection);
                if (!string.IsNullOrEmpty(mxZs))
                {
                    MaxZs = mxZs;
                }
                else
                {
                    MaxZs = "";
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProtectiveType)));
            }
        }
    }
    /// <summary>
    /// The disconnection time is the fifth input to the same lookup, so changing it alone can
    /// change or clear MaxZs.
    /// </summary>
    [Ignore, NotMapped]
    public string MaxDisconnection
    {
        get
        {
            return max_disconnection;
        }
        set
        {
            if (value != max_disconnection)
            {
                max_disconnection = value;
                string mxZs = MaxZsHelper.GetMaxZsFor(protective_device, protective_rating, protective_type, 100, max_disconnection);
                if (!string.IsNullOrEmpty(mxZs))
                {
                    MaxZs = mxZs;
                }
                else
                {
                    MaxZs = "";
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaxDisconnection)));
            }
        }
    }
    /// <summary>
    /// Defaulting runs only when a handler is attached and the new value is not an empty string;
    /// null also passes that test. Blank Resistance, Continuity, RCD, EarthFault and Other serials
    /// are then filled with N/A, and non-blank ones are kept. For example, setting MF1 while
    /// Continuity is empty and RCD is R9 leaves RCD as R9 and sets Continuity to N/A. Clearing
    /// Multifunction later does not undo these N/A values.
    /// </summary>
    [Ignore, NotMapped]
    public string Multifunction
    {
        get
        {
            return serial_multifunction;
        }
        set
        {
            if (value != serial_multifunction)
            {
                serial_multifunction = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(Multifunction)));
                    if (serial_multifunction != "")
                    {
                        if (string.IsNullOrEmpty(Resistance))
                        {
                            Resistance = "N/A";
                            // The setter just called has already raised this notification, so each
                            // filled serial is reported twice.
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Resistance)));
                        }
                        if (string.IsNullOrEmpty(Continuity))
                        {
                            Continuity = "N/A";
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Continuity)));
                        }
                        if (string.IsNullOrEmpty(RCD))
                        {
                            RCD = "N/A";
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RCD)));
                        }
                        if (string.IsNullOrEmpty(EarthFault))
                        {
                            EarthFault = "N/A";
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EarthFault)));
                        }
                        if (string.IsNullOrEmpty(Other))
                        {
                            Other = "N/A";
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Other)));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Resistance, Continuity, RCD, EarthFault and Other are plain notifying wrappers over the
    /// serial_ fields. Writing them directly does not touch Multifunction.
    /// </summary>
    [Ignore, NotMapped]
    public string Resistance
    {
        get
        {
            return serial_resistance;
        }
        set
        {
            if (value != serial_resistance)
            {
                serial_resistance = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Resistance)));
            }
        }
    }
    [Ignore, NotMapped]
    public string Continuity
    {
        get
        {
            return serial_continuity;
        }
        set
        {
            if (value != serial_continuity)
            {
                serial_continuity = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Continuity)));
            }
        }
    }
    [Ignore, NotMapped]
    public string RCD
    {
        get
        {
            return serial_rcd;
        }
        set
        {
            if (value != serial_rcd)
            {
                serial_rcd = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RCD)));
            }
        }
    }
    [Ignore, NotMapped]
    public string EarthFault
    {
        get
        {
            return serial_earth_fault;
        }
        set
        {
            if (value != serial_earth_fault)
            {
                serial_earth_fault = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EarthFault)));
            }
        }
    }
    [Ignore, NotMapped]
    public string Other
    {
        get
        {
            return serial_other;
        }
        set
        {
            if (value != serial_other)
            {
                serial_other = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Other)));
            }
        }
    }
    /// <summary>
    /// When a handler is attached, writing any non-empty value sets ResistanceR2 to N/A; even N/A
    /// here does so, since only null or empty skips the step. The guard is raised first so that
    /// ResistanceR2's setter skips its own mirror step; without it, the two setters would keep
    /// overwriting each other. For example, setting R1R2 to 0.42 gives R2 = N/A and leaves R1R2 at
    /// 0.42.
    /// </summary>
    [Ignore, NotMapped]
    public string ResistanceR1R2
    {
        get
        {
            return resistance_r1r2;
        }
        set
        {
            if (resistance_r1r2 != value)
            {
                resistance_r1r2 = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceR1R2)));
                    if (!string.IsNullOrEmpty(resistance_r1r2) && !changingresistance)
                    {
                        changingresistance = true;
                        ResistanceR2 = "N/A";
                        changingresistance = false;
                    }
                }
            }
        }
    }   
    /// <summary>
    /// Mirror of ResistanceR1R2. A non-empty value here sets ResistanceR1R2 to N/A, so setting R2
    /// to 0.15 turns an earlier R1R2 of 0.42 into N/A. Clearing either field to empty leaves the
    /// other unchanged.
    /// </summary>
    [Ignore, NotMapped]
    public string ResistanceR2
    {
        get
        {
            return resistance_r2;
        }
        set
        {
            if (resistance_r2 != value)
            {
                resistance_r2 = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ResistanceR2)));
                    if (!string.IsNullOrEmpty(resistance_r2) && !changingresistance)
                    {
                        changingresistance = true;
                        ResistanceR1R2 = "N/A";
                        changingresistance = false;
                    }
                }
            }
        }
    }
}
