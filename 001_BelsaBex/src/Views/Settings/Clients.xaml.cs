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
    private readonly EventHandler<client> Handler;
    private bool Clicked;

    public Clients(bool selector, EventHandler<client> handler)
    {
        InitializeComponent();
        Handler = handler;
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

    private async void Client_Selected(object sender, SelectionChangedEventArgs e)
    {
        // The tapped row comes with the event; the bound selection may not be updated yet.
        var selected = e.CurrentSelection.FirstOrDefault() as client;
        if (selected == null || Clicked)
            return;
        Clicked = true;
        ((CollectionView)sender).SelectedItem = null;

        if (ViewModel.IsSelector)
        {
            Handler?.Invoke(this, selected);
            await Navigation.PopModalAsync();
        }
        else
        {
            await OpenEditor(new ClientEditor(selected));
        }
        Clicked = false;
    }

    private async void Add_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        await OpenEditor(new ClientEditor(new client()));
        Clicked = false;
    }

    private async Task OpenEditor(ContentPage editor)
    {
        // The list is read again once the editor closes, so a saved client shows at once.
        editor.Disappearing += (s, a) => Refresh();
        await Navigation.PushModalAsync(editor);
    }

    private async void Close_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    private void Home_Clicked(object sender, EventArgs e)
    {
        App.Instance.Page = new Generic.Home();
    }
}
