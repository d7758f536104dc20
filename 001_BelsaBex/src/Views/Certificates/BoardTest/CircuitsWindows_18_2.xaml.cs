/*
 * Code-behind for a page that edits the circuits of one board. The constructor decides from the
 * open certificate's type whether the view model is in EICR mode, and hands the board to the view
 * model before making it the binding context. It then routes every flood field's change event to
 * FloodFill and every text field's focus and blur events to TextFocus and TextBlur. While the page
 * is on screen the app-wide Android keyboard mode is switched to Pan, and it is set back to Resize
 * when the page leaves.
 */
using BelsaBex.Controls;
using BelsaBex.Enums;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Views.Generic;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using System.Collections.Generic;

namespace BelsaBex.Views.Certificates.BoardTest;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircuitsWindows_18_2 : ContentPage
{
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

	public CircuitsWindowViewModel model = new CircuitsWindowViewModel();



	public string[] designations = new[] { "spare", "spacer", "rcd", "circuit not tested", "spd", "main switch", "way not available", "rcd module covering" };

	bool opening;
	bool ShowingWarning;
	bool Clicked;

	List<int> CircuitIds = new List<int>();

	/// <summary>
	/// A row's phase picker asks for a split; the board page that opened this window makes it.
	/// </summary>
	public event EventHandler<Models.SplitCircuitEventArgs> OnSplitCircuit;
	/// <summary>
	/// If nothing has subscribed, the request is dropped; the original sender is passed on
	/// unchanged.
	/// </summary>
	void SplitCircuit(object sender, Models.SplitCircuitEventArgs e) => OnSplitCircuit?.Invoke(sender, e);
	public CircuitsWindows_18_2(ref BelsaBex.Models.board board)
	{

		// Must run before the body below, because the named flood controls exist only once the
		// XAML is loaded.
		InitializeComponent();
		Globals.SetKeyboard(Content);
		// IsEICR ends up false only when a shell, view model and certificate all exist and the
		// type is EIC or DEIC. If any of them is missing, or the type is something else, it
		// defaults to true.
		if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel != null && CertificateShell.Instance.ViewModel.Certificate != null)
			if (CertificateShell.Instance.ViewModel.Certificate.type == Enums.CertificateType.EIC || CertificateShell.Instance.ViewModel.Certificate.type == Enums.CertificateType.DEIC)
				model.IsEICR = false;
			else
				model.IsEICR = true;
		else
			model.IsEICR = true;
		// Board is assigned before the binding context is set, so the first binding pass reads it.
		model.Board = board;
		BindingContext = model;
		circuit_tests_pane.IsVisible = false;
		// Composite fields are hooked through their inner Entry. flood_max_zs, the three circuit
		// resistance fields and flood_disc_time are hooked directly. flood_polarity,
		// flood_test_button and flood_afdd_test raise OnValueChanged instead, giving 28 FloodFill
		// subscriptions in all.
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
		flood_live_earth.Entry.TextChanged += FloodFill;
		flood_test_voltage.Entry.TextChanged += FloodFill;
		flood_polarity.OnValueChanged += FloodFill;
		flood_earth_fault.Entry.TextChanged += FloodFill;
		flood_disc_time.TextChanged += FloodFill;
		flood_test_button.OnValueChanged += FloodFill;
		flood_afdd_test.OnValueChanged += FloodFill;
		flood_rcd_rating.Entry.TextChanged += FloodFill;
		flood_rcd_type.Entry.TextChanged += FloodFill;
		flood_rcd_device.Entry.TextChanged += FloodFill;



		// Same 25 text fields as above; the three value controls get no focus or blur handler.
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
		flood_live_earth.Entry.Focused += TextFocus;
		flood_test_voltage.Entry.Focused += TextFocus;
		flood_earth_fault.Entry.Focused += TextFocus;
		flood_disc_time.Focused += TextFocus;
		flood_rcd_rating.Entry.Focused += TextFocus;
		flood_rcd_type.Entry.Focused += TextFocus;
		flood_rcd_device.Entry.Focused += TextFocus;


		// This list matches the focus list one for one, so a new text field needs a line in all
		// three lists.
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
		flood_live_earth.Entry.Unfocused += TextBlur;
		flood_test_voltage.Entry.Unfocused += TextBlur;
		flood_earth_fault.Entry.Unfocused += TextBlur;
		flood_disc_time.Unfocused += TextBlur;
		flood_rcd_rating.Entry.Unfocused += TextBlur;
		flood_rcd_type.Entry.Unfocused += TextBlur;
		flood_rcd_device.Entry.Unfocused += TextBlur;

		// Keeps the board's way count as it was when the window opened, so it stays available
		// after the board is edited here.
		model.OldnoWays = board.NoWays;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// The setting applies to the whole application, not just this page. Pan shifts the window
		// so a focused entry stays visible above the keyboard without resizing the layout.
		Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(
 Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
	}

	protected override void OnDisappearing()
	{
		// Resize is restored before the base call, so pages shown after this one get the resizing
		// behaviour again.
		Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(
Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
		base.OnDisappearing();

	}

}
