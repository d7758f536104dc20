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
    private readonly EventHandler<installation> Handler;
    private bool Clicked;

    public Installations(bool selector, EventHandler<installation> handler)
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
    /// Reloads the installations (each with its client) and runs the current search text again.
    /// </summary>
    private void Refresh()
    {
        ViewModel.OriginalInstallations = installation.GetInstallations();
        var search = ViewModel.Search;
        ViewModel.Search = null;
        ViewModel.Search = search ?? "";
    }

    private async void Installation_Selected(object sender, SelectionChangedEventArgs e)
    {
        // The tapped row comes with the event; the bound selection may not be updated yet.
        var selected = e.CurrentSelection.FirstOrDefault() as installation;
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
            await OpenEditor(new InstallationEditor(selected));
        }
        Clicked = false;
    }

    private async void Add_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        await OpenEditor(new InstallationEditor(new installation()));
        Clicked = false;
    }

    private async Task OpenEditor(ContentPage editor)
    {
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
