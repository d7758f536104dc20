using System.ComponentModel;
using SQLite;

namespace BelsaBex.Models
{
    /// <summary>
    /// The outcome and comment of one schedule item on one certificate. The columns match
    /// ScheduleResultDto (whose scheduleresult is this result as an int). The schedule pages bind
    /// Result and Comment, which write the columns and raise PropertyChanged.
    /// </summary>
    public class schedule_result : base_model, INotifyPropertyChanged
    {
        public schedule_result()
        {
            schedule_item_id = 0;
            certificate_id = 0;
            result = ScheduleResult.Blank;
            comment = "";
        }

        public int schedule_item_id { get; set; }
        public int certificate_id { get; set; }
        public ScheduleResult result { get; set; }
        public string comment { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [Ignore]
        public ScheduleResult Result
        {
            get => result;
            set
            {
                if (result != value)
                {
                    result = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Result)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(result)));
                }
            }
        }

        [Ignore]
        public string Comment
        {
            get => comment;
            set
            {
                if (comment != value)
                {
                    comment = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Comment)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(comment)));
                }
            }
        }
    }
}
