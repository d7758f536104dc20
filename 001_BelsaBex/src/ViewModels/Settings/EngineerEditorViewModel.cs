/*
 * Backs an engineer editor. The constructor fills Contractors from
 * Models.contractor.GetContractors so that a contractor can be picked, and IsAdding treats a null
 * engineer or id 0 as new. Three flags control how the signature is displayed and call Changed
 * only when their value differs. Signature and Contractors call nothing when assigned.
 */
namespace BelsaBex.ViewModels.Settings
{
    public class EngineerEditorViewModel : NotifyBase
    {
        public Models.engineer Engineer { get; set; } = new Models.engineer();
        /// <summary>
        /// Starts true, so the signature area is shown until it is set otherwise.
        /// </summary>
        private bool showSignature = true;

        public EngineerEditorViewModel()
        {
            // Runs once at construction, so contractors added later do not appear in this
            // collection unless it is reassigned.
            Contractors = new System.Collections.ObjectModel.ObservableCollection<Models.contractor>(Models.contractor.GetContractors());
        }

        public bool IsAdding => (Engineer == null) || Engineer.id == 0;
        public bool ISEditing => !IsAdding;
        public string Signature { get; set; }
        public bool ShowSignature
        {
            get => showSignature;
            set
            {
                if (value != showSignature)
                {
                    showSignature = value;
                    Changed(nameof(ShowSignature));
                }
            }
        }
        private bool hideSignatureBox;
        public bool HidesignatureBox
        { 
            get => hideSignatureBox;
            set
            {
                if (value != hideSignatureBox)
                {
                    hideSignatureBox = value;
                    Changed(nameof(HidesignatureBox));
                }
            }
        }
        private bool showSignatureImage;
        public bool ShowSignatureImage
        {
            get => showSignatureImage;
            set
            {
                if (value != showSignatureImage)
                {
                    showSignatureImage = value;
                    Changed(nameof(ShowSignatureImage));
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<Models.contractor> Contractors { get; set; }
    }
}
