/*
 * Shows one supply's particulars of installation for a certificate, bound to a view model built in
 * the constructor from the supply, its number and the job number. Load refreshes the job number
 * and Save persists the supply. A button toggles the supply's RCD fields between N/A and blank.
 */
using BelsaBex.Controls;
using BelsaBex.ViewModels.Certificate;

namespace BelsaBex.Views.Certificates.Supply;

public partial class ParticularsOfInstallation_18_2 : ContentView, ISliderView
{
    readonly SupplyCharacteristicsViewModel Model = new();
    public ParticularsOfInstallation_18_2(Models.supply Supply, int no, string job_no)
    {
        InitializeComponent();
        Model.Number = no;
        Model.Supply = Supply;
        Model.JobNo = job_no;

        // Zero or a negative number gives the plain title; number 2 gives "Addition Supply 2:
        // Particulars of Installation".
        if (no > 0)
            Model.Title = "Addition Supply " + no.ToString() + ": Particulars of Installation";
        else
            Model.Title = "Particulars of Installation";
        BindingContext = Model;
    }

    /// <summary>
    /// Replaces the constructor's job number with the open certificate's, or an empty string when
    /// no shell or certificate is found.
    /// </summary>
    public void Load() => Model.JobNo = Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.job_no ?? "";

    public void Save()
    {
        Model.Supply?.Save(true, true);
    }

    public void MakeNa(object sender, EventArgs e)
    {
        Button b = (Button)sender;
        // The button's own text holds the toggle state, so the first press marks fields only if
        // its label is exactly "Set to N/A".
        if (b.Text == "Set to N/A")
        {
            b.Text = "Reset";
            b.TextColor = new(Colors.White.Red, Colors.White.Green, Colors.White.Blue, (float)Colors.White.Alpha - 0.01F);
            // Relies on the constructor having been given a non-null supply.
            Model.Supply!.CurrentRating2 = "N/A";
            Model.Supply!.RcdCurrent = "N/A";
            Model.Supply!.RcdOperatingTime = "N/A";
            Model.Supply!.TestButton = "NA";
            Model.Supply!.RcdDelay = "N/A";
            Model.Supply!.RcdType = "N/A";
        }
        else
        {
            b.Text = "Set to N/A";
            b.TextColor = Colors.White;
            // Reset blanks these fields rather than restoring whatever they held before.
            Model.Supply!.CurrentRating2 = "";
            Model.Supply!.RcdCurrent = "";
            Model.Supply!.RcdOperatingTime = "";
            Model.Supply!.TestButton = "";
            Model.Supply!.RcdDelay = "";
            Model.Supply!.RcdType = "";
        }
    }
}
