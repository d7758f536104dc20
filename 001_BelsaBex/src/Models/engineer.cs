/*
 * Holds an engineer row stored through SQLite and scoped to the signed-in user by LocalUserId,
 * together with its contractor and its serial-number fields. GetEngineers loads the current user's
 * non-deleted engineers sorted by name, flags the one whose email matches the given address, and
 * resolves each engineer's contractor by id or external reference. The contractor property keeps
 * contractor_id and RelatedCompanyExternalReference in step with the held object. Validate reads
 * that object, so a contractor must be set or loaded before validating.
 */
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BelsaBex.Models
{
    public class engineer : base_model, INotifyPropertyChanged
    {
        private contractor _contractor;
        public event PropertyChangedEventHandler PropertyChanged;
        public string name { get; set; }
        public string position { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string town { get; set; }
        public string county { get; set; }
        public string postcode { get; set; }
        public int contractor_id { get; set; }
        public string contact_no { get; set; }
        public string signature_url { get; set; }
        public string contact_email { get; set; }
        public string serial_multifunction { get; set; }
        public string serial_continuity { get; set; }
        public string serial_resistance { get; set; }
        public string serial_earth_fault { get; set; }
        public string serial_rcd { get; set; }
        public string serial_other { get; set; }

        /// <summary>
        /// Set from Globals.UserProfile.id in the constructor; GetEngineers only returns rows whose
        /// value matches the current profile id.
        /// </summary>
        public int LocalUserId { get; set; }

        public bool stop_delete { get; set; }
        public string RelatedCompanyExternalReference { get; set; }
        public bool created_on_device { get; set; }


        #region "TABLE EXCLUDED PROPERTIES"
        [SQLite.Ignore]
        public string AddressStr { get { return address1 + ", " + postcode; } }
        [SQLite.Ignore]
        public string TextColor 
        { 
            get 
            { 
                // Rows not created on the device render in a grey hex colour, device-created ones
                // in black.
                if (!created_on_device) return "#ababab";
                return "Black";
            } 
            set { } 
        }
        [SQLite.Ignore]
        public string Default 
        { 
            get 
            {
                // Gives "Yes" when contact_email equals the stored username setting, ignoring
                // case; ShowDefault turns that into a bool.
                if (AppSettings.GetSetting("username").ToLower() == contact_email.ToLower()) return "Yes";
                return "";
            }
            set { }
        }
        [SQLite.Ignore]
        public bool ShowDefault
        {
            get 
            {
                if (Default == "Yes") return true;
                return false;
            }
        }

        [SQLite.Ignore]
        public contractor contractor
        {
            get
            {
                return this._contractor;
            }
            set
            {
                // Null clears the stored link. Once a contractor is held, the id and external
                // reference are rewritten only when the new contractor's id differs.
                if (this._contractor == null)
                {
                    // With nothing held, any value is taken as it is, and its id and
                    // ExternalReference, or 0 and empty for null, are copied into the stored
                    // columns.
                    this._contractor = value;
                    if (this._contractor == null)
                    {
                        this.contractor_id = 0;
                        this.RelatedCompanyExternalReference = "";
                    }
                    else
                    {
                        this.contractor_id = this._contractor.id;
                        this.RelatedCompanyExternalReference = this._contractor.ExternalReference;
                    }
                }
                else
                {
                    if (value == null)
                    {
                        this._contractor = null;
                        this.contractor_id = 0;
                        this.RelatedCompanyExternalReference = "";
                    }
                    else if (value.id != this._contractor.id)
                    {
                        // A value with the same id as the held contractor is ignored, so the
                        // existing object and its reference stay even if the new object's
                        // ExternalReference differs.
                        this._contractor = value;
                        this.contractor_id = this._contractor.id;
                        this.RelatedCompanyExternalReference = this._contractor.ExternalReference;
                    }
                }
            }
        }
        [SQLite.Ignore]
        public byte[] signature_bytes { get; set; }

        [SQLite.Ignore]
        public string DefaultEngineer { get; set; }
        #endregion

        public engineer()
        {
            this.name = "";
            this.position = "";
            this.address1 = "";
            this.address2 = "";
            this.address3 = "";
            this.town = "";
            this.county = "";
            this.postcode = "";
            this.contractor_id = 0;
            this.contact_no = "";
            this.signature_url = "";
            this.contact_email = "";
            this.serial_continuity = "";
            this.serial_earth_fault = "";
            this.serial_multifunction = "";
            this.serial_other = "";
            this.serial_rcd = "";
            this.serial_resistance = "";
            // Tags the new row with the current profile id, so Globals.UserProfile must be set
            // before any engineer is constructed.
            this.LocalUserId = Globals.UserProfile.id;

        }

        /// <summary>
        /// Checks name, position and contractor in that order and returns at the first failure,
        /// with status ERROR and the message in data; on success data is empty and status is
        /// SUCCESS. The contractor check reads the held object, so a non-zero contractor_id alone
        /// fails until the contractor property is set or LoadContractor has run.
        /// </summary>
        public WSResult Validate()
        {
            WSResult result = new WSResult();
            result.status = WSResultStatus.ERROR;
            if (string.IsNullOrEmpty(this.name))
            {
                result.data = "Name is a required field.";
                return result;
            }
            if (string.IsNullOrEmpty(this.position))
            {
                result.data = "Position is a required field.";
                return result;
            }
            if (this.contractor == null || this.contractor.id == 0)
            {
                result.data = "Contractor is a required field.";
                return result;
            }
            result.data = "";
            result.status = WSResultStatus.SUCCESS;
            return result;
        }

        private void LoadContractor()
        {
            // Matches a contractor by id, or by external reference when one is stored.
            // FirstOrDefault yields null when nothing matches, and the setter turns that into
            // contractor_id 0 and an empty reference.
            int contractorId = this.contractor_id;
            string reference = this.RelatedCompanyExternalReference;
            bool hasReference = !string.IsNullOrEmpty(reference);
            // Goes through the setter, so a row found only by reference rewrites contractor_id:
            // stored id 3 with no contractor 3, plus a reference held by contractor 7, leaves
            // contractor_id 7.
            this.contractor = AppSettings.Database.Table<contractor>().Where(e => e.id == contractorId || (hasReference && e.ExternalReference == reference)).FirstOrDefault();
        }

        public static List<engineer> GetEngineers(string engineerEmail = "")
        {
            // The user filter runs in the SQLite query; the IsDeleted check and the name ordering
            // run in memory on the loaded list.
            List<engineer> engineers = AppSettings.Database.Table<engineer>().Where(e => e.LocalUserId == Globals.UserProfile.id).ToList().Where(x => !x.IsDeleted).OrderBy(e => e.name).ToList();
            foreach (engineer engineer in engineers)
            {
                // The email match is trimmed and case-insensitive. It only sets created_on_device
                // on the returned objects, which changes their TextColor, and writes nothing back.
                if (!string.IsNullOrEmpty(engineerEmail) && engineer.contact_email.ToLower().Trim() == engineerEmail.ToLower().Trim())
                {
                    engineer.created_on_device = true;
                }
                engineer.LoadContractor();
            }
            return engineers;
        }

        public void UpdateSerialNos()
        {
            // Auto-properties raise nothing when assigned, so this notifies bindings for five
            // serial fields after they have been set directly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("serial_rcd"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("serial_other"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("serial_earth_fault"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("serial_resistance"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("serial_continuity"));
        }

        public bool HasValues()
        {
            // True when any listed text field is non-empty; contractor_id, LocalUserId and the
            // flags are not considered, so a freshly constructed engineer returns false.
            if (!string.IsNullOrEmpty(this.name) ||
                !string.IsNullOrEmpty(this.position) ||
                !string.IsNullOrEmpty(this.address1) ||
                !string.IsNullOrEmpty(this.address2) ||
                !string.IsNullOrEmpty(this.address3) ||
                !string.IsNullOrEmpty(this.town) ||
                !string.IsNullOrEmpty(this.county) ||
                !string.IsNullOrEmpty(this.postcode) ||
                !string.IsNullOrEmpty(this.serial_multifunction) ||
                !string.IsNullOrEmpty(this.contact_email) ||
                !string.IsNullOrEmpty(this.contact_no) ||
                !string.IsNullOrEmpty(this.serial_other) ||
                !string.IsNullOrEmpty(this.serial_rcd) ||
                !string.IsNullOrEmpty(this.signature_url) ||
                !string.IsNullOrEmpty(this.serial_earth_fault) ||
                !string.IsNullOrEmpty(this.serial_resistance) ||
                !string.IsNullOrEmpty(this.serial_continuity))
            {
                return true;
            }
            return false;
        }
    }
}
