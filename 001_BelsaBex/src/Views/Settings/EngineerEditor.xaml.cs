using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Settings;

namespace BelsaBex.Views.Settings;

/// <summary>
/// Adds or edits an engineer: details, contractor, test instrument serial numbers and signature.
/// A saved signature is shown as an image; Re-sign swaps it for the signature pad. A drawn
/// signature is written as a PNG into the Signatures folder when the engineer is saved.
/// </summary>
public partial class EngineerEditor : ContentPage
{
    private bool Clicked;
    private readonly EngineerEditorViewModel ViewModel = new EngineerEditorViewModel();

    public EngineerEditor(engineer engineer)
    {
        InitializeComponent();
        contractor_picker.ItemDisplayBinding = new Binding(nameof(contractor.name));
        ViewModel.Engineer = engineer;

        // The stored path is relative; the file is looked up by name in the Signatures folder.
        var path = string.IsNullOrEmpty(engineer.signature_url) ? null :
            Path.Combine(FileManager.SignatureFolder, FileManager.GetFileName(engineer.signature_url));
        if (path != null && File.Exists(path))
        {
            signature_image.Source = ImageSource.FromFile(path);
            ViewModel.ShowSignatureImage = true;
            ViewModel.ShowSignature = false;
        }

        BindingContext = ViewModel;
        if (engineer.contractor != null)
            contractor_picker.SelectedIndex = ViewModel.Contractors.IndexOf(engineer.contractor);
        Globals.SetKeyboard(Content);
    }

    private void Contractor_Changed(object sender, EventArgs e)
    {
        if (contractor_picker.SelectedIndex >= 0)
            ViewModel.Engineer.contractor = ViewModel.Contractors[contractor_picker.SelectedIndex];
    }

    private void Resign_Clicked(object sender, EventArgs e)
    {
        ViewModel.ShowSignatureImage = false;
        ViewModel.ShowSignature = true;
    }

    public async void Cancel_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        if (ViewModel.Engineer.id > 0 || ViewModel.Engineer.HasValues())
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
        WSResult result = ViewModel.Engineer.Validate();
        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
            Clicked = false;
            return;
        }

        if (!string.IsNullOrEmpty(ViewModel.Signature))
        {
            // Named like the contractor logos: id, underscore, timestamp, so a new signature never
            // overwrites the file of the one it replaces.
            var name = ViewModel.Engineer.id + "_" + DateTime.Now.ToString("yyMMddHHmmss") + ".png";
            File.WriteAllBytes(Path.Combine(FileManager.SignatureFolder, name), Convert.FromBase64String(ViewModel.Signature));
            ViewModel.Engineer.signature_url = Path.Combine("Signatures", name);
        }

        ViewModel.Engineer.created_on_device = true;
        result = ViewModel.Engineer.Save(true, true);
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
