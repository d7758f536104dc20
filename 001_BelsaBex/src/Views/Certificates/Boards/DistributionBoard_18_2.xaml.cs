/*
 * Edits one distribution board record, which is also the view's BindingContext, and keeps its
 * circuits and its page title in step with what the user enters. Load fills the board's supply
 * circuit and ways, shows the three-phase notice once, saves the board and scrolls to the top. The
 * ways-count, phase and split-circuit handlers change the board's circuit list and ask before
 * deleting circuits. Opening one of the details, circuits or tests sections closes the other two.
 * The circuits window opens as a modal, and the Clicked flag blocks repeat taps until a two-second
 * timer clears it.
 */
namespace BelsaBex.Views.Certificates.Boards;

using Microsoft.Maui.Controls.PlatformConfiguration;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Generic;
using Mivoza.Pdf;

public partial class DistributionBoard_18_2 : ContentView, ISliderView
{
	public IxsaNiaSelectButton LastTapped { get; set; }
	/// <summary>
	/// Last phase accepted for the board. BoardPhaseChanged compares against it and restores it
	/// when a change is refused.
	/// </summary>
	private string original_board_phase;
	public string Designation { get; set; }

	/// <summary>
	/// Kept as a field rather than a property because PushCircuits passes it by ref to the circuits
	/// window.
	/// </summary>
	public board Board = new();
	/// <summary>
	/// Set by CircuitsClicked so repeated taps are ignored until the timer started in PushCircuits
	/// clears it.
	/// </summary>
	bool Clicked;

	public DistributionBoard_18_2(board distribution_board)
	{
		
		Board = distribution_board;
		Designation = distribution_board.designation;
		BindingContext = Board;
		// Captured before InitializeComponent, so the baseline is the phase the record was created
		// with.
		original_board_phase = Board.phase;
		InitializeComponent();
	}
	private void DesignationCheck(object sender, EventArgs e)
	{
		if (sender is not IxsaNiaEntry)
		{
			return;
		}

		var entry = (IxsaNiaEntry)sender;

        // Acts only when the text differs from the last designation seen. It renames the shell
        // page whose view shows a board with the same id, then refreshes the bottom navigation.
        if (Designation != entry.Text && CertificateShell.Instance != null && CertificateShell.Instance.ViewModel != null && CertificateShell.Instance.ViewModel.Pages != null)
        {
			var page = CertificateShell.Instance.ViewModel.Pages
                .Where(f => f.View is DistributionBoard_18_2 brd && brd.Board.id == Board.id)
                .FirstOrDefault();

			if(page != null)
			{
				page.PageTitle = entry.Text;
			}

			System.Console.WriteLine("Current Index " + CertificateShell.Instance.ViewModel.CurrentIndex);
			Designation = entry.Text;

			CertificateShell.Instance.ViewModel.UpdateBottomNav();
		}
	}
	public async void Load()
	{
		Board.LoadSupplyCircuit();
		Board.LoadWays();
        // The TP notice appears only once per board, because tp_warning_given is set and saved
        // afterwards whatever the phase.
        if (((board)BindingContext).tp_warning_given != true && ((board)BindingContext).phase == "TP")
        {
            await App.Instance.DisplayAlert("Notice", "This board phase is set to TP (Three Phase).", "OK");
        }
        ((board)BindingContext).tp_warning_given = true;
        Board.Save();
      // Assumes the view's Content is a ScrollView; it scrolls to the top without animation.
      await  ((ScrollView)Content).ScrollToAsync(0, 0, false);
    }
	void MakeRcdNa(object sender, EventArgs e)
	{
		var but = (Button)sender;

		// The button text acts as the toggle state. Resetting sets all three RCD fields to empty,
		// so values typed before N/A was chosen are not restored.
		if (but.Text == "Set to N/A")
		{
			but.Text = "Reset";
			but.TextColor = new(Colors.White.Red, Colors.White.Green, Colors.White.Blue, Colors.White.Alpha - 0.01f);
			Board.RCDDevice = Board.RCDPoles = Board.RCDRating = "N/A";
		}
		else
		{
			but.Text = "Set to N/A";
			but.TextColor = Colors.White;
			Board.RCDDevice = Board.RCDPoles = Board.RCDRating = "";
		}
	}
	void MakeSpdNa(object sender, EventArgs e)
	{
		var but = (Button)sender;

		if (but.Text == "Set to N/A")
		{
			but.Text = "Reset";
			but.TextColor = new(Colors.White.Red, Colors.White.Green, Colors.White.Blue, Colors.White.Alpha - 0.01f);
			// The two SPD fields take different markers, "N/A" for details and "NA" for the
			// confirmation.
			Board.SpdDetails = "N/A";
			Board.SpdConfirmed = "NA";
		}
		else
		{
			but.Text = "Set to N/A";
			but.TextColor = Colors.White;
			Board.SpdDetails = "";
			Board.SpdConfirmed = "";
		}
	}
	async void CircuitsClicked(object sender, EventArgs e)
	{
		if(Clicked)
		{
			return;
		}

		Clicked = true;
		Board.Loading = true;
		// The work is started on a worker thread, but PushCircuits immediately marshals back to
		// the main thread to build and push the page.
		await Task.Run(() =>
		{
			PushCircuits();
		});
	}

