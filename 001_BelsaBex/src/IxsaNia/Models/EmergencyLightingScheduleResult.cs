/*
 * Holds the Yes/No/NA outcome of one emergency lighting checklist item and keeps the certificate's
 * deviations and section headers consistent when that outcome changes. The three column properties
 * act as one radio group over Outcome: selecting a column sets Outcome and notifies all three
 * columns, and setting a selected column to anything else clears it; either change calls
 * UpdateDeviationsOrFloodFill. For header items listed in floodFillIds, that method first confirms
 * deletion of any linked deviations and then copies the outcome to the header's child items
 * through FloodFill. For other items it offers to add a deviation on 'No', or to remove one when
 * the item leaves 'No'. SkipAddingDeviation is a one-shot flag that FloodFill sets so that child
 * items skip those prompts.
 */
using IxsaNia.Enums;
using BelsaBex;
using BelsaBex.Models;
using System.ComponentModel;
using BelsaBex.Helpers;
using System.Text.Json.Serialization;
using AutoMapper.Configuration.Annotations;
using BelsaBex.Views.Generic;
using IxsaNia.Views.Certificates.EmergencyLighting;
using BelsaBex.Controls;

namespace IxsaNia.Models;

public class EmergencyLightingScheduleResult : base_model, INotifyPropertyChanged
{
    [Ignore]
    private string oldValue { get; set; }

    public EmergencyLightingScheduleType Type { get; set; }
    public int EmergencyLightingScheduleId { get; set; }

    public string Outcome { get; set; }
    public int CertificateId { get; set; }

