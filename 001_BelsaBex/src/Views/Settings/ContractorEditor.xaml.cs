/*
 * A modal page for editing one contractor. The constructor places the given contractor in a view
 * model, binds the page to it, and shows the stored logo when its file is found locally. Cancel
 * can route into Save, and Save validates and then saves the contractor, showing any error text in
 * an alert. Picking a logo resizes the photo, writes it under a CLogos folder in app data and
 * points logo_url at it, while removing a logo clears logo_url. Both logo paths hand the previous
 * logo path to DataService.AddLogoForDeletion. All four handlers share the Clicked flag, which
 * ignores taps while a handler is still awaiting.
 */
namespace BelsaBex.Views.Settings;

using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels;
using BelsaBex.ViewModels.Settings;
using System;


public partial class ContractorEditor : ContentPage
{
    private BelsaBex.ViewModels.Settings.ContractorEditorViewModel ViewModel = new();
    /// <summary>
    /// Set at the start of each handler and cleared on most exits, so a second tap during an alert
    /// or the photo picker returns at once.
    /// </summary>
    private bool Clicked;

    public ContractorEditor(contractor contractor)
    {
        InitializeComponent();

        ViewModel.Contractor = contractor;

        // The button text and remove button switch to the logo state whenever a logo_url is set,
        // even if the image file itself is not found below.
        if(!string.IsNullOrEmpty(contractor.logo_url))
        {
            remove_logo.IsVisible = true;
            logo_button.Text = "Change";

            // The stored logo_url is reduced to its file name and looked up in
            // FileManager.CompanyLogoFolder, so only the name part of the saved path matters here.
            var name = FileManager.GetFileName(contractor.logo_url);

            var path = System.IO.Path.Combine( FileManager.CompanyLogoFolder, name );


            if (System.IO.File.Exists(path))
            {
                logo_image.Source = path;
            }
        }

        this.BindingContext = ViewModel;
        Globals.SetKeyboard(this.Content);
    }

    public async void Cancel_Clicked(object sender, EventArgs e)
    {
        if (Clicked) return;

        Clicked = true;

        // A new contractor (id 0 or less) with no values entered closes without a prompt, while
        // any other contractor is asked whether to save.
        if (ViewModel.Contractor.id > 0 || ViewModel.Contractor.HasValues())
        {
            if ( await App.Instance!.DisplayAlert("", "Would you like to save your changes or discard them?", "Save", "Discard") )
            {
                // Clicked must be cleared first, or Save_Clicked would see the flag set by this
                // handler and return without saving.
                Clicked = false;
                Save_Clicked(sender, e);
                return;
            }
        }
        Clicked = true;
        await this.Navigation.PopModalAsync();
        return;
    }

    public async void Save_Clicked(object sender, EventArgs e)
    {
        if (Clicked) return;

        Clicked = true;
        // Validation runs before the created_on_device flag is set and before Save is called, so
        // invalid input leaves the contractor unchanged and the page open.
        var result = ViewModel.Contractor.Validate();

        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance!.DisplayAlert("", result.data.ToString()!, "OK");
            Clicked = false;
            return;
        }

