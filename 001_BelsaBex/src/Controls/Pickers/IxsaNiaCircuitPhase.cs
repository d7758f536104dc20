using BelsaBex.Helpers;
using BelsaBex.Models;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Circuit phase field; its choices follow the board phase it is given.
    /// </summary>
    public class IxsaNiaCircuitPhase : IxsaNiaAutoEntry
    {
        public static readonly BindableProperty BoardPhaseProperty =
            BindableProperty.Create(nameof(BoardPhase), typeof(string), typeof(IxsaNiaCircuitPhase), propertyChanged: HandleBoardPhaseChanged);

        public string BoardPhase {
            get => (string)GetValue(BoardPhaseProperty);
            set => SetValue(BoardPhaseProperty, value);
        }

        /// <summary>
        /// Raised when the user picks a line on a circuit that had none, or TP on a line circuit;
        /// the board page splits or joins that circuit number.
        /// </summary>
        public event EventHandler<SplitCircuitEventArgs> SplitCircuit;

        private string previous;

        public IxsaNiaCircuitPhase()
        {
            ItemSource = ListHelper.Phases;
            PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Text)) previous = Text; };
            PickerSelected += PhasePicked;
        }

        /// <summary>
        /// Only a change between a line (L1, L2, L3) and no line splits or joins; L1 to L2, or the
        /// same phase picked again, does not.
        /// </summary>
        private void PhasePicked(object sender, EventArgs e)
        {
            if (BindingContext is circuit cct && (previous ?? "").StartsWith("L") != Text.StartsWith("L"))
                SplitCircuit?.Invoke(this, new SplitCircuitEventArgs(cct.number, Text));
            previous = Text;
        }

        /// <summary>
        /// "TP" gives the three-phase list and leaves the field editable; any other value becomes
        /// the only item and locks the field.
        /// </summary>
        private static void HandleBoardPhaseChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var value = (string)newValue;
            IxsaNiaCircuitPhase pickerView = (IxsaNiaCircuitPhase)bindable;

            if (value == "TP")
            {
                pickerView.ItemSource = ListHelper.TPPhases;
                pickerView.IsEnabled = true;
            }
            else
            {
                pickerView.ItemSource = ListHelper.SingleItemList(value);
                pickerView.IsEnabled = false;
            }
            // Text is set to the board value in both branches. A row that loses its circuit (one
            // moved in the list) gets null here while Text still writes back to that circuit, so
            // null leaves Text alone.
            if (value != null)
                pickerView.Text = value;
        }
    }
}
