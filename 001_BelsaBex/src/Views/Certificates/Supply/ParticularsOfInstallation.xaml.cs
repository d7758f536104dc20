/*
 * Builds a slider page for one supply's installation particulars: the constructor fills the view
 * model used for binding, Load refreshes its job number from the current certificate, and Save
 * persists the supply.
 */
using BelsaBex.ViewModels.Certificate;

namespace BelsaBex.Views.Certificates.Supply
{
    public partial class ParticularsOfInstallation : ContentView, Controls.ISliderView
    {
        private readonly SupplyCharacteristicsViewModel Model = new();
        public ParticularsOfInstallation(BelsaBex.Models.supply Supply, int no, string job_no)
        {
            InitializeComponent();
            Model.Number = no;
            Model.Supply = Supply;
            Model.JobNo = job_no;
            // Positive numbers mark additional supplies, so no = 2 gives "Addition Supply 2:
            // Particulars of Installation"; zero or less gives the plain title.
            if (no > 0)
            {
                Model.Title = $"Addition Supply {no}: Particulars of Installation";
            }
            else
            {
                Model.Title = $"Particulars of Installation";
            }
            BindingContext = Model;
        }

        public void Load()
        {
            // Replaces the constructor's job number, using an empty string when there is no shell
            // instance or certificate.
            Model.JobNo = Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.job_no ?? "";
        }
        public void Save()
        {
            Model.Supply.Save(true, true);
        }
    }
}
