/*
 * Edits one distribution board model, which is bound directly as the view's BindingContext. Load
 * refreshes the supply circuit and ways, fills the supply entry, shows a one-time three-phase
 * notice, then saves and scrolls to the top. Handlers keep the board's circuit list in step with
 * the number-of-ways entry and the board phase. Another handler opens a circuits modal, guarded by
 * a flag. Opening any of the details, circuits or test-results sections closes the other two.
 */
using CommunityToolkit.Maui.Extensions;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels;
using BelsaBex.Views.Certificates.BoardTest;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.Boards;

public partial class DistributionBoard : ContentView, ISliderView
{
    CircuitsWindows CircuitsPage;
    bool Clicked = false;
    public string Designation { get; set; }
    /// <summary>
    /// Last accepted board phase. BoardPhaseChanged compares against it to detect a change and
    /// restores it when the change is refused.
    /// </summary>
    private string original_board_phase = "";
    public Models.board Board = new Models.board();
    /// <summary>
    /// Board and the phase snapshot are set before InitializeComponent, so the view is built
    /// against this board.
    /// </summary>
    public DistributionBoard(Models.board distribution_board)
    {
        Board = distribution_board;
        Designation = distribution_board.designation;

        BindingContext = Board;
        original_board_phase = Board.phase;

        InitializeComponent();
    }

