using BelsaBex.Helpers;
using BelsaBex.Models;

namespace BelsaBex.Controls
{
    /// <summary>
    /// Chooses the circuit on another board of the same certificate that feeds this board. The
    /// list shows "board designation, circuit" for each circuit; a circuit whose phase does not
    /// suit the board (three-phase against single-phase) is refused and OnChangePhase is raised so
    /// the page can tell the user.
    /// </summary>
    public class IxsaNiaSupplyCircuit : Grid
    {
        public static readonly BindableProperty BoardIdProperty =
            BindableProperty.Create(nameof(BoardId), typeof(int), typeof(IxsaNiaSupplyCircuit), 0);

        public static readonly BindableProperty SupplyCircuitProperty =
            BindableProperty.Create(nameof(SupplyCircuit), typeof(circuit), typeof(IxsaNiaSupplyCircuit), null, BindingMode.TwoWay, propertyChanged: HandleSupplyCircuitChanged);

        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(IxsaNiaSupplyCircuit), true, propertyChanged: HandleEnabledChanged);

        private readonly PickerArrowLabel ArrowLabel = new PickerArrowLabel();

        private bool Clicked;

        public event EventHandler OnChangePhase;

        public IxsaNiaSupplyCircuit()
        {
            Entry = IxsaNiaUnitEntry.EntryWithSide(this, ArrowLabel);
            Entry.IsReadOnly = true;
            var tap = new TapGestureRecognizer();
            tap.Tapped += Picker_Tapped;
            ArrowLabel.GestureRecognizers.Add(tap);
        }

        public IxsaNiaEntry Entry { get; }

        public int BoardId
        {
            get => (int)GetValue(BoardIdProperty);
            set => SetValue(BoardIdProperty, value);
        }

        public circuit SupplyCircuit
        {
            get => (circuit)GetValue(SupplyCircuitProperty);
            set => SetValue(SupplyCircuitProperty, value);
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// The circuits that may feed the board: every circuit of the certificate's other boards.
        /// </summary>
        public List<circuit> SupplyCircuits()
        {
            var thisBoard = AppSettings.Database.Find<board>(BoardId);
            if (thisBoard == null)
            {
                return new List<circuit>();
            }
            var boards = AppSettings.Database.Table<board>().Where(b => b.certificate_id == thisBoard.certificate_id && b.id != BoardId && !b.IsDeleted).ToList();
            var result = new List<circuit>();
            foreach (var b in boards)
            {
                var boardId = b.id;
                foreach (var c in AppSettings.Database.Table<circuit>().Where(c => c.board_id == boardId && !c.IsDeleted).ToList().OrderBy(c => c.number))
                {
                    c.Board = b;
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the supply unless the circuit's phase does not suit the board; then OnChangePhase
        /// is raised and the supply stays as it was. Returns whether the supply was set.
        /// </summary>
        public bool Select(circuit supply)
        {
            var boardPhase = (BindingContext as board)?.phase ?? AppSettings.Database.Find<board>(BoardId)?.phase;
            if ((boardPhase == "TP") != (supply.phase == "TP"))
            {
                OnChangePhase?.Invoke(this, EventArgs.Empty);
                return false;
            }
            SupplyCircuit = supply;
            return true;
        }

        public static string DisplayText(circuit supply)
        {
            if (supply == null)
            {
                return "";
            }
            // A custom supply with no board shows its own reference.
            if (supply.board_id == 0)
            {
                return supply.custom_ref;
            }
            return (supply.Board?.designation ?? "") + ", " + supply.PhaseLine;
        }

        private async void Picker_Tapped(object sender, TappedEventArgs e)
        {
            if (!IsEnabled || !Enabled || Clicked) return;
            Clicked = true;
            var circuits = SupplyCircuits();
            var texts = circuits.Select(DisplayText).ToList();
            var answer = await App.Instance.OpenPickerForResponse("Supply to distribution board is from:", texts, true);
            if (answer != null && texts.IndexOf(answer) >= 0)
            {
                Select(circuits[texts.IndexOf(answer)]);
            }
            Clicked = false;
        }

        private static void HandleSupplyCircuitChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (IxsaNiaSupplyCircuit)bindable;
            var supply = (circuit)newValue;
            if (supply != null && supply.board_id > 0 && supply.Board == null)
            {
                supply.LoadParentBoardDetails();
            }
            picker.Entry.Text = DisplayText(supply);
        }

        private static void HandleEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (IxsaNiaSupplyCircuit)bindable;
            var enabled = (bool)newValue;
            picker.IsEnabled = enabled;
            picker.BackgroundColor = enabled ? Color.FromArgb("#E9EEF5") : Color.FromArgb("#c0c0c0");
            picker.ArrowLabel.BackgroundColor = enabled ? Color.FromArgb("#7FA621") : Color.FromArgb("#c0c0c0");
        }
    }
}
