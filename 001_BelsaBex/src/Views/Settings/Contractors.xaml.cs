using BelsaBex.Models;
using BelsaBex.ViewModels.Settings;

namespace BelsaBex.Views.Settings;

/// <summary>
/// The contractor (company) list: the app's page from Home (a tapped row opens the editor), or a
/// modal selector from a certificate's company field (a tapped row is handed to the caller).
/// </summary>
public partial class Contractors : ContentPage
{
    private readonly ContractorsViewModel ViewModel = new ContractorsViewModel();
    private readonly AdminList<contractor> List;

    public Contractors(bool selector, EventHandler<contractor> handler)
    {
        InitializeComponent();
        List = new AdminList<contractor>(this, selector, handler, e => new ContractorEditor(e), Refresh);
        // Set before the page binds: the view model gives IsNotSelector no change notice.
        ViewModel.IsSelector = selector;
        BindingContext = ViewModel;
        Globals.SetKeyboard(Content);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Refresh();
    }

    private void Refresh()
    {
        ViewModel.OriginalContractors = contractor.GetContractors();
        ViewModel.DoSearch();
    }

    private void Contractor_Selected(object sender, SelectionChangedEventArgs e) => List.Selected(sender, e);

    private void Add_Clicked(object sender, EventArgs e) => List.Add(sender, e);

    private async void Close_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    private void Home_Clicked(object sender, EventArgs e)
    {
        App.Instance.Page = new Generic.Home();
    }
}
