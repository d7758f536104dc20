namespace BelsaBex.ViewModels.Certificate
{
    /// <summary>
    /// The associated image being added in the AddPhoto modal: its certificate, number, note and
    /// photo.
    /// </summary>
    public class AddPhotoViewModel : NotifyBase
    {
        public int CertificateId { get; set; }

        public int Number { get; set; }

        private string _note = "";
        public string Note
        {
            get => _note;
            set => Set(ref _note, value);
        }

        /// <summary>
        /// Empty until a photo is taken or picked; the image button then writes its path here.
        /// </summary>
        private string _photoURL = "";
        public string PhotoURL
        {
            get => _photoURL;
            set => Set(ref _photoURL, value ?? "");
        }
    }
}
