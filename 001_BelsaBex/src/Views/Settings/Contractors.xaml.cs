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
    private readonly EventHandler<contractor> Handler;
    private bool Clicked;

    public Contractors(bool selector, EventHandler<contractor> handler)
    {
        InitializeComponent();
        Handler = handler;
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

    private async void Contractor_Selected(object sender, SelectionChangedEventArgs e)
    {
        // The tapped row comes with the event; the bound selection may not be updated yet.
        var selected = e.CurrentSelection.FirstOrDefault() as contractor;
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
            await OpenEditor(new ContractorEditor(selected));
        }
        Clicked = false;
    }

    private async void Add_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        await OpenEditor(new ContractorEditor(new contractor()));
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
