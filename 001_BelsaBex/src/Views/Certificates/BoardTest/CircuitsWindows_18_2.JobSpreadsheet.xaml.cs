/*
 * Loads the circuit rows for one job into an editable spreadsheet page and colours the rows' Entry
 * fields by whether their values pass ValidationService checks. The constructor binds the
 * availability toggle to JobDetailsService's current job, adjusts the headers, then starts
 * LoadData and RealTimeValidation. LoadData reads the job's saved circuits from the database, or
 * asks RCDCircuitSuggestionService for defaults when none exist. It adds spreadsheet rows for all
 * but the first circuit, pushes values into the page's own fields through a table of view and
 * getter pairs, and ends with ValidateSpreadsheet. Both validation methods walk
 * CircuitSpreadsheet.dataRows, restyle seven fields per row and attach TextChanged handlers so
 * edits are rechecked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using BelsaBex.Models;
using System.Diagnostics;

namespace BelsaBex.Views.Certificates.BoardTest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircuitsWindows_18_2 : ContentPage
    {
        /// <summary>
        /// Filters the database query to this job and is stamped as JobRef on every blank row
        /// AddNewRow creates.
        /// </summary>
        private readonly int jobId;

        /// <summary>
        /// Order matters: the named controls exist only after InitializeComponent, loading is
        /// started before the first validation pass, and that pass sees only the rows present when
        /// the constructor continues.
        /// </summary>
        public CircuitsWindows_18_2(int jobId)
        {
            // Creates the XAML-declared controls; every named control used below (labels, toggle,
            // HeaderColumn, entries) would be null without this call.
            InitializeComponent();
            // Stored before LoadData starts, since the query and AddNewRow both read it.
            this.jobId = jobId;
            Debug.WriteLine($"CircuitsWindows_18_2: Initialized with JobID = {jobId}");

            // Display JobID in Header
            HeaderJobIDLabel.Text = $"Job ID - {jobId}";

            // Bind the availability toggle to the current job's CircuitsAvailable property.
            cicuitsAvailableToggle.BindingContext = JobDetailsService.Instance.CurrentJob;
            // Two-way binding, so flipping the toggle writes CircuitsAvailable on the job object
            // held by JobDetailsService, not on a copy local to this page.
            cicuitsAvailableToggle.SetBinding(ToggleSwitch.IsToggledProperty,
                new Binding("CircuitsAvailable", BindingMode.TwoWay));
            // Page-level XAML bindings resolve against the same current-job object as the toggle.
            this.BindingContext = JobDetailsService.Instance.CurrentJob; // Set binding context to Job

            // Rename column headers for clarity
            CircuitNoOrCustomRefColumnHeader.Text = "Circuit No. (Required)";
            // Only the header text changes here; whether these columns are enforced as required is
            // decided inside CircuitSpreadsheet.IsValid.
            DesignationColumnHeader.Text = "Designation (Required)";

            // Header and column selections
            HeaderColumn.ShowLIM = false;
            // LIM, Remarks and AddRow are switched off on the header column, so this page shows
            // none of them.
            HeaderColumn.ShowRemarks = false;
            HeaderColumn.ShowAddRow = false;

            // LoadData is async void and not awaited, so the constructor moves on to
            // RealTimeValidation once LoadData reaches its first await that has not completed.
            // Rows created later by loading get their handlers from the ValidateSpreadsheet call
            // at the end of LoadData.
            LoadData();
            RealTimeValidation(); // ✅ Enables real-time color updates
        }

        /// <summary>
        /// Fills the spreadsheet from saved circuits or from generated suggestions, then
        /// revalidates; it reports errors in an alert and never throws to its caller.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                var dbConn = DatabaseInitializer.GetDatabase();
                // Without a connection, the user is told and the page stays with its initial empty
                // row.
                if (dbConn == null)
                {
                    await DisplayAlert("Error", "Database connection is not initialized.", "OK");
                    return;
                }

                // Only circuits whose JobRef equals this page's jobId are loaded.
                var existingCircuits = await dbConn.Table<circuit>()
                    .Where(c => c.JobRef == jobId)
                    .ToListAsync();

                // Each tuple pairs a page input view with a getter that returns the circuit's
                // string for that column and true, or default (null, false) for a null circuit.
                // This method reads only the view and the getter.
                var columnMappings = new List<(Microsoft.Maui.Controls.View Entry, Func<circuit, (string Value, bool IsValid)> Getter, Action<circuit, string> Setter, Func<circuit, object> Source)>
                {
                    (EntryCircuitNoOrCustomRef, b => b != null ? (b.CustomRef, true) : default, (b, v) => { if (b != null) b.CustomRef = v; }, b => b),
                    (EntryDesignation,b => b != null ? (b.Designation, true) : default, (b, v) => { if (b != null) b.Designation = v; }, b => b),
                    (EntryWiring,b => b != null ? (b.WiringType, true) : default, (b, v) => { if (b != null) b.WiringType = v; }, b => b),
                    (EntryReferenceMethod, b => b != null ? (b.ReferenceMethod, true) : default, (b, v) => { if (b != null) b.ReferenceMethod = v; }, b => b),
                    (EntryNoPoints,b => b != null ? (b.NoPoints, true) : default, (b, v) => { if (b != null) b.NoPoints = v; }, b => b),
                    (EntryLiveCSA, b => b != null ? (b.CSALive, true) : default, (b, v) => { if (b != null) b.CSALive = v; }, b => b),
                    (EntryCPCSA,b => b != null ? (b.CSAcpc, true) : default, (b, v) => { if (b != null) b.CSAcpc = v; }, b => b),
                    (EntryMaxDisconnection,b => b != null ? (b.MaxDisconnection, true) : default, (b, v) => { if (b != null) b.MaxDisconnection = v; }, b => b),
                    (EntryOCDeviceBS,b => b != null ? (b.OverCurrentDevicePrint, true) : default, (b, v) => { if(b != null) b.OverCurrentDevicePrint = v; }, b => b),
                    (EntryProtectiveRating, b => b != null ? (b.ProtectiveRating, true) : default, (b, v) => { if (b != null) b.ProtectiveRating = v; }, b => b),
                    (EntryOvercurrentCapacity, b => b != null ? (b.OvercurrentCapacity, true) : default, (b, v) => { if (b != null) b.OvercurrentCapacity = v; }, b => b),
                    (EntryRCDDevice,b => b != null ? (b.RCDDevicePrint, true) : default, (b, v) => { if (b != null) b.RCDDevicePrint = v; }, b => b),
                    (EntryOperatingCurrent, b => b != null ? (b.OperatingCurrent, true) : default, (b, v) => { if (b != null) b.OperatingCurrent = v; }, b => b),
                    (EntryRCDRating, b => b != null ? (b.RcdRating, true) : default, (b, v) => { if (b != null) b.RcdRating = v; }, b => b),
                    (EntryMaxZs,b => b != null ? (b.MaxZs, true) : default, (b, v) => { if (b != null) b.MaxZs = v; }, b => b),
                    };

                // Example: three saved circuits give two AddRow calls, for indexes 1 and 2, and
                // index 0 fills the page's own fields.
                if (existingCircuits.Count > 0)
                {
                    // **ADD ROWS FIRST** (To Prevent Null Reference Issue): each added row holds
                    // its own saved circuit, which already carries this job's reference.
                    for (int i = 1; i < existingCircuits.Count; i++)
                    {
                        CircuitSpreadsheet.AddRow(existingCircuits[i]);
                    }

                    // **ASSIGN DATA SAFELY**: the page's own fields are the row already present,
                    // so they show the first circuit only.
                    foreach (var circuit in existingCircuits.Take(1))
                    {
                        foreach (var mapping in columnMappings)
                        {
                            // The validity flag from the getter is discarded; a null value becomes
                            // an empty string when written below.
                            var (value, _) = mapping.Getter(circuit);
                            // Control properties are set through the page's dispatcher so they run
                            // on the UI thread, whatever thread the awaited query resumed on.
                            Dispatcher.Dispatch(() =>
                            {
                                // Only Entry, Editor and DropdownField are handled; a view of any
                                // other type in the mapping is left unchanged.
                                if (mapping.Entry is Entry entryField)
                                {
                                    entryField.Text = value ?? "";
                                }
                                else if (mapping.Entry is Editor editorField)
                                {
                                    editorField.Text = value ?? "";
                                }
                                else if(mapping.Entry is DropdownField dropdownField)
                                {
                                    // Dropdowns receive the stored string as their selected item,
                                    // with an empty string when the value is null.
                                    dropdownField.SelectedItem = value ?? "";
                                }
                            });
                        }
                    }
                }
                else
                {
                    // **Use RCDCircuitSuggestionService for Suggestions**
                    var suggestions = await RCDCircuitSuggestionService.GenerateDefaultCircuitsAsync(jobId);

                    // No suggestions means returning before ValidateSpreadsheet, so the page keeps
                    // only the single row it started with.
                    if (suggestions == null || suggestions.Count == 0)
                    {
                        return; // **Exit to avoid unnecessary row creation**
                    }

                    // Example: four suggestions give three blank rows from AddNewRow, each already
                    // tied to this job, before any value is written.
                    for (int i = 1; i < suggestions.Count; i++)
                    {
                        AddNewRow();
                    }

                    for (int i = 0; i < suggestions.Count; i++)
                    {
                        // Declared inside the loop, so each dispatched action below captures its
                        // own suggestion.
                        var suggestion = suggestions[i];
                        // Each suggestion's values go to the views listed in columnMappings,
                        // dispatched in suggestion order.
                        foreach (var mapping in columnMappings)
                        {
                            Dispatcher.Dispatch(() =>
                            {
                                // Unlike the saved-circuit branch, the getter runs inside the
                                // dispatched action on the UI thread.
                                var value = mapping.Getter(suggestion).Value;
                                if (mapping.Entry is Entry entryField)
                                {
                                    entryField.Text = value ?? "";
                                }
                                else if (mapping.Entry is Editor editorField)
                                {
                                    editorField.Text = value ?? "";
                                }
                                else if (mapping.Entry is DropdownField dropdownField)
                                {
                                    dropdownField.SelectedItem = value ?? "";
                                }
                            });
                        }
                    }
                }

                // **Re-run Validation**
                ValidateSpreadsheet();
            }
            catch (Exception ex)
            {
                // Failures in the query, in suggestion generation or in validation all end here;
                // rows already added stay on the page.
                await DisplayAlert("Error", $"Failed to load/generate data: {ex.Message}", "OK");
            }
        }

        /// <summary>
        /// A blank circuit carrying only this job's reference, so anything saved from the row
        /// belongs to this job.
        /// </summary>
        private void AddNewRow() => CircuitSpreadsheet.AddRow(new circuit { JobRef = jobId });

        // We don’t want to duplicate the header—only add data rows.
        private void OnHeaderAdded(object sender, View headerView) => Debug.WriteLine("✅ Header View Captured.");

        /// <summary>
        /// Places a sequence of views as one new row of SpreadsheetTableGrid, one column per view.
        /// </summary>
        private void AddIndividualCells(IEnumerable<View> cells)
        {
            int column = 0;
            // Counts grid child views, not distinct rows, whose row index is below dataRows.Count.
            // Example: with two data rows and three children sitting in rows 0 and 1, the new
            // cells go into row 3.
            int row = SpreadsheetTableGrid.Children.Count(v => SpreadsheetTableGrid.GetRow(v) < CircuitSpreadsheet.dataRows.Count);

            // One auto-height row definition is appended for each call.
            SpreadsheetTableGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            foreach (var cell in cells)
            {
                // A view can have only one parent, so any cell already in a grid is skipped. It
                // uses no column, and the cells after it shift left.
                if (EntryHelper.IsChildInAnyGrid(cell))
                {
                    Debug.WriteLine($"⚠ Skipping {cell.GetType().Name} - already in a grid.");
                    continue;
                }
                SpreadsheetTableGrid.Add(cell, column, row);
                column++;
            }
            // The increment only feeds the log line; the logged column count includes skipped
            // cells.
            row++;
            Debug.WriteLine($"✅ Added Row {row} with {cells.Count()} columns.");
        }

        /// <summary>
        /// First validation pass. It styles and hooks the rows present in dataRows, and any
        /// exception is only logged.
        /// </summary>
        private void RealTimeValidation()
        {
            try
            {
                Debug.WriteLine("🔍 Running Circuit Validation...");
    
                // Only the seven measured fields are checked per row; circuit number and
                // designation are left to CircuitSpreadsheet.IsValid.
                foreach (var row in CircuitSpreadsheet.dataRows)
                {
                    // **Ensure Each Required Field is Correctly Validated**
                    bool csaLiveValid = ValidationService.ValidateCSA(row.CSALive);
                    // Live and CPC cross-sections share the same CSA validator.
                    bool csaCpcValid = ValidationService.ValidateCSA(row.CSAcpc);
                    bool maxDisconnectionValid = ValidationService.ValidateMaxDisconnection(row.MaxDisconnection);
                    bool protectiveRatingValid = ValidationService.ValidateProtectiveRating(row.ProtectiveRating);
                    bool overcurrentCapacityValid = ValidationService.ValidateOvercurrentCapacity(row.OvercurrentCapacity);
                    bool rcdRatingValid = ValidationService.ValidateRCDRating(row.RcdRating);
                    bool maxZsValid = ValidationService.ValidateMaxZs(row.MaxZs);

                    Debug.WriteLine($"✅ Checking Validation for EntryCSALive = {row.CSALive} → Expected {(csaLiveValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryCPCSA = {row.CSAcpc} → Expected {(csaCpcValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryMaxDisconnection = {row.MaxDisconnection} → Expected {(maxDisconnectionValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryProtectiveRating = {row.ProtectiveRating} → Expected {(protectiveRatingValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryOvercurrentCapacity = {row.OvercurrentCapacity} → Expected {(overcurrentCapacityValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryRCDRating = {row.RcdRating} → Expected {(rcdRatingValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryMaxZs = {row.MaxZs} → Expected {(maxZsValid ? "Green" : "Red")}");

                    // **Apply Direct Validation Styling to the Entry's Parent Cell**
                    ApplyCellValidationStyle(row.EntryCSALive, csaLiveValid);
                    // Styling uses the row's own Entry controls, while the checks above use the
                    // row's stored values.
                    ApplyCellValidationStyle(row.EntryCPCSA, csaCpcValid);
                    ApplyCellValidationStyle(row.EntryMaxDisconnection, maxDisconnectionValid);
                    ApplyCellValidationStyle(row.EntryProtectiveRating, protectiveRatingValid);
                    ApplyCellValidationStyle(row.EntryOvercurrentCapacity, overcurrentCapacityValid);
                    ApplyCellValidationStyle(row.EntryRCDRating, rcdRatingValid);
                    ApplyCellValidationStyle(row.EntryMaxZs, maxZsValid);

                    // **Delayed Recheck on Entry Text Change for Updates**
                    HandleEntryChange(row.EntryCSALive, ValidationService.ValidateCSA);
                    // Each call adds a TextChanged handler, so later typing is rechecked against
                    // the same validator.
                    HandleEntryChange(row.EntryCPCSA, ValidationService.ValidateCSA);
                    HandleEntryChange(row.EntryMaxDisconnection, ValidationService.ValidateMaxDisconnection);
                    HandleEntryChange(row.EntryProtectiveRating, ValidationService.ValidateProtectiveRating);
                    HandleEntryChange(row.EntryOvercurrentCapacity, ValidationService.ValidateOvercurrentCapacity);
                    HandleEntryChange(row.EntryRCDRating, ValidationService.ValidateRCDRating);
                    HandleEntryChange(row.EntryMaxZs, ValidationService.ValidateMaxZs);

                    Debug.WriteLine($"✅ Updated all fields in Row for Entry Revalidation.");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Error in RealTimeValidation: {ex.Message}");
            }
        }

        /// <summary>
        /// Colours one field by a validity result; a null field, or a view that is not an Entry, is
        /// left as it is.
        /// </summary>
        private void ApplyCellValidationStyle(object fieldView, bool isValid)
        {
            if (fieldView == null) return;

            // Valid gives white background with black text; invalid gives red background with
            // white text.
            Color targetColor = isValid ? Colors.White : Colors.Red;
            Color textColor = isValid ? Colors.Black : Colors.White;

            if (fieldView is Entry field)
            {
                // Bold is set in both states, so every validated Entry ends up bold.
                field.FontAttributes = FontAttributes.Bold;
                field.BackgroundColor = targetColor;
                field.TextColor = textColor;
            }
        }

        /// <summary>
        /// Attaches a TextChanged handler that revalidates the entry's text and restyles it.
        /// </summary>
        private void HandleEntryChange(Entry entry, Func<string, bool> validationFunc)
        {
            if (entry == null) return;

            // **Ensure Unique Change Check**
            EventHandler<TextChangedEventArgs> handler = null;
            // A new lambda is built on every call.
            handler = (sender, e) =>
            {
                Dispatcher.Dispatch(() =>
                {
                    // Reads entry.Text when the dispatched action runs, so the latest text is the
                    // one validated.
                    bool isValid = validationFunc(entry.Text);
                    ApplyCellValidationStyle(entry, isValid);
                    Debug.WriteLine($"🔄 Entry '{entry.Text}' → {(isValid ? "Valid ✅" : "Invalid ❌")}");
                });
            };

            // **Detach Previous Event Handler (Prevents Duplication)**
            entry.TextChanged -= handler;
            entry.TextChanged += handler;
        }

        /// <summary>
        /// Returns CircuitSpreadsheet.IsValid(); the per-field styling in the loop never changes
        /// the returned value.
        /// </summary>
        private bool ValidateSpreadsheet()
        {
            try
            {
                Debug.WriteLine("🔍 Running Enhanced Spreadsheet Validation...");

                // **Log Toggles**
                Debug.WriteLine($"Header Column LIM Enabled: {HeaderColumn?.IsToggled}");
                // The header toggles are only logged; neither one affects the result.
                Debug.WriteLine($"Header Column Remarks Enabled: {HeaderColumn?.IsToggled1}");

                // **Validate Circuits in Spreadsheet**
                bool circuitsValid = CircuitSpreadsheet.IsValid();
                Debug.WriteLine($"✅ Spreadsheet Validation Result: {circuitsValid}");

                // **Apply Styling to Each Entry Cell in Each Data Row Based on Validation**
                foreach (var row in CircuitSpreadsheet.dataRows)
                {
                    // Same seven checks as RealTimeValidation, so calling this again refreshes
                    // colours after rows or values change.
                    bool csaLiveValid = ValidationService.ValidateCSA(row.CSALive);
                    bool csaCpcValid = ValidationService.ValidateCSA(row.CSAcpc);
                    bool maxDisconnectionValid = ValidationService.ValidateMaxDisconnection(row.MaxDisconnection);
                    bool protectiveRatingValid = ValidationService.ValidateProtectiveRating(row.ProtectiveRating);
                    bool overcurrentCapacityValid = ValidationService.ValidateOvercurrentCapacity(row.OvercurrentCapacity);
                    bool rcdRatingValid = ValidationService.ValidateRCDRating(row.RcdRating);
                    bool maxZsValid = ValidationService.ValidateMaxZs(row.MaxZs);

                    Debug.WriteLine($"✅ Checking Validation for EntryCSALive = {row.CSALive} → Expected {(csaLiveValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryCPCSA = {row.CSAcpc} → Expected {(csaCpcValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryMaxDisconnection = {row.MaxDisconnection} → Expected {(maxDisconnectionValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryProtectiveRating = {row.ProtectiveRating} → Expected {(protectiveRatingValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryOvercurrentCapacity = {row.OvercurrentCapacity} → Expected {(overcurrentCapacityValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryRCDRating = {row.RcdRating} → Expected {(rcdRatingValid ? "Green" : "Red")}");
                    Debug.WriteLine($"✅ Checking Validation for EntryMaxZs = {row.MaxZs} → Expected {(maxZsValid ? "Green" : "Red")}");

                    // **Apply Direct Validation Styling to the Entry's Parent Cell**
                        ApplyCellValidationStyle(row.EntryCSALive, csaLiveValid);
                        ApplyCellValidationStyle(row.EntryCPCSA, csaCpcValid);
                        ApplyCellValidationStyle(row.EntryMaxDisconnection, maxDisconnectionValid);
                        ApplyCellValidationStyle(row.EntryProtectiveRating, protectiveRatingValid);
                        ApplyCellValidationStyle(row.EntryOvercurrentCapacity, overcurrentCapacityValid);
                        ApplyCellValidationStyle(row.EntryRCDRating, rcdRatingValid);
                        ApplyCellValidationStyle(row.EntryMaxZs, maxZsValid);

                    // **Delayed Recheck on Entry Text Change for Updates**
                    HandleEntryChange(row.EntryCSALive, ValidationService.ValidateCSA);
                    HandleEntryChange(row.EntryCPCSA, ValidationService.ValidateCSA);
                    HandleEntryChange(row.EntryMaxDisconnection, ValidationService.ValidateMaxDisconnection);
                    HandleEntryChange(row.EntryProtectiveRating, ValidationService.ValidateProtectiveRating);
                    HandleEntryChange(row.EntryOvercurrentCapacity, ValidationService.ValidateOvercurrentCapacity);
                    HandleEntryChange(row.EntryRCDRating, ValidationService.ValidateRCDRating);
                    HandleEntryChange(row.EntryMaxZs, ValidationService.ValidateMaxZs);
                }

                Debug.WriteLine("🎯 Spreadsheet Validation Completed.");
                // True only when the spreadsheet's own check passed and no exception was thrown in
                // the loop.
                return circuitsValid;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Error in ValidateSpreadsheet: {ex.Message}");
                // An exception anywhere, including in styling, is reported as invalid.
                return false;
            }
        }
    }
}
