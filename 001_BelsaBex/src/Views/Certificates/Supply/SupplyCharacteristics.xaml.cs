/*
 * A content view for editing one supply's characteristics and earthing arrangements, bound to a
 * view model filled in the constructor from the supply, its number and a job number. Changing the
 * number of sources reads the previously saved count from the database and asks the certificate
 * shell to adjust the additional supplies. It then stores the count implied by the result and
 * saves. Changes to the protective device text fill in a short-circuit value from the device text.
 * A device of "LIM" sets type, rating and short circuit to LIM.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.Controls.Pickers;
using Microsoft.Maui.Handlers;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Helpers;
using BelsaBex.Views.Generic;


namespace BelsaBex.Views.Certificates.Supply;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SupplyCharacteristics : ContentView, ISliderView
{
    /// <summary>
    /// Created once per view and used as the binding context, so every handler below edits the same
    /// supply through it.
    /// </summary>
    private readonly SupplyCharacteristicsViewModel Model = new SupplyCharacteristicsViewModel();

    public SupplyCharacteristics(supply Supply, int no, string job_no)
    {
        InitializeComponent();

        Model.Supply = Supply;
        Model.Number = no;
        Model.JobNo = job_no;

        // For example, no = 2 gives "Addition Supply 2: ..."; zero or a negative number gives the
        // plain title.
        if (no > 0)
            Model.Title = "Addition Supply " + no + ": Supply Characteristics & Earthing Arrangements";
        else
            Model.Title = "Supply Characteristics & Earthing Arrangements";

        // Set after the model is filled, so the bindings see the supply, number, job number and
        // title together.
        BindingContext = Model;
    }

    private void PropChanged(object sender, EventArgs e)
    {
    }

    public void Load()
    {
        // Workaround for how old vm saved data, job no changes make sure use vm job no
        Model.JobNo = CertificateShell.Instance?.ViewModel.Certificate?.job_no ?? "";
    }

    private async void NumberSourcesChanged(object sender, EventArgs e)
    {
        // The sender must be the entry; any other sender type throws an InvalidCastException.
        IxsaNiaEntry entry = (IxsaNiaEntry)sender;

        // The old count is read from the stored row rather than the model, because the entry
        // binding has already overwritten Model.Supply.NoSources. A supply whose count was never
        // set has only the main supply.
        var saved = AppSettings.Database.Find<supply>(Model.Supply.id);

        // An empty or non-numeric stored count falls back to 1, so a saved "" gives old_num = 1.
        var old_num = int.TryParse(saved.number_of_sources, out int stored) ? stored : 1;

        int num;

        // On non-numeric input the alert is awaited, the saved count is written back and
        // persisted, and no additional supplies are changed.
        if (!int.TryParse(entry.Text, out num))
        {
            await App.Instance.DisplayAlert("", "Number of sources must be a number", "OK");
            Model.Supply.NoSources = old_num.ToString();
            Model.Supply.Save(true, true);
            return;
        }

        // Do updates to additional supplies
        CertificateShell.Instance?.ChangeAdditionalSupply(old_num, num);

        // Update the main supply last source number
        Model.Supply.NoSources = (CertificateShell.Instance?.ViewModel.Certificate?.additional_supplies.Count + 1).ToString() ?? "1";
        // Saves the additional supply count plus one for the main supply, so two additional
        // supplies store "3".
        Model.Supply.Save(true, true);

        // Reset the number of sources to 1 if it was set to 0
        if (num == 0)
        {
            Model.Supply.NoSources = "1";
            Model.Supply.Save(true, true);
        }
    }

    public void Save()
    {
        Model.Supply.Save(true, true);
    }

    void IxsaNiaProtectiveDevices_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only Text changes run the device mapping; any other property change only reapplies the
        // LIM values.
        if (e.PropertyName == "Text")
        {
            if (Model.Supply?.protective_device == null)
                return;
            // Checks run in order and the first match returns, so a device text containing several
            // codes takes the value of the earliest matching check.
            if (Model.Supply.protective_device.Contains("60898"))
            {
                Model.Supply.ShortCircuit = "6";
                return;
            }
            if (Model.Supply.protective_device.Contains("61009"))
            {
                Model.Supply.ShortCircuit = "6";
                return;
            }
            if (Model.Supply.protective_device.Contains("3871"))
            {
                Model.Supply.ShortCircuit = "6";
                return;
            }
            // An 88 gG device gets 80 only when its type contains 2, 3 or 6; other types fall
            // through to the later checks.
            if (Model.Supply.protective_device.Contains("88 gG"))
            {
                if ((Model.Supply.protective_type?.Contains("2") == true) || (Model.Supply.protective_type?.Contains("6") == true))
                {
                    Model.Supply.ShortCircuit = "80";
                    return;
                }
            }
            if ((Model.Supply.protective_device.Contains("88 gG")) && (Model.Supply.protective_type?.Contains("3") == true))
            {
                Model.Supply.ShortCircuit = "80";

                return;
            }
            if ((Model.Supply.protective_device.Contains("1361")) && (Model.Supply.protective_type?.Contains("1") == true))
            {
                Model.Supply.ShortCircuit = "16.5";
                return;
            }
            if ((Model.Supply.protective_device.Contains("1361")) && (Model.Supply.protective_type?.Contains("2") == true))
            {
                Model.Supply.ShortCircuit = "33";
                return;
            }
            if (Model.Supply.protective_device.Contains("60947-2"))
            {
                Model.Supply.ShortCircuit = "15";
                return;
            }
            if (Model.Supply.protective_device.Contains("3036"))
            {
                Model.Supply.ShortCircuit = "1";
                return;
            }
            if (Model.Supply.protective_device.Contains("1362"))
            {
                Model.Supply.ShortCircuit = "6";
                return;
            }
            // LIM is an exact match, unlike the substring checks above, and also overwrites the
            // type and rating.
            if (Model.Supply.protective_device == "LIM")
            {
                Model.Supply.ProtectiveType = "LIM";
                Model.Supply.ProtectiveRating = "LIM";
                Model.Supply.ShortCircuit = "LIM";
                return;
            }
        }
        else
        {
            // While the device stays LIM, every other property change on the control writes the
            // LIM values again.
            if ((Model.Supply != null) && (!String.IsNullOrEmpty(Model.Supply.protective_device)) && (Model.Supply.protective_device == "LIM"))
            {
                Model.Supply.ProtectiveType = "LIM";
                Model.Supply.ProtectiveRating = "LIM";
                Model.Supply.ShortCircuit = "LIM";
            }
        }
    }
}
