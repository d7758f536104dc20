namespace BelsaBex.ViewModels.Generic
{
    /// <summary>
    /// The app's own pop-up (PickerView) behind its alerts and pickers: a title, a message, the
    /// choices and the dismiss button. Parts left empty are hidden.
    /// </summary>
    public class PickerViewViewModel : NotifyBase
    {
        /// <summary>
        /// Rows are 46 high; the list shows at most eight before it scrolls.
        /// </summary>
        private const int RowHeight = 46;
        private const int MaxRows = 8;

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                Set(ref _title, value);
                Changed(nameof(HasTitle));
            }
        }

        public bool HasTitle => !string.IsNullOrEmpty(Title);

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                Set(ref _message, value);
                Changed(nameof(HasMessage));
            }
        }

        public bool HasMessage => !string.IsNullOrEmpty(Message);

        private string _dismiss;
        public string Dismiss
        {
            get => _dismiss;
            set => Set(ref _dismiss, value);
        }

        private bool _showDismiss = true;
        public bool ShowDismiss
        {
            get => _showDismiss;
            set => Set(ref _showDismiss, value);
        }

        private IList<string> _items;
        public IList<string> Items
        {
            get => _items;
            set
            {
                Set(ref _items, value);
                Changed(nameof(HasItems));
                Changed(nameof(ListViewHeight));
            }
        }

        public bool HasItems => Items != null && Items.Count > 0;

        public double ListViewHeight => Math.Min(Items?.Count ?? 0, MaxRows) * RowHeight;
    }
}
