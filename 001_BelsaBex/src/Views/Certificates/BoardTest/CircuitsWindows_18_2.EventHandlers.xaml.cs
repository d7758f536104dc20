/*
 * Handles the circuit schedule page's user actions for a board: copying one value into a field of
 * every circuit, checking measured Zs against the 80% limit with optional C2 observations,
 * reacting to one circuit's Zs-exceeded event, swapping the details and test panes, and opening
 * the circuit editor for a tapped row. FloodFill reads the sender's value and field name, then
 * writes and saves each circuit not excluded by designations, using CircuitIds to remember which
 * circuits it has filled. CheckMaxZsAsync either shows an explanatory prompt first or goes
 * straight to CheckZsLoopAsync, which appends saved observations to the certificate held by
 * CertificateShell. The Clicked flag is shared by the Zs check, the pane toggle and row selection,
 * so only one of those runs at a time.
 */
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Certificates.EICR;
namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows_18_2 : ContentPage {

    #region Event Handlers

    /// <summary>
    /// Copies one value from the sending control into the matching field of every circuit on the
    /// board, skipping circuits whose lowercased designation is in designations and, per field,
    /// circuits that already hold a value the flood did not put there. It returns at once while the
    /// model, board or circuit list is missing.
    /// </summary>
    protected void FloodFill(object sender, EventArgs e) {

        // Don't run if there's no circuits yet!
        if (model == null) return;
        if (model.Board == null) return;
        if (model.Board.circuits == null) return;

        // Both stay empty when the sender is none of the three control types; then no case below
        // matches, and each eligible circuit is only saved.
        string classId = "";
        string value = "";

        // Entries supply their Text and ClassId, while a value button supplies Value and
        // FieldName; the first type that matches wins, and the string taken here is the one
        // written to every circuit.
        Controls.IxsaNiaCircuitEntry entry = sender as Controls.IxsaNiaCircuitEntry;
        if (entry != null) {
            value = entry.Text;
            classId = entry.ClassId;
        } else {
            Controls.IxsaNiaEntry entry2 = sender as Controls.IxsaNiaEntry;
            if (entry2 != null) {
                value = entry2.Text;
                classId = entry2.ClassId;
            } else {
                Controls.IxsaNiaValueButton self = sender as Controls.IxsaNiaValueButton;
                if (self != null) {
                    value = self.Value;
                    classId = self.FieldName;
                }
            }
        }

        // If we have any circuits...
        if (model.Board.circuits.Count > 0) {

            // For each circuit...
            foreach (Models.circuit c in model.Board.circuits) {
                // check the circuit functions
                if (!designations.Contains(c.designation.ToLower())) {

                    // ...and check which entry we're calling from . . .
                    switch (classId) {
                        // Every case follows the same rule: a circuit field is written only if it
                        // is empty, or if the circuit id is already in CircuitIds. Because
                        // CircuitIds is shared by all cases, a circuit that took any flooded value
                        // becomes overwritable for every other flood field too. Example: circuit 7
                        // has an empty WiringType and a hand-entered CircuitR1; flooding wiring
                        // writes WiringType and records 7, so a later R1 flood will replace the
                        // hand-entered R1.
                        case "flood_wiring":

                            // This break only leaves the switch, not the foreach, so the skipped
                            // circuit is still saved below.
                            if (!string.IsNullOrEmpty(c.WiringType) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            // When the value is a full entry from ListHelper.WiringTypes, only its
                            // first character is stored; a typed value not found in that list is
                            // stored unchanged.
                            if (Helpers.ListHelper.WiringTypes.Contains(value)) {
                                value = value.Substring(0, 1);
                            }

                            c.WiringType = value;

                            break;
                        case "flood_ref_method":

                            if (!string.IsNullOrEmpty(c.ReferenceMethod) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            // A value found in ListHelper.ReferenceMethods is cut at its first
                            // space, so an entry of the form 'code description' stores just the
                            // code; values outside the list are kept whole.
                            if (Helpers.ListHelper.ReferenceMethods.Contains(value)) {
                                int pos = value.IndexOf(' ');
                                value = value.Substring(0, pos);
                            }

                            c.ReferenceMethod = value;
                            break;
                        // Case labels do not always mirror the property names: flood_no_poles
                        // writes NoPoints, so check the assignment rather than the label when
                        // editing a case.
                        case "flood_no_poles":

                            if (!string.IsNullOrEmpty(c.NoPoints) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.NoPoints = value;
                            break;
                        case "flood_csa_live":

                            if (!string.IsNullOrEmpty(c.CSALive) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CSALive = value;
                            break;
                        case "flood_csa_cpc":

                            if (!string.IsNullOrEmpty(c.CSAcpc) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CSAcpc = value;
                            break;
                        case "flood_max_disc":

                            if (!string.IsNullOrEmpty(c.MaxDisconnection) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.MaxDisconnection = value;
                            break;

                        case "flood_overcurrent_device":

                            if (!string.IsNullOrEmpty(c.ProtectiveDevice) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.ProtectiveDevice = value;
                            break;
                        case "flood_overcurrent_type":

                            if (!string.IsNullOrEmpty(c.ProtectiveType) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.ProtectiveType = value;
                            break;
                        case "flood_overcurrent_rating":

                            if (!string.IsNullOrEmpty(c.ProtectiveRating) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.ProtectiveRating = value;
                            break;
                        case "flood_overcurrent_capacity":

                            if (!string.IsNullOrEmpty(c.OvercurrentCapacity) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.OvercurrentCapacity = value;
                            break;
                        case "flood_rcd_type":

                            if (!string.IsNullOrEmpty(c.RcdType) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.RcdType = value;
                            break;
                        case "flood_rcd_device":

                            if (!string.IsNullOrEmpty(c.RcdDevice) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.RcdDevice = value;
                            break;
                        // This label writes OperatingCurrent, not a protective-device field,
                        // despite its flood_overcurrent_ prefix.
                        case "flood_overcurrent_current":

                            if (!string.IsNullOrEmpty(c.OperatingCurrent) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.OperatingCurrent = value;
                            break;
                        case "flood_max_zs":

                            if (!string.IsNullOrEmpty(c.MaxZs) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.MaxZs = value;
                            break;
                        case "flood_circuit_r1":

                            if (!string.IsNullOrEmpty(c.CircuitR1) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CircuitR1 = value;
                            break;
                        case "flood_circuit_rn":

                            if (!string.IsNullOrEmpty(c.CircuitRN) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CircuitRN = value;
                            break;
                        case "flood_circuit_r2":

                            if (!string.IsNullOrEmpty(c.CircuitR2) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CircuitR2 = value;
                            break;
                        case "flood_circuits_r1r2":

                            if (!string.IsNullOrEmpty(c.CircuitsR1R2) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CircuitsR1R2 = value;
                            break;
                        case "flood_circuits_r2":

                            if (!string.IsNullOrEmpty(c.CircuitsR2) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.CircuitsR2 = value;
                            break;
                        case "flood_live_live":

                            if (!string.IsNullOrEmpty(c.LiveLive) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.LiveLive = value;
                            break;
                        case "flood_live_neutral":

                            if (!string.IsNullOrEmpty(c.LiveNeutral) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.LiveNeutral = value;
                            break;
                        case "flood_live_earth":

                            if (!string.IsNullOrEmpty(c.LiveEarth) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.LiveEarth = value;
                            break;
                        case "flood_test_voltage":

                            if (!string.IsNullOrEmpty(c.TestVoltage) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.TestVoltage = value;
                            break;
                        case "flood_polarity":

                            if (!string.IsNullOrEmpty(c.Polarity) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.Polarity = value;
                            break;
                        case "flood_earth_fault":

                            if (!string.IsNullOrEmpty(c.EarthFault) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.EarthFault = value;
                            break;
                        case "flood_disc_time":

                            if (!string.IsNullOrEmpty(c.DiscTime) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.DiscTime = value;
                            break;
                        case "flood_test_button":

                            if (!string.IsNullOrEmpty(c.TestButton) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.TestButton = value;
                            break;
                        case "flood_afdd_test":

                            if (!string.IsNullOrEmpty(c.AfddTest) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }

                            c.AfddTest = value;
                            break;
                        // Any new flooded field needs a case here whose label equals the ClassId
                        // or FieldName set on the sending control; an unmatched label falls
                        // through the switch and changes nothing.
                        case "flood_rcd_rating":

                            if (!string.IsNullOrEmpty(c.RcdRating) && !CircuitIds.Contains(c.id)) {
                                break;
                            } else {
                                CircuitIds.Add(c.id);
                            }
                            c.RcdRating = value;
                            break;
                    }

                    // Runs for every circuit not excluded by designations, including ones whose
                    // field the guard above left unchanged, so a flood persists each eligible
                    // circuit once.
                    c.Save(true, true);

                }
            }

        }

    }

    /// <summary>
    /// Clicked blocks a second check while one is in progress, and the same flag blocks
    /// SwitchBtnClick and CircuitRowSelected meanwhile. When the first_zs_alert setting is empty
    /// the explanatory prompt is shown first; otherwise the check starts straight away.
    /// </summary>
    protected async void CheckMaxZsAsync(object sender, EventArgs e) {

        if (Clicked) return;

        Clicked = true;

        if (string.IsNullOrEmpty(AppSettings.GetSetting("first_zs_alert"))) {
            await OriginalAlertAsync();
        } else {
            await CheckZsLoopAsync();
        }

        // Cleared only after the whole check, including all of its prompts, has finished.
        Clicked = false;

    }

    /// <summary>
    /// The circuit check runs only when the alert returns true for the Check Zs choice; Cancel ends
    /// the action without checking anything.
    /// </summary>
    private async Task OriginalAlertAsync() {
        if (await App.Instance.DisplayAlert("", "This Zs verification function validates your measured Zs values with the 80% temperature adjusted Zs values in accordance with BS 7671", "Check Zs", "Cancel")) {
            await CheckZsLoopAsync();
        }
    }
    
    /// <summary>
    /// Walks every board circuit, and for each one whose MaxZsInRange returns false asks the user
    /// to ignore it or add an observation, then whether to go on. break_out records an early stop,
    /// so the completion alert appears only when the loop reached the last circuit; with no failing
    /// circuits it appears at once.
    /// </summary>
    private async Task CheckZsLoopAsync() {

        bool break_out = false;

        // The observations collection must exist before the loop, since existing observations are
        // searched and new ones appended to it.
        if (Views.Generic.CertificateShell.Instance == null) return;
        if (Views.Generic.CertificateShell.Instance.ViewModel == null) return;
        if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate == null) return;
        if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations == null) return;

        foreach (Models.circuit circuit in model.Board.circuits) {

            if (!circuit.MaxZsInRange()) {

                bool obs_added = false;

                string response = "";

                // Ignore is always offered; adding an observation is offered only for EICR models.
                List<string> btns = new List<string> { "Ignore" };
                if (model.IsEICR) {
                    btns.Add(ADD_OBSERVATION);
                }

                response = await App.Instance.OpenPickerForResponse("Warning: Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + " value exceeds max permitted 80 % Zs value.", btns, true);

                // A null response ends the whole check without the continue prompt or the
                // completion alert.
                if (response == null) {
                    break_out = true;
                    break;
                }

                if (response == ADD_OBSERVATION) {

                    // The certificate row is read from the local database by the board's
                    // certificate_id; if none is found no observation is made, but the continue
                    // prompt below still appears.
                    Models.certificate cert = AppSettings.Database.Table<Models.certificate>().FirstOrDefault(x => x.id == model.Board.certificate_id);

                    if (cert != null) {
                        // The Version value picks a branch, and both branches look up, build,
                        // number, save and append the observation in the same way.
                        if (cert.Version == "18.2") {

                            // Check for an existing observation for this circuit

                            Models.observation existing_obs = Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Where(e => e.circuit_id == circuit.id && e.comment.Contains("Max. measured earth fault loop impedance exceeds")).FirstOrDefault();

                            // The lookup above matches on circuit id and the fixed comment phrase,
                            // so rerunning the check on the same circuit finds the earlier
                            // observation and adds none.
                            if (existing_obs == null) {

                                existing_obs = new Models.observation {
                                    certificate_id = model.Board.certificate_id,
                                    circuit_id = circuit.id,
                                    comment = model.Board.designation + " - Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + ": Max. measured earth fault loop impedance exceeds the maximum permitted 80% Zs value",
                                    created = DateTime.Now,
                                    modified = DateTime.Now
                                };

                                if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations != null) {
                                    // Numbers continue the in-memory list: with three observations
                                    // present, the new one gets number 4.
                                    existing_obs.number = Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
                                } else {
                                    Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations = new System.Collections.ObjectModel.ObservableCollection<Models.observation>();
                                    existing_obs.number = 1;
                                }

                                existing_obs.photo_url = "";
                                // Each observation made here is classed C2 and is tied to no
                                // schedule item or photo.
                                existing_obs.result = ScheduleResult.C2;
                                existing_obs.schedule_item_id = 0;

                                // Saved and then appended, so the in-memory list matches what was
                                // stored; appending also raises the count, so later failing
                                // circuits in this run get the next numbers.
                                existing_obs.Save(true, true);

                                Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Add(existing_obs);
                                obs_added = true;
                            }
                        } else {

                            // Check for an existing observation for this circuit

                            Models.observation existing_obs = Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Where(e => e.circuit_id == circuit.id && e.comment.Contains("Max. measured earth fault loop impedance exceeds")).FirstOrDefault();

                            // Same duplicate check as the 18.2 branch: an observation already
                            // holding this circuit id and phrase is left as it is.
                            if (existing_obs == null) {

                                existing_obs = new Models.observation {
                                    certificate_id = model.Board.certificate_id,
                                    circuit_id = circuit.id,
                                    comment = model.Board.designation + " - Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + ": Max. measured earth fault loop impedance exceeds the maximum permitted 80% Zs value",
                                    created = DateTime.Now,
                                    modified = DateTime.Now
                                };

                                if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations != null) {
                                    // Same numbering as above: the current count plus one.
                                    existing_obs.number = Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
                                } else {
                                    Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations = new System.Collections.ObjectModel.ObservableCollection<Models.observation>();
                                    existing_obs.number = 1;
                                }

                                existing_obs.photo_url = "";
                                existing_obs.result = ScheduleResult.C2;
                                existing_obs.schedule_item_id = 0;

                                existing_obs.Save(true, true);

                                Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Add(existing_obs);
                                obs_added = true;
                            }
                        }
                    }
                }

                // Asked after every failing circuit, whether it was ignored or an observation was
                // attempted; the prefix appears only when a new observation was really added, not
                // when a matching one already existed.
                string message = "Do you want to continue checking the rest of the circuits Zs values?";

                if (obs_added) {
                    message = "Observation added! " + message;
                }

                // Choosing No Thanks stops the loop and suppresses the completion alert.
                if (!await App.Instance.DisplayAlert("", message, "Yes Please", "No Thanks")) {
                    break_out = true;
                    break;
                }
            }
        }

        if (!break_out) await App.Instance.DisplayAlert("Complete!", "All circuits Zs values have been checked", "OK");

    }

    /// <summary>
    /// Handles a Zs-limit event raised for one circuit. For EICR and DEICR certificates it offers
    /// to open the add-observation page prefilled for that circuit; for other certificate types it
    /// only shows a plain warning. ShowingWarning keeps a second event from stacking another prompt
    /// while one is open.
    /// </summary>
    protected async void MaxZsExceeded(object sender, Controls.Pickers.MaxZsExceededEventArgs e) {

        if (Views.Generic.CertificateShell.Instance == null) return;
        if (Views.Generic.CertificateShell.Instance.ViewModel == null) return;
        if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate == null) return;
        if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations == null) return;

        // Only show this warning once
        if (!ShowingWarning) {
            // Only these two certificate types get the observation option, and ShowingWarning is
            // set only on this path.
            if (Views.Generic.CertificateShell.Instance.ViewModel.Certificate.type == CertificateType.EICR || Views.Generic.CertificateShell.Instance.ViewModel.Certificate.type == CertificateType.DEICR) {

                // Only show this warning once
                this.ShowingWarning = true;

                // Show the warning
                if (await App.Instance.DisplayAlert("", "Warning: value exceeds max permitted 80% Zs value.", ADD_OBSERVATION, "Ignore")) {

                    // The circuit comes from the event arguments, not from the page's selection.
                    Models.circuit circuit = e.Circuit;

                    // Prefills the same C2 result and comment text that CheckZsLoopAsync uses,
                    // numbered one past the current observation count; nothing is saved here, the
                    // AddObservation page receives the view model.
                    ViewModels.Certificate.AddObservationViewModel avm = new ViewModels.Certificate.AddObservationViewModel {
                        Result = ScheduleResult.C2,
                        Comment = model.Board.designation + " - Circuit " + circuit.PhaseLine.Replace("Circuit ", "") + ": Max. measured earth fault loop impedance exceeds the maximum permitted 80% Zs value",
                        CertificateId = model.Board.certificate_id,
                        Number = Views.Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1,
                    };

                    await this.Navigation.PushModalAsync(new AddObservation(avm));

                    // Cleared once the push returns, so later events can prompt again.
                    this.ShowingWarning = false;

                } else {
                    // Choosing Ignore also clears the flag at once.
                    this.ShowingWarning = false;
                }

            } else {

                // Just show the popup
                await App.Instance.DisplayAlert("Warning", "Value exceeds max permitted 80% Zs value", "OK");
            }
        }
    }

    /// <summary>
    /// The button's own text is the pane state: it names the pane a click will show. It shares
    /// Clicked with the Zs check and row selection, so a toggle is ignored while either of those
    /// holds the flag.
    /// </summary>
    private void SwitchBtnClick(object sender, EventArgs e) {

        if (Clicked || sender == null) return;

        Clicked = true;

        Button button = (Button)sender;

        // Swap between the panes
        if (button.Text == "Circuit Tests") {
            // Text 'Circuit Tests' means details were showing; after the swap the button offers
            // the way back to details and the suffix label marks the test view.
            button.Text = "Circuit Details";
            circuit_details_pane.IsVisible = false;
            circuit_tests_pane.IsVisible = true;
            suffix.Text = "(Test Results)";
        } else {
            // Any other button text is treated as the test pane showing, so the details pane
            // returns and the button again offers the tests.
            circuit_details_pane.IsVisible = true;
            circuit_tests_pane.IsVisible = false;
            button.Text = "Circuit Tests";
            suffix.Text = "(Details)";
        }

        Clicked = false;
    }

    /// <summary>
    /// Opens CircuitEditor_18_2 for the tapped row, passing the row index and the board. Setting
    /// SelectedCircuit to null clears the selection; if that raises this handler again, the null
    /// check at the top makes that call do nothing.
    /// </summary>
    private async void CircuitRowSelected(object sender, SelectedItemChangedEventArgs e) {

        if (this.model?.SelectedCircuit != null) {

            // Don't allow opening more than once!
            if (this.opening || this.Clicked) {
                // A tap while the editor is opening or another action holds Clicked is dropped,
                // and the selection is cleared so the same row can be tapped again later.
                this.model.SelectedCircuit = null;
                return;
            }

            Clicked = true;
            opening = true;            

            // The index comes from the event arguments rather than from SelectedCircuit.
            await Navigation.PushModalAsync(new CircuitEditor_18_2(e.SelectedItemIndex, model.Board));

            // Clean up
            this.model.SelectedCircuit = null;

            // Give us some time before catching more taps
            Helpers.Timer.StartTimer(TimeSpan.FromSeconds(2), () => {
                // Both flags are released two seconds after the push returns, not when the editor
                // closes, so row taps, pane toggles and Zs checks within that window are ignored.
                this.opening = false;
                Clicked = false;
            }, false);
        }
    }

    #endregion
}
