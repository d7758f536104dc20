using BelsaBex.Models;

namespace BelsaBex.ViewModels.Certificate
{
    /// <summary>
    /// The circuit editor's state: the board being edited and the circuit shown. The editor moves
    /// between circuits (previous, next, add, copy, delete) by setting Circuit, so the bound fields
    /// follow it.
    /// </summary>
    public class CircuitEditorViewModel : NotifyBase
    {
        private board _board;
        public board Board
        {
            get => _board;
            set
            {
                _board = value;
                Changed();
            }
        }

        private circuit _circuit;
        public circuit Circuit
        {
            get => _circuit;
            set
            {
                _circuit = value;
                Changed();
            }
        }
    }
}
