using BelsaBex.Models;
using BelsaBex.ViewModels.Settings;

namespace BelsaBex.Views.Settings;

/// <summary>
/// The client list. Opened from Home as the app's page (selector false), where a tapped row opens
/// the client editor; or as a modal selector from a certificate's client field, where a tapped
/// row is handed to the caller and the modal closes.
/// </summary>
public partial class Clients : ContentPage
{
    private readonly ClientsViewModel ViewModel = new ClientsViewModel();
    private readonly AdminList<client> List;

    public Clients(bool selector, EventHandler<client> handler)
    {
        InitializeComponent();
        List = new AdminList<client>(this, selector, handler, e => new ClientEditor(e), Refresh);
        ViewModel.IsSelector = selector;
        BindingContext = ViewModel;
        Globals.SetKeyboard(Content);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Refresh();
    }

    /// <summary>
    /// Reloads the clients and runs the current search text over them again.
    /// </summary>
    private void Refresh()
    {
        ViewModel.OriginalClients = client.GetClients();
        var search = ViewModel.Search;
        ViewModel.Search = null;
        ViewModel.Search = search ?? "";
    }

    private void Client_Selected(object sender, SelectionChangedEventArgs e) => List.Selected(sender, e);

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
