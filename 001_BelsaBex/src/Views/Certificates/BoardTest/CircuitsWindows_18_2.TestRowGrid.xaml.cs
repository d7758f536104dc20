/*
 * Fills a grid with one TestRow per circuit of a fixed board, where the circuit count comes from
 * the database. AutoCompleteColumnEntries copies a stored circuit's readings into a row.
 * ConfirmCircuitCompletion records the section's progress and pops to the root page once no
 * circuit is still "NotStarted". numberMatchCheck limits circuit numbers to the range 1 through
 * the circuit count.
 */
using Microsoft.Maui.Controls;
using System;
using Mivoza.Pdf;
using CommunityToolkit.Maui.Core.Extensions;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using BelsaBex.Models;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui;
using Plugin.SimpleAudioPlayer;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows_18_2 : ContentPage
{
    /// <summary>
    /// Holds the circuit count plus one, so it acts as an exclusive upper bound for the 1-based
    /// loops. For example, 4 circuits gives 5, and the loops run over 1..4.
    /// </summary>
    int numberofCircuits;
    int _boardid;
    changesDot changesDot18_2 = new changesDot();

    public CircuitsWindows_18_2()
    {
        _boardid = 11;

        numberofCircuits = App.Database.GetCircuitsNumber(_boardid) + 1;
        InitializeComponent();
        for(int i = 1; i < numberofCircuits; i++)
        {
            TestRow row = new TestRow(_boardid, i);
            // Grid row i holds circuit i, which lets AutoCompleteColumnEntries find a row by its
            // circuit number.
            row.SetValue(Grid.RowProperty, i);
            grdCircuitsReadings.Children.Add(row);
        }
    }

    public void AutoCompleteColumnEntries(int circuitnumber)
    {
        var row = MauiHelpers.GetChildByRowAndColumn<TestRow>(grdCircuitsReadings, circuitnumber, 0);
        var dest = MauiHelpers.GetChildByRowAndColumn<MauiHelpers.CustomPicker>(row, 0, 0);

        // Returns early when the row's picker selects 0 or a number past the last circuit, or when
        // lstCircuitList's selection converts to 0.
        if (!numberMatchCheck(Convert.ToInt32(dest.SelectedItem)) || Convert.ToInt32(lstCircuitList.SelectedItem) == 0)
        {
            return;
        }

        circuit ref_cctDetails = App.Database.ReturnCircuitDetails(_boardid, Convert.ToInt32(dest.SelectedItem));

        // Values are copied only when the fetched record's DestNumber equals this row's circuit
        // number.
        if (circuitnumber == ref_cctDetails.DestNumber)
        {
            row.SetEntryCustomRef(ref_cctDetails.CustomRef);
            row.SetEntryDesignation(ref_cctDetails.Designation);
            row.SetPickerR1(ref_cctDetails.CircuitR1);
            row.SetPickerRN(ref_cctDetails.CircuitRN);
            row.SetPickerR2(ref_cctDetails.CircuitR2);
            row.SetPickerR1R2(ref_cctDetails.CircuitsR1R2);
            row.SetPickerR2Only(ref_cctDetails.CircuitsR2);
            row.SetPickerLiveLive(ref_cctDetails.LiveLive);
            row.SetPickerLiveEarth(ref_cctDetails.LiveEarth);
            row.SetPickerTestVoltage(ref_cctDetails.TestVoltage);
            row.SetPickerPolarity(ref_cctDetails.Polarity);
            row.SetPickerEarthFault(ref_cctDetails.EarthFault);
            row.SetEntryDiscTime(ref_cctDetails.DiscTime);
            row.SetRCDTest(ref_cctDetails.RCDTestButtonStr);
            row.SetAFDDTestButton(ref_cctDetails.AFDDTestStr);
        }
    }

    public async Task ConfirmCircuitCompletion(int CircuitNo)
    {
        // With a single circuit, completion is recorded at once with no prompt, and only this path
        // sets the button status to "Completed".
        if (numberofCircuits - 1 == 1)
        {
            App.Database.SetCircuitButtonStatus(_boardid, CircuitNo, "Completed");
            App.Database.SetProgress(_boardid, 1, 1);
            App.Database.SetProgress(_boardid, 2, 1);
            await Navigation.PopToRootAsync();
            return;
        }

        for(int i = 1; i < numberofCircuits; i++)
        {
            // Any circuit still "NotStarted" ends the method without a prompt.
            if (App.Database.GetCircuitButtonStatus(_boardid, i) == "NotStarted")
            {
                return;
            }
        }

        bool response = await DisplayAlert("Confirm Completion?", "This will complete the circuits section. Some tests may not be recoverable. Are you happy with these readings?", "Yes, complete", "No");

        // Answering "No" leaves progress unchanged and keeps this page open.
        if (response)
        {
            App.Database.SetProgress(_boardid, 1, 1);
            App.Database.SetProgress(_boardid, 2, 1);
            await Navigation.PopToRootAsync();
        }
    }

    /// <summary>
    /// With 4 circuits (numberofCircuits 5), the values 1 to 4 pass, while 0 and 5 fail.
    /// </summary>
    public bool numberMatchCheck(int circuitnum)
    {
        if (circuitnum >= numberofCircuits)
        {
            return false;
        }

        if (circuitnum == 0)
        {
            return false;
        }

        return true;
    }
}
