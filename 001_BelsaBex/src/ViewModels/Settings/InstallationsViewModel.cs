/*
 * Filters OriginalInstallations into the bound Installations collection for an installation list.
 * Each change of Search rebuilds it, matching on occupiers, client name, reference, address lines,
 * town, county or postcode. Selection changes also report HasSelected, and IsSelector changes also
 * report IsNotSelector.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Helpers;

namespace BelsaBex.ViewModels.Settings
{
    public class InstallationsViewModel : NotifyBase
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

                    // OriginalInstallations has to be assigned before Search changes, because the
                    // filter reads it directly, along with each installation's client. Every
                    // change creates a new collection instead of editing the existing one, so the
                    // view rebinds to it.
                    Installations = new System.Collections.ObjectModel.ObservableCollection<Models.installation>(OriginalInstallations.Where(e => e.occupiers.ContainsAnyCase(_search) || e.client.name.ContainsAnyCase(_search) ||
                            e.reference.ContainsAnyCase(_search) || e.address1.ContainsAnyCase(_search) || e.address2.ContainsAnyCase(_search) || e.address3.ContainsAnyCase(_search) ||
                                            e.town.ContainsAnyCase(_search) || e.county.ContainsAnyCase(_search) || e.postcode.ContainsAnyCase(_search))
                .ToList());
                    Changed(nameof(Search));
                    Changed(nameof(Installations));
                }
            }
        }
        private Models.installation selectedInstallation;
        public Models.installation SelectedInstallation
        {
            get => selectedInstallation; set
            {
                if (selectedInstallation != value)
                {
                    selectedInstallation = value;

                    Changed(nameof(SelectedInstallation));

                    // HasSelected is derived from SelectedInstallation and has no setter, so the
                    // selection setter reports it.
                    Changed(nameof(HasSelected));
                }
            }
        }
        public List<Models.installation> OriginalInstallations { get; set; }
        /// <summary>
        /// Null until Search or Installations is first set, so the view has no collection before
        /// then.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Models.installation> installations { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Models.installation> Installations
        {
            get => installations; set
            {
                if (value != (installations))
                {
                    (installations) = value;
                    Changed(nameof(Installations));
                }
            }
        }

        public bool HasSelected { get => SelectedInstallation != null; }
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
        /// Read from the same field as IsSelector and reported by the IsSelector setter.
        /// </summary>
        public bool IsNotSelector => !isSelector;
    }
}
