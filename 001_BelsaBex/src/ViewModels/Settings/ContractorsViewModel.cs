/*
 * Filters OriginalContractors into the bound Contractors collection for a contractor list screen.
 * Setting Search filters straight away when OriginalContractors exists. DoSearch reruns a filter
 * with the stored text, so it can refresh Contractors after OriginalContractors is assigned or
 * replaced. SelectedContractor and IsSelector report only their own changes.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;

namespace BelsaBex.ViewModels.Settings
{
    public class ContractorsViewModel : NotifyBase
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
                    // When OriginalContractors is null, the new text is still stored, but nothing
                    // is reported and Contractors keeps its old contents. A later DoSearch call
                    // applies the stored text.
                    if (OriginalContractors != null)
                    {
                        Contractors = new System.Collections.ObjectModel.ObservableCollection<Models.contractor>(OriginalContractors.Where(e => e.name.ContainsAnyCase(search) ||
                            e.postcode.ContainsAnyCase(search) || e.address1.ContainsAnyCase(search) ||
                            e.town.ContainsAnyCase(search) || e.county.ContainsAnyCase(search) || e.postcode.ContainsAnyCase(search))
                            .ToList());
                        Changed(nameof(Search));
                        Changed(nameof(Contractors));
                    }
                }
            }
        }

        /// <summary>
        /// Returns without any change when OriginalContractors is null. Otherwise it builds a fresh
        /// collection from the contractors whose name, address1, town, county or postcode match the
        /// stored search text, replaces Contractors with it, and reports both Search and
        /// Contractors.
        /// </summary>
        public void DoSearch()
        {
            if (OriginalContractors == null)
                return;

            Contractors = new System.Collections.ObjectModel.ObservableCollection<Models.contractor>(OriginalContractors.Where(x => x.name.ContainsAnyCase(search) ||
                x.name.ContainsAnyCase(search) || x.address1.ContainsAnyCase(search) ||
                x.town.ContainsAnyCase(search) || x.county.ContainsAnyCase(search) || x.postcode.ContainsAnyCase(search))
                .ToList());
            Changed(nameof(Search));
            Changed(nameof(Contractors));
        }
        private Models.contractor selectedContractor;
        public Models.contractor SelectedContractor
        {
            get => selectedContractor; set
            {
                if (selectedContractor != value)
                {
                    selectedContractor = value;

                    Changed(nameof(SelectedContractor));
                }
            }
        }
        public List<Models.contractor> OriginalContractors { get; set; }
        /// <summary>
        /// Starts as an empty collection, so the view sees an empty list rather than null before
        /// any search runs.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Models.contractor> contractors = new System.Collections.ObjectModel.ObservableCollection<Models.contractor>();
        public System.Collections.ObjectModel.ObservableCollection<Models.contractor> Contractors
        {
            get => contractors; set
            {
                if (value != (contractors))
                {
                    (contractors) = value;
                    Changed(nameof(Contractors));
                }
            }
        }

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
                }
            }
        }

        /// <summary>
        /// Computed on each read from the same field as IsSelector.
        /// </summary>
        public bool IsNotSelector => !isSelector;
    }
}
