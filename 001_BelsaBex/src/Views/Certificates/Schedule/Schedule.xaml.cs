/*
 * Backs a certificate's schedule view: picker, entry and editor events change schedule item
 * results and keep the certificate's observation list in step with them. A picker change on a
 * heading copies its value to the eligible items of its section. A flood-fill item copies its
 * value to the items that share its section and item number. A regular item is handled alone, and
 * every touched item then goes through CreateObsForSchedule. That method adds, rewrites or deletes
 * the observation linked to the item by schedule_item_id, both in memory and in the database.
 */
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;

namespace BelsaBex.Views.Certificates.Schedule;

using Generic = BelsaBex.Views.Generic;

public partial class Schedule : ContentView, Controls.ISliderView
{
    public Schedule()
    {
		InitializeComponent();
	}

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height); 

        // On WinUI the scroll view is pinned to 20 less than the allocated width, and switching
        // IsVisible off and on makes it lay out again at that width; for a width of 500 the scroll
        // view gets 480.
        if (width >= 0 && DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            scroll.WidthRequest = width - 20;
            scroll.IsVisible = false;
            scroll.IsVisible = true;
        }
    }

    public void Load() { }
    /// <summary>
    /// Stores every item's result, including the comments typed and the outcomes a heading or flood
    /// fill copied to its items, and the engineer and date of the schedule.
    /// </summary>
    public void Save()
    {
        var cert = Generic.CertificateShell.Instance?.ViewModel.Certificate;
        if (cert == null) return;
        // Item results are saved inside one database transaction, while the certificate details
        // are saved after it. A null schedules collection gives an empty loop, and items with a
        // null result are skipped.
        AppSettings.Database.RunInTransaction(() =>
        {
            foreach (var item in cert.schedules ?? new System.Collections.ObjectModel.ObservableCollection<schedule_item>())
                item.result?.Save(true, true);
        });
        cert.certificate_details?.Save(true, true);
    }
    private void Picker_Changed(object sender, EventArgs e)
    {
        if (Generic.CertificateShell.Instance?.ViewModel.Certificate == null)
            return;

        Controls.IxsaNiaOutcomePicker picker = (Controls.IxsaNiaOutcomePicker)sender;
        
        try
        {
            if (picker != null)
            {
                // A heading pushes its value to the non-heading items of its section. These are
                // the items whose controls are shown, plus any items with special locations, even
                // when their controls are hidden.
                if (picker.Item.heading == 1)
                {
                    LogManager.AddAction("Item is heading");
                    foreach (schedule_item scheduleitem in Generic.CertificateShell.Instance.ViewModel.Certificate.schedules.Where(f => f.item_section == picker.Item.item_section && ((f.hide_controls == 0 || f.HasSpecialLocations) && f.heading == 0)))
                    {
                        scheduleitem.result.Result = picker.Value;
                        CreateObsForSchedule(scheduleitem);
                    }
                }
                else if (picker.Item.IsFloodFill)
                {
                    LogManager.AddAction("Item is flood fill");
                    // Flood fill is narrower: same section and same item_no, controls shown, not a
                    // heading and not a note row. Special-location rows with hidden controls do
                    // not receive the value here.
                    foreach (schedule_item scheduleitem in Generic.CertificateShell.Instance.ViewModel.Certificate.schedules.Where(f => f.item_section == picker.Item.item_section && f.item_no == picker.Item.item_no && (f.hide_controls == 0 && f.heading == 0 && f.IsNotNote)))
                    {
                        scheduleitem.result.Result = picker.Value;
                        CreateObsForSchedule(scheduleitem);
                    }
                }
                else
                {
                    LogManager.AddAction("Item is regular");
                    // In this branch the value is not assigned to any item; only the item's
                    // observation is synced to the result it already holds.
                    CreateObsForSchedule(picker.Item);
                }

                // Only the picker's own item result is written here; results copied to other items
                // by the branches above are stored when Save runs.
                picker.Item.result?.Save(true, true);
            }
            else
            {
                LogManager.AddAction("Picker is null");
            }
        }
        catch (Exception ex)
        {

            // Finds the first null link in the chain from shell to view model to certificate to
            // schedules and names it in an alert, then logs the exception itself.
            if (Generic.CertificateShell.Instance.ViewModel == null)
                App.Instance?.DisplayAlert("Error", "Model is null", "OK");
            else if (Generic.CertificateShell.Instance.ViewModel.Certificate == null)
                App.Instance?.DisplayAlert("Error", "Certificate is null", "OK");
            else if (Generic.CertificateShell.Instance.ViewModel.Certificate.schedules == null)
            {
                LogManager.AddAction("Error Schedules is null");
                App.Instance?.DisplayAlert("Error", "schedule is null", "OK");
            }

            if (picker.Item == null)
            {
                LogManager.AddAction("picker.item is null");
                App.Instance?.DisplayAlert("Error", "Picker.item is null", "OK");
            }

            LogManager.AddError(ex);
        }
    }

    /// <summary>
    /// Treats a free-text row as belonging to the row just before it in schedules. When that row
    /// has a failing outcome (C1, C2, C3, FI or Fail), its observation is created or rewritten, and
    /// the free-text row's comment is appended. There is no certificate-type check here, and
    /// passing outcomes leave observations untouched.
    /// </summary>
    private static void CreateFreeTextSchedule(schedule_item freeTextSched)
    {
        if (Generic.CertificateShell.Instance == null || Generic.CertificateShell.Instance.ViewModel.Certificate == null || Generic.CertificateShell.Instance.ViewModel.Certificate.schedules == null)
            return;

        int index = Generic.CertificateShell.Instance.ViewModel.Certificate.schedules.IndexOf(freeTextSched);

        // A row that is not found (-1) or sits at position 0 or 1 is not processed; a free-text
        // row at index 4 updates the observation of the item at index 3.
        if(index > 1)
        {
            schedule_item sched = Generic.CertificateShell.Instance.ViewModel.Certificate.schedules[index - 1];

            if (sched != null)
            {
                if (sched.result.result == ScheduleResult.C1 || sched.result.result == ScheduleResult.C2 || sched.result.result == ScheduleResult.C3 || sched.result.result == ScheduleResult.FI || sched.result.result == ScheduleResult.Fail)
                {
                    observation? observation = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Where(f => f.schedule_item_id == sched.id).FirstOrDefault();

                    if (observation == null)
                    {
                        // New observations are numbered one past the current count, so with three
                        // present the new one gets 4. Its comment is "ItemNo - description",
                        // followed by a "Comments:" line when free text exists.
                        observation = new()
                        {
                            circuit_id = 0,
                            number = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1,
                            certificate_id = Generic.CertificateShell.Instance.ViewModel.Certificate.id,
                            schedule_item_id = sched.id,
                            comment = sched.ItemNo + " - " + sched.description
                        };

                        if (!string.IsNullOrEmpty(freeTextSched.result.comment))
                            observation.comment += "\nComments: " + freeTextSched.result.comment;

                        observation.result = sched.result.result;

                        Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Add(observation);
                        AppSettings.Database.Insert(observation);
                    }
                    else
                    {
                        observation.comment = sched.ItemNo + " - " + sched.description;

                        if (!string.IsNullOrEmpty(freeTextSched.result.comment))
                            observation.comment += "\nComments: " + freeTextSched.result.comment;

                        observation.result = sched.result.result;
                        observation.Save(true, true);

                        // Removing the edited observation and inserting it again at the same index
                        // makes the collection report a change at that position while keeping the
                        // order, so bound views show the new comment and result.
                        index = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.IndexOf(observation);

                        Generic.CertificateShell.Instance.ViewModel.Certificate.observations.RemoveAt(index);
                        Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Insert(index, observation);
                    }
                }
            }
        }
    }

    private static void CreateObsForSchedule(schedule_item sched)
    {
        if (Generic.CertificateShell.Instance?.ViewModel.Certificate == null)
            return;

        // Only DEICR and EICR certificates keep observations for schedule items.
        if (Generic.CertificateShell.Instance.ViewModel.Certificate.type == CertificateType.DEICR || Generic.CertificateShell.Instance.ViewModel.Certificate.type == CertificateType.EICR)
        {
            // A failing outcome keeps one observation per item, found by schedule_item_id. Any
            // other outcome, including none, falls through to the deletion branch below.
            if (sched.result.result == ScheduleResult.C1 || sched.result.result == ScheduleResult.C2 || sched.result.result == ScheduleResult.C3 || sched.result.result == ScheduleResult.FI || sched.result.result == ScheduleResult.Fail)
            {
                observation? observation = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Where(f => f.schedule_item_id == sched.id).FirstOrDefault();

                // For special-location items, the comment is taken from the row right after the
                // item in schedules and written onto the item's own result before the observation
                // text is built.
                if (sched.HasSpecialLocations)
                {
                    int index = Generic.CertificateShell.Instance.ViewModel.Certificate.schedules.IndexOf(sched);
                    schedule_item NextNote = Generic.CertificateShell.Instance.ViewModel.Certificate.schedules[index + 1];

                    if (NextNote != null)
                        sched.result.comment = NextNote.result.comment;
                }

                if (observation == null)
                {
                    // The number is the observation count plus one, the same rule as for free-text
                    // rows, and the new observation is both added to the list and inserted into
                    // the database.
                    observation = new()
                    {
                        circuit_id = 0,
                        number = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Count + 1,
                        certificate_id = Generic.CertificateShell.Instance.ViewModel.Certificate.id,
                        schedule_item_id = sched.id,
                        comment = sched.ItemNo + " - " + sched.description
                    };

                    if (!string.IsNullOrEmpty(sched.result.comment))
                        observation.comment += "\nComments: " + sched.result.comment;

                    observation.result = sched.result.result;

                    Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Add(observation);
                    AppSettings.Database.Insert(observation);
                }
                else
                {
                    observation.comment = sched.ItemNo + " - " + sched.description;

                    if (!string.IsNullOrEmpty(sched.result.comment))
                        observation.comment += "\nComments: " + sched.result.comment;

                    observation.result = sched.result.result;
                    observation.Save(true, true);

                    // This is the same remove-and-reinsert step as for free-text rows, so the
                    // rewritten observation keeps its position in the list.
                    int index = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.IndexOf(observation);

                    Generic.CertificateShell.Instance.ViewModel.Certificate.observations.RemoveAt(index);
                    Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Insert(index, observation);
                }
            }
            else
            {
                // Every observation linked to the item is removed from the list and deleted from
                // the database; the numbers of the remaining observations are left as they are.
                List<observation>? obs = Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Where(f => f.schedule_item_id == sched.id).ToList();

                if (obs != null && obs.Count > 0)
                {
                    foreach (observation ob in obs)
                    {
                        Generic.CertificateShell.Instance.ViewModel.Certificate.observations.Remove(ob);
                        AppSettings.Database.Delete(ob);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Re-running the observation sync on a comment change keeps the observation's "Comments:" line
    /// equal to the item's comment, or deletes the observation if the result is not failing.
    /// </summary>
    private void Comment_Changed(object sender, EventArgs e)
    {
        Controls.IxsaNiaEntry entry = (Controls.IxsaNiaEntry)sender;

        if (entry != null)
        {
            schedule_item? sched = (schedule_item?)entry.Item;

            if (sched != null)
                CreateObsForSchedule(sched);
        }
    }
    /// <summary>
    /// Only a visible editor bound to a schedule item reacts; its row is handed to
    /// CreateFreeTextSchedule, which rewrites the observation of the row above it.
    /// </summary>
    private void Location_Changed(object sender, TextChangedEventArgs e)
    {
        Controls.IxsaNiaEditor entry = (Controls.IxsaNiaEditor)sender;

        if (entry != null && entry.Item != null)
        {
            schedule_item? sched = entry.Item as schedule_item;

            if (sched != null && entry.IsVisible == true)
            {
                schedule_item? scheds = sched as schedule_item;

                    if (scheds != null)
                    CreateFreeTextSchedule(scheds);
            }
        }
    }
    private void CollectionChanged(object sender, EventArgs e)
    {
        return;
    }

    /// <summary>
    /// The root content must be a Grid with at least six rows. Row 5 is 30 units tall while the
    /// keyboard is hidden and collapses to 0 while it is shown, which gives that space to the rest
    /// of the view.
    /// </summary>
    public void KeyboardIsHidden()
    {
        (Content as Grid).RowDefinitions[5].Height = 30;
    }

    public void KeyboardIsShown()
    {
        (Content as Grid).RowDefinitions[5].Height = 0;
    }
    private void Comment_Changed(object sender, FocusEventArgs e)
    {
        return;
    }
}
