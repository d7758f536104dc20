/*
 * Holds the state behind an action-log view: a loading flag, the chosen log entry and the list of
 * entries, each raising PropertyChanged only when its stored value changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using BelsaBex.Models;

namespace BelsaBex.Views.Generic;

public class ViewActionLogModel : INotifyPropertyChanged
{
    private bool _loading;
    public bool Loading
    {
        get => _loading;
        set
        {
            if (_loading != value)
            {
                _loading = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Loading)));
            }
        }
    }

    private ActionLog? _selectedLog;
    public ActionLog? SelectedLog
    {
        get => _selectedLog;
        set
        {
            // Compares references rather than Equals, so assigning a different but equal ActionLog
            // still notifies.
            if (!ReferenceEquals(_selectedLog, value))
            {
                _selectedLog = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedLog)));
            }
        }
    }

    private ObservableCollection<ActionLog>? _actions;
    public ObservableCollection<ActionLog>? Actions
    {
        get => _actions;
        set
        {
            // Only replacing the whole collection raises Actions here; item changes arrive through
            // the collection's own CollectionChanged.
            if (!ReferenceEquals(_actions, value))
            {
                _actions = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Actions)));
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
