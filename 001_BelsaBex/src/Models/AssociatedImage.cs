/*
 * Holds a photo record tied to a certificate ID, stored through SQLite, with a bindable Number
 * that notifies listeners when it changes.
 */
using System.ComponentModel;

namespace BelsaBex.Models;

public class AssociatedImage : base_model, INotifyPropertyChanged
{
    public AssociatedImage()
    {
        certificate_id = 0;
        note = "";
        number = 0;
        photo_url = "";
    }
    public int certificate_id { get; set; }
    public string note { get; set; }
    public int number { get; set; }
    public string photo_url { get; set; }

    /// <summary>
    /// Ignored by SQLite because it wraps number; only this setter raises PropertyChanged, and only
    /// when the value actually changes.
    /// </summary>
    [SQLite.Ignore]
    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            if (number != value)
            {
                number = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Number)));
            }
        }
    }

    /// <summary>
    /// Not persisted, so it holds image data in memory only.
    /// </summary>
    [SQLite.Ignore]
    public byte[] image_bytes { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
}
