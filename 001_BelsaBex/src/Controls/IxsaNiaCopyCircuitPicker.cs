using BelsaBex.Models;

namespace BelsaBex.Controls
{
    /// <summary>
    /// The "copy data to" list of a circuit row. Circuit is the row's circuit; picking another
    /// circuit from ItemsSource (the board's circuits) copies this row's data onto it.
    /// </summary>
    public class IxsaNiaCopyCircuitPicker : Picker
    {
        public static readonly BindableProperty CircuitProperty =
            BindableProperty.Create(nameof(Circuit), typeof(circuit), typeof(IxsaNiaCopyCircuitPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// Raised after a copy, so the page can save the circuits and refresh the list.
        /// </summary>
        public event EventHandler CopyCompleted;

        public IxsaNiaCopyCircuitPicker()
        {
            FontSize = 12;
            TextColor = Colors.Black;
            Title = "Copy to";
            ItemDisplayBinding = new Binding(nameof(circuit.CopyText));
        }

        public circuit Circuit
        {
            get => (circuit)GetValue(CircuitProperty);
            set => SetValue(CircuitProperty, value);
        }

        /// <summary>
        /// Copies Circuit onto the picked circuit, then clears the choice so the same circuit can
        /// be picked again. Nothing happens without a choice or when the row itself is picked.
        /// </summary>
        public void CopyCircuit()
        {
            if (Circuit == null || ItemsSource == null || SelectedIndex < 0 || SelectedIndex >= ItemsSource.Count)
            {
                return;
            }
            var target = ItemsSource[SelectedIndex] as circuit;
            if (target != null && target != Circuit)
            {
                target.CopyCircuit(Circuit);
                target.UpdateCircuit();
                CopyCompleted?.Invoke(this, EventArgs.Empty);
            }
            SelectedIndex = -1;
        }
    }
}