        [Ignore]
        public string YesValue
        {
            get
            {
                if (Outcome == "Yes") return "Yes"; else return "";
            }
            // Setting "Yes" switches Outcome from whatever column was chosen; any other value only
            // clears Outcome if it is currently "Yes", so e.g. YesValue = "" while Outcome is "No"
            // does nothing.
            set
            {
                if (value != Outcome)
                {
                    oldValue = Outcome;

                    if (value == "Yes")
                    {
                        Outcome = "Yes";
                        // All three columns are notified because selecting this one empties
                        // whichever other column was shown.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("YesValue"));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoValue"));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NaValue"));
                        
                        UpdateDeviationsOrFloodFill();
                    }
                    else if (Outcome == "Yes")
                    {
                        Outcome = ""; //deselect this
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("YesValue"));
                        UpdateDeviationsOrFloodFill();
                    }
                }
            }
        }

        /// <summary>
        /// Consumed and reset by the next UpdateDeviationsOrFloodFill call, so it suppresses
        /// exactly one run.
        /// </summary>
        [Ignore]
        public bool SkipAddingDeviation { get; set; }

        [Ignore]
        public string NoValue
        {
            get
            {
                if (Outcome == "No") return "No"; else return "";
            }
            set
            {
                if (value != Outcome)
                {
                    oldValue = Outcome;

                    if (value == "No")
                    {
                        Outcome = "No";
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("YesValue"));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoValue"));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NaValue"));

                        UpdateDeviationsOrFloodFill();
                    }
                    else if (Outcome == "No") 
                    {
                        Outcome = "";
                        // Only this column is notified on deselect, since the other two were
                        // already empty.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoValue"));
                        UpdateDeviationsOrFloodFill();
                    }
                }
            }
        }

        [Ignore]
    public string NaValue
        {
            get
            {
            if (Outcome == "NA") return "NA"; else return "";
            }
            set
            {
                if (value != Outcome)
                {
                    oldValue = Outcome;

                    if (value =="NA")
                    {
                        Outcome = "NA";
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("YesValue"));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoValue"));
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NaValue"));

                        UpdateDeviationsOrFloodFill();
                    }
                    else if (Outcome == "NA")
                    {
                        Outcome = ""; //deselect this
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NaValue"));
                        UpdateDeviationsOrFloodFill();
                }
                }
            }
        }

    public new event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// When the values are changed a check will be made if a deviation exists to this checklist item, if so this will be deleted.
    /// Then if the user has selectd the 'No' column a dialog will open to allow the user to add a deviation.
    /// - It will pre-populate the clause number
    /// </summary>
    private Dictionary<int,int[]> floodFillIds = new Dictionary<int, int[]>() {
        
        //inspection
        {6,new int[]{ 7,8,9,10,11,12,13,14,15 } },
        {16,new int[]{ 17,18,19,20,21 } },
        {22,new int[]{ 23,24,25,26,27 } },
        {28,new int[]{ 29,30,31 } },

        //testing
        {37,new int[]{ 38,39,40,41,42,43,44,45,46,47 } },
        {48,new int[]{ 49,50,51,52,53,54,55 } },
        {56,new int[]{ 57,58,59,60,61 } },
        {62,new int[]{ 63,64,65 } },

        //odd
        {92,new int[]{ 93,94,95,96,97,98,99,100,101,102,103,104 } },
        {106,new int[]{ 107,108,109,110,111 } },
        {120,new int[]{ 121,122 } },
        {141,new int[]{ 142,143,144,145 } }

    };
    /// <summary>
    /// Runs as async void, so the setter that triggered it returns before any prompt is answered;
    /// the reverting assignments below re-enter this method as a new run.
    /// </summary>
    public async void UpdateDeviationsOrFloodFill()
    {
        if (this.SkipAddingDeviation)
        {
            this.SkipAddingDeviation = false;
            return;
        }
        //first check out the list of checklist items against the deviations and present a prompt to add a deviation
        if (CertificateShell.Instance.ViewModel.Certificate == null || CertificateShell.Instance.ViewModel.Certificate.EmergencyLightingSchedule == null)
        {
            return;
        }


        // The schedule item whose id matches this result's EmergencyLightingScheduleId supplies
        // the clause number and EngineerFunction used for a new deviation.
        var item = CertificateShell.Instance.ViewModel.Certificate?.EmergencyLightingSchedule.Where(e => e.id == this.EmergencyLightingScheduleId).FirstOrDefault();

        if (item == null)
        {
            return;
        }

        // Keys of floodFillIds are section header items; e.g. id 16 maps to items 17 to 21, which
        // all receive the header's outcome.
        if (this.floodFillIds.Keys.Contains(this.EmergencyLightingScheduleId))
        {
            if (Outcome == "No") {
                // Flood filling 'No' sets SkipAddingDeviation on each child, so no per-item
                // deviation prompt appears; this alert warns about that.
                var selection_made = await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    return await App.Instance.DisplayAlert("Warning", "Flood filling the 'No' column will skip the adding of deviations. They will need to be added manually. Do you want to continue to mark all items as 'No'?", "Yes", "No");
                });
                if (selection_made)
                {
                    FloodFill();
                }
                else
                {
                    // Declining clears the header: NoValue = "" sets Outcome to empty and
                    // re-enters this method. There the empty outcome skips the deletion prompt and
                    // FloodFill matches no case, so the children stay as they were.
                    this.NoValue = "";
                }
            }
            else
            {
                var item_ids = this.floodFillIds[this.EmergencyLightingScheduleId];
                // Deviations are linked by EmergencyLightingScheduleResultId holding a schedule
                // item id, so this finds the deviations on the section's children.
                var deviations = CertificateShell.Instance.ViewModel.Certificate.deviations.Where(e => item_ids.Contains(e.EmergencyLightingScheduleResultId)).ToList();
                // An empty Outcome means the header was deselected; FloodFill then changes
                // nothing, so no deletion is needed.
                if (deviations.Any() && !string.IsNullOrEmpty(this.Outcome))
                {
                    var selection_made = await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        return await App.Instance.DisplayAlert("Warning", "There are deviations that are linked to some of the checklist items in this section, which will be deleted. Do you want to continue the?", "Delete deviations", "Cancel");
                    });
                    if (selection_made)
                    {
                        // Deviations are deleted before FloodFill so that the children's own runs,
                        // which look up a deviation by id in this list, find none and do not
                        // prompt again.
                        foreach (var dev in deviations)
                        {
                            dev.Delete(true);
                            CertificateShell.Instance.ViewModel.Certificate.deviations.Remove(dev);
                        }
                        FloodFill();
                    }
                    else
                    {
                        // Cancelling clears the header's chosen column, which re-enters this
                        // method with an empty Outcome and leaves the children untouched.
                        switch (this.Outcome)
                        {
                            case "Yes":
                                this.YesValue = "";
                                break;
                            case "No":
                                this.NoValue = "";
                                break;
                            case "NA":
                                this.NaValue = "";
                                break;
                        }
                    }
                }
                else
                {
                    FloodFill();

                }
            }
        }
        else
        {
            // Only the first deviation linked to this item is considered.
            var deviation = CertificateShell.Instance.ViewModel.Certificate?.deviations.Where(e => e.EmergencyLightingScheduleResultId == this.EmergencyLightingScheduleId).FirstOrDefault();

            //then check if a deviation already exists
            if (this.Outcome == "No")
            {
                if (deviation == null)
                {
                    //present prompt to add deviation
                    var add = await App.Instance.DisplayAlert("'No' Selected", "Would you like to add a deviation for this item?", "Yes", "Skip");
                    if (add)
                    {
                        //add deviation
                        var newDev = new EmergencyLightingDeviation
                        {
                            CertificateId = this.CertificateId,
                            ClauseNumber = item.ClauseNumber,
                            EmergencyLightingScheduleResultId = this.EmergencyLightingScheduleId
                        };
                        // newDev is not added to the deviations list here; it is passed with the
                        // item's EngineerFunction to AddDeviationModal, which is pushed on the
                        // main thread without waiting for it.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await CertificateShell.Instance.Navigation.PushModalAsync(new AddDeviationModal(newDev, item.EngineerFunction));
                        });
                    }
                }
            }
            else if (deviation != null) //if the input isn't 'No' then contact the user to delete the deviation
            {
                var delete = await App.Instance.DisplayAlert("Deviation Exists", "A deviation exists for this item. Would you like to remove it from the certificate?", "Remove", "Cancel");
                if (delete)
                {
                    CertificateShell.Instance.ViewModel.Certificate?.deviations.Remove(deviation);
                    deviation.Delete(true);
                }
                else
                {
                    //change input back to 'No'
                    this.NoValue = "No";
                    // Keeping the deviation restores 'No': the NoValue assignment re-enters this
                    // method, which finds 'No' with a deviation and does nothing, and Save then
                    // stores the restored outcome.
                    this.Save(true, true);
                }
            }
        }
    }

    /// <summary>
    /// Requires EmergencyLightingScheduleId to be a floodFillIds key, because the dictionary
    /// indexer throws KeyNotFoundException otherwise; above it is called from the header branch.
    /// </summary>
    public void FloodFill()
    {
        var item_ids = this.floodFillIds[this.EmergencyLightingScheduleId];
        foreach (var id in item_ids)
        {
            var item = CertificateShell.Instance.ViewModel.Certificate.EmergencyLightingSchedule.Where(e => e.id == id).FirstOrDefault();
            if (item != null)
            {
                // An empty Outcome matches no case, so a deselected header leaves its children
                // unchanged; a child that already has the header's outcome sees no setter change.
                switch (this.Outcome)
                {
                    case "Yes":
                        item.result.YesValue = "Yes";
                        break;
                    case "No":
                        // The flag is set before and cleared after the assignment because a child
                        // already at 'No' triggers no update, which would otherwise leave the flag
                        // set and swallow that child's next real change.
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
