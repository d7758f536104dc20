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
            set => Set(ref _board, value);
        }

        private circuit _circuit;
        public circuit Circuit
        {
            get => _circuit;
            set => Set(ref _circuit, value);
        }
    }
}
