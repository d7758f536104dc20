/*
 * Provides a per-circuit editor page for a board's test schedule, holding the selected circuit and
 * its board in one view model that the page binds to. The buttons, circuit picker and overflow
 * menu all work the same way: save the current circuit, change the board's circuit list or the
 * selected circuit, then refresh the picker's name list and the previous, next and add buttons.
 * The menu can insert, copy, delete or add an observation, and copying can make a new circuit or
 * overwrite another one. CheckPreviousNext must run after every change of selection, because the
 * buttons it shows or hides depend on where the circuit sits in the list.
 */
using System;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;
using System.Collections.Generic;
using System.Linq;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using Microsoft.Maui.ApplicationModel;

namespace BelsaBex.Views.Certificates.BoardTest;
public partial class CircuitEditor_18_2
{
    /// <summary>
    /// Shared state for the whole page: it holds the circuit being edited and its board, and every
    /// handler reads and replaces Model.Circuit through it.
    /// </summary>
    private readonly CircuitEditorViewModel Model = new CircuitEditorViewModel();

    public CircuitEditor_18_2(int selectedIndex, board board)
    {
        NavigationPage.SetHasNavigationBar(this, false);
        // The model is filled before InitializeComponent and BindingContext so the first binding
        // pass already sees the chosen circuit. CheckPreviousNext runs after InitializeComponent
        // because it needs the named buttons to exist.
        Model.Circuit = board.circuits[selectedIndex];
        Model.Board = board;
        InitializeComponent();
        BindingContext = Model;

        CheckPreviousNext();
        Globals.SetKeyboard(this.Content);
    }

    private async void CloseClicked(object sender, EventArgs e)
    {
        // The edits are saved before the modal closes so nothing typed on this page is lost.
        Model.Circuit.Save(true, true);
        await Navigation.PopModalAsync();
    }

