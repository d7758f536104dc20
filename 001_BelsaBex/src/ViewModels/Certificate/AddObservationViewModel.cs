using BelsaBex.Models;

namespace BelsaBex.ViewModels.Certificate
{
    /// <summary>
    /// The observation being added in the AddObservation modal: its certificate, number, comment,
    /// code and photo. The X and note codes are offered when the open certificate allows them.
    /// </summary>
    public class AddObservationViewModel : NotifyBase
    {
        public int CertificateId { get; set; }

        public int Number { get; set; }

        private string _comment = "";
        public string Comment
        {
            get => _comment;
            set => Set(ref _comment, value);
        }

        private ScheduleResult _result = ScheduleResult.Blank;
        public ScheduleResult Result
        {
            get => _result;
            set => Set(ref _result, value);
        }

        /// <summary>
        /// Empty until a photo is taken or picked; the photo button then writes its path here.
        /// </summary>
        private string _photoURL = "";
        public string PhotoURL
        {
            get => _photoURL;
            set => Set(ref _photoURL, value ?? "");
        }

        public bool AllowNoteCode => Views.Generic.CertificateShell.Instance?.ViewModel.AllowNoteCode ?? false;

        public bool AllowXCode => AllowNoteCode;
    }
}
