/*
 * Holds a contractor's address, contact, governing body, enrolment, branch and logo details as a
 * SQLite-mapped row owned by the current user. Whether a contractor is the default is not kept in
 * the row but in the app setting default_contractor_id; the ignored Default property reads and
 * writes that setting by comparing it with this row's id. Validate, HasValues and GetContractors
 * follow the same required-field, any-text and per-user listing patterns used for clients.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;
using SQLite;
using BelsaBex.TransferModels;

namespace BelsaBex.Models
{
    public class contractor : base_model
    {
        public string name { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string town { get; set; }
        public string county { get; set; }
        public string postcode { get; set; }
        public string governing_body { get; set; }
        public string enrolment_no { get; set; }
        public string branch_no { get; set; }
        public string contact_name { get; set; }
        public string contact_no { get; set; }
        public string contact_email { get; set; }
        public string logo_url { get; set; }
        /// <summary>
        /// A stored column that Default below neither reads nor writes.
        /// </summary>
        public bool IsDefaultAccountContractor { get; set; }
        public int LocalUserId { get; set; }
        public bool stop_delete { get; set; }
        public bool created_on_device { get; set; }

        [Ignore]
        public string AddressStr
        {
            get
            {
                return address1 + ", " + postcode;
            }
        }

        [Ignore]
        public string TextColor
        {
            get
            {
                if (created_on_device == false) return "#ABABAB";
                else return "Black";
            }
        }

        /// <summary>
        /// Because one setting holds one id, at most one contractor reports "Yes": with the setting
        /// at "7", only the row whose id is 7 does. Setting "Yes" writes this id and replaces any
        /// other default. "No" clears the setting only when this row is the current default, and
        /// any other value is ignored.
        /// </summary>
        [Ignore]
        public string Default
        {
            get
            {
                if (AppSettings.GetSetting("default_contractor_id") == this.id.ToString()) return "Yes";
                else return "";
            }
            set
            {
                var isDefault = (AppSettings.GetSetting("default_contractor_id") == this.id.ToString());

                if (value == "Yes" && isDefault == false)
                {
                    AppSettings.SetSetting("default_contractor_id", this.id.ToString(), false);
                }
                else if (value == "No" && isDefault == true)
                {
                    AppSettings.SetSetting("default_contractor_id", "", false);
                }
            }
        }

        /// <summary>
        /// Not stored and not linked to Default; nothing here sets it.
        /// </summary>
        [Ignore]
        public string DefaultStr { get; set; }

        /// <summary>
        /// Most text fields start empty. LocalUserId comes from Globals.UserProfile, which must be
        /// loaded first.
        /// </summary>
        public contractor()
        {
            this.name = "";
            this.address1 = "";
            this.address2 = "";
            this.address3 = "";
            this.town = "";
            this.county = "";
            this.postcode = "";
            this.governing_body = "";
            this.enrolment_no = "";
            this.branch_no = "";
            this.contact_name = "";
            this.contact_no = "";
            this.logo_url = "";

            this.LocalUserId = Globals.UserProfile.id;
        }

        /// <summary>
        /// Same checks in the same order as for clients (name, address1, town, postcode); the first
        /// missing field sets the ERROR message.
        /// </summary>
        public WSResult Validate()
        {
            var response = new WSResult();
            response.status = WSResultStatus.ERROR;

            if (string.IsNullOrEmpty(this.name))
            {
                response.data = "Name is a required field.";
                return response;
            }

            if (string.IsNullOrEmpty(this.address1))
            {
                response.data = "Address 1 is a required field.";
                return response;
            }

            if (string.IsNullOrEmpty(this.town))
            {
                response.data = "Town is a required field.";
                return response;
            }

            if (string.IsNullOrEmpty(this.postcode))
            {
                response.data = "Post Code is a required field.";
                return response;
            }

            response.data = "";
            response.status = WSResultStatus.SUCCESS;
            return response;
        }

        /// <summary>
        /// Here the name ordering is part of the SQLite query along with the user filter. Deleted
        /// rows are dropped in memory afterwards, and the name order is kept.
        /// </summary>
        public static List<contractor> GetContractors()
        {
            return AppSettings.Database.Table<contractor>()
                                       .Where(e => e.LocalUserId == Globals.UserProfile.id)
                                       .OrderBy(e => e.name)
                                       .ToList()
                                       .Where(x => x.IsDeleted == false)
                                       .ToList();
        }

        /// <summary>
        /// True when any of the fourteen text fields, including logo_url and the enrolment and
        /// branch numbers, holds text.
        /// </summary>
        public bool HasValues()
        {
            if (!string.IsNullOrEmpty(name) ||
                !string.IsNullOrEmpty(governing_body) ||
                !string.IsNullOrEmpty(address1) ||
                !string.IsNullOrEmpty(address2) ||
                !string.IsNullOrEmpty(address3) ||
                !string.IsNullOrEmpty(town) ||
                !string.IsNullOrEmpty(county) ||
                !string.IsNullOrEmpty(postcode) ||
                !string.IsNullOrEmpty(contact_name) ||
                !string.IsNullOrEmpty(contact_email) ||
                !string.IsNullOrEmpty(contact_no) ||
                !string.IsNullOrEmpty(enrolment_no) ||
                !string.IsNullOrEmpty(branch_no) ||
                !string.IsNullOrEmpty(logo_url)
                )
            {
                return true;
            }
            return false;
        }
    }
}
