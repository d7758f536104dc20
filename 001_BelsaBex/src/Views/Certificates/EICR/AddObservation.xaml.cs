/*
 * Modal page that gathers an observation's code, comment, number and photo through a bound view
 * model, saves it as a new observation on the current certificate, then closes itself. A shared
 * Clicked flag makes cancel and save ignore repeat taps while the page is being dismissed. The
 * photo button goes through ObservationPhotoAsync, which offers picking or taking an image when
 * the device can capture and otherwise goes straight to picking; DoAction then runs the chosen
 * branch on that button.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.EICR;

public partial class AddObservation : ContentPage
{
    private bool Clicked;
    /// <summary>
    /// The inline instance is replaced in the constructor, so bindings use the caller's view model.
    /// </summary>
    private readonly AddObservationViewModel ViewModel = new AddObservationViewModel();

    public AddObservation(AddObservationViewModel model)
    {
        InitializeComponent();
        ViewModel = model;
        BindingContext = ViewModel;
    }

    private async void CancelObservation(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        await Navigation.PopModalAsync();
        Clicked = true;
    }

    private async void SaveObservation(object sender, EventArgs e)
    {
        // Validation comes before the Clicked check, so a rejected save leaves the flag unset and
        // the user can retry.
        if (ViewModel.Result == ScheduleResult.None)
        {
            await App.Instance.DisplayAlert("Error", "No code selected. Please select a code to save an observation.",
                "OK");
            return;
        }
        if (Clicked)
            return;
        Clicked = true;
        var ObservationModel = new Models.observation
        {
            certificate_id = ViewModel.CertificateId,
            circuit_id = 0,
            comment = ViewModel.Comment,
            created = DateTime.Now,
            modified = DateTime.Now,
            number = ViewModel.Number,
            photo_url = ViewModel.PhotoURL
        };
        // A URL containing camera_icon is stored as an empty photo URL.
        if (ObservationModel.photo_url.Contains("camera_icon"))
            ObservationModel.photo_url = "";
        ObservationModel.result = ViewModel.Result;
        ObservationModel.schedule_item_id = 0;
        ObservationModel.Save(true, true);
        // The null-conditionals skip the in-memory add when no shell or certificate exists; the
        // record itself is already saved.
        CertificateShell.Instance?.ViewModel.Certificate?.observations.Add(ObservationModel);
        await Navigation.PopModalAsync();
        Clicked = false;
    }

    public async void ObservationPhotoAsync(object sender, EventArgs e)
    {
        IxsaNiaPhotoButton btn = (IxsaNiaPhotoButton)sender;
        if (MediaPicker.IsCaptureSupported)
        {
            List<string> actions = new List<string>
            {
                PlatformSpecific.SelectImage,
                PlatformSpecific.TakeImage
            };
            string action = await App.Instance.OpenPickerForResponse("How do you want to add an image?", actions, true);
            // A null response means the picker was dismissed, so nothing happens.
            if (action != null)
            {
                DoAction(action, btn);
            }
        }
        else
        {
            DoAction(PlatformSpecific.SelectImage, btn);
        }
    }

    private static async void DoAction(string action, IxsaNiaPhotoButton btn)
    {
        if (action == PlatformSpecific.SelectImage)
        {
            WSResult result = await btn.PickImageAsync();
            if (result != null)
            {
                // Only error results reach the user; success and null return quietly.
                if (result.status == WSResultStatus.ERROR)
                {
                    await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
                }
            }
        }
        else if (action == PlatformSpecific.TakeImage)
        {
            btn.TakePhotoAsync();
        }
    }
}
