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
    private readonly AdminList<engineer> List;

    public Engineers(bool selector, EventHandler<engineer> handler, bool modal)
    {
        InitializeComponent();
        List = new AdminList<engineer>(this, selector, handler, e => new EngineerEditor(e), Refresh);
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

    private void Engineer_Selected(object sender, SelectionChangedEventArgs e) => List.Selected(sender, e);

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
