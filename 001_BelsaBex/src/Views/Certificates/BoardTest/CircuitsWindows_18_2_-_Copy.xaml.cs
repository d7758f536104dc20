/*
 * Shows a board's circuits and handles the actions on them: leaving the page, a per-circuit
 * options menu, adding circuits, copy-picker events and clearing of the flood-fill inputs.
 * BackClick detaches FloodFill, TextFocus and TextBlur from the flood controls before saving the
 * board and popping the modal pages. CircuitOptionsTapped and AddCircuitsClicked share the Clicked
 * flag so that only one of these flows runs at a time. CircuitOptionsTapped works through the
 * board's circuits list and its AddCircuit, MoveCircuit, DeleteCircuit and CircuitsUpdated
 * methods. The copy and flood handlers share the board model and the CircuitIds list.
 */
using Microsoft.Maui.Controls;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Views.Certificates.EICR;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows_18_2 : ContentPage
{
    #region Back Click
    private async void BackClick(object sender, EventArgs e)
    {
        // Hides the back button and shows the activity indicator and blocker, so the page can't be
        // used while it unsubscribes, saves and pops; the UI work is queued on the main thread and
        // not awaited.
        await Task.Run(() =>
        {
            //Block Screen BEFORE going back
            _ = MainThread.InvokeOnMainThreadAsync(() =>
            {
                BackBtn.IsVisible = false;
                Activity.IsVisible = true;
                Blocker.IsVisible = true;
            });
        });

        #region Unsubscribe FIRST
        // Detaching FloodFill before the save and pops means later text or value changes on these
        // controls while the page closes no longer reach it.
        flood_wiring.Entry.TextChanged -= FloodFill;
        flood_ref_method.Entry.TextChanged -= FloodFill;
        flood_no_poles.Entry.TextChanged -= FloodFill;
        flood_csa_live.Entry.TextChanged -= FloodFill;
        flood_csa_cpc.Entry.TextChanged -= FloodFill;
        flood_max_disc.Entry.TextChanged -= FloodFill;
        flood_overcurrent_device.Entry.TextChanged -= FloodFill;
        flood_overcurrent_type.Entry.TextChanged -= FloodFill;
        flood_overcurrent_rating.Entry.TextChanged -= FloodFill;
        flood_overcurrent_capacity.Entry.TextChanged -= FloodFill;
        flood_overcurrent_current.Entry.TextChanged -= FloodFill;
        flood_max_zs.TextChanged -= FloodFill;
        flood_circuit_r1.TextChanged -= FloodFill;
        flood_circuit_rn.TextChanged -= FloodFill;
        flood_circuit_r2.TextChanged -= FloodFill;
        flood_circuits_r1r2.Entry.TextChanged -= FloodFill;
        flood_circuits_r2.Entry.TextChanged -= FloodFill;
        flood_live_live.Entry.TextChanged -= FloodFill;
        flood_live_earth.Entry.TextChanged -= FloodFill;
        flood_test_voltage.Entry.TextChanged -= FloodFill;
        // Polarity, test button and AFDD test are value buttons, so they detach OnValueChanged and
        // have no focus or blur handlers below.
        flood_polarity.OnValueChanged -= FloodFill;
        flood_earth_fault.Entry.TextChanged -= FloodFill;
        flood_disc_time.TextChanged -= FloodFill;
        flood_test_button.OnValueChanged -= FloodFill;
        flood_afdd_test.OnValueChanged -= FloodFill;

        flood_rcd_rating.Entry.TextChanged -= FloodFill;
        flood_rcd_type.Entry.TextChanged -= FloodFill;
        flood_rcd_device.Entry.TextChanged -= FloodFill;

        // Focus handlers are detached so TextFocus no longer resets CircuitIds on these controls
        // after the page starts closing.
        flood_wiring.Entry.Focused -= TextFocus;
        flood_ref_method.Entry.Focused -= TextFocus;
        flood_no_poles.Entry.Focused -= TextFocus;
        flood_csa_live.Entry.Focused -= TextFocus;
        flood_csa_cpc.Entry.Focused -= TextFocus;
        flood_max_disc.Entry.Focused -= TextFocus;
        flood_overcurrent_device.Entry.Focused -= TextFocus;
        flood_overcurrent_type.Entry.Focused -= TextFocus;
        flood_overcurrent_rating.Entry.Focused -= TextFocus;
        flood_overcurrent_capacity.Entry.Focused -= TextFocus;
        flood_overcurrent_current.Entry.Focused -= TextFocus;
        flood_max_zs.Focused -= TextFocus;
        flood_circuit_r1.Focused -= TextFocus;
        flood_circuit_rn.Focused -= TextFocus;
        flood_circuit_r2.Focused -= TextFocus;
        flood_circuits_r1r2.Entry.Focused -= TextFocus;
        flood_circuits_r2.Entry.Focused -= TextFocus;
        flood_live_live.Entry.Focused -= TextFocus;
        flood_live_earth.Entry.Focused -= TextFocus;
        flood_test_voltage.Entry.Focused -= TextFocus;
        flood_earth_fault.Entry.Focused -= TextFocus;
        flood_disc_time.Focused -= TextFocus;
        flood_rcd_rating.Entry.Focused -= TextFocus;
        flood_rcd_type.Entry.Focused -= TextFocus;
        flood_rcd_device.Entry.Focused -= TextFocus;

        // Blur handlers are detached so TextBlur no longer blanks these controls and resets
        // CircuitIds while the page closes.
        flood_wiring.Entry.Unfocused -= TextBlur;
        flood_ref_method.Entry.Unfocused -= TextBlur;
        flood_no_poles.Entry.Unfocused -= TextBlur;
        flood_csa_live.Entry.Unfocused -= TextBlur;
        flood_csa_cpc.Entry.Unfocused -= TextBlur;
        flood_max_disc.Entry.Unfocused -= TextBlur;
        flood_overcurrent_device.Entry.Unfocused -= TextBlur;
        flood_overcurrent_type.Entry.Unfocused -= TextBlur;
        flood_overcurrent_rating.Entry.Unfocused -= TextBlur;
        flood_overcurrent_capacity.Entry.Unfocused -= TextBlur;
        flood_overcurrent_current.Entry.Unfocused -= TextBlur;
        flood_max_zs.Unfocused -= TextBlur;
        flood_circuit_r1.Unfocused -= TextBlur;
        flood_circuit_rn.Unfocused -= TextBlur;
        flood_circuit_r2.Unfocused -= TextBlur;
        flood_circuits_r1r2.Entry.Unfocused -= TextBlur;
        flood_circuits_r2.Entry.Unfocused -= TextBlur;
        flood_live_live.Entry.Unfocused -= TextBlur;
        flood_live_earth.Entry.Unfocused -= TextBlur;
        flood_test_voltage.Entry.Unfocused -= TextBlur;
        flood_earth_fault.Entry.Unfocused -= TextBlur;
        flood_disc_time.Unfocused -= TextBlur;
        flood_rcd_rating.Entry.Unfocused -= TextBlur;
        flood_rcd_type.Entry.Unfocused -= TextFocus;
        flood_rcd_device.Entry.Unfocused -= TextFocus;
        #endregion

        #region Save and close
        // The board is saved off the UI thread, and the save is skipped when there is no model or
        // board.
        await Task.Run(async () =>
        {
            if (model != null && model.Board != null)
            {
                model.Board.Save();
            }

            //Pop Page to go back from modal
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Modal navigation must run on the main thread, so the pops are marshalled there
                // after the save finishes.
                await Navigation.PopModalAsync();

                // After the first pop, any modal pages still on the stack are popped in turn.
                foreach (Page modal in Navigation.ModalStack.ToList())
                {
                    // ToList takes a snapshot, so popping doesn't change the collection being
                    // looped over; there is one pop for each page still on the stack after the
                    // first pop.
                    await Navigation.PopModalAsync();
                }

                if (Navigation.ModalStack.Count > 0)
                    await Navigation.PopModalAsync();
            });
        });
        #endregion
    }
    #endregion

    #region Circuit Options Tapped
    private async void CircuitOptionsTapped(object sender, EventArgs e)
    {
        //Prevents double click
        if (Clicked || sender == null)
        {
            // Returns while an earlier tap is still being handled or the one-second lock is
            // active, and also when there is no sender.
            return;
        }
        // Clicked stays true until the one-second timer at the end clears it. A cancelled picker
        // clears it before returning.
        Clicked = true;

        //Get & Check Button
        ImageButton b = (ImageButton)sender;
        // The tapped button carries its circuit as CommandParameter; anything that isn't a circuit
        // ends the handler here.
        circuit? circuit = b.CommandParameter as circuit;
        if (circuit == null)
        {
            return;
        }

        //Get Circuit Index
        int CircuitIndex = model.Board.circuits.IndexOf(circuit);

        //Create List Of Options
        List<string> Options = new()
        {
            EDIT_CIRCUIT,
            INSERT_ABOVE,
            INSERT_BELOW,
            COPY_CIRCUIT,
            MOVE_UP_ONE,
            MOVE_DOWN_ONE,
            MOVE_UP_MANY,
            MOVE_DOWN_MANY,
            DELETE_CIRCUIT
        };

        //Add Option for EICR Observations
        if (model.IsEICR)
        {
            // Index 4 puts Add Observation straight after Copy Circuit and before Move Up One, and
            // it appears only on EICR certificates.
            Options.Insert(4, ADD_OBSERVATION);
        }

        //Open Picker
        var Answer = await App.Instance.OpenPickerForResponse("", Options, true);

        if (Answer == null)
        {
            // A dismissed picker unlocks at once instead of waiting for the one-second timer.
            Clicked = false;
            return;
        }

        //Operate on Option
        switch (Answer)
        {
            #region Edit Circuit
            case EDIT_CIRCUIT:
                //Open new page if not already opening one
                if (!opening)
                {
                    // The opening flag stays set until the editor's push completes, so a second
                    // Edit can't push another editor meanwhile.
                    opening = true; //Prevents double click
                    await Navigation.PushModalAsync(new CircuitEditor_18_2(CircuitIndex, model.Board));
                    opening = false;
                }
                break; 
            #endregion

            #region Insert Above
            case INSERT_ABOVE:
                //Add circuit above
                model.Board.AddCircuit(CircuitIndex);
                // Inserting at the circuit's own index puts the new circuit above it; INSERT_BELOW
                // uses index + 1.
                break; 
            #endregion

            #region Insert Below
            case INSERT_BELOW:
                //Add circuit below
                model.Board.AddCircuit(CircuitIndex + 1);
                break; 
            #endregion

            #region Copy Circuit
            case COPY_CIRCUIT:
                //Create list of circuit names & insert at the top to copy to a NEW circuit
                List<string> nameList = new(model.Board.CircuitNameList);
                // The extra first entry shifts each circuit name up by one, so a picked index maps
                // back to circuits[index - 1].
                nameList.Insert(0, "Copy to New Way");

                //Get which circuit to copy to
                var copyToName = await App.Instance.OpenPickerForResponse("Copy to which circuit?", nameList, true);

                //Check for null
                if (copyToName == null)
                    break;

                //Get copy to circuit index
                int cIndex = nameList.IndexOf(copyToName);

                //If new circuit copy to position 0
                if (copyToName == "Copy to New Way")
                {
                    //Add & renumber circuits
                    circuit copyToCircuit = new(circuit, circuit.board_id);
                    // The new circuit is built from the tapped circuit with the same board id,
                    // added to the end of the list and then renumbered.
                    model.Board.circuits.Add(copyToCircuit);
                    model.Board.RenumberCircuits();

                    break;
                }

                //Check for bad circuit
                if (cIndex < 0 || (cIndex - 1) == CircuitIndex)
                    break;

                // Example: picking the third circuit name gives cIndex 3 and so circuits[2]; the
                // check above stops a copy onto the tapped circuit itself and a name not found in
                // the list.
                circuit copyToCircuit2 = model.Board.circuits[cIndex - 1];

                //Check if already has data & confirm before overwrite
                if (CircuitHasData(copyToCircuit2))
                {
                    //Confirm going over
                    var YesNo = await App.Instance.DisplayAlert("Copy to Circuit", "This circuit already has data. Would you like to overwrite it?", "Yes", "No");

                    //Cancel
                    if (!YesNo)
                        break;

                    //Delte correct circuit
                    model.Board.circuits.Remove(copyToCircuit2);

                    // Between removal and reinsertion the target is out of the list for 50 ms
                    // while CopyCircuit overwrites its fields.
                    await Task.Delay(50);

                    //Copy circuit
                    copyToCircuit2.CopyCircuit(circuit);

                    //Re add circuit
                    model.Board.circuits.Insert(cIndex - 1, copyToCircuit2);

                    //Notify
                    model.Board.CircuitsUpdated();
                    // Reinserting at cIndex - 1 puts the overwritten circuit back at its old
                    // position before CircuitsUpdated is called.
                    break;
                }

                //Delte correct circuit
                model.Board.circuits.Remove(copyToCircuit2);

                // Same remove, copy, reinsert steps as the overwrite branch, but an empty target
                // is filled without asking.
                await Task.Delay(50);

                //Copy circuit
                copyToCircuit2.CopyCircuit(circuit);

                //Re add circuit
                model.Board.circuits.Insert(cIndex - 1, copyToCircuit2);

                //Notify
                model.Board.CircuitsUpdated();
                break; 
            #endregion

            #region Add Observation
            case ADD_OBSERVATION:
                //Open panel
                OpenAddObs(circuit);
                break; 
            #endregion

            #region Move Up One
            case MOVE_UP_ONE:
                //Move circuit 1 place up
                model.Board.MoveCircuit(-1, circuit);
                break; 
            #endregion

            #region Move Up Many
            case MOVE_UP_MANY:
                // The prompt allows at most 3 characters on a numeric keyboard; an entry of 2
                // becomes MoveCircuit(-2), and negative counts move the circuit up.
                if (int.TryParse(await DisplayPromptAsync(MOVE_UP_MANY, "How many places to move?", "Move", "Cancel", "e.g. '2'", 3, Keyboard.Numeric, ""), out int PlacesUp))
                {
                    //Move correct circuit
                    model.Board.MoveCircuit(-PlacesUp, circuit);
                }
                else
                {
                    // Any reply that doesn't parse as an int lands here and no move is made.
                    await App.Instance.DisplayAlert("Error", "Places to move must be numeric", "OK");
                }
                break; 
            #endregion

            #region Move Down One
            case MOVE_DOWN_ONE:
                //Move circuit 1 place down
                model.Board.MoveCircuit(1, circuit);
                break; 
            #endregion

            #region Move Down Many

            case MOVE_DOWN_MANY:
                // A positive count moves the circuit down; an entry of 2 becomes MoveCircuit(2).
                if (int.TryParse(await DisplayPromptAsync(MOVE_DOWN_MANY, "How many places to move?", "Move", "Cancel", "e.g. '2'", 3, Keyboard.Numeric, ""), out int PlacesDown))
                {
                    //Move correct circuit
                    model.Board.MoveCircuit(PlacesDown, circuit);
                }
                else
                {
                    await App.Instance.DisplayAlert("Error", "Places to move must be numeric", "OK");
                }
                break; 
            #endregion

            #region Delete Circuit
            case DELETE_CIRCUIT:
                //Can't delete if only circuit
                if (model.Board.circuits.Count == 1)
                {
                    // The board keeps at least one circuit, so deleting its last one is refused.
                    await App.Instance.DisplayAlert("Warning", "You cannot delete this boards only circuit", "OK");
                    break;
                }

                //Confirm & delete
                if (await App.Instance.DisplayAlert("Confirm", "Are you sure you want to delete this circuit?", "OK", "Cancel"))
                    model.Board.DeleteCircuit(circuit);
                break; 
            #endregion

            default:
                break;
        }

        //Unlock after 1s
        Helpers.Timer.StartTimer(TimeSpan.FromSeconds(1), () =>
        {
            // Clears the double-tap lock one second after the chosen action finishes.
            Clicked = false;
        }, false);
    } 
    #endregion

    #region Add Circuit(s) Btn
    private async void AddCircuitsClicked(object sender, EventArgs e)
    {
        // Shares the Clicked lock with the options menu, so a prompt can't open while another
        // action is running.
        if (Clicked)
            return;

        Clicked = true;

        //Get how many circuits to add
        string circuitsToAdd = await DisplayPromptAsync("Add Circuit(s)", "How many circuits would you like to add?", "Add", "Cancel", "e.g. '5'", 3, Keyboard.Numeric, "1");

        //Add new circuit(s)
        if (int.TryParse(circuitsToAdd, out int AddNum))
        {
            for (int i = 0; i < AddNum; i++)
            {
                // Each circuit is appended at the current Count, which grows on every pass; with
                // 10 circuits and an entry of 5, they go in at indexes 10 to 14.
                model.Board.AddCircuit(model.Board.circuits.Count);
            }

            await App.Instance.DisplayAlert("Complete", AddNum + " circuits have been added", "OK");
        }
        else if (!string.IsNullOrEmpty(circuitsToAdd))
        {
            // An empty or null reply, as from Cancel, skips the error and adds nothing.
            await App.Instance.DisplayAlert("Error", "Circuits to add must be numeric.", "OK");
        }

        // Unlocks straight away here, with no timer as in the options menu.
        Clicked = false; //Unlock click
    }
    #endregion

    #region Circuit Has Data
    /// <summary>
    /// Decides whether copying onto a circuit needs confirmation: it returns false only when every
    /// listed field is null or empty, so a single filled field counts as data.
    /// </summary>
    private static bool CircuitHasData(circuit copyToCircuit)
    {
        //Check circuit has NO data
        if (string.IsNullOrEmpty(copyToCircuit.designation) &&
            string.IsNullOrEmpty(copyToCircuit.wiring_type) &&
            string.IsNullOrEmpty(copyToCircuit.ref_method) &&
            string.IsNullOrEmpty(copyToCircuit.no_points) &&
            string.IsNullOrEmpty(copyToCircuit.CSALive) &&
            string.IsNullOrEmpty(copyToCircuit.csa_cpc) &&
            string.IsNullOrEmpty(copyToCircuit.MaxDisconnection) &&
            string.IsNullOrEmpty(copyToCircuit.ProtectiveDevice) &&
            string.IsNullOrEmpty(copyToCircuit.ProtectiveType) &&
            string.IsNullOrEmpty(copyToCircuit.ProtectiveRating) &&
            string.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity) &&
            string.IsNullOrEmpty(copyToCircuit.rcd_device) &&
            string.IsNullOrEmpty(copyToCircuit.rcd_type) &&
            string.IsNullOrEmpty(copyToCircuit.rcd_rating) &&
            string.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity) &&
            string.IsNullOrEmpty(copyToCircuit.AfddTest) &&
            string.IsNullOrEmpty(copyToCircuit.max_zs) &&
            string.IsNullOrEmpty(copyToCircuit.OperatingCurrent) &&
            string.IsNullOrEmpty(copyToCircuit.DiscTime) &&
            string.IsNullOrEmpty(copyToCircuit.TestButton) &&
            string.IsNullOrEmpty(copyToCircuit.CircuitR1) &&
            string.IsNullOrEmpty(copyToCircuit.CircuitRN) &&
            string.IsNullOrEmpty(copyToCircuit.CircuitR2) &&
            string.IsNullOrEmpty(copyToCircuit.CircuitsR1R2) &&
            string.IsNullOrEmpty(copyToCircuit.CircuitsR2) &&
            string.IsNullOrEmpty(copyToCircuit.LiveLive) &&
            string.IsNullOrEmpty(copyToCircuit.LiveEarth) &&
            string.IsNullOrEmpty(copyToCircuit.TestVoltage) &&
            string.IsNullOrEmpty(copyToCircuit.Polarity) &&
            string.IsNullOrEmpty(copyToCircuit.EarthFault))
            return false;

        // At least one checked field holds a value.
        return true;
    }
    #endregion

    #region OpenAddObs
    private async void OpenAddObs(circuit circuit)
    {
        // The observation starts with a Blank result, and the fields set below prefill it.
        AddObservationViewModel NewView = new() { Result = ScheduleResult.Blank };

        //If circuit has name add a prefix to comment
        if (!string.IsNullOrEmpty(circuit.CustomRef))
        {
            // Example: board designation "DB1" and CustomRef "Kitchen" give the prefix "DB1 -
            // Kitchen: ".
            NewView.Comment = model.Board.designation + " - " + circuit.CustomRef + ": ";
        }
        else
        {
            // With no custom reference the circuit number is used, e.g. "DB1 - Circuit #3: ".
            NewView.Comment = model.Board.designation + " - Circuit #" + circuit.number + ": ";
        }

        //Pass Certificate Id Down
        NewView.CertificateId = model.Board.certificate_id;

        //Set Correct Off Shot for new observation
        if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel != null && CertificateShell.Instance.ViewModel.Certificate != null)
        {
            // The new observation is numbered one past the certificate's current observation
            // count; if the shell, its view model or the certificate is missing, Number keeps its
            // default.
            NewView.Number = (CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1);
        }

        // The observation page is pushed as a modal with the prefilled view model.
        await Navigation.PushModalAsync(new AddObservation(NewView));
    }
    #endregion

    #region when copied
    private void CopyCompleted(object? sender, EventArgs e)
    {
        //Save all circuits
        if (model != null)
        {
            // Each circuit on the board is saved with Save(true, true) once a copy has finished.
            foreach (circuit c in model.Board.circuits)
            {
                // The same two flags are passed here as in CopyStarted.
                c.Save(true, true);
            }

            //Requeue
            model.Board?.LoadWays();
        }
    } 
    #endregion

    #region when we start copying
    private void CopyStarted(object sender, EventArgs e)
    {
        // The sender is cast directly, so this handler expects to be attached only to copy circuit
        // pickers.
        IxsaNiaCopyCircuitPicker picker = (IxsaNiaCopyCircuitPicker)sender;

        if (model != null && picker != null)
        {
            //Get Circuit Index
            circuit? c = model.Board.circuits.Where(f => f.id == picker.Circuit.id).FirstOrDefault();

            // The board's own instance with the picker's circuit id is saved before the picker
            // copies; if none matches, the save is skipped but the copy still runs.
            c?.Save(true, true);
            picker.CopyCircuit(); //Change circuit
        }
    } 
    #endregion

    #region FLOOD STUFF
    /// <summary>
    /// Focusing a flood field starts with an empty CircuitIds list.
    /// </summary>
    protected void TextFocus(object sender, FocusEventArgs e)
    {
        CircuitIds = new List<int>();
    }

    protected void TextBlur(object sender, FocusEventArgs e)
    {
        // Leaving a flood field empties CircuitIds again and blanks the field, so the flood inputs
        // return to empty after each use.
        CircuitIds = new List<int>();

        if (sender is IxsaNiaCircuitEntry Cent)
        {
            // Circuit entries, plain entries and value buttons each hold their content in a
            // different property, hence the type checks.
            Cent.Text = "";
        }
        else if (sender is IxsaNiaEntry ent)
        {
            ent.Text = "";
        }
        else if (sender is IxsaNiaValueButton but)
        {
            // Value buttons clear Value, the property whose changes they raise through
            // OnValueChanged.
            but.Value = "";
        }
    } 
    #endregion
}
