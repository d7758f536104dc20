/*
 * Holds the general settings form: logo, colour, instrument serial numbers, reference numbering
 * and sync options. The four colour properties form a group in which setting one to "Yes" clears
 * the others through their own setters. Prefix, NextNo and Suffix each report RefExample because
 * it is built from them on every read. AutoGenerateRef and AutoSync likewise report their bool
 * views. Red, Green and Blue take text but store integers.
 */
namespace BelsaBex.ViewModels.Settings
{
    public class GeneralSettingsViewModel : NotifyBase
    {
        public string LogoPath { get; set; }
        public string PrimaryColour { get; set; }
        public string EarthSerial { get; set; }
        public string RCDSerial { get; set; }
        public string ContinuitySerial { get; set; }
        public string InsulationSerial { get; set; }
        public string MultifunctionSerial { get; set; }
        public string OtherSerial { get; set; }
        private bool _canEdit;

        private string _autogen { get; set; }
        public string AutoGenerateRef
        {
            get => _autogen;
            set
            {
                if (value != (_autogen))
                {
                    (_autogen) = value;

                    Changed(nameof(AutoGenerateRef));
                    Changed(nameof(AutoGenerateRefBool));
                }
            }
        }
        /// <summary>
        /// True only for the exact text "Yes". The comparison is case sensitive, so "yes" or "Y"
        /// gives false.
        /// </summary>
        public bool AutoGenerateRefBool { get => AutoGenerateRef == "Yes"; }
        private string _next_no { get; set; }
        public string NextNo
        {
            get => _next_no;
            set
            {
                if (_next_no != value)
                {
                    (_next_no) = value;

                    Changed(nameof(NextNo));
                    Changed(nameof(RefExample));
                }
            }
        }
        private string _prefix { get; set; }
        public string Prefix
        {
            get => _prefix;
            set
            {
                if (_prefix != value)
                {
                    (_prefix) = value;

                    Changed(nameof(Prefix));
                    Changed(nameof(RefExample));
                }
            }
        }
        private string _suffix { get; set; }
        public string Suffix
        {
            get => _suffix;
            set
            {
                if (_suffix != value)
                {
                    (_suffix) = value;

                    Changed(nameof(Suffix));
                    Changed(nameof(RefExample));
                }
            }
        }

