/*
 * Filters OriginalEngineers into the bound Engineers collection for an engineer list screen.
 * Setting Search stores the text and hands off to DoSearch, which can also be called directly
 * after OriginalEngineers is assigned. The selector and modal flags decide which header buttons
 * the view shows.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;

namespace BelsaBex.ViewModels.Settings
{
    public class EngineersViewModel : NotifyBase
    {
        private string _search { get; set; } = "";
        public string Search
        {
            get => _search;
            set
            {
                if (value != (_search))
                {
                    (_search) = value;

                    DoSearch();
                }
            }
        }

        /// <summary>
        /// Does nothing, and reports nothing, when OriginalEngineers is null. Otherwise it keeps
        /// the engineers whose name, position, contractor name, address lines, town, county or
        /// postcode match the search text. It then replaces Engineers with a fresh collection of
        /// those matches.
        /// </summary>
        public void DoSearch()
        {
            if (OriginalEngineers == null)
                return;

            Engineers = new System.Collections.ObjectModel.ObservableCollection<Models.engineer>(OriginalEngineers.Where(e => e.name.ContainsAnyCase(_search) ||
                                            e.position.ContainsAnyCase(_search) || e.contractor.name.ContainsAnyCase(_search)
                                            || e.address1.ContainsAnyCase(_search) || e.address2.ContainsAnyCase(_search) || e.address3.ContainsAnyCase(_search) ||
                                            e.town.ContainsAnyCase(_search) || e.county.ContainsAnyCase(_search) || e.postcode.ContainsAnyCase(_search))
                .ToList());
            Changed(nameof(Search));
            Changed(nameof(Engineers));
        }

        public int CurrentContractorIndex { get; set; }
        private Models.engineer selectedEngineer;
        public Models.engineer SelectedEngineer
        {
            get => selectedEngineer; set
            {
                if (selectedEngineer != value)
                {
                    selectedEngineer = value;

                    Changed(nameof(SelectedEngineer));
                }
            }
        }
        public List<Models.engineer> OriginalEngineers { get; set; }
        private System.Collections.ObjectModel.ObservableCollection<Models.engineer> engineers { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Models.engineer> Engineers
        {
            get => engineers; set
            {
                if (value != (engineers))
                {
                    (engineers) = value;
                    Changed(nameof(Engineers));
                }
            }
        }

        /// <summary>
        /// Computed on each read from SelectedEngineer.
        /// </summary>
        public bool HasSelected { get => SelectedEngineer != null; }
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
                    Changed(nameof(IsNotSelector));
                }
            }
        }
        /// <summary>
        /// A plain property that calls nothing when assigned, so it has to be set before the view
        /// reads ShowHomeIcon and ShowClose.
        /// </summary>
        public bool IsModal { get; set; } = false;

        /// <summary>
        /// These two values are always opposite. With isSelector false and IsModal false, the home
        /// icon shows and close is hidden; if either flag is true, close shows instead.
        /// </summary>
        public bool ShowHomeIcon => !isSelector && !IsModal;
        public bool ShowClose => isSelector || IsModal;
        public bool IsNotSelector => !isSelector;
    }
}
