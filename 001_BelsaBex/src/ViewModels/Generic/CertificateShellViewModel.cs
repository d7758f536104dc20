using System.Collections.ObjectModel;
using BelsaBex.Controls;
using BelsaBex.Models;
using IxsaNia.ViewModels.Generic;

namespace BelsaBex.ViewModels.Generic
{
    /// <summary>
    /// The open certificate of the certificate editor and its pages: which page is shown, the
    /// bottom navigation to the pages either side, the validation result, and whether the
    /// certificate is still being created (only the overview, with the type picker) or edited.
    /// </summary>
    public class CertificateShellViewModel : NotifyBase
    {
        /// <summary>
        /// The types a new certificate can be; the texts are the ones certificate.TypeString maps
        /// to a type and edition.
        /// </summary>
        public List<string> CertificateTypes { get; } = new List<string>
        {
            "EICR (Amd 2 - 2022)",
            "EIC (Amd 2 - 2022)",
            "MW (Amd 2 - 2022)",
            "Emergency Lighting Completion Certificate (Small)",
            "Emergency Lighting Completion Certificate (Large)",
            "Emergency Lighting Existing Site Compliance Certificate",
            "Emergency Lighting Period Inspection & Testing Certificate",
        };

        private certificate _certificate;
        public certificate Certificate
        {
            get => _certificate;
            set
            {
                if (_certificate != value)
                {
                    Set(ref _certificate, value);
                    Changed(nameof(CreateMode));
                    Changed(nameof(EditMode));
                    Changed(nameof(AllowNoteCode));
                }
            }
        }

        /// <summary>
        /// A certificate not yet stored is being created.
        /// </summary>
        public bool CreateMode => Certificate == null || Certificate.id == 0;

        public bool EditMode => !CreateMode;

        /// <summary>
        /// Amendment 2 observations may also take the X and note codes.
        /// </summary>
        public bool AllowNoteCode => Certificate?.Version == "18.2";

        public ObservableCollection<SliderPage> Pages { get; } = new ObservableCollection<SliderPage>();

        private SliderPage _currentPage;
        public SliderPage CurrentPage
        {
            get => _currentPage;
            private set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    Changed();
                }
            }
        }

        private int _currentIndex = -1;

        /// <summary>
        /// The page shown. Moving saves the page left and loads the page shown, as each view
        /// keeps its own fields.
        /// </summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                if (Pages.Count == 0)
                {
                    return;
                }
                value = Math.Clamp(value, 0, Pages.Count - 1);
                if (value == _currentIndex && Pages[value] == CurrentPage)
                {
                    return;
                }
                // A page already taken out of the list (a deleted board) is not saved.
                if (CurrentPage != null && Pages.Contains(CurrentPage))
                {
                    (CurrentPage.View as ISliderView)?.Save();
                }
                _currentIndex = value;
                CurrentPage = Pages[value];
                (CurrentPage.View as ISliderView)?.Load();
                Changed();
                UpdateBottomNav();
            }
        }

        public string PrevTitle => _currentIndex > 0 ? Pages[_currentIndex - 1].NavTitle : "";

        public string NextTitle => _currentIndex >= 0 && _currentIndex < Pages.Count - 1 ? Pages[_currentIndex + 1].NavTitle : "";

        public bool HasPrev => _currentIndex > 0;

        public bool HasNext => _currentIndex >= 0 && _currentIndex < Pages.Count - 1;

        /// <summary>
        /// Refreshes the bottom navigation after the pages or their titles changed: the labels of
        /// the pages either side, and a renamed board's short title.
        /// </summary>
        public void UpdateBottomNav()
        {
            // Pages added or taken out before the page shown move it along the list.
            var shown = CurrentPage == null ? -1 : Pages.IndexOf(CurrentPage);
            if (shown >= 0)
            {
                _currentIndex = shown;
            }
            else if (_currentIndex >= Pages.Count)
            {
                _currentIndex = Pages.Count - 1;
            }
            foreach (var page in Pages)
            {
                if (page.IsBoard)
                {
                    page.NavTitle = page.PageTitle;
                }
            }
            Changed(nameof(CurrentIndex));
            Changed(nameof(PrevTitle));
            Changed(nameof(NextTitle));
            Changed(nameof(HasPrev));
            Changed(nameof(HasNext));
        }

        private ValidationDisplayModel _validationInfo;
        public ValidationDisplayModel ValidationInfo
        {
            get => _validationInfo;
            set
            {
                Set(ref _validationInfo, value);
                Changed(nameof(HasValidationInfo));
            }
        }

        public bool HasValidationInfo => ValidationInfo != null;

        public bool HasDocuments => Certificate?.documents?.Any(e => e.DeleteMe == "Yes") ?? false;

        /// <summary>
        /// A document was marked or unmarked for deletion.
        /// </summary>
        public void UpdateHasDocuments()
        {
            Changed(nameof(HasDocuments));
        }
    }
}
