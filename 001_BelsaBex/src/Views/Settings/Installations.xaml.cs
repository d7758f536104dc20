using BelsaBex.Models;
using BelsaBex.ViewModels.Settings;

namespace BelsaBex.Views.Settings;

/// <summary>
/// The installation address list: the app's page from Home (a tapped row opens the editor), or a
/// modal selector from a certificate's installation field (a tapped row is handed to the caller).
/// </summary>
public partial class Installations : ContentPage
{
    private readonly InstallationsViewModel ViewModel = new InstallationsViewModel();
    private readonly AdminList<installation> List;

    public Installations(bool selector, EventHandler<installation> handler)
    {
        InitializeComponent();
        List = new AdminList<installation>(this, selector, handler, e => new InstallationEditor(e), Refresh);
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
    /// Reloads the installations (each with its client) and runs the current search text again.
    /// </summary>
    private void Refresh()
    {
        ViewModel.OriginalInstallations = installation.GetInstallations();
        var search = ViewModel.Search;
        ViewModel.Search = null;
        ViewModel.Search = search ?? "";
    }

    private void Installation_Selected(object sender, SelectionChangedEventArgs e) => List.Selected(sender, e);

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
