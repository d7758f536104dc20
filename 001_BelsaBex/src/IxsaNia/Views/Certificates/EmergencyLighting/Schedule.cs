/*
 * Displays one titled section of an emergency lighting schedule and lets the user answer every
 * listed item at once by tapping a Yes, No or NA column button. A tap on Yes or NA first asks
 * before deleting deviations linked to the certificate's schedule results, while a tap on No warns
 * that no deviations will be added. Answers are written into each item's result object, and saving
 * stores those results before the certificate details.
 */
using System;
using System.Linq;
using IxsaNia.Models;
using BelsaBex;
using BelsaBex.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.ViewModels.Generic;
using System.Collections.Generic;
using BelsaBex.Views.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class Schedule : ContentView, BelsaBex.Controls.ISliderView
{
    public Schedule(string title)
    {
        InitializeComponent();

        Title.Text = title;
    }

    protected override void OnSizeAllocated(double width, double height)
    {   
        base.OnSizeAllocated(width, height);

        // On WinUI the scroll view is given the allocated width less 20, then hidden and shown
        // again so it goes through layout with the new width.
        if (width >= 0 && DeviceInfo.Current.Platform == DevicePlatform.WinUI) {
            scroll.WidthRequest = width - 20;

            scroll.IsVisible = false;
            scroll.IsVisible = true;
        }
    }
    private async void FloodFill_Tapped(Object sender, TappedEventArgs e) {
        // The gesture parameter is expected to be "Yes", "No" or "NA"; any other value matches no
        // case, so no item changes.
        string SelectedValue = e.Parameter?.ToString();

        var sectionItems = BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.EmergencyLightingSchedule.ToList().Select(e => e.id).ToList();

        // Nothing happens when there is no open certificate or its schedule is empty.
        if (sectionItems != null && sectionItems.Count > 0) {
            // Keeps only deviations whose result id is among the schedule's ids, for example ids 4
            // and 7 select deviations pointing at 4 or 7.
            List<EmergencyLightingDeviation>? deviations = BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.deviations.Where(e => sectionItems.Contains(e.EmergencyLightingScheduleResultId)).ToList();

            switch (SelectedValue) {
                case "Yes": case "NA":
                    bool accept = true;

                    // The confirmation appears only when linked deviations exist; otherwise accept
                    // stays true.
                    if (deviations?.Count != 0) {
                        accept = await MainThread.InvokeOnMainThreadAsync(
                            async () => await BelsaBex.App.Instance.DisplayAlert("Warning", "There are deviations linked to some of the checklist items in this section, which will be deleted. Do you want to continue?", "Delete deviations", "Cancel")
                        );
                    }

                    if (SelectedValue == "Yes") {
                        NoBtn.Value = "";
                        NaBtn.Value = "";
                    }
                    else if (SelectedValue == "NA") {
                        YesBtn.Value = "";
                        NoBtn.Value = "";
                    }

                    // On cancel the tapped button is cleared as well, so all three column buttons
                    // end up empty.
                    if (!accept) {
                        if (SelectedValue == "Yes") {
                            YesBtn.Value = "";
                        }
                        else if (SelectedValue == "NA") {
                            NaBtn.Value = "";
                        }

                        return;
                    }

                    // Each deviation is deleted and then dropped from the certificate's list, on
                    // the main thread.
                    await MainThread.InvokeOnMainThreadAsync(() => {
                        if (deviations != null) {
                            foreach (EmergencyLightingDeviation deviation in deviations) {
                                deviation.Delete(true);
                                BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.deviations.Remove(deviation);
                            }
                        }
                    });

                    break;
                case "No":
                    YesBtn.Value = "";
                    NaBtn.Value = "";

                    bool accept_no = await MainThread.InvokeOnMainThreadAsync(
                        async () => await BelsaBex.App.Instance.DisplayAlert("Warning", "Flood filling the \'No\' column will skip the adding of deviations. They will need to be added manually. Do you want to continue to mark all items as \'No\'?", "Yes", "No")
                    );

                    if (!accept_no) {
                        NoBtn.Value = "";
                        return;
                    }
                    break;
            }

            // Every item bound to the scroll view receives the chosen answer.
            foreach (EmergencyLightingScheduleItem item in scroll.ItemsSource) {
                switch (SelectedValue) {
                    case "Yes":
                        item.result.YesValue = "Yes";
                        break;
                    case "No":
                        // The flag is raised only while NoValue is set, so marking No skips adding
                        // a deviation, as the warning dialog says, and is lowered again
                        // afterwards.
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

    public void Load() {}

    /// <summary>
    /// Stores the checklist answers, including those a heading copied to its items, and the
    /// recommendations typed below the checklist.
    /// </summary>
    public void Save()
    {
        // The schedule results are stored first, then the certificate details.
        SingleSchedule.SaveResults();
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
