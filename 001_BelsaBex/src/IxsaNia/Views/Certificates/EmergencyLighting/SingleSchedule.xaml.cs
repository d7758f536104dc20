/*
 * Shows one emergency lighting checklist schedule, chosen by type, and binds its list to the
 * matching collection on the certificate open in the shell. Header buttons flood-fill every listed
 * item with Yes, No or NA. Before a Yes or NA fill, the user can confirm deleting deviations whose
 * EmergencyLightingScheduleResultId matches an item id in this section. Before a No fill, the user
 * must confirm that deviations will not be added. Save writes the generic schedule's results in
 * one database transaction, and on WinUI the list width follows the view on each resize.
 */
using IxsaNia.Enums;
using IxsaNia.Models;
using BelsaBex;
using BelsaBex.Controls;
using BelsaBex.Views.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class SingleSchedule : ContentView, ISliderView
{
    /// <summary>
    /// Kept so FloodFill_Tapped reads the same collection the constructor bound to the list.
    /// </summary>
    EmergencyLightingScheduleType Type;
    public SingleSchedule(string title, EmergencyLightingScheduleType type = EmergencyLightingScheduleType.Generic)
    {
        InitializeComponent();
        Title.Text = title;
        Type = type;
        // With no open certificate the list gets a null source, and a type not listed here leaves
        // ItemsSource unset.
        switch (type)
        {
            case EmergencyLightingScheduleType.Design:
                scroll.ItemsSource = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingDesignSchedule;
                break;
            case EmergencyLightingScheduleType.Installation:
                scroll.ItemsSource = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingInstallationSchedule;
                break;
            case EmergencyLightingScheduleType.Verification:
                scroll.ItemsSource = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingVerificationSchedule;
                break;
            case EmergencyLightingScheduleType.Generic:
                scroll.ItemsSource = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingSchedule;
                break;
        }
    }
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        
        // Only on WinUI does the list width follow the view, less a 20 unit margin, e.g. 820 wide
        // gives 800. Hiding and showing the list makes it lay out again at that width.
        if(width >= 0 && DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            scroll.WidthRequest = width - 20;
            scroll.IsVisible = false;
            scroll.IsVisible = true;
        }
    }

    /// <summary>
    /// Nothing to load, because the items are bound in the constructor.
    /// </summary>
    public void Load()
    {
        
    }

    public void Save() => SaveResults();

    /// <summary>
    /// Stores the checklist answers of the certificate open in the shell, including those a heading
    /// copied to its items; the Schedule page saves its checklist through this too.
    /// </summary>
    internal static void SaveResults()
    {
        var cert = CertificateShell.Instance?.ViewModel.Certificate;
        if (cert == null) return;
        // All results are written in one transaction, so they are saved together.
        BelsaBex.Helpers.AppSettings.Database.RunInTransaction(() =>
        {
            // A null schedule is swapped for an empty collection, so nothing is saved and no
            // exception is thrown.
            foreach (var item in cert.EmergencyLightingSchedule ?? new System.Collections.ObjectModel.ObservableCollection<EmergencyLightingScheduleItem>())
                item.result?.Save(true, true);
        });
    }
    async void FloodFill_Tapped(object sender, TappedEventArgs e)
    {

        // The tapped button's parameter names the column: "Yes", "No" or "NA".
        var value = e.Parameter?.ToString();

        List<int>? item_ids = null;

        switch (Type)
        {
            case IxsaNia.Enums.EmergencyLightingScheduleType.Design:
                item_ids = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingDesignSchedule.Select(e => e.id).ToList();
                break;
            case IxsaNia.Enums.EmergencyLightingScheduleType.Installation:
                item_ids = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingInstallationSchedule.Select(e => e.id).ToList();
                break;
            case IxsaNia.Enums.EmergencyLightingScheduleType.Verification:
                item_ids = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingVerificationSchedule.Select(e => e.id).ToList();
                break;
            case IxsaNia.Enums.EmergencyLightingScheduleType.Generic:
                item_ids = CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingSchedule.Select(e => e.id).ToList();
                break;
        }

        // Nothing to fill when there is no certificate or the section has no items.
        if (item_ids == null || item_ids.Count == 0)
            return;

        // This is null without a certificate, and then no item is filled.
        var deviations = CertificateShell.Instance?.ViewModel.Certificate?.deviations.Where(e => item_ids.Contains(e.EmergencyLightingScheduleResultId)).ToList();

        if (deviations != null)
        {
            switch (value)
            {
                case "Yes":
                case "NA":
                    var x = true;
                    // The warning appears only when matching deviations exist; otherwise x stays
                    // true and the fill goes ahead.
                    if (deviations.Count > 0)
                        x = await MainThread.InvokeOnMainThreadAsync(async () => await App.Instance.DisplayAlert("Warning", "There are deviations linked to some of the checklist items in this section, which will be deleted. Do you want to continue?", "Delete deviations", "Cancel"));
                    
                    // Clears the other two header buttons so only the tapped column stays marked.
                    if (value == "Yes")
                    {
                        NoBtn.Value = "";
                        NaBtn.Value = "";
                    }
                    else if (value == "NA")
                    {
                        YesBtn.Value = "";
                        NoBtn.Value = "";
                    }


                    // On cancel the tapped button is cleared too and no item changes, so all three
                    // header buttons end up empty.
                    if (!x)
                    {
                        if (value == "Yes")
                            YesBtn.Value = "";
                        else if (value == "NA")
                            NaBtn.Value = "";
                        return;
                    }

                    // Each deviation is deleted and also removed from the certificate's
                    // collection, on the main thread.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        foreach (var deviation in deviations)
                        {
                            deviation.Delete(true);
                            CertificateShell.Instance?.ViewModel.Certificate?.deviations.Remove(deviation);
                        }
                    });
                    break;
                case "No":
                    YesBtn.Value = "";
                    NaBtn.Value = "";
                    var y = await MainThread.InvokeOnMainThreadAsync(async () => await BelsaBex.App.Instance.DisplayAlert("Warning", "Flood filling the 'No' column will skip the adding of deviations. They will need to be added manually. Do you want to continue to mark all items as 'No'?", "Yes", "No"));

                    // Declining clears the No button and leaves every item as it was.
                    if (!y)
                    {
                        NoBtn.Value = "";
                        return;
                    }

                    break;
            }
    

            
            // Every item in the bound list gets the chosen answer, whatever it held before.
            foreach(var obj in scroll.ItemsSource)
            {
                var item = obj as EmergencyLightingScheduleItem;
                switch (value)
                {
                    case "Yes":
                        item.result.YesValue = "Yes";
                        break;
                    case "No":
                        // SkipAddingDeviation is set only around the NoValue assignment and reset
                        // straight after, so it covers this flood fill alone.
                        item.result.SkipAddingDeviation = true;
                        item.result.NoValue = "No";
                        item.result.SkipAddingDeviation = false;
                        break;
                    case "NA":
                        item.result.NaValue = "NA";
                        break;
                }
            }

        }
    }





}
