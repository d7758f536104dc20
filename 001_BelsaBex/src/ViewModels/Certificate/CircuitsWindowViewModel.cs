using BelsaBex.Models;

namespace BelsaBex.ViewModels.Certificate
{
    /// <summary>
    /// The circuits window of a board: the board and its circuit list, whether the certificate is
    /// an EICR (which offers observations), the number of ways when the window opened, and the row
    /// the user tapped.
    /// </summary>
    public class CircuitsWindowViewModel : NotifyBase
    {
        private board _board;
        public board Board
        {
            get => _board;
            set => Set(ref _board, value);
        }

        private bool _isEICR;
        public bool IsEICR
        {
            get => _isEICR;
            set => Set(ref _isEICR, value);
        }

        public string OldnoWays { get; set; }

        private circuit _selectedCircuit;
        public circuit SelectedCircuit
        {
            get => _selectedCircuit;
            set => Set(ref _selectedCircuit, value);
        }
    }
}
