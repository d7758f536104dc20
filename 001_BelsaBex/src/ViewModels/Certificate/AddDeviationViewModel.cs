namespace BelsaBex.ViewModels.Certificate
{
    /// <summary>
    /// The emergency-lighting deviation being added in the AddDeviationModal, and the declaration
    /// types its picker offers.
    /// </summary>
    public class AddDeviationViewModel : NotifyBase
    {
        private IxsaNia.Models.EmergencyLightingDeviation _deviation;
        public IxsaNia.Models.EmergencyLightingDeviation Deviation
        {
            get => _deviation;
            set => Set(ref _deviation, value);
        }

        private List<string> _declarations = new List<string>();
        public List<string> Declarations
        {
            get => _declarations;
            set => Set(ref _declarations, value);
        }
    }
}
