/*
 * Lets the user edit one circuit of a board at a time and move through, add, insert, copy or
 * delete the board's circuits. The view model holds the board and the circuit being edited; the
 * position of the current circuit is always worked out again with IndexOf on the board's circuit
 * list, not stored. Handlers that leave a circuit save it first, then change Model.Circuit. After
 * that, most of them call CheckPreviousNext so the previous, next and add buttons match the new
 * position. The menu can also open an observation page seeded from the current circuit when the
 * open certificate is an EICR or DEICR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitEditor
{
    /// <summary>
    /// Shared state for every handler: Circuit is the circuit on screen, and Board owns the
    /// circuits list that Circuit must belong to for IndexOf to find it.
    /// </summary>
    private readonly CircuitEditorViewModel Model = new CircuitEditorViewModel();

    public CircuitEditor(int selectedIndex, board board)
    {
        NavigationPage.SetHasNavigationBar(this, false);

        // The model is filled before InitializeComponent, so the bindings see the chosen circuit
        // as soon as BindingContext is set.
        Model.Circuit = board.circuits[selectedIndex];
        Model.Board = board;

        InitializeComponent();
        BindingContext = Model;

        // This must come after InitializeComponent, because it sets the visibility of prev_btn,
        // next_btn and add_btn, which the XAML creates.
        CheckPreviousNext();

        Globals.SetKeyboard(Content);
    }

    private void CloseClicked(object sender, TappedEventArgs e)
    {
        // Saves the open circuit before the modal is popped, so edits are not lost when the editor
        // closes.
        Model.Circuit.Save(true);

        Navigation.PopModalAsync();
    }

    private async void MenuClicked(object sender, TappedEventArgs e)
    {
        var options = new List<string>()
        {
            "Insert Above",
            "Insert Below",
            "Copy",
            "Delete"
        };
        // Observations belong to an EICR, so only an EICR's editor offers one, after Copy.
        if (CertificateShell.Instance?.ViewModel?.Certificate?.type is Enums.CertificateType.EICR or Enums.CertificateType.DEICR)
            options.Insert(3, "Add Observation");

        // An empty or null response means the picker was dismissed, and then nothing is done.
        var response = await App.Instance.OpenPickerForResponse("", options, true);
        if (!string.IsNullOrEmpty(response))
        {
            // The current circuit's position is read once, before any awaited dialog, and every
            // case below works from it.
            var circuitIndex = Model.Board.circuits.IndexOf(Model.Circuit);

            switch (response)
            {
                case "Add Observation":
                {
                    OpenAddObs(Model.Circuit);
                    break;
                }
                case "Insert Above":
                {
                    // The code then treats the circuit at circuitIndex as the new one; the circuit
                    // that was being edited is expected to sit one place lower.
                    Model.Board.AddCircuit(circuitIndex);

                    var result = await App.Instance.DisplayAlert("Circuit Added", "Would you like to edit that circuit now?", "Yes", "Stay");
                    if (result)
                    {
                        Model.Circuit = Model.Board.circuits[circuitIndex];
                    }
                    break;
                }
                case "Insert Below":
                {
                    Model.Board.AddCircuit(circuitIndex + 1);

                    var result = await App.Instance.DisplayAlert("Circuit Added", "Would you like to edit that circuit now?", "Yes", "Stay");
                    if (result)
                    {
                        Model.Circuit = Model.Board.circuits[circuitIndex + 1];
                    }
                    break;
                }
                case "Copy":
                {
                    // Picker entry 0 is the "new way" option, so each circuit's picker index is
                    // its list index plus one.
                    var copyCircuits = Model.Board.CircuitNameList;
                    copyCircuits.Insert(0, "Copy to New Way");
                    var copyToResp = await App.Instance.OpenPickerForResponse("Copy to which circuit?", copyCircuits, true);

                    if (copyToResp == null)
                    {
                        return;
                    }

                    // If the response is not in the list, IndexOf gives -1, and neither branch
                    // below runs.
                    var cIndex = copyCircuits.IndexOf(copyToResp);
                    var copied_circuit = false;
                    if (copyToResp == "Copy to New Way")
                    {
                        circuit newCircuit = new circuit(Model.Board.circuits[circuitIndex], Model.Board.circuits[circuitIndex].board_id);

                        // The new number is one above the highest number on the board, not one
                        // above the source. For example, numbers 1, 2 and 5 give 6.
                        int secondCount = Model.Board.circuits.Max(f => f.number) + 1;
                        newCircuit.number = secondCount;

                        Model.Board.circuits.Add(newCircuit);
                        Model.Board.RenumberCircuits();

                        // The source circuit is saved before the editor switches to the copy
                        // appended at the end of the list.
                        Model.Circuit.Save(true);
                        Model.Circuit = Model.Board.circuits.Last();
                        CheckPreviousNext();

                        copied_circuit = true;
                    }
                    else if (cIndex > 0)
                    {
                        // Turns the picker index back into a list index. For example, picking
                        // entry 2 gives circuit 1.
                        cIndex--;
                        if (cIndex != circuitIndex)
                        {
                            var copyToCircuit = Model.Board.circuits[cIndex];
                            //Check if this circuit already has data, if so ask user if they want to overwrite
                            if (CircuitHasData(copyToCircuit))
                            {
                                var result = await App.Instance.DisplayAlert("Copy to Circuit", "This circuit already has data. Would you like to overwrite it?", "Yes", "No");

                                if (result)
                                {
                                    //Update the circuit in the list
                                    Model.Board.circuits.Remove(copyToCircuit);
                                    copyToCircuit.CopyCircuit(Model.Circuit);
                                    Model.Board.circuits.Insert(cIndex, copyToCircuit);
                                    Model.Board.RenumberCircuits();

                                    Model.Circuit.Save(true);
                                    Model.Circuit = Model.Board.circuits[cIndex];
                                    CheckPreviousNext();
                                    copied_circuit = true;
                                }
                            }
                            else
                            {
                                //Update the circuit in the list
                                Model.Board.circuits.Remove(copyToCircuit);
                                copyToCircuit.CopyCircuit(Model.Circuit);
                                Model.Board.circuits.Insert(cIndex, copyToCircuit);
                                Model.Board.RenumberCircuits();

                                Model.Circuit.Save(true);
                                Model.Circuit = Model.Board.circuits[cIndex];
                                CheckPreviousNext();
                                copied_circuit = true;
                            }
                        }
                        else
                        {
                            await App.Instance.DisplayAlert("Error", "Can't copy circuit details to itself", "OK");
                        }
                    }

                    if (copied_circuit)
                    {
                        await App.Instance.DisplayAlert("Circuit Copied", "The circuit has copied successfully, you are now editing the copied circuit.", "OK");
                    }
                    break;
                }
                case "Delete":
                {
                    DeleteCircuit();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reports whether a circuit has any of the listed text fields set, so that a copy onto it asks
    /// before overwriting. A circuit with all of them null or empty counts as blank.
    /// </summary>
    private static bool CircuitHasData(circuit copyToCircuit)
    {
        if (!string.IsNullOrEmpty(copyToCircuit.custom_ref) ||
            !string.IsNullOrEmpty(copyToCircuit.designation) ||
            !string.IsNullOrEmpty(copyToCircuit.wiring_type) ||
            !string.IsNullOrEmpty(copyToCircuit.ref_method) ||
            !string.IsNullOrEmpty(copyToCircuit.no_points) ||
            !string.IsNullOrEmpty(copyToCircuit.CSALive) ||
            !string.IsNullOrEmpty(copyToCircuit.csa_cpc) ||
            !string.IsNullOrEmpty(copyToCircuit.MaxDisconnection) ||
            !string.IsNullOrEmpty(copyToCircuit.ProtectiveDevice) ||
            !string.IsNullOrEmpty(copyToCircuit.ProtectiveType) ||
            !string.IsNullOrEmpty(copyToCircuit.ProtectiveRating) ||
            !string.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity) ||
            !string.IsNullOrEmpty(copyToCircuit.rcd_device) ||
            !string.IsNullOrEmpty(copyToCircuit.rcd_type) ||
            !string.IsNullOrEmpty(copyToCircuit.rcd_rating) ||
            !string.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity) ||
            !string.IsNullOrEmpty(copyToCircuit.AfddTest) ||
            !string.IsNullOrEmpty(copyToCircuit.max_zs) ||
            !string.IsNullOrEmpty(copyToCircuit.OperatingCurrent) ||
            !string.IsNullOrEmpty(copyToCircuit.DiscTime) ||
            !string.IsNullOrEmpty(copyToCircuit.TestButton) ||
            !string.IsNullOrEmpty(copyToCircuit.CircuitR1) ||
            !string.IsNullOrEmpty(copyToCircuit.CircuitRN) ||
            !string.IsNullOrEmpty(copyToCircuit.CircuitR2) ||
            !string.IsNullOrEmpty(copyToCircuit.CircuitsR1R2) ||
            !string.IsNullOrEmpty(copyToCircuit.CircuitsR2) ||
            !string.IsNullOrEmpty(copyToCircuit.LiveLive) ||
            !string.IsNullOrEmpty(copyToCircuit.LiveEarth) ||
            !string.IsNullOrEmpty(copyToCircuit.TestVoltage) ||
            !string.IsNullOrEmpty(copyToCircuit.Polarity) ||
            !string.IsNullOrEmpty(copyToCircuit.EarthFault))
        {
            return true;
        }

        return false;
    }

    private void DeleteTapped(object sender, EventArgs e)
    {
        DeleteCircuit();
    }

    /// <summary>
    /// Refuses to delete the last circuit on the board, so the board always keeps at least one.
    /// Once the user confirms, it moves the editor to the circuit just above the deleted one.
    /// </summary>
    private async void DeleteCircuit()
    {
        var index = Model.Board.circuits.IndexOf(Model.Circuit);
        if (Model.Board.circuits.Count == 1)
        {
            await App.Instance.DisplayAlert("Warning", "You cannot delete this boards only circuit", "OK");
            return;
        }

        bool result = await App.Instance.DisplayAlert("Confirm", "Are you sure you want to delete this circuit?", "OK", "Cancel");

        if (result)
        {
            Model.Board.DeleteCircuit(Model.Circuit);
            // Steps back to the previous circuit. If the first circuit was deleted, the index
            // becomes -1, is clamped to 0, and the editor opens the new first circuit.
            index--;
            if (index < 0)
            {
                index = 0;
            }
            Model.Circuit = Model.Board.circuits[index];
            Model.Board.UpdateCircuitStringList();
            Model.Circuit.UpdatePhaseLine();
            await App.Instance.DisplayAlert("Success", "The circuit has been deleted", "OK");
        }
    }

    /// <summary>
    /// When the reference field loses focus, a reference used by any other circuit (compared by id)
    /// is rejected: it is cleared and focus goes back to the field. An empty reference is never
    /// treated as a clash.
    /// </summary>
    private async void CircuitRef_Blur(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(Model.Circuit.CustomRef) && Model.Board.circuits.Any(f => f.CustomRef == Model.Circuit.CustomRef && f.id != Model.Circuit.id))
        {
            await App.Instance.DisplayAlert("Warning", "There is already a circuit with this reference. Please enter a unique reference.", "OK");
            Model.Circuit.CustomRef = "";
            custom_ref.Focus();
        }
        else
        {
            Model.Board.UpdateCircuitStringList();
        }
    }

    private void SaveClicked(object sender, EventArgs e)
    {
        // Shows "..." on the button while the save runs, then "Complete" for one second, then
        // restores the label.
        Task.Run(()  =>
        {
            MainThread.BeginInvokeOnMainThread(() => 
            {
                save_btn.Text = "...";
            });
        });
        Model.Circuit.Save(true);
        Model.Board.UpdateCircuitStringList();
        CheckPreviousNext();
        MainThread.BeginInvokeOnMainThread(() => 
        {
            save_btn.Text = "Complete";
            Helpers.Timer.StartTimer(TimeSpan.FromSeconds(1), () => 
            {
                // The timer fires a second later, so the button is checked again before it is
                // used.
                if (save_btn != null)
                {
                    save_btn.Text = "Save Circuit";
                }
            });
        });
    }

    private void NextCircuitClicked(object sender, EventArgs e)
    {
        Model.Circuit.Save(true);

        // At the last circuit the index goes past the end, the bounds check fails, and the editor
        // stays on that circuit.
        var currentIndex = Model.Board.circuits.IndexOf(Model.Circuit);
        currentIndex += 1;

        if (currentIndex >= 0 && currentIndex < Model.Board.circuits.Count)
        {
            Model.Circuit = Model.Board.circuits[currentIndex];
        }

        Model.Board.UpdateCircuitStringList();
        CheckPreviousNext();
    }

    private void PrevCircuitClicked(object sender, EventArgs e)
    {
        Model.Circuit.Save(true);

        // At the first circuit the index becomes -1, so the editor stays where it is.
        var currentIndex = Model.Board.circuits.IndexOf(Model.Circuit);
        currentIndex -= 1;

        if (currentIndex >= 0 && currentIndex < Model.Board.circuits.Count)
        {
            Model.Circuit = Model.Board.circuits[currentIndex];
        }

        Model.Board.UpdateCircuitStringList();
        CheckPreviousNext();
    }

    private void AddCircuitClicked(object sender, EventArgs e)
    {
        Model.Circuit.Save(true);

        // The new circuit's number is the current circuit's number plus one. It is always appended
        // to the end of the list, whichever circuit was open, and the editor then switches to it.
        var circuit = new circuit(Model.Circuit.number + 1, Model.Board.id, Model.Board.phase);
        Model.Board.circuits.Add(circuit);
        Model.Board.UpdateCircuitStringList();
        Model.Circuit = Model.Board.circuits[^1];
        CheckPreviousNext();
    }

    /// <summary>
    /// Hides the previous button on the first circuit. On the last circuit it swaps the next button
    /// for the add button. For example, with three circuits the index 2 meets 2 &gt;= 2, so add is
    /// shown.
    /// </summary>
    private void CheckPreviousNext()
    {
        var currentIndex = Model.Board.circuits.IndexOf(Model.Circuit);
        if (currentIndex == 0)
        {
            prev_btn.IsVisible = false;
        }
        else
        {
            prev_btn.IsVisible = true;
        }

        // A circuit that is not in the list gives -1, which fails this test, so the next button
        // shows and the add button stays hidden.
        if (currentIndex >= 0 && currentIndex >= (Model.Board.circuits.Count - 1))
        {
            next_btn.IsVisible = false;
            add_btn.IsVisible = true;
        }
        else
        {
            next_btn.IsVisible = true;
            add_btn.IsVisible = false;
        }
    }

    /// <summary>
    /// Opens the observation page with its comment already prefixed to name the board and circuit.
    /// For example, it gives "DB1 - Circuit #3: " when the circuit has no custom reference.
    /// </summary>
    private async void OpenAddObs(circuit circuit)
    {
        var vm = new AddObservationViewModel();
        if (!string.IsNullOrEmpty(circuit.CustomRef))
        {
            vm.Comment = Model.Board.designation + " - " + circuit.CustomRef + ": ";
        }
        else
        {
            vm.Comment = Model.Board.designation + " - Circuit #" + circuit.number + ": ";
        }
        vm.Result = ScheduleResult.Blank;
        vm.CertificateId = Model.Board.certificate_id;
        if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel != null && CertificateShell.Instance.ViewModel.Certificate != null)
        {
            // The observation is numbered one past the certificate's existing observations, so
            // with 4 already it becomes 5. Without an open certificate, Number keeps the view
            // model's default.
            vm.Number = CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
        }

        await Navigation.PushModalAsync(new EICR.AddObservation(vm));
    }
}
