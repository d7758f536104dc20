/*
 * Supplies view models with property-change notification, a loading flag paired with its inverse,
 * and a version string taken from VersionManager.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BelsaBex.Helpers;

namespace BelsaBex.ViewModels
{
    public class NotifyBase : INotifyPropertyChanged
    {
        public static string Version
        {
            get
            {
                return VersionManager.Version;
            }
        }

        private bool _loading;

        public bool Loading
        {
            get
            {
                return _loading;
            }
            set
            {
                // Assigning the current value raises nothing, and a real change raises both
                // Loading and NotLoading, because NotLoading is computed from the same field.
                if (value != _loading)
                {
                    _loading = value;
                    Changed("Loading");
                    Changed("NotLoading");
                }
            }
        }

        public bool NotLoading
        {
            get
            {
                return !_loading;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Changed([CallerMemberName] string name = "")
        {
            // An empty or null name raises no event, so nothing is announced when no member name
            // is supplied.
            if (!string.IsNullOrEmpty(name))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Stores a property's new value in its field and raises the property's change.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            // Set raises the event even when the new value equals the stored one.
            field = value;
            Changed(name);
        }
    }

}