        public string _greencolour;
        public string GreenColor
        {
            get => _greencolour;
            set
            {
                if (_greencolour != value)
                {
                    // The field takes the new value before the other colours are cleared. When
                    // their setters check whether every colour is empty, they find this one set,
                    // so they clear themselves instead of selecting themselves again.
                    _greencolour = value;
                    if (value == "Yes")
                    {
                        _greencolour = "Yes";
                        BlueColor = "";
                        RedColor = "";
                        PurpleColor = "";
                    }
                    else
                    {
                        // Clearing this colour while no other colour is selected keeps it at
                        // "Yes", so clearing the only choice does not empty the group. For
                        // example, with Green "Yes" and the rest empty, setting GreenColor to ""
                        // stores "Yes" again and still reports the change.
                        if (string.IsNullOrEmpty(BlueColor) && string.IsNullOrEmpty(RedColor) && string.IsNullOrEmpty(PurpleColor))
                        {
                            _greencolour = "Yes";
                        }
                        else
                        {
                            _greencolour = "";
                        }
                    }

                    Changed(nameof(GreenColor));
                }
            }
        }
        public string _bluecolor;
        public string BlueColor
        {
            get => _bluecolor;
            set
            {
                if (_bluecolor != value)
                {
                    // A "Yes" is stored before the other colours are cleared, so each cleared
                    // setter sees this colour set and stores "" instead of falling back to "Yes".
                    if (value == "Yes")
                    {
                        _bluecolor = "Yes";

                        GreenColor = "";
                        RedColor = "";
                        PurpleColor = "";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(GreenColor) && string.IsNullOrEmpty(RedColor) && string.IsNullOrEmpty(PurpleColor))
                        {
                            _bluecolor = "Yes";
                        }
                        else
                        {
                            _bluecolor = "";
                        }
                    }

                    Changed(nameof(BlueColor));
                }
            }
        }
        public string _redcolor;
        public string RedColor
        {
            get => _redcolor;
            set
            {
                if (_redcolor != value)
                {
                    // Example: with Blue "Yes" and the others empty, setting RedColor to "Yes"
                    // stores Red first. BlueColor = "" then finds Red non-empty and stores "" for
                    // Blue, and Green and Purple end empty.
                    if (value == "Yes")
                    {
                        _redcolor = "Yes";

                        GreenColor = "";
                        BlueColor = "";
                        PurpleColor = "";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(GreenColor) && string.IsNullOrEmpty(BlueColor) && string.IsNullOrEmpty(PurpleColor))
                        {
                            _redcolor = "Yes";
                        }
                        else
                        {
                            _redcolor = "";
                        }
                    }

                    Changed(nameof(RedColor));
                }
            }
        }
        public string _purplecolor;
        public string PurpleColor
        {
            get => _purplecolor;
            set
            {
                if (_purplecolor != value)
                {
                    if (value == "Yes")
                    {
                        _purplecolor = "Yes";
                        GreenColor = "";
                        BlueColor = "";
                        RedColor = "";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(GreenColor) && string.IsNullOrEmpty(RedColor) && string.IsNullOrEmpty(BlueColor))
                        {
                            _purplecolor = "Yes";
                        }
                        else
                        {
                            _purplecolor = "";
                        }
                    }

                    Changed(nameof(PurpleColor));
                }
            }
        }

        public bool CanEdit { get => _canEdit; set { if (_canEdit != value) { _canEdit = value; Changed(nameof(CanEdit)); } } }

        /// <summary>
        /// Holds the number behind Red. The string property shows it with ToString, so it reads "0"
        /// until a number is stored.
        /// </summary>
        private int red { get; set; }
        public string Red 
        { 
            get => red.ToString(); 
            set
            {
                int n = 0;
                // Text that does not parse as an int, such as "12a" or "", is ignored: the stored
                // number stays and nothing is reported. "255" stores 255, and "-5" is stored too,
                // because no range is checked here.
                if (int.TryParse(value, out n))
                {
                    red = n;
                    Changed(nameof(Red));
                }

            }
        }
        /// <summary>
        /// The serial properties are plain and call nothing when assigned. After filling them, this
        /// is called to report the RCD, other, earth, insulation and continuity serials as changed.
        /// </summary>
        public void UpdateSerialNos()
        {
            Changed(nameof(RCDSerial));
            Changed(nameof(OtherSerial));
            Changed(nameof(EarthSerial));
            Changed(nameof(InsulationSerial));
            Changed(nameof(ContinuitySerial));
        }

        private int green { get; set; }
        public string Green 
        { 
            get => green.ToString();
            set
            {
                int n = 0;
                if (int.TryParse(value, out n))
                {
                    green = n;
                    Changed(nameof(Green));
                }

            }
        }
        private int blue { get; set; }
        public string Blue 
        { 
            get => blue.ToString();
            set
            {
                int n = 0;
                if (int.TryParse(value, out n))
                {
                    blue = n;
                    Changed(nameof(Blue));
                }

            }
        }

        /// <summary>
        /// Starts every text field at "" so that bindings see empty text rather than null. CanEdit
        /// is already false, so that assignment reports nothing.
        /// </summary>
        public GeneralSettingsViewModel()
        {
            LogoPath = "";
            PrimaryColour = "";
            EarthSerial = "";
            RCDSerial = "";
            ContinuitySerial = "";
            InsulationSerial = "";
            MultifunctionSerial = "";
            OtherSerial = "";
            CanEdit = false;
        }

        private string _autoSync;
        public string AutoSync
        {
            get => _autoSync; set
            {
                if (_autoSync != value)
                {
                    _autoSync = value;
                    // Turning auto sync off ("") also clears SyncOverWifi, and turning it on
                    // ("Yes") sets it. Any other text leaves SyncOverWifi unchanged, and
                    // SyncOverWifi can still be changed separately afterwards.
                    if (_autoSync == "")
                    {
                        SyncOverWifi = "";
                    }
                    else if (_autoSync == "Yes")
                    {
                        SyncOverWifi = "Yes";
                    }

                    Changed(nameof(AutoSync));
                    Changed(nameof(AutoSyncBool));
                }
            }
        }

        private string _syncOverWifi;
        public string SyncOverWifi { get => _syncOverWifi; set { if (_syncOverWifi != value) { _syncOverWifi = value; Changed(nameof(SyncOverWifi)); } } }
        /// <summary>
        /// Reads the field, so it is true only for the exact text "Yes". The AutoSync setter
        /// reports it.
        /// </summary>
        public bool AutoSyncBool { get => _autoSync == "Yes"; }
        /// <summary>
        /// Built on each read, and C# concatenation treats null parts as empty. For example, Prefix
        /// "EIC-", NextNo "0042" and Suffix "/B" give "EIC-0042/B"; with Prefix unset, the result
        /// is "0042/B".
        /// </summary>
        public string RefExample { get => Prefix + NextNo + Suffix; }
    }
}
