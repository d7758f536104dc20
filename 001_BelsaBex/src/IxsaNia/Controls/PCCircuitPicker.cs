/*
 * Extends the base auto-entry with a two-way bindable circuit value, and narrows the grid's third
 * column to a fixed width of two.
 */
using BelsaBex.Controls;
using BelsaBex.Models;

namespace IxsaNia.Controls;
public class PCCircuitPicker : IxsaNiaAutoEntry
{
    public PCCircuitPicker()
    {
        ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Absolute);
    }
  
    public circuit Circuit
    {
        get { return (circuit)GetValue(CircuitProperty); }
        set { SetValue(CircuitProperty, value); }
    }
    public static readonly BindableProperty CircuitProperty = BindableProperty.Create("Circuit", typeof(circuit), typeof(PCCircuitPicker), defaultBindingMode: BindingMode.TwoWay);
    public string FieldName
    {
        // Stored on the inner entry's ClassId, so Entry must be set before this is read or
        // written.
        get { return Entry!.ClassId; }
        set { Entry!.ClassId = value; }
    }
}
