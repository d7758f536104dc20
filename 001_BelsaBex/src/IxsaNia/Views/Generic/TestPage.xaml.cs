/*
 * Binds a certificate list view model with its sort-field choices, then on each appearance, unless
 * DontRefreshList is set, reads clients and certificates from the app database on a background
 * thread.
 */
using BelsaBex.ViewModels.Generic;

namespace IxsaNia.Views.Generic
{
    public partial class TestPage : ContentPage
    {
        public bool NewCertClicked = false;
        public bool DontRefreshList = false;

        CertificateListViewModel ViewModel = new CertificateListViewModel();

        public TestPage()
        {
            InitializeComponent();
            // Sort choices are set before BindingContext is assigned, so the first binding pass
            // already sees them.
            ViewModel.OrderByValues = new List<string> { "Created", "Certificate Reference", "UID", "Client", "Installation", "Type", "Status", "Last Updated" };
            this.BindingContext = ViewModel;
            BelsaBex.Globals.SetKeyboard(this.Content);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!DontRefreshList)
            {
                // Task.Run keeps the database reads off the UI thread, so OnAppearing returns
                // without waiting for them.
                Task.Run(() =>
                {
                    Refresh();
                });
            }
        }

        private void Refresh()
        {
  
            var clients = BelsaBex.Helpers.AppSettings.Database.Table<BelsaBex.Models.client>().ToList();
            // Certificates are ordered newest-modified first.
            var certificates = BelsaBex.Helpers.AppSettings.Database.Table<BelsaBex.Models.certificate>().OrderByDescending(e => e.modified).ToList();


          
        }
       
    }



}
