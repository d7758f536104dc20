/*
 * Filters a client list for a searchable client screen. OriginalClients holds the full list, and
 * each change of Search rebuilds the bound Clients collection from it. SelectedClient and
 * IsSelector keep the derived flags HasSelected and IsNotSelector in step by calling Changed for
 * them as well. OriginalClients needs to be set before Search changes, or the filter produces an
 * empty list.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;

namespace BelsaBex.ViewModels.Settings
{
    public class ClientsViewModel : NotifyBase
    {
        private string search { get; set; } = "";
        public string Search
        {
            get => search;
            set
            {
                if (value != search)
                {
                    search = value;

                    // Call to get with search text and transfer into observablecollection
                    var lists = OriginalClients?.Where(e => e.name.ContainsAnyCase(search) ||
                                                    e.reference.ContainsAnyCase(search) || e.address1.ContainsAnyCase(search) ||
                                                    e.address2.ContainsAnyCase(search) || e.address3.ContainsAnyCase(search) ||
                                                    e.contact_name.ContainsAnyCase(search) || e.town.ContainsAnyCase(search) ||
                                                    e.county.ContainsAnyCase(search) || e.postcode.ContainsAnyCase(search))
                                        .ToList();

                    // When OriginalClients is null or nothing matches, Clients becomes a new empty
                    // collection rather than null, so a bound list shows no rows. For example,
                    // searching "xyz" when no client has that text in any of the nine fields gives
                    // an empty list.
                    if (lists != null && lists.Count > 0)
                    {
                        var cols = new System.Collections.ObjectModel.ObservableCollection<Models.client>();
                        foreach (var l in lists)
                            cols.Add(l);

                        Clients = cols;
                    }
                    else
                    {
                        Clients = new System.Collections.ObjectModel.ObservableCollection<Models.client>();
                    }

                    Changed(nameof(Search));
                    Changed(nameof(Clients));
                }
            }
        }
        private Models.client selectedClient;
        public Models.client SelectedClient
        {
            get => selectedClient; set
            {
                if (selectedClient != value)
                {
                    selectedClient = value;

                    Changed(nameof(SelectedClient));

                    // HasSelected is computed from SelectedClient and has no setter of its own, so
                    // it is reported here whenever the selection changes.
                    Changed(nameof(HasSelected));
                }
            }
        }
        /// <summary>
        /// Holds the full, unfiltered list. Assigning it alone does not refresh Clients, which
        /// changes only when Search or Clients is set.
        /// </summary>
        public List<Models.client> OriginalClients { get; set; }
        private System.Collections.ObjectModel.ObservableCollection<Models.client> clients { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Models.client> Clients
        {
            get => clients; set
            {
                if (value != (clients))
                {
                    (clients) = value;
                    Changed(nameof(Clients));
                }
            }
        }

        public bool HasSelected { get => SelectedClient != null; }
        private bool isSelector;
        public bool IsSelector
        {
            get => isSelector;
            set
            {
                if (isSelector != value)
                {
                    isSelector = value;
                    Changed(nameof(IsSelector));
                    // IsNotSelector reads the same field, so it is reported together with
                    // IsSelector.
                    Changed(nameof(IsNotSelector));
                }
            }
        }

        public bool IsNotSelector => !isSelector;
    }
}