    private async void MenuClicked(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        Model.Circuit.Save(true, true);
        List<string> options = new List<string>()
        {
            "Insert Above",
            "Insert Below",
            "Copy",
            "Delete"
        };
        // Observations belong to an EICR, so only an EICR's editor offers one, after Copy.
        if (Views.Generic.CertificateShell.Instance?.ViewModel?.Certificate?.type is Enums.CertificateType.EICR or Enums.CertificateType.DEICR)
            options.Insert(3, "Add Observation");
        string value = await App.Instance.OpenPickerForResponse("", options, true);
        // A dismissed picker returns null or empty, and the menu then does nothing.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        int index = options.IndexOf(value);
        // The position of the current circuit is the anchor for every insert and copy below.
        int circuitIndex = Model.Board.circuits.IndexOf(Model.Circuit);

        switch (value)
        {
            case "Add Observation":
                OpenAddObs(Model.Circuit);
                break;
            case "Insert Above":
                // AddCircuit at the current index puts the new circuit above, so afterwards it
                // sits at circuitIndex and the edited circuit moves down by one.
                Model.Board.AddCircuit(circuitIndex);
                if (await App.Instance.DisplayAlert("Circuit Added", "Would you like to edit that circuit now?", "Yes", "Stay"))
                {
                    Model.Circuit = Model.Board.circuits[circuitIndex];
                }
                break;
            case "Insert Below":
                Model.Board.AddCircuit(circuitIndex + 1);
                if (await App.Instance.DisplayAlert("Circuit Added", "Would you like to edit that circuit now?", "Yes", "Stay"))
                {
                    Model.Circuit = Model.Board.circuits[circuitIndex + 1];
                }
                break;

            case "Copy":
                //Add in a none option for the copy
                List<string> observationlist = Model.Board.CircuitNameList;
                // The extra first entry shifts every real circuit down by one in the picker, so
                // picker entry k > 0 means circuits[k-1]. Picking entry 3, for example, targets
                // circuits[2].
                observationlist.Insert(0, "Copy to New Way");
                string CircuitToCopyTo = await App.Instance.OpenPickerForResponse("Copy to which circuit?", observationlist, true);
                if(CircuitToCopyTo == null)
                {
                    break;
                }
                int cIndex = observationlist.IndexOf(CircuitToCopyTo);
                bool copied_circuit = false;
                //Check if new circuit
                if (CircuitToCopyTo == "Copy to New Way")
                {
                    //Create new circuit with the same details as the current circuit
                    circuit newCircuit = new circuit(Model.Board.circuits[circuitIndex], Model.Board.circuits[circuitIndex].board_id);
                    // The new circuit is numbered one past the highest number on the board and
                    // added at the end. RenumberCircuits then tidies the numbering, and the editor
                    // moves to the last circuit, which is the new copy.
                    int i = Model.Board.circuits.Max(f => f.number) + 1;
                    newCircuit.number = i;
                    Model.Board.circuits.Add(newCircuit);
                    Model.Board.RenumberCircuits();
                    // The source circuit is saved before Model.Circuit is replaced, so its pending
                    // edits are not lost.
                    Model.Circuit.Save(true, true);
                    Model.Circuit = Model.Board.circuits.Last();

                    CheckPreviousNext();
                    copied_circuit = true;
                }
                else if (cIndex > 0)
                {
                    // This undoes the offset from the "Copy to New Way" entry, so cIndex becomes a
                    // real index into circuits.
                    cIndex--;
                    if (cIndex != circuitIndex)
                    {
                        circuit copyToCircuit = Model.Board.circuits[cIndex];
                        // An empty target is overwritten without asking, while a target with any
                        // filled field needs the user's confirmation first.
                        if (CircuitHasData(copyToCircuit))
                        {
                            if (await App.Instance.DisplayAlert("Copy to Circuit", "This circuit already has data. Would you like to overwrite it?", "Yes", "No"))
                            {
                                // The target is taken out, filled from the current circuit, and
                                // put back at the same index, so its place in the list does not
                                // change.
                                Model.Board.circuits.Remove(copyToCircuit);
                                copyToCircuit.CopyCircuit(Model.Circuit);
                                Model.Board.circuits.Insert(cIndex, copyToCircuit);
                                Model.Board.RenumberCircuits();
                                Model.Circuit.Save(true, true);
                                Model.Circuit = Model.Board.circuits[cIndex];
                                CheckPreviousNext();
                                copied_circuit = true;
                            }
                        }
                        else
                        {
                            Model.Board.circuits.Remove(copyToCircuit);
                            copyToCircuit.CopyCircuit(Model.Circuit);
                            Model.Board.circuits.Insert(cIndex, copyToCircuit);
                            Model.Board.RenumberCircuits();
                            Model.Circuit.Save(true, true);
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
                // The success message only appears when one of the branches above actually copied.
                // A cancelled overwrite or a copy onto itself shows nothing here.
                if (copied_circuit)
                {
                    await App.Instance.DisplayAlert("Circuit Copied", "The circuit has copied successfully, you are now editing the copied circuit.", "OK");
                }
                break;

            case "Delete":
                DeleteCircuit();
                break;
        }
    }

    /// <summary>
    /// Reports whether the circuit has any text in its reference, design, protective device, RCD or
    /// test result fields. It returns false only when every field listed is null or empty.
    /// </summary>
    private static bool CircuitHasData(circuit copyToCircuit)
    {
        //If there is no data at all return false
        if(string.IsNullOrEmpty(copyToCircuit.custom_ref)
            && string.IsNullOrEmpty(copyToCircuit.designation)
            && string.IsNullOrEmpty(copyToCircuit.wiring_type)
            && string.IsNullOrEmpty(copyToCircuit.ref_method)
            && string.IsNullOrEmpty(copyToCircuit.no_points)
            && string.IsNullOrEmpty(copyToCircuit.CSALive)
            && string.IsNullOrEmpty(copyToCircuit.csa_cpc)
            && string.IsNullOrEmpty(copyToCircuit.MaxDisconnection)
            && string.IsNullOrEmpty(copyToCircuit.ProtectiveDevice)
            && string.IsNullOrEmpty(copyToCircuit.ProtectiveType)
            && string.IsNullOrEmpty(copyToCircuit.ProtectiveRating)
            && string.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity)
            && string.IsNullOrEmpty(copyToCircuit.rcd_device)
            && string.IsNullOrEmpty(copyToCircuit.rcd_type)
            && string.IsNullOrEmpty(copyToCircuit.rcd_rating)
            && string.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity)
            && string.IsNullOrEmpty(copyToCircuit.AfddTest)
            && string.IsNullOrEmpty(copyToCircuit.max_zs)
            && string.IsNullOrEmpty(copyToCircuit.OperatingCurrent)
            && string.IsNullOrEmpty(copyToCircuit.DiscTime)
            && string.IsNullOrEmpty(copyToCircuit.TestButton)
            && string.IsNullOrEmpty(copyToCircuit.CircuitR1)
            && string.IsNullOrEmpty(copyToCircuit.CircuitRN)
            && string.IsNullOrEmpty(copyToCircuit.CircuitR2)
            && string.IsNullOrEmpty(copyToCircuit.CircuitsR1R2)
            && string.IsNullOrEmpty(copyToCircuit.CircuitsR2)
            && string.IsNullOrEmpty(copyToCircuit.LiveLive)
            && string.IsNullOrEmpty(copyToCircuit.LiveEarth)
            && string.IsNullOrEmpty(copyToCircuit.TestVoltage)
            && string.IsNullOrEmpty(copyToCircuit.Polarity)
            && string.IsNullOrEmpty(copyToCircuit.EarthFault)
            
            )
        {
            return false;
        }
        return true;
    }

    private void DeleteTapped(object sender, EventArgs e)
    {
        DeleteCircuit();
    }

    private async void DeleteCircuit()
    {
        // The index is read before deletion so the editor can fall back to the circuit that came
        // before the deleted one.
        int index = Model.Board.circuits.IndexOf(Model.Circuit);
        //Check that there are more than 1 circuits
        if (Model.Board.circuits.Count == 1)
        {
            await App.Instance.DisplayAlert("Warning", "You cannot delete this boards only circuit", "OK");
            return;
        }

        bool waitJobDelete = await App.Instance.DisplayAlert("Confirm", "Are you sure you want to delete this circuit?", "OK", "Cancel");
        if (!waitJobDelete)
        {
            return;
        }
        Model.Board.DeleteCircuit(Model.Circuit);
        // The editor moves to the previous circuit and clamps at the start. Deleting index 3 shows
        // index 2, while deleting index 0 gives -1, which clamps to 0, the new first circuit.
        index--;
        if (index < 0)
        {
            index = 0;
        }
        Model.Circuit = Model.Board.circuits[index];
        Model.Board.UpdateCircuitStringList();
        Model.Circuit.UpdatePhaseLine();
        await App.Instance.DisplayAlert("Success", "The circuit has been deleted", "OK");
        return;


    }

    private async void CircuitRef_Blur(object sender, EventArgs e)
    {
        //Check if there is another circuit with this ref if so warn user
        if (!string.IsNullOrEmpty(Model.Circuit.CustomRef))
        {
            if (Model.Board.circuits.Any(f => f.CustomRef == Model.Circuit.CustomRef && (f.id != Model.Circuit.id)))
            {
                await App.Instance.DisplayAlert("Warning", "There is already a circuit with this reference. Please enter a unique reference.", "OK");
                // The duplicate is cleared and focus goes back to the field, so the user must
                // enter a different reference.
                Model.Circuit.CustomRef = "";
                custom_ref.Focus();
                return;
            }
        }
        // The picker's names are rebuilt because a reference change can alter how the circuit is
        // listed.
        Model.Board.UpdateCircuitStringList();
    }

    private void ChangeCircuit_Selected(object sender, EventArgs e)
    {
        if (sender == null && sender is not IxsaNiaPicker)
        {
            return;
        }
        IxsaNiaPicker picker = (IxsaNiaPicker)sender;
        int SelectedIndex = picker.SelectedIndex;
        // This assumes CircuitNameList is in the same order as circuits, so the picker index also
        // indexes the circuit list.
        string SelectedString = Model.Board.CircuitNameList[SelectedIndex];
        // Picking the circuit already shown does nothing, so it is not saved again or reloaded.
        if (SelectedString != Model.Circuit.PhaseLine)
        {
            Model.Circuit.Save(true, true);
            Model.Circuit = Model.Board.circuits[SelectedIndex];
            CheckPreviousNext();
        }
    }

    private void SaveClicked(object sender, EventArgs e)
    {
        // The button shows "..." while the save runs. It then changes to "Complete" and, after one
        // second, back to "Save Circuit".
        Task.Run(() => MainThread.BeginInvokeOnMainThread(() => save_btn.Text = "..."));
        Model.Circuit.Save(true, true);
        Model.Board.UpdateCircuitStringList();
        CheckPreviousNext();
        //Change the text to complete then back to save circuit
        MainThread.BeginInvokeOnMainThread(() =>
        {
            save_btn.Text = "Complete";
            // The null check covers the page's button being gone by the time the delay ends.
            Timer.StartTimer(TimeSpan.FromSeconds(1), () => { if (save_btn != null) save_btn.Text = "Save Circuit"; }, false);
        });
    }

    private void NextCircuitClicked(object sender, EventArgs e)
    {
        Model.Circuit.Save(true, true);
        int i = Model.Board.circuits.IndexOf(Model.Circuit);
        i++;
        // At either end of the list the index falls out of range, and the editor stays on the same
        // circuit. The list and buttons are still refreshed.
        if(i >= 0 && i < Model.Board.circuits.Count)
        {
            Model.Circuit = Model.Board.circuits[i];
        }

        Model.Board.UpdateCircuitStringList();
        CheckPreviousNext();
    }

    private void PrevCircuitClicked(object sender, EventArgs e)
    {
        Model.Circuit.Save(true, true);
        int i = Model.Board.circuits.IndexOf(Model.Circuit);
        i--;
        if(i >= 0 && i < Model.Board.circuits.Count)
        {
            Model.Circuit = Model.Board.circuits[i];
        }

        Model.Board.UpdateCircuitStringList();
        CheckPreviousNext();
    }

    private void AddCircuitClicked(object sender, EventArgs e)
    {
        Model.Circuit.Save(true, true);
        // The new circuit takes the current circuit's number plus one and the board's phase, but
        // it is always appended at the end of the list, whatever circuit is being edited.
        circuit circuit = new(Model.Circuit.number + 1, Model.Board.id, Model.Board.phase);
        Model.Board.circuits.Add(circuit);
        Model.Circuit = Model.Board.circuits.Last();
        Model.Board.UpdateCircuitStringList();

        CheckPreviousNext();
    }

    private void CheckPreviousNext()
    {
        int i = Model.Board.circuits.IndexOf(Model.Circuit);
        // Example with three circuits: at index 0 the previous button is hidden. At index 2 the
        // next button is hidden and the add button takes its place, so new circuits can only be
        // added from the last one.
        if (i == 0)
        {
            prev_btn.IsVisible = false;
        }
        else
        {
            prev_btn.IsVisible = true;
        }

        // The i >= 0 check stops a circuit that is missing from the list (index -1) from counting
        // as the last one.
        if (i >= 0 && i >= Model.Board.circuits.Count-1)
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
    private async void OpenAddObs(circuit circuit)
    {
        AddObservationViewModel addObservationViewModel = new AddObservationViewModel()
        {
            Result = ScheduleResult.Blank,
        };
        // The observation comment starts by naming the board and the circuit, using the custom
        // reference when there is one and otherwise the number. For circuit 4 with no reference
        // the comment ends "- Circuit #4: ".
        if (!string.IsNullOrEmpty(circuit.CustomRef))
        {
            addObservationViewModel.Comment = Model.Board.designation + " - " + circuit.CustomRef + ": ";
        }
        else
        {
            addObservationViewModel.Comment = Model.Board.designation + " - Circuit #" + circuit.number.ToString() + ": ";
        }
        addObservationViewModel.CertificateId = Model.Board.certificate_id;
        // The observation number is the certificate's observation count plus one, and it is left
        // unset when no certificate shell is loaded.
        if (Views.Generic.CertificateShell.Instance != null && Views.Generic.CertificateShell.Instance.ViewModel != null && Views.Generic.CertificateShell.Instance.ViewModel.Certificate != null)
        {
            addObservationViewModel.Number = Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
        }
        await Navigation.PushModalAsync(new Views.Certificates.EICR.AddObservation(addObservationViewModel));
    }
}