    /// <summary>
    /// Runs on unfocus. Designation is only updated when the shell, its view model and its current
    /// page all exist, so a change made without a current page is compared again on the next
    /// unfocus.
    /// </summary>
    void DesignationCheck(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
    {
        var entry = (IxsaNiaEntry)sender;
        if (Designation != entry.Text)
        {
            if (CertificateShell.Instance is not null && CertificateShell.Instance.ViewModel is not null && CertificateShell.Instance.ViewModel.CurrentPage is not null)
            {
                CertificateShell.Instance.ViewModel.CurrentPage.PageTitle = entry.Text;
                Designation = entry.Text;
            }
        }
    }

    public async void Load()
    {
        ((Models.board)BindingContext).LoadSupplyCircuit();
        ((Models.board)BindingContext).LoadWays();

        var supply = ((Models.board)BindingContext).SupplyCircuit;
        // A supply with board_id 0 shows its custom_ref text. Any other supply shows the source
        // board's designation and phase line joined by a comma.
        if (supply is not null && supply.board_id == 0)
        {
            ((IxsaNiaSupplyCircuit)supplycircuit).Entry.Text = supply.custom_ref;
        }
        else if (supply is not null)
        {
            ((IxsaNiaSupplyCircuit)supplycircuit).Entry.Text = supply.Board.designation + ", " + supply.PhaseLine;
        }

        var model = (Models.board)BindingContext;
        // The check is "is not true", so an unset flag counts as not yet warned. The flag is then
        // set and saved whatever the phase, so the notice can appear on the first load only.
        if (model.tp_warning_given is not true && model.phase == "TP")
        {
            await App.Instance.DisplayAlert("Notice", "This board phase is set to TP (Three Phase)", "OK");
        }

        model.tp_warning_given = true;

        Board.Save();

        // Content must be a ScrollView here or the cast throws.
        await ((ScrollView)Content).ScrollToAsync(0, 0, false);
    }

    public void Save()
    {
        Board.Save();
    }

    async void CircuitsClicked(object sender, EventArgs e)
    {
        // Blocks repeated taps while the overlay is up. The flag is cleared only after the
        // circuits page has been pushed in PushCircuits.
        if (Clicked)
        {
            return;
        }
        Clicked = true;

        LoadingOverlay loadingOverlay = new LoadingOverlay("Loading Circuits...");
        await Navigation.PushModalAsync(loadingOverlay);
        // The work passed to Task.Run marshals straight back to the main thread, where the overlay
        // is popped and the circuits page is built.
        await Task.Run(() => {
            PushCircuits();
        });


    }

    async void PushCircuits()
    {
        await MainThread.InvokeOnMainThreadAsync(async () => {
            await Navigation.PopModalAsync(false);
            // Board is passed by reference, so the page works on this view's field. A fresh page
            // and SplitCircuit subscription are created on every open.
            CircuitsPage = new CircuitsWindows(ref Board);
            CircuitsPage.OnSplitCircuit += SplitCircuit;
            await Navigation.PushModalAsync(CircuitsPage);
            Clicked = false;
        });
    }

    private void CircuitDesignationFocus(object sender, EventArgs e)
    {
        Board.Left = 0;
    }

    private async void NoWaysChanged(object sender, TextChangedEventArgs e)
    {
        int num = 0;
        if (int.TryParse(Board.NoWays, out num))
        {
            // Compared against distinct circuit numbers, because split circuits share a number.
            // Example: numbers 1, 2, 2, 3 give 3 ways. Entering 2 asks first, then deletes both
            // circuits numbered 3 from the list and storage. If the value equals the current
            // count, the else branch adds nothing.
            if (num < Board.circuits.Select(f => f.number).Distinct().Count())
            {
                AppSettings.PlayPrompt();
                if (await App.Instance.DisplayAlert("Warning", "Lowering the No. of ways will delete circuits from the bottom of the list. Do you want to delete these circuits?", "Yes", "No"))
                {
                    foreach (var c in Board.circuits.Where(x => x.number > num).ToList())
                    {
                        Board.circuits.Remove(c);
                        c.Delete(true);
                    }
                }
            }
            else
            {
                // Starts one past the highest existing number, so only the missing ways are added;
                // a board with no circuits (deleted with the board, NoWays 0) starts from 1.
                for (int i = Board.circuits.Select(x => x.number).DefaultIfEmpty().Max() + 1; i <= num; i++)
                {
                    Board.circuits.Add(new Models.circuit(i, Board.id, Board.phase));
                }
            }
            Board.Left = 0;
        }
        else
        {
            // For non-numeric input the entry is reset to the current distinct way count.
            await App.Instance.DisplayAlert("", "No of Ways must be a numerical value", "OK");
            ((Entry)sender).Text = Board.circuits.Select(x => x.number).Distinct().Count().ToString();
        }
    }

    async void BoardPhaseChanged(object sender, EventArgs e)
    {
        // A phase change is accepted only when the circuits use at most one distinct phase, which
        // includes having no circuits.
        List<string> circuitPhases = Board.circuits.Select(f => f.phase).Distinct().ToList();
        if (Board.phase != original_board_phase)
        {
            if (circuitPhases.Count > 1)
            {
                await App.Instance.DisplayAlert("", "You cannot change the board phase whilst there are multiple phases in your circuits. Please ensure all circuits are the same phase as the board.", "OK");
                // Restoring through Phase puts the board back on the snapshot value.
                Board.Phase = original_board_phase;
            }
            else
            {
                // Each circuit takes the new phase as both its board phase and its own phase and
                // is saved at once. The snapshot then moves on.
                foreach (var circuit in Board.circuits)
                {
                    circuit.BoardPhase = Board.Phase;
                    circuit.Phase = Board.Phase;
                    circuit.Save(true, true);
                }
                original_board_phase = Board.Phase;
            }
        }
    }

    async void SplitCircuit(object sender, SplitCircuitEventArgs e)
    {
        // Only a split to TP asks for confirmation, because other single-phase circuits on that
        // number are removed. Declining leaves the board unchanged.
        if (e.Phase == "TP")
        {
            AppSettings.PlayPrompt();
            if (await App.Instance.DisplayAlert("", "You are altering a single phase circuit into a triple phase, all details attached to the selected circuit will remain. Any other single phase circuits on this number will be deleted. Do you want to continue?", "Yes", "No"))
            {
                Board.SplitCircuit(sender, e);
            }
        }
        else
        {
            Board.SplitCircuit(sender, e);
        }
    }

    async void OnSupplyChangePhase(object sender, EventArgs e)
    {
        await App.Instance.DisplayAlert("", "The supply from PHASE does not match this board's PHASE. Please change the board Phase to the matching supply phase before selecting a supply", "OK");
    }

    #region Tabble Table ButtonClicks
    /// <summary>
    /// Closing a section touches only that section. Opening one closes the other two.
    /// </summary>
    void DetailsToggleClicked(object sender, EventArgs e)
    {
        if (Board.DetailsOpen)
        {
            CloseBoardDetails();
        }
        else
        {
            OpenBoardDetails();
            if (Board.TestsOpen)
            {
                CloseTestResults();
            }
            if (Board.CircuitsOpen)
            {
                CloseCircuits();
            }
        }
    }

    void CircuitsToggleClicked(object sender, EventArgs e)
    {
        if (Board.CircuitsOpen)
        {
            CloseCircuits();
        }
        else
        {
            OpenCircuits();
            if (Board.TestsOpen)
            {
                CloseTestResults();
            }
            if (Board.DetailsOpen)
            {
                CloseBoardDetails();
            }
        }
    }

    void TestsToggleClicked(object sender, EventArgs e)
    {
        if (Board.TestsOpen)
        {
            CloseTestResults();
        }
        else
        {
            OpenTestResults();
            if (Board.CircuitsOpen)
            {
                CloseCircuits();
            }
            if (Board.DetailsOpen)
            {
                CloseBoardDetails();
            }
        }
    }

    void CloseBoardDetails()
    {
        Board.DetailsOpen = false;
    }

    void OpenBoardDetails()
    {
        Board.DetailsOpen = true;
    }

    void CloseCircuits()
    {
        Board.CircuitsOpen = false;
    }

    void OpenCircuits()
    {
        Board.CircuitsOpen = true;
    }

    void CloseTestResults()
    {

        Board.TestsOpen = false;
    }

    void OpenTestResults()
    {

        Board.TestsOpen = true;
    }
    #endregion

    void SettingsClicked(object sender, EventArgs e)
    {
        // The push is not awaited, and nothing happens when no shell instance exists.
        CertificateShell.Instance?.Navigation.PushModalAsync(new Views.Settings.Engineers(false, null, true));
    }
}
