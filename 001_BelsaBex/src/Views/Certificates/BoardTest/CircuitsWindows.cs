/*
 * A page that lists one board's circuits and edits them through a per-row options menu. The
 * constructor sets the EICR mode from the current certificate and binds the view model to the
 * board passed in. It routes every flood-fill field's change, focus and blur events to three
 * shared handlers. The options handler inserts, copies, moves, deletes or edits circuits on
 * `model.Board`, which renumbers them. The back button saves the board on a worker thread and then
 * closes the modal stack.
 */
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls.Pickers;
using BelsaBex.Enums;
using BelsaBex.Extensions;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.BoardTest;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircuitsWindows : ContentPage
{
    #region CONSTANTS
    /// <summary>
    /// The switch in `CircuitOptionsTapped` matches the picker's returned text against these
    /// constants. The same constant must therefore be used both in the options list and in its case
    /// label.
    /// </summary>
    public const string INSERT_ABOVE = "Insert Above";
    public const string INSERT_BELOW = "Insert Below";
    public const string MOVE_UP_ONE = "Move Up 1";
    public const string MOVE_DOWN_ONE = "Move Down 1";
    public const string MOVE_UP_MANY = "Move Up Many";
    public const string MOVE_DOWN_MANY = "Move Down Many";
    public const string DELETE_CIRCUIT = "Delete Circuit";
    public const string COPY_CIRCUIT = "Copy Circuit";
    public const string ADD_OBSERVATION = "Add Observation";
    public const string EDIT_CIRCUIT = "Edit Circuit";
    #endregion
    /// <summary>
    /// Bound as the page's `BindingContext`, so the XAML bindings read its `Board` and `IsEICR`.
    /// </summary>
    private readonly ViewModels.Certificate.CircuitsWindowViewModel model = new ViewModels.Certificate.CircuitsWindowViewModel();
    /// <summary>
    /// Set while a `CircuitEditor` is being pushed, so a second tap on Edit Circuit during the push
    /// does nothing.
    /// </summary>
    bool opening = false;
    public string[] designations = { "spare", "spacer", "rcd", "circuit not tested", "spd", "main switch", "way not available", "rcd module covering" };
    List<int> CircuitIds = new List<int>();
    bool ShowingWarning = false;
    /// <summary>
    /// A row's phase picker asks for a split; the board page that opened this window makes it.
    /// </summary>
    public event EventHandler<Models.SplitCircuitEventArgs> OnSplitCircuit;
    /// <summary>
    /// The null-conditional call means a split request with no subscriber is silently dropped.
    /// </summary>
    void SplitCircuit(object sender, Models.SplitCircuitEventArgs e) => OnSplitCircuit?.Invoke(sender, e);
    public CircuitsWindows(ref Models.board board)
    {
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();
        Globals.SetKeyboard(Content);
        // EIC and DEIC certificates turn EICR mode off. Any other type, or a missing shell, view
        // model or certificate, turns it on. EICR mode is what adds the Add Observation option to
        // the circuit menu.
        if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel != null && CertificateShell.Instance.ViewModel.Certificate != null)
        {
            if (CertificateShell.Instance.ViewModel.Certificate.type == Enums.CertificateType.EIC || CertificateShell.Instance.ViewModel.Certificate.type == Enums.CertificateType.DEIC)
            {
                model.IsEICR = false;
            } else
            {
                model.IsEICR = true;
            }
        } else
        {
            model.IsEICR = true;
        }
        model.Board = board;

        BindingContext = model;

        #region Set initial visibility
        // The tests pane starts hidden, whatever its XAML visibility says.
        circuit_tests_pane.IsVisible = false;
        #endregion

        #region FLOOD FILL
        // Every flood-fill control raises the one `FloodFill` handler. Most expose an inner
        // `Entry`, while `flood_max_zs`, `flood_circuit_r1`, `flood_circuit_rn`,
        // `flood_circuit_r2` and `flood_disc_time` are subscribed directly.
        flood_wiring.Entry.TextChanged += FloodFill;
        flood_ref_method.Entry.TextChanged += FloodFill;
        flood_no_poles.Entry.TextChanged += FloodFill;
        flood_csa_live.Entry.TextChanged += FloodFill;
        flood_csa_cpc.Entry.TextChanged += FloodFill;
        flood_max_disc.Entry.TextChanged += FloodFill;

        flood_overcurrent_device.Entry.TextChanged += FloodFill;
        flood_overcurrent_type.Entry.TextChanged += FloodFill;
        flood_overcurrent_rating.Entry.TextChanged += FloodFill;
        flood_overcurrent_capacity.Entry.TextChanged += FloodFill;
        flood_overcurrent_current.Entry.TextChanged += FloodFill;
        flood_max_zs.TextChanged += FloodFill;
        flood_circuit_r1.TextChanged += FloodFill;
        flood_circuit_rn.TextChanged += FloodFill;
        flood_circuit_r2.TextChanged += FloodFill;
        flood_circuits_r1r2.Entry.TextChanged += FloodFill;
        flood_circuits_r2.Entry.TextChanged += FloodFill;
        flood_live_live.Entry.TextChanged += FloodFill;
        flood_live_neutral.Entry.TextChanged += FloodFill;
        flood_live_earth.Entry.TextChanged += FloodFill;
        flood_test_voltage.Entry.TextChanged += FloodFill;
        // Polarity, test button and AFDD are value pickers, so they use `OnValueChanged` and get
        // no focus or blur handlers below.
        flood_polarity.OnValueChanged += FloodFill;
        flood_earth_fault.Entry.TextChanged += FloodFill;
        flood_disc_time.TextChanged += FloodFill;
        flood_test_button.OnValueChanged += FloodFill;
        flood_afdd_test.OnValueChanged += FloodFill;
        // responses
        flood_wiring.Entry.Focused += TextFocus;
        flood_ref_method.Entry.Focused += TextFocus;
        flood_no_poles.Entry.Focused += TextFocus;
        flood_csa_live.Entry.Focused += TextFocus;
        flood_csa_cpc.Entry.Focused += TextFocus;
        flood_max_disc.Entry.Focused += TextFocus;

        flood_overcurrent_device.Entry.Focused += TextFocus;
        flood_overcurrent_type.Entry.Focused += TextFocus;
        flood_overcurrent_rating.Entry.Focused += TextFocus;
        flood_overcurrent_capacity.Entry.Focused += TextFocus;
        flood_overcurrent_current.Entry.Focused += TextFocus;
        flood_max_zs.Focused += TextFocus;
        flood_circuit_r1.Focused += TextFocus;
        flood_circuit_rn.Focused += TextFocus;
        flood_circuit_r2.Focused += TextFocus;
        flood_circuits_r1r2.Entry.Focused += TextFocus;
        flood_circuits_r2.Entry.Focused += TextFocus;
        flood_live_live.Entry.Focused += TextFocus;
        flood_live_neutral.Entry.Focused += TextFocus;
        flood_live_earth.Entry.Focused += TextFocus;
        flood_test_voltage.Entry.Focused += TextFocus;
        flood_earth_fault.Entry.Focused += TextFocus;
        flood_disc_time.Focused += TextFocus;
        // blurs
        flood_wiring.Entry.Unfocused += TextBlur;
        flood_ref_method.Entry.Unfocused += TextBlur;
        flood_no_poles.Entry.Unfocused += TextBlur;
        flood_csa_live.Entry.Unfocused += TextBlur;
        flood_csa_cpc.Entry.Unfocused += TextBlur;
        flood_max_disc.Entry.Unfocused += TextBlur;

        flood_overcurrent_device.Entry.Unfocused += TextBlur;
        flood_overcurrent_type.Entry.Unfocused += TextBlur;
        flood_overcurrent_rating.Entry.Unfocused += TextBlur;
        flood_overcurrent_capacity.Entry.Unfocused += TextBlur;
        flood_overcurrent_current.Entry.Unfocused += TextBlur;
        flood_max_zs.Unfocused += TextBlur;
        flood_circuit_r1.Unfocused += TextBlur;
        flood_circuit_rn.Unfocused += TextBlur;
        flood_circuit_r2.Unfocused += TextBlur;
        flood_circuits_r1r2.Entry.Unfocused += TextBlur;
        flood_circuits_r2.Entry.Unfocused += TextBlur;
        flood_live_live.Entry.Unfocused += TextBlur;
        flood_live_neutral.Entry.Unfocused += TextBlur;
        flood_live_earth.Entry.Unfocused += TextBlur;
        flood_test_voltage.Entry.Unfocused += TextBlur;
        flood_earth_fault.Entry.Unfocused += TextBlur;
        flood_disc_time.Unfocused += TextBlur;
        #endregion

        // Records the board's way count as it was when the window opened.
        model.OldnoWays = board.NoWays;
    }

    /// <summary>
    /// The loading overlay is posted to the UI thread, then `Save` runs on the thread pool so the
    /// UI is not blocked. `PopModalToRoot` is queued back on the main thread only after `Save`
    /// returns, so the page closes after saving.
    /// </summary>
    private void BackClick(object sender, EventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            App.Instance.DisplayLoading("Saving Circuits...");
        });
        Task.Run(() =>
        {
            if (model != null && model.Board != null)
            {
                model.Board.Save();
            }
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                App.Instance.PopModalToRoot();
            });
        });
    }

    private async void CircuitOptionsTapped(object sender, EventArgs e)
    {
        // The sender is cast directly, so this handler must only be attached to an `ImageButton`
        // whose `CommandParameter` is a circuit. Anything else returns early or, for a
        // non-`ImageButton` sender, throws.
        if (sender == null) return;
        var button = (ImageButton)sender;
        var parameter = button.CommandParameter;
        if (parameter == null) return;
        var circuit = parameter as Models.circuit;
        if (circuit == null) return;

        var CircuitIndex = model.Board.circuits.IndexOf(circuit);

        // Add Observation is inserted at index 4, placing it after Copy Circuit and before Move Up
        // 1.
        var options = new List<string> { EDIT_CIRCUIT, INSERT_ABOVE, INSERT_BELOW, COPY_CIRCUIT, MOVE_UP_ONE, MOVE_DOWN_ONE, MOVE_UP_MANY, MOVE_DOWN_MANY, DELETE_CIRCUIT };
        if (model.IsEICR) options.Insert(4, ADD_OBSERVATION);
        var input = await App.Instance.OpenPickerForResponse("", options, true);
        // A null response means the picker was dismissed, and nothing changes.
        if (input == null) return;
        switch (input)
        {
            case EDIT_CIRCUIT:
                if (opening) return;
                opening = true;
                // `opening` is cleared once the push completes.
                await Navigation.PushModalAsync(new CircuitEditor(CircuitIndex, model.Board));
                opening = false;
                break;
            case INSERT_ABOVE:
                // The new circuit takes the tapped circuit's index, pushing the tapped one down.
                // Insert Below uses index + 1, so the new circuit lands just after it.
                model.Board.AddCircuit(CircuitIndex);

                break;
            case INSERT_BELOW:
                model.Board.AddCircuit(CircuitIndex + 1);
                break;
            case COPY_CIRCUIT:
                // The board's names are copied into a new list so that prepending the "Copy to New
                // Way" entry leaves `CircuitNameList` unchanged. Because of that extra first
                // entry, picker index n refers to `circuits[n - 1]`. For example, choosing the
                // third entry (index 2) targets `circuits[1]`.
                var nameList = new List<string>(model.Board.CircuitNameList);
                nameList.Insert(0, "Copy to New Way");
                var response = await App.Instance.OpenPickerForResponse("Copy to which circuit?", nameList, true);
                if (response == null) return;

                int cIndex = nameList.IndexOf(response);
                if (response == "Copy to New Way")
                {
                    // The new way is built from the source circuit with the same board id. It is
                    // appended at the end, and the board is renumbered.
                    Models.circuit newCircuit = new Models.circuit(circuit, circuit.board_id);
                    model.Board.circuits.Add(newCircuit);
                    model.Board.RenumberCircuits();
                }
                else if (cIndex >= 0 && cIndex - 1 != CircuitIndex)
                {
                    var copyToCircuit = model.Board.circuits[cIndex - 1];
                    // A target that already holds data is overwritten only after the user answers
                    // Yes. An empty target is overwritten without asking.
                    if (CircuitHasData(copyToCircuit))
                    {
                        if (await App.Instance.DisplayAlert("Copy to Circuit", "This circuit already has data. Would you like to overwrite it?", "Yes", "No"))
                        {
                            // The target is taken out of `circuits`, overwritten from the source,
                            // and then re-inserted at `cIndex - 1` in a later main-thread
                            // callback. The board is renumbered and `CircuitsUpdated` is called
                            // after the re-insert.
                            await MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                model.Board.circuits.Remove(copyToCircuit);
                                copyToCircuit.CopyCircuit(circuit);
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    model.Board.circuits.Insert(cIndex - 1, copyToCircuit);
                                    model.Board.RenumberCircuits();
                                    model.Board.CircuitsUpdated();
                                });
                            });
                        }
                    }
                    else
                    {
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            model.Board.circuits.Remove(copyToCircuit);
                            copyToCircuit.CopyCircuit(circuit);
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                model.Board.circuits.Insert(cIndex - 1, copyToCircuit);
                                model.Board.RenumberCircuits();
                                model.Board.CircuitsUpdated();
                            });
                        });
                    }
                }
                break;
            case ADD_OBSERVATION:
                OpenAddObs(circuit);
                break;
            case MOVE_UP_ONE:
                // Up moves pass a negative count and down moves a positive one. Both directions go
                // through `MoveCircuit`.
                model.Board.MoveCircuit(-1, circuit);
                break;
            case MOVE_UP_MANY:
                // The prompt limits input to 3 characters on a numeric keyboard. Entering "2"
                // calls `MoveCircuit(-2, circuit)`. Text that does not parse, including an empty
                // entry, shows an error and moves nothing.
                var mUpPlaces = await DisplayPromptAsync(MOVE_UP_MANY, "How many places to move?", "Move", "Cancel", "e.g. '2'", 3, Keyboard.Numeric);
                if (int.TryParse(mUpPlaces, out int upPlaces))
                {
                    model.Board.MoveCircuit(-upPlaces, circuit);
                }
                else
                {
                    await App.Instance.DisplayAlert("Error", "Places to move must be numeric", "OK");
                }
                break;
            case MOVE_DOWN_ONE:
                model.Board.MoveCircuit(1, circuit);
                break;
            case MOVE_DOWN_MANY:
                // The same prompt as Move Up Many, but the parsed count is passed unchanged.
                // Entering "3" calls `MoveCircuit(3, circuit)`.
                var mDownPlaces = await DisplayPromptAsync(MOVE_DOWN_MANY, "How many places to move?", "Move", "Cancel", "e.g. '2'", 3, Keyboard.Numeric);
                if (int.TryParse(mDownPlaces, out int downPlaces))
                {
                    model.Board.MoveCircuit(downPlaces, circuit);
                }
                else
                {
                    await App.Instance.DisplayAlert("Error", "Places to move must be numeric", "OK");
                }
                break;
            case DELETE_CIRCUIT:
                // A board must keep at least one circuit, so deleting the last one is refused
                // before the confirmation dialog is shown.
                if (model.Board.circuits.Count == 1)
                {
                    await App.Instance.DisplayAlert("Warning", "You cannot delete this boards only circuit", "OK");
                    return;
                }
                if (await App.Instance.DisplayAlert("Confirm", "Are you sure you want to delete this circuit?", "OK", "Cancel"))
                {
                    // Deletion happens only when the user confirms with OK.
                    model.Board.DeleteCircuit(circuit);
                }
                break;
            // Any response not in the options list leaves the board unchanged.
            default:
                break;
        }
    }
}
