/*
 * Holds an installation's occupiers, address and contact details as a SQLite-mapped row owned by
 * the current user and linked to a client. Only client_id and ClientExternalReference are stored.
 * The client object itself is ignored by SQLite and is attached by LoadClient, which
 * GetInstallations calls for each installation it returns. The client setter keeps both stored
 * link fields in step with the attached object. Validate requires that object, so an installation
 * read straight from the table needs its client loaded or assigned before it can pass validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;
using SQLite;
using BelsaBex.TransferModels;

namespace BelsaBex.Models
{
    public class installation : base_model
    {
        /// <summary>
        /// Backing field for the client property. As a private field it is not mapped, so it stays
        /// null on rows read from the database until LoadClient or the setter fills it.
        /// </summary>
        private client _client;
        public string occupiers { get; set; }
        public string reference { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string town { get; set; }
        public string county { get; set; }
        public string postcode { get; set; }
        public int client_id { get; set; }
        public string contact_no { get; set; }
        public string contact_email { get; set; }
        public string ClientExternalReference { get; set; }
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
                if (created_on_device == false) return "#ababab";
                else return "Black";
            }
        }

        /// <summary>
        /// Assigning a client copies its id and ExternalReference into the stored fields, and
        /// assigning null resets them to 0 and "". When a client is already attached, a different
        /// object with the same id is ignored: with client 5 attached, assigning another instance
        /// with id 5 keeps the old object and its ExternalReference.
        /// </summary>
        [Ignore]
        public client client 
        { 
            get
            {
                return _client;
            }
            set
            {
                if (_client == null)
                {
                    _client = value;
                    if (_client == null)
                    {
                        client_id = 0;
                        ClientExternalReference = "";
                    }
                    else
                    {
                        client_id = _client.id;
                        ClientExternalReference = _client.ExternalReference;
                    }
                }
                else
                {
                    if (value == null)
                    {
                        _client = null;
                        client_id = 0;
                        ClientExternalReference = "";
                    }
                    else if (value.id != _client.id)
                    {
                        _client = value;
                        client_id = _client.id;
						ClientExternalReference = _client.ExternalReference;
					}					
                }
            }
        }

		[Ignore]
		public string GetAddressFilename
		{
			get
			{
				return ((address1.ToLower()).Replace(" ", "_")) + "_" + ((postcode.ToUpper()).Replace(" ", ""));
			}

		}

		public installation()
        {
            this.occupiers = "";
            this.reference = "";
            this.address1 = "";
            this.address2 = "";
            this.address3 = "";
            this.town = "";
            this.county = "";
            this.postcode = "";
            this.client_id = 0;
            this.contact_no = "";

            this.LocalUserId = Globals.UserProfile.id;
        }

        public WSResult Validate()
        {
            var response = new WSResult();
            response.status = WSResultStatus.ERROR;

            if (string.IsNullOrEmpty(this.occupiers))
            {
                response.data = "Occupier is a required field.";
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

            // Checks the attached object, not client_id, so a row with client_id 5 but no loaded
            // client still fails here.
            if (this.client == null || this.client.id == 0)
            {
                response.data = "Client is a required field.";
                return response;
            }

            response.data = "";
            response.status = WSResultStatus.SUCCESS;
            return response;
        }

        /// <summary>
        /// Without an external reference the match is by id alone; with one, the first client
        /// matching either the id or the reference is taken. The result goes through the client
        /// setter, so if nothing matches and no client is attached, client_id becomes 0 and
        /// ClientExternalReference becomes "". Neither lookup filters by LocalUserId or IsDeleted.
        /// </summary>
        void LoadClient()
        {
            if (string.IsNullOrEmpty(this.ClientExternalReference))
                this.client = AppSettings.Database.Table<client>().FirstOrDefault(e => e.id == this.client_id);
            else
                this.client = AppSettings.Database.Table<client>().FirstOrDefault(e => e.id == this.client_id
								|| e.ExternalReference == this.ClientExternalReference);
        }

        /// <summary>
        /// The user filter runs in SQLite. Deleted rows are removed in memory and the rest are
        /// sorted by occupiers, then each result runs its own client query.
        /// </summary>
        public static List<installation> GetInstallations()
        {
            List<installation> list = AppSettings.Database.Table<installation>()
                                       .Where(e => e.LocalUserId == Globals.UserProfile.id)
                                       .ToList()
                                       .Where(x => x.IsDeleted == false)
                                       .OrderBy(e => e.occupiers)
                                       .ToList();

            foreach (var inst in list)
            {
                inst.LoadClient();
            }

            return list;
        }

        /// <summary>
        /// True when any text field holds text or client_id is above zero. The unstored client
        /// object is not checked, only the id.
        /// </summary>
        public bool HasValues()
        {
            if (!string.IsNullOrEmpty(occupiers) ||
                !string.IsNullOrEmpty(reference) ||
                !string.IsNullOrEmpty(address1) ||
                !string.IsNullOrEmpty(address2) ||
                !string.IsNullOrEmpty(address3) ||
                !string.IsNullOrEmpty(town) ||
                !string.IsNullOrEmpty(county) ||
                !string.IsNullOrEmpty(postcode) ||
                !string.IsNullOrEmpty(contact_email) ||
                !string.IsNullOrEmpty(contact_no) ||
                client_id > 0
                )
            {
                return true;
            }
            return false;
        }
    }
}