        ViewModel.Contractor.created_on_device = true;
        result = ViewModel.Contractor.Save(true, true);

        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance!.DisplayAlert("", result.data.ToString()!, "OK");
            Clicked = false;
            return;
        }

        Clicked = false;

        await this.Navigation.PopModalAsync();
        return;
    }

    protected async void Logo_Clicked(object sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        try
        {
            // Each early return in this handler clears Clicked itself.
            if (!MediaPicker.Default.IsCaptureSupported)
            {
                await App.Instance!.DisplayAlert("", "Picking photos from the gallery is not supported", "OK");
                Clicked = false;
                return;
            }

            var photo = await MediaPicker.Default.PickPhotoAsync();

            if (photo == null)
            {
                Clicked = false;
                return;
            }

            // Add existing logo to the delete pile if there is already one
            if (!string.IsNullOrEmpty(ViewModel.Contractor?.logo_url))
            {
                DataService.AddLogoForDeletion(ViewModel.Contractor.logo_url);
            }

            // save the file into local storage
            var stream = await photo.OpenReadAsync();

            if (stream != null)
            {
                var samplePath = FileSystem.AppDataDirectory;
                var logosPath = System.IO.Path.Combine(samplePath, "CLogos");

                System.IO.Directory.CreateDirectory(logosPath);
                
                using (MemoryStream ms = new())
                {
                    stream.CopyTo(ms);
                    byte[] bits = ms.ToArray();

                    var extension = ".jpg";

                    // The extension comes from the picked file name, lowercased: "Logo.JPEG" gives
                    // ".jpg", "a.png" gives ".png", and any other ending such as ".heic" shows the
                    // format alert and stops.
                    if (photo.FileName.ToLower().EndsWith(".png"))
                    {
                        extension = ".png";
                    }
                    else if (photo.FileName.ToLower().EndsWith(".jpg") || photo.FileName.ToLower().EndsWith(".jpeg"))
                    {
                        extension = ".jpg";
                    }
                    else
                    {
                        await App.Instance!.DisplayAlert("", "Images must be PNG or JPG format.", "OK");
                        Clicked = false;
                        return;
                    }

                    // Windows uses the async resize and other platforms the sync one. Both get 400
                    // by 400 and the extension without its dot, "png" or "jpg".
                    if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.WinUI)
                    {
                        bits = await Microsoft.Maui.Controls.DependencyService.Get<IMediaService>().ResizeImageAsync(bits, 400, 400, extension.Replace(".", ""));
                    }

                    else
                    {
                        bits = Microsoft.Maui.Controls.DependencyService.Get<IMediaService>().ResizeImage(bits, 400, 400, extension.Replace(".", ""));
                    }

                    if (ViewModel.Contractor != null && bits != null)
                    {
                        // The name is the contractor id, an underscore, a twelve-digit timestamp
                        // from two-digit year to seconds, and the extension. A new contractor with
                        // id 0 gives a name starting "0_".
                        var logoName = ViewModel.Contractor.id + "_" + DateTime.Now.ToString("yyMMddHHmmss") + extension;

                        System.IO.File.WriteAllBytes(System.IO.Path.Combine(logosPath, logoName), bits);
                        // logo_url holds the path relative to app data, and the image shown below
                        // rebuilds the full path by combining it with AppDataDirectory again.
                        ViewModel.Contractor.logo_url = System.IO.Path.Combine("CLogos", logoName);
                        // Editing the logo clears IsSynced on the contractor.
                        ViewModel.Contractor.IsSynced = false;
                    }
                }

                if (ViewModel.Contractor != null && ViewModel.Contractor.logo_url != null)
                {
                    logo_image.IsVisible = true;
                    logo_image.Source = ImageSource.FromFile(System.IO.Path.Combine(samplePath, ViewModel.Contractor.logo_url));
                    logo_button.Text = "Change";
                    remove_logo.IsVisible = true;
                }
            }
            else
            {
                // With no readable stream, only the remove button is hidden, and logo_url is left
                // as it was.
                remove_logo.IsVisible = false;
            }

            stream?.Close();
            stream?.Dispose();
        }
        catch (Exception ex)
        {
            // On iOS a fixed hint about permissions and iCloud-only images replaces the exception
            // message.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await App.Instance.DisplayAlert("Error", "Make sure this app has camera and gallery permissions turned on and your selected image is local on your device and not in iCloud", "OK");
            }
            else
            {
                await App.Instance.DisplayAlert("Error", ex.Message, "OK");
            }
        }
        Clicked = false;
    }

    protected async void Remove_Clicked(object sender, EventArgs e)
    {
        if (Clicked) return;

        Clicked = true;
        // Answering No leaves the logo untouched.
        if (!await App.Instance!.DisplayAlert("", "Are you sure you want to remove the logo?", "Yes", "No"))
        {
            Clicked = false;
            return;
        }

        try
        {
            if (ViewModel.Contractor != null)
            {
                string logoFileName = ViewModel.Contractor.logo_url;

                if (!string.IsNullOrEmpty(logoFileName))
                {
                    // No file is deleted here: the path goes to DataService.AddLogoForDeletion,
                    // the controls return to the "Add" state, and logo_url is set to null.
                    DataService.AddLogoForDeletion(logoFileName);

                    logo_button.Text = "Add";
                    logo_image.IsVisible = false;
                    logo_image.Source = null;
                    remove_logo.IsVisible = false;
                    ViewModel.Contractor.logo_url = null;
                }
            }
        }
        catch
        {
            await App.Instance!.DisplayAlert("Error", "Could not remove the logo", "OK");
        }
        Clicked = false;
    }
}