	private async void PushCircuits()
	{
		await MainThread.InvokeOnMainThreadAsync(async () =>
		{
			var circuitsPage = new BoardTest.CircuitsWindows_18_2(ref Board);
			circuitsPage.OnSplitCircuit += SplitCircuit;
			await Navigation.PushModalAsync(circuitsPage,false);
			// Re-enables the circuits button and clears Loading two seconds after the modal push
			// completes.
			Timer.StartTimer(TimeSpan.FromSeconds(2), () =>
			{
				Clicked = false;
                Board.Loading = false;
			});
        });
	}

	void CircuitDesignationFocus(object sender, EventArgs e)
	{
		Board.Left = 0;
	}
	private async void NoWaysChanged(object sender, TextChangedEventArgs e)
	{
		if (int.TryParse(Board.NoWays, out var num))
		{
			// Counts distinct way numbers, since split circuits share a number. E.g. NoWays 4 with
			// ways 1–6: on Yes, circuits on ways 5 and 6 are removed and deleted. On No, the
			// circuits stay and NoWays keeps 4.
			if (num < Board.circuits.Select(f => f.number).Distinct().Count())
			{
				AppSettings.PlayPrompt();
				if (await App.Instance.DisplayAlert("", "Lowering the No. of ways will delete circuits from the bottom of the list. Do you want to delete these circuits?", "Yes", "No"))
				{
					foreach (var cir in Board.circuits.Where(f => f.number > num).ToList())
					{
						Board.circuits.Remove(
							cir);
						cir.Delete(true);
					}
				}
			}
			else
			{
				// Adds only the ways above the highest existing way; e.g. max way 6 and NoWays 8
				// adds ways 7 and 8. A board with no circuits (its circuits deleted with the
				// board, which sets NoWays to 0) counts from way 0.
				for (var i = Board.circuits.Select(f => f.number).DefaultIfEmpty().Max() + 1; i <= num; i++)
				{
					Board.circuits.Add(new(i, Board.id, Board.phase));
				}
			}

			Board.Left = 0;
        }
		else
		{
			await App.Instance.DisplayAlert("", $"No of Ways must be a numerical value", "OK");
			((Entry)sender).Text = Board.circuits.Select(f => f.number).Distinct().Count().ToString();
		}
	}
	async void BoardPhaseChanged(object sender, EventArgs e)
	{
		var phases = Board.circuits.Select(f => f.phase).Distinct().ToList();
		// Mixed circuit phases block the change and revert the board. Otherwise every circuit
		// takes the board phase and is saved, and the baseline moves to the new phase.
		if(Board.phase != original_board_phase)
		{
			if (phases.Count > 1)
			{
				await App.Instance.DisplayAlert("", "You cannot change the board phase whilst there are multiple phases in your circuits. Please ensure all circuits are the same phase as the board.", "OK");
				Board.Phase = original_board_phase;
			}
			else
			{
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
	private async void SplitCircuit(object sender, SplitCircuitEventArgs e)
    {
		// Only a split to TP asks for confirmation; any other phase is split straight away on the
		// board.
		if(e.Phase == "TP")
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
	private async void OnSupplyChangePhase(object sender, EventArgs e)
    {
		await App.Instance.DisplayAlert("", "The supply from PHASE does not match this board's PHASE. Please change the board Phase to the matching supply phase before selecting a supply", "OK");
    }
	public void Save() => Board.Save();

	void DetailsToggleClicked(object sender, EventArgs e)
    {
		// Opening a section also closes the other two; closing touches only this one.
		if(Board.DetailsOpen)
        {
			CloseBoardDetails();
        }
        else
        {
			OpenBoardDetails();
			if(Board.TestsOpen)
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

	void CloseBoardDetails() => Board.DetailsOpen = false;

	void OpenBoardDetails() => Board.DetailsOpen = true;

	void CloseCircuits() => Board.CircuitsOpen = false;

	void OpenCircuits() => Board.CircuitsOpen = true;

	void CloseTestResults() => Board.TestsOpen = false;

	void OpenTestResults() => Board.TestsOpen = true;
	void SettingsClicked(object sender, EventArgs e)
	{
		if (CertificateShell.Instance != null)
		{
			// Opens the engineers settings modally without awaiting; nothing happens when no shell
			// instance exists.
			CertificateShell.Instance.Navigation.PushModalAsync(new Settings.Engineers(false, null, true));
		}
	}
}
