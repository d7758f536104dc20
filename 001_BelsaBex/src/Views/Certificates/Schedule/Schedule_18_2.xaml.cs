/*
 * A schedule page of inspection items in which choosing an outcome, typing a comment or editing a
 * free-text entry keeps the open certificate's observation list in step with the items. A
 * heading's outcome is copied to the items of its section, and a flood-fill item's outcome to
 * items sharing its section and number. Each affected item then gets an observation created or
 * updated, or has its observations removed, in both the in-memory collection and the database. All
 * handlers work on the certificate reached through CertificateShell.Instance.
 */
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Generic;
using ContentView = Microsoft.Maui.Controls.ContentView;

namespace BelsaBex.Views.Certificates.Schedule;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Schedule_18_2 : ContentView, ISliderView
{
    public Schedule_18_2()
    {
        InitializeComponent();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Negative sizes are ignored, so the scroll view is only resized for a real width.
        if (width < 0) return;
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            // On Windows the scroll view is kept 20 units narrower than this view; hiding and
            // reshowing it makes it lay out again at the new width.
            scroll.WidthRequest = width - 20;
            scroll.IsVisible = false;
            scroll.IsVisible = true;
        }
    }

    /// <summary>
    /// Required by ISliderView; no work is done here.
    /// </summary>
    public void Load()
    {
    }

    /// <summary>
    /// Stores every item's result, including the comments typed and the outcomes a heading or flood
    /// fill copied to its items, and the engineer and date of the schedule.
    /// </summary>
    public void Save()
    {
        // With no shell or no open certificate, nothing is saved.
        var cert = CertificateShell.Instance?.ViewModel.Certificate;
        if (cert == null) return;
        // All item results are written in one transaction, and a null schedule list is treated as
        // empty.
        AppSettings.Database.RunInTransaction(() =>
        {
            foreach (var item in cert.schedules ?? new System.Collections.ObjectModel.ObservableCollection<schedule_item>())
                item.result?.Save(true, true);
        });
        // The certificate details are saved after the transaction, outside it.
        cert.certificate_details?.Save(true, true);
    }

    /// <summary>
    /// Spreads the chosen outcome according to the kind of item the picker belongs to, refreshes
    /// the matching observations, and then saves the picker item's own result.
    /// </summary>
    private async void Picker_Changed(object sender, EventArgs e)
    {
        // We need to find out any children of this, or parents of this and see if we can modify them.
        var picker = (IxsaNiaOutcomePicker)sender;
        if (CertificateShell.Instance == null || CertificateShell.Instance.ViewModel.Certificate == null ||
            CertificateShell.Instance.ViewModel.Certificate.schedules == null) return;
        try
        {
            if (picker == null)
            {
                LogManager.AddAction("Picker is null");
                return;
            }

            // For a heading, every non-heading item in the same section gets the value if it shows
            // controls or has special locations. For example, a heading in section 4 updates every
            // such item in section 4.
            if (picker.Item.heading == 1)
            {
                LogManager.AddAction("Item is heading");
                foreach (var item in CertificateShell.Instance.ViewModel.Certificate.schedules)
                    if (item.item_section == picker.Item.item_section &&
                        (item.hide_controls == 0 || item.HasSpecialLocations) && item.heading == 0)
                    {
                        item.result.Result = picker.Value;
                        CreateObsForSchedule(item);
                    }
            }
            else if (picker.Item.IsFloodFill)
            {
                LogManager.AddAction("Item is flood fill");
                foreach (var item in CertificateShell.Instance.ViewModel.Certificate.schedules)
                    if (item.item_section == picker.Item.item_section && item.item_no == picker.Item.item_no &&
                        item.hide_controls == 0 && item.heading == 0 && item.IsNotNote)
                    {
                        item.result.Result = picker.Value;
                        CreateObsForSchedule(item);
                    }
            }
            else
            {
                LogManager.AddAction("Item is regular");
                // A regular item already holds the picked value, so only its observation is
                // refreshed.
                CreateObsForSchedule(picker.Item);
            }

            // Only the picker's own item result is written here; items changed by a heading or a
            // flood fill are stored when Save runs.
            picker.Item.result.Save(true, true);
        }
        catch (Exception ex)
        {
            // The alerts name which link in the shell, model, certificate and schedules chain was
            // null; the exception itself is logged at the end in every case.
            if (CertificateShell.Instance.ViewModel == null)
                await App.Instance.DisplayAlert("Error", "Model is null", "OK");
            else if (CertificateShell.Instance.ViewModel.Certificate == null)
                await App.Instance.DisplayAlert("Error", "Certificate is null", "OK");
            else if (CertificateShell.Instance.ViewModel.Certificate.schedules == null)
            {
                LogManager.AddAction("Error Schedules is null");
                await App.Instance.DisplayAlert("Error", "schedule is null", "OK");
            }

            if (picker.Item == null)
            {
                LogManager.AddAction("picker.item is null");
                await App.Instance.DisplayAlert("Error", "Picker.item is null", "OK");
            }

            LogManager.AddError(ex);
        }
    }

    /// <summary>
    /// Treats the given item as a free-text entry annotating the item just before it in the
    /// schedule list. Only when that preceding item is C1, C2, C3, FI or Fail does it create or
    /// update that item's observation, adding the free text as its comments.
    /// </summary>
    private static void CreateFreeTextSchedule(schedule_item FreeTextSched)
    {
        if (CertificateShell.Instance == null || CertificateShell.Instance.ViewModel.Certificate == null ||
            CertificateShell.Instance.ViewModel.Certificate.observations == null) return;
        // We need to create or update an observation relating to the schedule item that precedes
        // this free text entry.
        var indexOfObservation = CertificateShell.Instance?.ViewModel.Certificate?.schedules
            .IndexOf(FreeTextSched);
        // The entry must sit at index 2 or later; an entry at index 5, for example, annotates the
        // item at index 4.
        if (indexOfObservation != null && indexOfObservation > 1)
        {
            var sched = CertificateShell.Instance?.ViewModel.Certificate?.schedules[
                indexOfObservation.Value - 1];
            if (sched != null &&
                (sched.result.result == ScheduleResult.C1 || sched.result.result == ScheduleResult.C2 ||
                 sched.result.result == ScheduleResult.C3 || sched.result.result == ScheduleResult.FI ||
                 sched.result.result == ScheduleResult.Fail))
            {
                // Observation needs to be created/updated.
                var obs = CertificateShell.Instance?.ViewModel.Certificate?.observations.Where(
                                f => f.schedule_item_id == sched.id)
                    .FirstOrDefault();
                if (obs == null)
                {
                    obs = new observation { circuit_id = 0 };
                    if (CertificateShell.Instance != null)
                    {
                        // New observations are numbered after the current count, so with 3
                        // existing the new one is number 4.
                        obs.number = CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1;
                        obs.certificate_id = CertificateShell.Instance.ViewModel.Certificate.id;
                    }

                    obs.schedule_item_id = sched.id;
                    // The observation text is "item number - description", followed by a
                    // "Comments:" line only when the free text is not empty.
                    obs.comment = sched.ItemNo + " - " + sched.description;
                    if (!string.IsNullOrEmpty(FreeTextSched.result.comment))
                        obs.comment += "\nComments: " + FreeTextSched.result.comment;
                    obs.result = sched.result.result;
                    CertificateShell.Instance?.ViewModel.Certificate.observations.Add(obs);
                    // The new observation goes into the bound collection and is inserted into the
                    // database.
                    AppSettings.Database.Insert(obs);
                }
                else
                {
                    obs.comment = sched.ItemNo + " - " + sched.description;
                    if (!string.IsNullOrEmpty(FreeTextSched.result.comment))
                        obs.comment += "\nComments: " + FreeTextSched.result.comment;
                    obs.result = sched.result.result;
                    obs.Save(true, true);
                    // Removing and reinserting at the same position makes the observable
                    // collection raise change events, so bound lists show the edited observation.
                    var i = CertificateShell.Instance?.ViewModel.Certificate.observations.IndexOf(obs);
                    if (i != null)
                    {
                        CertificateShell.Instance?.ViewModel.Certificate.observations.RemoveAt(i.Value);
                        CertificateShell.Instance?.ViewModel.Certificate.observations.Insert(i.Value, obs);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only on DEICR and EICR certificates and does nothing for other types. Outcomes C1, C2,
    /// C3, FI, Fail and X create or update one observation for the item; any other outcome removes
    /// its observations.
    /// </summary>
    private static void CreateObsForSchedule(schedule_item sched)
    {
        if ((CertificateShell.Instance?.ViewModel.Certificate?.type == CertificateType.DEICR ||
             CertificateShell.Instance?.ViewModel.Certificate?.type == CertificateType.EICR))
            // Update or create an observation.
            if (sched.result.result == ScheduleResult.C1 || sched.result.result == ScheduleResult.C2 ||
                sched.result.result == ScheduleResult.C3 || sched.result.result == ScheduleResult.FI ||
                sched.result.result == ScheduleResult.Fail || sched.result.result == ScheduleResult.X)
            {
                var obs = CertificateShell.Instance?.ViewModel.Certificate?.observations.Where(
                                f => f.schedule_item_id == sched.id)
                    .FirstOrDefault();
                // An item with special locations takes its comment from the next item in the
                // schedule list before the observation text is built.
                if (sched.HasSpecialLocations)
                {
                    var i = CertificateShell.Instance?.ViewModel.Certificate.schedules.IndexOf(sched);
                    if (i.HasValue)
                    {
                        var n = CertificateShell.Instance?.ViewModel.Certificate.schedules[i.Value + 1];
                        if (n != null) sched.result.comment = n.result.comment;
                    }
                }

                if (obs == null)
                {
                    obs = new observation { circuit_id = 0 };
                    // Numbered as the observation count plus one, falling back to 1 when the count
                    // cannot be read.
                    obs.number = CertificateShell.Instance?.ViewModel.Certificate?.observations?.Count + 1 ?? 1;
                    // The certificate id falls back to 0 when no certificate is reached.
                    obs.certificate_id = CertificateShell.Instance?.ViewModel.Certificate?.id ?? 0;
                    obs.schedule_item_id = sched.id;
                    obs.comment = sched.ItemNo + " - " + sched.description;
                    if (!string.IsNullOrEmpty(sched.result.comment))
                        obs.comment += "\nComments: " + sched.result.comment;
                    obs.result = sched.result.result;
                    CertificateShell.Instance?.ViewModel.Certificate.observations.Add(obs);
                    AppSettings.Database.Insert(obs);
                }
                else
                {
                    obs.comment = sched.ItemNo + " - " + sched.description;
                    if (!string.IsNullOrEmpty(sched.result.comment))
                        obs.comment += "\nComments: " + sched.result.comment;
                    obs.result = sched.result.result;
                    obs.Save(true, true);
                    var i = CertificateShell.Instance?.ViewModel.Certificate.observations.IndexOf(obs);
                    if (i != null)
                    {
                        CertificateShell.Instance?.ViewModel.Certificate.observations.RemoveAt(i.Value);
                        CertificateShell.Instance?.ViewModel.Certificate.observations.Insert(i.Value, obs);
                    }
                }
            }
            else
            {
                // Delete Observations, only one should exist for this item.
                var obs = CertificateShell.Instance.ViewModel.Certificate.observations.Where(f =>
                    f.schedule_item_id == sched.id).ToList();
                // Every observation linked to the item is removed, both from the list and from the
                // database.
                if (obs != null && obs.Count > 0)
                    foreach (var o in obs)
                    {
                        CertificateShell.Instance.ViewModel.Certificate.observations.Remove(o);
                        AppSettings.Database.Delete(o);
                    }
            }
    }

    /// <summary>
    /// A comment edit rebuilds the item's observation text through the same create, update or
    /// delete path that outcome changes use.
    /// </summary>
    private void Comment_Changed(object sender, EventArgs e)
    {
        var entry = (IxsaNiaEntry)sender;
        if (entry != null)
        {
            var sched = (schedule_item)entry.Item;
            if (sched != null) CreateObsForSchedule(sched);
        }
    }

    private void Location_Changed(object sender, TextChangedEventArgs e)
    {
        var entry = (IxsaNiaEditor)sender;
        if (entry != null && entry.Item != null)
        {
            var free = entry.Item as schedule_item;
            // Only a visible editor with a schedule item updates observations, through the
            // free-text path.
            if (free != null && entry.IsVisible)
            {
                var sched = free as schedule_item;
                if (sched != null) CreateFreeTextSchedule(sched);
            }
        }
    }

    private void CollectionChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Restores the heights of rows 4 and 5 to 10 and 30 units; Content must be a Grid with at
    /// least six rows, or the cast or the indexing throws.
    /// </summary>
    public void KeyboardIsHidden()
    {
        var grid = (Grid)Content;
        grid.RowDefinitions[4].Height = new GridLength(10, GridUnitType.Absolute);
        grid.RowDefinitions[5].Height = new GridLength(30, GridUnitType.Absolute);
    }

    public void KeyboardIsShown()
    {
        // Collapses rows 4 and 5 to zero height while the keyboard is shown, leaving more room for
        // the rest of the grid.
        var grid = (Grid)Content;
        grid.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Absolute);
        grid.RowDefinitions[5].Height = new GridLength(0, GridUnitType.Absolute);
    }
}
