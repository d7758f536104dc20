using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Settings;

namespace BelsaBex.Views.Settings;

/// <summary>
/// Adds or edits an installation address, which belongs to one of the clients. Works as the
/// client editor beside it: Save validates and stores, the cross offers to save or discard.
/// </summary>
public partial class InstallationEditor : ContentPage
{
    /// <summary>
    /// Re-entry guard shared by Cancel and Save, so a double tap cannot save twice or pop twice.
    /// </summary>
    private bool Clicked;
    private readonly InstallationEditorViewModel ViewModel = new InstallationEditorViewModel();

    public InstallationEditor(installation installation)
    {
        InitializeComponent();
        client_picker.ItemDisplayBinding = new Binding(nameof(client.name));
        ViewModel.Installation = installation;
        BindingContext = ViewModel;
        // The picker shows the installation's client; clients compare by id.
        if (installation.client != null)
            client_picker.SelectedIndex = ViewModel.Clients.IndexOf(installation.client);
        Globals.SetKeyboard(Content);
    }

    private void Client_Changed(object sender, EventArgs e)
    {
        if (client_picker.SelectedIndex >= 0)
            ViewModel.Installation.client = ViewModel.Clients[client_picker.SelectedIndex];
    }

    public async void Cancel_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        if (ViewModel.Installation.id > 0 || ViewModel.Installation.HasValues())
        {
            if (await App.Instance.DisplayAlert("", "Would you like to save your changes or discard them?", "Save", "Discard"))
            {
                Clicked = false;
                Save_Clicked(sender, e);
                return;
            }
        }
        Clicked = false;
        await Navigation.PopModalAsync();
    }

    public async void Save_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        WSResult result = ViewModel.Installation.Validate();
        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
            Clicked = false;
            return;
        }
        ViewModel.Installation.created_on_device = true;
        result = ViewModel.Installation.Save(true, true);
        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
            Clicked = false;
            return;
        }
        Clicked = false;
        await Navigation.PopModalAsync();
    }
}
