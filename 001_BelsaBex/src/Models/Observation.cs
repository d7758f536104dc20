using SQLite;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using Color = Microsoft.Maui.Graphics.Color;

namespace BelsaBex.Models;

public class observation : base_model, INotifyPropertyChanged
{
    public int certificate_id { get; set; }
    public int schedule_item_id { get; set; }
    public int circuit_id { get; set; }
    public string comment { get; set; }
    public ScheduleResult result { get; set; }
    public int number { get; set; }
    public string photo_url { get; set; }

    public observation()
    {
        certificate_id = 0;
        schedule_item_id = 0;
        circuit_id = 0;
        comment = "";
        result = ScheduleResult.Blank;
        number = 0;
        photo_url = "";
    }
    /// <summary>
    /// Delete is offered whenever no schedule item is linked, even if a circuit is; Enabled needs
    /// both ids to be 0.
    /// </summary>
    [Ignore]
    public bool ShowDelete
    {
        get { return  schedule_item_id == 0; }
    }
    [Ignore]
    public string AllowX { get; set; }
    [Ignore]
    public string AllowNote { get; set; }
    /// <summary>
    /// Follows Enabled only; writes are discarded.
    /// </summary>
    [Ignore]
    public Color EditorBackgroundColor
    {
        get
        {
            if (!Enabled)
            {
                return Color.FromArgb("#c0c0c0");/// silver color for disabled state
            }
            return Colors.White; /// white color for enabled state
        }
        set
        {
        }
    }

    /// <summary>
    /// The [Ignore] keeps SQLite-net from adding a Number column beside number, which SQLite would
    /// treat as the same name.
    /// </summary>
    [Ignore]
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
    [Ignore]
    public bool Enabled
    {
        get
        {
            return schedule_item_id == 0 && circuit_id == 0; // Only enabled if the schedule item and circuit IDs are 0 (i.e. a standalone observation)
        }
    }
    [Ignore]
    public bool Disabled
    {
        get
        {
            return schedule_item_id != 0 || circuit_id != 0 ; // Disabled if either schedule item or circuit ID is not 0 (i.e. linked to a schedule item or circuit)
        }
    }

    /// <summary>
    /// Held in memory only; the stored row keeps photo_url.
    /// </summary>
    [Ignore]
    public byte[] image_bytes { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// Notifies the UI that the enabled state and editor colour may have changed.
    public void UpdateEnabled()
    {
        // The ids raise no notification themselves, so call this after changing schedule_item_id
        // or circuit_id.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Disabled)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EditorBackgroundColor)));
    }
}
