/*
 * Code-behind for a distribution board view that syncs phase values and hands navigation to the
 * enclosing BoardPage. A phase picked for the supply circuit is applied to that circuit, and a
 * board phase change copies the supply circuit's current phase onto the board. Button handlers
 * reach the BoardPage four parents up.
 */
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Models;
using System;

namespace BelsaBex.Views.Certificates.Boards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DistributionBoard : ISliderView
    {
        public DistributionBoard()
        {
            InitializeComponent();
        }

        public event EventHandler OnScroll;

        private void OnSupplyChangePhase(PCPicker sender, PCPickerSelectedEventArgs e)
        {
            // Phase change applies to the circuit bound to the supplycircuit control, not to the
            // board.
            CertificateUtils.PhaseChanged((circuit)supplycircuit.BindingContext, e.NewItem, false);
        }

        private void BoardPhaseChanged(object sender, EventArgs e)
        {
            circuit circuit = (circuit)supplycircuit.BindingContext;
            // Board phase comes from the supply circuit's current phase, not from the event
            // arguments.
            CertificateUtils.PhaseChanged((board)BindingContext, circuit.phase, false);
        }

        private void DesignationCheck(object sender, FocusEventArgs e)
        {
            ((board)BindingContext).SetDesignation(CertificateType.DBoard);
        }

        /// <summary>
        /// Expects the BoardPage exactly four levels up the parent chain; any other nesting makes
        /// the as-cast yield null.
        /// </summary>
        private void SettingsClicked(object sender, EventArgs e)
        {
            (Parent.Parent.Parent.Parent as BoardPage).NotesSettings();
        }

        private void CircuitsClicked(object sender, EventArgs e)
        {
            (Parent.Parent.Parent.Parent as BoardPage).DisplayCircuitPopup(BindingContext as board);
        }

        private void BackClicked(object sender, EventArgs e)
        {
            (Parent.Parent.Parent.Parent as BoardPage).DisplayBoardPopup();
        }
    }
}
