/*
 * Edits one supply's characteristics and earthing arrangements on a certificate slider page,
 * through a SupplyCharacteristicsViewModel set as the binding context. The constructor fills the
 * model with the supply, its number and the job number, and picks a title. Load refreshes the job
 * number from the certificate shell, and Save persists the supply. Changing the number of sources
 * reconciles additional supplies through the shell, and changing the protective device fills in
 * default short-circuit values from the device text.
 */
namespace BelsaBex.Views.Certificates.Supply;

using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Views.Generic;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SupplyCharacteristics_18_2 : ContentView, ISliderView
{
    /// <summary>
    /// The bindings read and write the supply through this instance, so the handlers below change
    /// the UI by setting its properties.
    /// </summary>
    private readonly SupplyCharacteristicsViewModel Model = new();

    public SupplyCharacteristics_18_2(supply Supply, int no, string job_no)
    {
        InitializeComponent();
        this.Model.Supply  = Supply;
        this.Model.Number  = no;
        this.Model.JobNo   = job_no;

        // A positive number marks an additional supply: no = 2 gives "Addition Supply 2: ...".
        // Zero or a negative number gives the main title.
        if (no > 0)
        {            
            this.Model.Title = "Addition Supply " + no + ": Supply Characteristics & Earthing Arrangements";
        }
        else
        {
            this.Model.Title = "Supply Characteristics & Earthing Arrangements";
        }

        this.BindingContext = Model;
    }

    public void Load()
    {
        // Falls back to an empty job number when there is no shell or no certificate.
        this.Model.JobNo = CertificateShell.Instance?.ViewModel.Certificate?.job_no ?? "";
    }

    private async void NumberSourcesChanged(object sender, EventArgs e)
    {
       IxsaNiaEntry si = (IxsaNiaEntry) sender;

       // The bound NoSources already holds the new text, so the previous count is read back from
       // the stored row. A supply whose count was never set has only the main supply.
       supply s = AppSettings.Database.Find<supply>(this.Model.Supply.id);

       // A stored count that is missing or not numeric is treated as 1.
       int old_num = int.TryParse(s.number_of_sources, out int stored) ? stored : 1;

       if (int.TryParse(si.Text, out int num))
       {
            // The shell gets both the previous and the new count before NoSources is recomputed.
            CertificateShell.Instance?.ChangeAdditionalSupply(old_num, num);

            // Counts the main supply plus each additional supply held by the shell's certificate,
            // so two additional supplies store "3" whatever was typed.
            Model.Supply.NoSources = (CertificateShell.Instance?.ViewModel.Certificate?.additional_supplies.Count + 1).ToString() ?? "1";
            
            this.Model.Supply.Save(true, true);

            // A typed 0 is stored as 1, because the main supply always counts.
            if (num == 0)
            {
                this.Model.Supply.NoSources = "1";

                this.Model.Supply.Save(true, true);
            }
       }
       else
       {
            // For non-numeric input the user is alerted, then the previous count is restored and
            // saved.
            await App.Instance.DisplayAlert("", "Number of sources must be a number", "OK");

            this.Model.Supply.NoSources = old_num.ToString();

            this.Model.Supply.Save(true, true);
       }
       
    }

    public void Save()
    {
        this.Model.Supply?.Save(true, true);
    }

    /// <summary>
    /// On a Text change, the first matching device code sets the short-circuit value, so the order
    /// of the checks matters.
    /// </summary>
    private void IxsaNiaProtectiveDevices_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Text")
        {
            if (this.Model.Supply == null || string.IsNullOrEmpty(this.Model.Supply.protective_device))
            {
                return;
            }

            // For example, a device containing "60898" gives "6".
            if (this.Model.Supply.protective_device.Contains("60898"))
            {
                this.Model.Supply.ShortCircuit = "6";

                return;
            }

            if (this.Model.Supply.protective_device.Contains("61009"))
            {
                this.Model.Supply.ShortCircuit = "6";

                return;
            }

            if (this.Model.Supply.protective_device.Contains("3871"))
            {
                this.Model.Supply.ShortCircuit = "6";

                return;
            }

            // "88 gG" with a type containing "2" or "6" gives "80". Any other type falls through
            // to the next check.
            if (this.Model.Supply.protective_device.Contains("88 gG"))
            {
                if (this.Model.Supply.protective_type?.Contains("2") == true || this.Model.Supply.protective_type?.Contains("6") == true) { this.Model.Supply.ShortCircuit = "80"; return; }
            }

            if (this.Model.Supply.protective_device.Contains("88 gG") && this.Model.Supply.protective_type?.Contains("3") == true)
            {
                this.Model.Supply.ShortCircuit = "80";

                return;
            }

            // "1361" gives "16.5" for a type containing "1" and "33" for a type containing "2".
            // Other types fall through to later checks.
            if (this.Model.Supply.protective_device.Contains("1361") && this.Model.Supply.protective_type?.Contains("1") == true)
            {
                this.Model.Supply.ShortCircuit = "16.5";

                return;
            }

            if (this.Model.Supply.protective_device.Contains("1361") && this.Model.Supply.protective_type?.Contains("2") == true)
            {
                this.Model.Supply.ShortCircuit = "33";

                return;
            }

            if (this.Model.Supply.protective_device.Contains("60947-2"))
            {
                this.Model.Supply.ShortCircuit = "15";

                return;
            }

            if (this.Model.Supply.protective_device.Contains("3036"))
            {
                this.Model.Supply.ShortCircuit = "1";

                return;
            }

            if (this.Model.Supply.protective_device.Contains("1362"))
            {
                this.Model.Supply.ShortCircuit = "6";

                return;
            }

            // Only an exact "LIM" fills type, rating and short circuit with "LIM".
            if (this.Model.Supply.protective_device == "LIM")
            {
                this.Model.Supply.ProtectiveType = "LIM";
                this.Model.Supply.ProtectiveRating = "LIM";
                this.Model.Supply.ShortCircuit = "LIM";

                return;

            }
        }
        else
        {
            
            // For property changes other than Text, only the "LIM" case is applied.
            if (this.Model.Supply != null && !string.IsNullOrEmpty(this.Model.Supply.protective_device))
            {
                if (this.Model.Supply.protective_device == "LIM")
                {
                    this.Model.Supply.ProtectiveType = "LIM";
                    this.Model.Supply.ProtectiveRating = "LIM";
                    this.Model.Supply.ShortCircuit = "LIM";
                }
            }
        }

    }
}
