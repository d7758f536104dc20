using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Settings;

namespace BelsaBex.Views.Settings;

/// <summary>
/// The engineer list: the app's page from Home, a modal list from a board or minor works page
/// (modal true), or a modal selector from a certificate's engineer field (selector true, the
/// tapped engineer is handed to the caller). Outside selector use a tapped row opens the editor.
/// </summary>
public partial class Engineers : ContentPage
{
    private readonly EngineersViewModel ViewModel = new EngineersViewModel();
    private readonly EventHandler<engineer> Handler;
    private bool Clicked;

    public Engineers(bool selector, EventHandler<engineer> handler, bool modal)
    {
        InitializeComponent();
        Handler = handler;
        // Both are set before the page binds: IsModal gives no change notice.
        ViewModel.IsModal = modal;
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
        // The signed-in user's own engineer entry is shown as one of this device's.
        ViewModel.OriginalEngineers = engineer.GetEngineers(AppSettings.GetSetting("username"));
        ViewModel.DoSearch();
    }

    private async void Engineer_Selected(object sender, SelectionChangedEventArgs e)
    {
        // The tapped row comes with the event; the bound selection may not be updated yet.
        var selected = e.CurrentSelection.FirstOrDefault() as engineer;
        if (selected == null || Clicked)
            return;
        Clicked = true;
        ((CollectionView)sender).SelectedItem = null;

        if (ViewModel.IsSelector)
        {
            await Navigation.PopModalAsync();
            Handler?.Invoke(this, selected);
        }
        else
        {
            await OpenEditor(new EngineerEditor(selected));
        }
        Clicked = false;
    }

    private async void Add_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        await OpenEditor(new EngineerEditor(new engineer()));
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
