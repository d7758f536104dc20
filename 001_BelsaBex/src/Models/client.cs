/*
 * Holds a client's name, reference, address and contact details as a SQLite-mapped row owned by
 * the current user, with LocalUserId taken from Globals.UserProfile when the object is built.
 * Ignored computed properties give display text, a grey-or-black colour and an opacity based on
 * created_on_device, plus a filename-style address key. Validate checks the required fields,
 * HasValues reports whether any text was entered, and GetClients reads the current user's
 * non-deleted clients sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;
using SQLite;
using BelsaBex.TransferModels;

namespace BelsaBex.Models
{
    public class client : base_model
    {
        public string name { get; set; }
        public string reference { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string town { get; set; }
        public string county { get; set; }
        public string postcode { get; set; }
        public string contact_name { get; set; }
        public string contact_no { get; set; }
        public string contact_email { get; set; }
        public bool created_on_device { get; set; }
        public bool stop_delete { get; set; }
        public int LocalUserId { get; set; }

		/// <summary>
		/// Lowercases address1 and turns its spaces into underscores, then joins it to the postcode
		/// in upper case with spaces removed: "12 High St" and "ab1 2cd" give "12_high_st_AB12CD".
		/// A null address1 or postcode throws.
		/// </summary>
		[Ignore]
		public string GetAddressFilename
		{
			get
			{
				return ((address1.ToLower()).Replace(" ", "_")) + "_" + ((postcode.ToUpper()).Replace(" ", ""));
			}

		}

		[Ignore]
		public string AddressStr
        {
            get
            {
                return address1 + ", " + postcode;
            }
        }

        /// <summary>
        /// Rows not created on the device show grey and all others black; Opacity below uses the
        /// same flag, giving 0.4 against 1.0.
        /// </summary>
        [Ignore]
        public string TextColor
        {
            get
            {
                if (created_on_device == false) return "#ababab";
                else return "Black";
            }
        }

		[Ignore]
		public double Opacity
		{
			get
			{
				if (created_on_device == false) return 0.4d;
				else return 1.0d;
			}
		}

		/// <summary>
		/// Every text field starts empty, so Validate and HasValues see "" rather than null.
		/// Reading Globals.UserProfile.id means a profile must be loaded before any client is
		/// built.
		/// </summary>
		public client()
        {
            this.name = "";
            this.reference = "";
            this.address1 = "";
            this.address2 = "";
            this.address3 = "";
            this.town = "";
            this.county = "";
            this.postcode = "";
            this.contact_name = "";
            this.contact_no = "";
            this.contact_email = "";

            this.LocalUserId = Globals.UserProfile.id;
        }

        /// <summary>
        /// Checks name, address1, town and postcode in that order and returns ERROR with the
        /// message for the first one that is missing. Contact and county fields are optional, and a
        /// pass returns SUCCESS with empty data.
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
        /// The user filter runs in the SQLite query. The rows are then loaded, and the IsDeleted
        /// filter and the name ordering happen in memory.
        /// </summary>
        public static List<client> GetClients()
        {
            return AppSettings.Database.Table<client>()
                                       .Where(e => e.LocalUserId == Globals.UserProfile.id)
                                       .ToList()
                                       .Where(x => x.IsDeleted == false)
                                       .OrderBy(e => e.name)
                                       .ToList();
        }

        /// <summary>
        /// True when any of the eleven text fields is non-empty. LocalUserId and the two flags are
        /// not checked, so a newly built client returns false.
        /// </summary>
        public bool HasValues()
        {
            if (!string.IsNullOrEmpty(name) ||
                !string.IsNullOrEmpty(reference) ||
                !string.IsNullOrEmpty(address1) ||
                !string.IsNullOrEmpty(address2) ||
                !string.IsNullOrEmpty(address3) ||
                !string.IsNullOrEmpty(town) ||
                !string.IsNullOrEmpty(county) ||
                !string.IsNullOrEmpty(postcode) ||
                !string.IsNullOrEmpty(contact_name) ||
                !string.IsNullOrEmpty(contact_email) ||
                !string.IsNullOrEmpty(contact_no)
                )
            {
                return true;
            }
            return false;
        }
    }
}
