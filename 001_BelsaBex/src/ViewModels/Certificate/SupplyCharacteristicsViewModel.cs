namespace BelsaBex.ViewModels.Certificate
{
    /// <summary>
    /// The supply shown on the supply characteristics and particulars pages: the main supply
    /// (Number 0) or an additional one (Number 1 and up), with the page title and job number.
    /// </summary>
    public class SupplyCharacteristicsViewModel : NotifyBase
    {
        private Models.supply _supply;
        public Models.supply Supply
        {
            get => _supply;
            set => Set(ref _supply, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }

        private string _jobNo;
        public string JobNo
        {
            get => _jobNo;
            set => Set(ref _jobNo, value);
        }

        private int _number;
        public int Number
        {
            get => _number;
            set => Set(ref _number, value);
        }
    }
}
