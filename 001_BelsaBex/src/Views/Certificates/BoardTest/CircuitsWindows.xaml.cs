/*
 * Event handlers behind a board's circuit list, covering adding circuits, copying one circuit onto
 * another, flood-filling a typed value into every circuit's matching field, checking measured Zs
 * against the permitted maximum and opening the circuit editor when a row is tapped. Each handler
 * works on the board held in model.Board and saves the circuits it touches through
 * circuit.Save(true, true). The flood-fill handlers share the CircuitIds list: focusing or leaving
 * a flood entry resets it, and each keystroke adds the ids it fills. Zs checks can record an
 * observation straight away or open the AddObservation page prefilled. The ShowingWarning and
 * opening flags stop a second picker or editor from stacking on one already shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Certificates.EICR;
using BelsaBex.Views.Generic;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Enums;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows
{

    /// <summary>
    /// Reports whether a circuit holds any entered value by testing a fixed set of its string
    /// fields. It returns true as soon as one of them is neither null nor empty, and false only
    /// when every tested field is null or empty.
    /// </summary>
    private static bool CircuitHasData(circuit copyToCircuit)
    {
        if (!String.IsNullOrEmpty(copyToCircuit.designation)
            || !String.IsNullOrEmpty(copyToCircuit.wiring_type)
            || !String.IsNullOrEmpty(copyToCircuit.ref_method)
            || !String.IsNullOrEmpty(copyToCircuit.no_points)
            || !String.IsNullOrEmpty(copyToCircuit.CSALive)
            || !String.IsNullOrEmpty(copyToCircuit.csa_cpc)
            || !String.IsNullOrEmpty(copyToCircuit.MaxDisconnection)
            || !String.IsNullOrEmpty(copyToCircuit.ProtectiveDevice)
            || !String.IsNullOrEmpty(copyToCircuit.ProtectiveType)
            || !String.IsNullOrEmpty(copyToCircuit.ProtectiveRating)
            || !String.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity)
            || !String.IsNullOrEmpty(copyToCircuit.rcd_device)
            || !String.IsNullOrEmpty(copyToCircuit.rcd_type)
            || !String.IsNullOrEmpty(copyToCircuit.rcd_rating)
            || !String.IsNullOrEmpty(copyToCircuit.OvercurrentCapacity)
            || !String.IsNullOrEmpty(copyToCircuit.AfddTest)
            || !String.IsNullOrEmpty(copyToCircuit.max_zs)
            || !String.IsNullOrEmpty(copyToCircuit.OperatingCurrent)
            || !String.IsNullOrEmpty(copyToCircuit.DiscTime)
            || !String.IsNullOrEmpty(copyToCircuit.TestButton)
            || !String.IsNullOrEmpty(copyToCircuit.CircuitR1)
            || !String.IsNullOrEmpty(copyToCircuit.CircuitRN)
            || !String.IsNullOrEmpty(copyToCircuit.CircuitR2)
            || !String.IsNullOrEmpty(copyToCircuit.CircuitsR1R2)
            || !String.IsNullOrEmpty(copyToCircuit.CircuitsR2)
            || !String.IsNullOrEmpty(copyToCircuit.LiveLive)
            || !String.IsNullOrEmpty(copyToCircuit.LiveEarth)
            || !String.IsNullOrEmpty(copyToCircuit.TestVoltage)
            || !String.IsNullOrEmpty(copyToCircuit.Polarity)
            || !String.IsNullOrEmpty(copyToCircuit.EarthFault)
            )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Asks how many circuits to add and appends that many to the board. The prompt starts at "1",
    /// uses the numeric keyboard and accepts at most three characters.
    /// </summary>
    private async void AddCircuitsClicked(object sender, EventArgs e)
    {
        string result = await DisplayPromptAsync(
            "Add Circuit(s)",
            "How many circuits would you like to add?",
            "Add",
            "Cancel",
            "e.g. '5'",
            maxLength: 3,
            keyboard: Keyboard.Numeric,
            initialValue: "1");

        // Cancel gives a null or empty result, which fails the parse and matches neither branch,
        // so nothing is added and no alert is shown. Text that is present but not a whole number
        // gets the error alert instead.
        if (int.TryParse(result, out int multi))
        {
            // On each pass the board's current circuit count is passed to AddCircuit, so the
            // argument is read afresh every time rather than fixed before the loop.
            for (int i = 0; i < multi; i++)
            {
                model.Board.AddCircuit(model.Board.circuits.Count);
            }

            // The confirmation repeats the parsed number; for input "5" it reads "5 circuits have
            // been added".
            await App.Instance.DisplayAlert("Complete", multi + " circuits have been added", "OK");
        }
        else if (!string.IsNullOrEmpty(result))
        {
            await App.Instance.DisplayAlert(
                "Error",
                "Circuits to add must be numeric.",
                "OK");
        }
    }


    /// <summary>
    /// Opens the AddObservation page as a modal, with a blank result and a comment prefix that
    /// names the board and the circuit, so the user only has to type the finding.
    /// </summary>
    private async void OpenAddObs(circuit circuit)
    {
        var vm = new AddObservationViewModel
        {
            Result = ScheduleResult.Blank
        };

        // A circuit's custom reference is preferred in the prefix, giving "Board - CustomRef: ".
        // When there is none, the circuit number is used, giving "Board - Circuit #3: ".
        if (!string.IsNullOrEmpty(circuit.CustomRef))
        {
            vm.Comment = model.Board.designation + " - " + circuit.CustomRef + ": ";
        }
        else
        {
            vm.Comment = model.Board.designation + " - Circuit #" + circuit.number + ": ";
        }

        vm.CertificateId = model.Board.certificate_id;

        // The observation number is the count of observations already on the open certificate plus
        // one. When no certificate is reachable through the shell, Number keeps whatever default
        // the view model gives it.
        if (CertificateShell.Instance?.ViewModel?.Certificate != null)
        {
            vm.Number = CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
        }

        await Navigation.PushModalAsync(new AddObservation(vm));
    }

    /// <summary>
    /// Runs after a circuit copy has finished. It saves every circuit on the board and then calls
    /// LoadWays on the board.
    /// </summary>
    private void CopyCompleted(object sender, EventArgs e)
    {
        if (model != null)
        {
            foreach (var circuit in model.Board.circuits)
            {
                circuit.Save(true, true);
            }

            model.Board?.LoadWays();
        }
    }

    /// <summary>
    /// Runs when a copy begins. The sender is cast directly to the copy picker, so this handler
    /// only works when raised by that control.
    /// </summary>
    private void CopyStarted(Object sender, EventArgs e)
    {
        var picker = (IxsaNiaCopyCircuitPicker)sender;
        if (model != null && picker != null)
        {
            var ndx = picker.SelectedIndex;

            // The source circuit is found in the board's list by id and saved before CopyCircuit
            // runs, so its latest edits are stored first. If no circuit with that id is on the
            // board, the save is skipped and the copy still runs.
            var saveCopyFrom = model.Board.circuits.Where(f => f.id == picker.Circuit.id).FirstOrDefault();
            saveCopyFrom?.Save(true, true);

            picker.CopyCircuit();
        }
    }

    /// <summary>
    /// Gaining focus on a flood entry starts a new fill session. An empty CircuitIds means only
    /// circuits whose field is still empty can be filled.
    /// </summary>
    protected void TextFocus(object sender, FocusEventArgs e)
    {
        CircuitIds = new List<int>();
    }

    /// <summary>
    /// Leaving a flood entry ends the session and blanks the entry, whichever of the three control
    /// types it is. The values already written into the circuits stay.
    /// </summary>
    protected void TextBlur(object sender, FocusEventArgs e)
    {
        CircuitIds = new List<int>();
        if (sender is IxsaNiaCircuitEntry cEntry)
        {
            cEntry.Text = "";
        }
        else if (sender is IxsaNiaEntry sEntry)
        {
            sEntry.Text = "";
        }
        else if (sender is IxsaNiaValueButton button)
        {
            button.Value = "";
        }
    }

    /// <summary>
    /// Copies the value of a flood control into the named field of the board's circuits. It fills
    /// empty fields, and it keeps overwriting fields this same focus session has already filled, so
    /// edits made while typing carry through.
    /// </summary>
    protected void FloodFill(Object sender, EventArgs e)
    {
        // The field name comes from ClassId on entry controls and from FieldName on value buttons.
        // A sender of any other type leaves both strings empty, which matches no case below.
        string fieldvalue = "";
        string field = "";

        if (sender is IxsaNiaCircuitEntry circuitEntry)
        {
            fieldvalue = circuitEntry.Text;
            field = circuitEntry.ClassId;
        }
        else if (sender is IxsaNiaEntry entry)
        {
            fieldvalue = entry.Text;
            field = entry.ClassId;
        }
        else if (sender is IxsaNiaValueButton valueButton)
        {
            fieldvalue = valueButton.Value;
            field = valueButton.FieldName;
        }

        // Example for one focus session: typing "1" then "1.5" into the R1 flood entry. The first
        // change fills every circuit with an empty R1 and records their ids. The second change
        // rewrites those same circuits to "1.5" but leaves circuits that already had a value
        // before focus.
        foreach (var circuit in model.Board.circuits)
        {
            // A circuit whose lower-cased designation is in the designations collection is skipped
            // entirely, so it is neither filled nor saved.
            if (!designations.Contains(circuit.designation.ToLower()))
            {
                // Each case follows the same rule: the field is written only if it is empty or the
                // circuit id is already in CircuitIds. Writing adds the id, so the list can hold
                // the same id more than once.
                switch (field)
                {
                    case "flood_wiring":
                        if (string.IsNullOrEmpty(circuit.WiringType) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            // When the value is one of the listed wiring types, only its first
                            // character is stored.
                            if (ListHelper.WiringTypes.Contains(fieldvalue))
                            {
                                fieldvalue = fieldvalue.Substring(0, 1);
                            }
                            circuit.WiringType = fieldvalue;
                        }

                        break;
                    case "flood_ref_method":
                        if (string.IsNullOrEmpty(circuit.ReferenceMethod) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            // When the value is one of the listed reference methods, only the text
                            // before its first space is stored.
                            if (ListHelper.ReferenceMethods.Contains(fieldvalue))
                            {
                                var pos = fieldvalue.IndexOf(' ');
                                fieldvalue = fieldvalue.Substring(0, pos);
                            }
                            circuit.ReferenceMethod = fieldvalue;
                        }

                        break;
                    case "flood_no_poles":
                        if (string.IsNullOrEmpty(circuit.NoPoints) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.NoPoints = fieldvalue;
                        }

                        break;
                    case "flood_csa_live":
                        if (string.IsNullOrEmpty(circuit.CSALive) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CSALive = fieldvalue;
                        }

                        break;
                    case "flood_csa_cpc":
                        if (string.IsNullOrEmpty(circuit.CSAcpc) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CSAcpc = fieldvalue;
                        }

                        break;
                    case "flood_max_disc":
                        if (string.IsNullOrEmpty(circuit.MaxDisconnection) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.MaxDisconnection = fieldvalue;
                        }

                        break;
                    case "flood_overcurrent_device":
                        if (string.IsNullOrEmpty(circuit.ProtectiveDevice) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.ProtectiveDevice = fieldvalue;
                        }

                        break;
                    case "flood_overcurrent_type":
                        if (string.IsNullOrEmpty(circuit.ProtectiveType) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.ProtectiveType = fieldvalue;
                        }

                        break;
                    case "flood_overcurrent_rating":
                        if (string.IsNullOrEmpty(circuit.ProtectiveRating) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.ProtectiveRating = fieldvalue;
                        }

                        break;
                    case "flood_overcurrent_capacity":
                        if (string.IsNullOrEmpty(circuit.OvercurrentCapacity) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.OvercurrentCapacity = fieldvalue;
                        }

                        break;
                    case "flood_overcurrent_current":
                        if (string.IsNullOrEmpty(circuit.OperatingCurrent) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.OperatingCurrent = fieldvalue;
                        }

                        break;
                    case "flood_max_zs":
                        if (string.IsNullOrEmpty(circuit.MaxZs) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.MaxZs = fieldvalue;
                        }

                        break;
                    case "flood_circuit_r1":
                        if (string.IsNullOrEmpty(circuit.CircuitR1) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CircuitR1 = fieldvalue;
                        }

                        break;
                    case "flood_circuit_rn":
                        if (string.IsNullOrEmpty(circuit.CircuitRN) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CircuitRN = fieldvalue;
                        }

                        break;
                    case "flood_circuit_r2":
                        if (string.IsNullOrEmpty(circuit.CircuitR2) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CircuitR2 = fieldvalue;
                        }

                        break;
                    case "flood_circuits_r1r2":
                        if (string.IsNullOrEmpty(circuit.CircuitsR1R2) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CircuitsR1R2 = fieldvalue;
                        }

                        break;
                    case "flood_circuits_r2":
                        if (string.IsNullOrEmpty(circuit.CircuitsR2) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.CircuitsR2 = fieldvalue;
                        }

                        break;
                    case "flood_live_live":
                        if (string.IsNullOrEmpty(circuit.LiveLive) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.LiveLive = fieldvalue;
                        }

                        break;
                    case "flood_live_neutral":
                        if (string.IsNullOrEmpty(circuit.LiveNeutral) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.LiveNeutral = fieldvalue;
                        }

                        break;
                    case "flood_live_earth":
                        if (string.IsNullOrEmpty(circuit.LiveEarth) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.LiveEarth = fieldvalue;
                        }

                        break;
                    case "flood_test_voltage":
                        if (string.IsNullOrEmpty(circuit.TestVoltage) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.TestVoltage = fieldvalue;
                        }

                        break;
                    case "flood_polarity":
                        if (string.IsNullOrEmpty(circuit.Polarity) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.Polarity = fieldvalue;
                        }

                        break;
                    case "flood_earth_fault":
                        if (string.IsNullOrEmpty(circuit.EarthFault) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.EarthFault = fieldvalue;
                        }

                        break;
                    case "flood_disc_time":
                        if (string.IsNullOrEmpty(circuit.DiscTime) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.DiscTime = fieldvalue;
                        }

                        break;
                    case "flood_test_button":
                        if (string.IsNullOrEmpty(circuit.TestButton) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.TestButton = fieldvalue;
                        }

                        break;
                    case "flood_afdd_test":
                        if (string.IsNullOrEmpty(circuit.AfddTest) || CircuitIds.Contains(circuit.id))
                        {
                            CircuitIds.Add(circuit.id);
                            circuit.AfddTest = fieldvalue;
                        }

                        break;
                }

                // Every circuit that is not skipped is saved on each fill, whether or not its
                // field changed, so each keystroke writes the whole board.
                circuit.Save(true, true);
            }
        }
    }


    /// <summary>
    /// Starts a Zs check of the whole board. An empty "first_zs_alert" setting sends the user
    /// through the explanatory alert first; once the setting holds a value, the loop starts
    /// directly.
    /// </summary>
    protected async void CheckMaxZsAsync(object sender, EventArgs e)
    {
        var hasSetting = !String.IsNullOrEmpty(AppSettings.GetSetting("first_zs_alert"));

        if (hasSetting == false) {
            await OriginalAlertAsync();
        }

        else
        {
            await CheckZsLoopAsync();
        }

    }

    /// <summary>
    /// Explains what the Zs check compares and runs the loop only if the user picks "Check Zs".
    /// Cancel ends the check with nothing done.
    /// </summary>
    private async Task OriginalAlertAsync()
    {
        var ok = await App.Instance.DisplayAlert(
            "", 
            "This Zs verification function validates your measured Zs values with the 80% temperature adjusted Zs values in accordance with BS 7671", 
            "Check Zs", 
            "Cancel");

        if (!ok)
        {
            return;
        }

        await CheckZsLoopAsync();
    }

    /// <summary>
    /// Walks the board's circuits in order and, for each one whose MaxZsInRange returns false, asks
    /// the user what to do and then asks whether to go on. The closing "Complete!" alert appears
    /// only if the walk was never stopped.
    /// </summary>
    private async Task CheckZsLoopAsync()
    {
        bool break_out = false;

        // Without a loaded certificate and observation collection no observation could be added,
        // so the check does not start.
        if (CertificateShell.Instance?.ViewModel?.Certificate?.observations == null)
        {
            return;
        }

        foreach (var circuit in model.Board.circuits)
        {

            // Circuits within range raise no prompt and no continue question.
            if (circuit.MaxZsInRange())
            {
                continue;
            }

            bool obs_added = false;

            var result = "";

            List<string> responses;
            // Adding an observation is offered only when the model is an EICR; for other
            // certificates the only choice is "Ignore".
            if (model.IsEICR)
            {
                responses = new List<string> { "Ignore", ADD_OBSERVATION };
            }
            else
            {
                responses = new List<string> { "Ignore" };
            }

            // The prompt shows the circuit's PhaseLine with "Circuit " removed, so a PhaseLine
            // such as "Circuit 4" becomes "Circuit 4" in the message rather than "Circuit Circuit
            // 4".
            result = await App.Instance.OpenPickerForResponse(
                "Warning: Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + " value exceeds max permitted 80 % Zs value.",
                responses,
                true);

            // A null result stops the whole walk at once. break_out keeps the completion alert
            // from showing.
            if (result == null)
            {
               break_out = true;
               break;
            }

            // The certificate row is read from the local database by the board's certificate id.
            // If no row matches, no observation is created, but the continue question is still
            // asked.
            if (result == ADD_OBSERVATION)
            {

                var cert = AppSettings.Database.Table<certificate>().FirstOrDefault(x => x.id == model.Board.certificate_id);
                if (cert != null)
                {
                    // The "18.2" branch and the other branch take the same steps: look for an
                    // existing matching observation and create a C2 one if there is none.
                    if (cert.Version == "18.2")
                    {
                        // An observation counts as existing when it has this circuit id and its
                        // comment contains the fixed "Max. measured earth fault loop impedance
                        // exceeds" text. This keeps repeated checks from adding the same finding
                        // twice for a circuit.
                        var obs = CertificateShell.Instance.ViewModel.Certificate.observations.Where(e => e.circuit_id == circuit.id && e.comment.Contains("Max. measured earth fault loop impedance exceeds")).FirstOrDefault();

                        // The new observation is numbered one past the current count, classed C2,
                        // given an empty photo URL and schedule item 0. It is saved before being
                        // added to the shell's collection, so both the store and the on-screen
                        // list hold it.
                        if (obs == null)
                        {
                            obs = new observation
                            {
                                certificate_id = model.Board.certificate_id,
                                circuit_id = circuit.id,
                                comment = model.Board.designation + " - Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + ": Max. measured earth fault loop impedance exceeds the maximum permitted 80% Zs value",
                                created = DateTime.Now,
                                modified = DateTime.Now,
                            };
                            if (CertificateShell.Instance.ViewModel.Certificate.observations != null)
                            {
                                obs.number = CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
                            }
                            else
                            {
                                CertificateShell.Instance.ViewModel.Certificate.observations = new System.Collections.ObjectModel.ObservableCollection<observation>();
                                obs.number = 1;
                            }

                            obs.photo_url = "";
                            obs.result = ScheduleResult.C2;
                            obs.schedule_item_id = 0;
                            obs.Save(true, true);
                            CertificateShell.Instance.ViewModel.Certificate.observations.Add(obs);
                            obs_added = true;
                        }
                    }
                    else
                    {
                        // Same lookup as the "18.2" branch, for every other certificate version.
                        var obs = CertificateShell.Instance.ViewModel.Certificate.observations.Where(e => e.circuit_id == circuit.id && e.comment.Contains("Max. measured earth fault loop impedance exceeds")).FirstOrDefault();
                        if (obs == null)
                        {
                            obs= new observation 
                            {
                                certificate_id = model.Board.certificate_id,
                                circuit_id = circuit.id,
                                comment = model.Board.designation + " - Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + ": Max. measured earth fault loop impedance exceeds the maximum permitted 80% Zs value",
                                created = DateTime.Now,
                                modified = DateTime.Now,
                            };
                            if (CertificateShell.Instance.ViewModel.Certificate.observations != null)
                            {
                                obs.number = CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
                            }
                            else
                            {
                                CertificateShell.Instance.ViewModel.Certificate.observations = new System.Collections.ObjectModel.ObservableCollection<observation>();
                                obs.number = 1;
                            }
                            obs.photo_url = "";
                            obs.result = ScheduleResult.C2;
                            obs.schedule_item_id = 0;
                            obs.Save(true, true);
                            CertificateShell.Instance.ViewModel.Certificate.observations.Add(obs);
                            obs_added = true;
                        }
                    }

                }
                
            }

            // The continue question is asked after every out-of-range circuit. Its text starts
            // with "Observation added! " only when this pass created one.
            var response = "Do you want to continue checking the rest of the circuits Zs values?";
            if (obs_added)
            {
                response = "Observation added! " + response;
            }
            var next = await App.Instance.DisplayAlert(
                "",
                response,
                "Yes Please",
                "No Thanks");

            // "No Thanks" stops the walk and, through break_out, also suppresses the completion
            // alert.
            if (!next)
            {
                break_out = true;
                break;
            }
        }

        // Reached without a break only when every out-of-range circuit was answered and the user
        // chose to continue each time.
        if (!break_out)
        {
            await App.Instance.DisplayAlert("Complete!","All circuits Zs values have been checked", "OK");
        }

    }

    /// <summary>
    /// Handles a live Zs warning raised for one circuit while values are being entered.
    /// </summary>
    protected async void MaxZsExceeded(Object sender, MaxZsExceededEventArgs e)
    {
        // The handler does nothing unless the shell has a certificate with an observation
        // collection.
        if (CertificateShell.Instance?.ViewModel?.Certificate?.observations == null)
        {
            return;
        }

        // While one warning picker is open, further events are ignored, so fast edits cannot stack
        // several pickers.
        if (!ShowingWarning)
        {
            // Only EICR and DEICR certificates get the picker with "Add Observation". Every other
            // type gets a plain alert, which is not guarded by ShowingWarning.
            if (CertificateShell.Instance?.ViewModel?.Certificate?.type == CertificateType.DEICR ||      CertificateShell.Instance?.ViewModel?.Certificate?.type == CertificateType.EICR)
            {
                ShowingWarning = true;
                // ShowingWarning is set before the picker is awaited and cleared after it returns.
                // Dismissing the picker gives null and simply clears the flag.
                var responses = new List<string> { "Ignore", ADD_OBSERVATION };
                var result = await App.Instance.OpenPickerForResponse(
                "Warning: value exceeds max permitted 80% Zs value.",
                responses,
                true);
                if (result != null)
                {
                    if (result == ADD_OBSERVATION)
                    {
                        var circ = e.Circuit;
                        var vm = new AddObservationViewModel
                        {
                            Result = ScheduleResult.C2,
                            Comment = model.Board.designation + " - Circuit " + circ.PhaseLine.Replace("Circuit ", "") + ": Max. measured earth fault loop impedance exceeds the maximum permitted 80% Zs value",
                            CertificateId = model.Board.certificate_id,
                            Number = CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1,
                        };
                        // Rather than saving directly as the board-wide check does, this opens the
                        // AddObservation page prefilled with a C2 result, the standard comment and
                        // the next number, so the user can edit it before saving.
                        await Navigation.PushModalAsync(new AddObservation(vm));
                        ShowingWarning = false;
                    }
                }
                ShowingWarning = false;
            }
            else
            {
                await App.Instance.DisplayAlert("Warning", "Value exceeds max permitted 80% Zs Value", "OK");
            }
        }
    }

    /// <summary>
    /// Switches between the circuit details pane and the test results pane. The button's own text
    /// is the only record of which pane is showing.
    /// </summary>
    private void SwitchBtnClick(object sender, EventArgs e)
    {
        if (sender == null)
        {
            return;
        }

        Button btn = (Button)sender;
        // When the button reads "Circuit Tests", the tests pane is shown and the button is
        // relabelled so the next press returns to details. The suffix label follows the pane.
        if (btn.Text == "Circuit Tests")
        {
            btn.Text = "Circuit Details";
            circuit_details_pane.IsVisible = false;
            circuit_tests_pane.IsVisible = true;
            suffix.Text = "(Test Results)";
        }
        else
        {
            circuit_details_pane.IsVisible = true;
            circuit_tests_pane.IsVisible = false;
            btn.Text = "Circuit Tests";
            suffix.Text = "(Details)";
        }
    }

    /// <summary>
    /// Opens the circuit editor for the tapped row, passing the row index and the board.
    /// </summary>
    private async void CircuitRowSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (model.SelectedCircuit != null)
        {
            // A second selection that arrives while an editor is already opening is cleared and
            // dropped, so only one editor is pushed.
            if (opening)
            {
                model.SelectedCircuit = null;
                return;
            }
            opening = true;
            await Navigation.PushModalAsync(new CircuitEditor(e.SelectedItemIndex, model.Board));
            // Clearing the selection lets the same row be tapped again. The selection event this
            // may raise finds SelectedCircuit null and does nothing.
            model.SelectedCircuit = null;
            opening = false;
        }
    }
}
