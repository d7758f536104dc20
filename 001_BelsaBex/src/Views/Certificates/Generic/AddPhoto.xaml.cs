/*
 * Lets the user build an image record for a certificate from the injected view model and either
 * save it or cancel, closing the modal page in both cases. The Clicked flag keeps repeated taps on
 * save or cancel from running twice. A saved image is written through its own Save call and then
 * added to the shared CertificateShell certificate's image list. Image input is chosen at runtime:
 * a picker offers select or take when capture is supported, otherwise selection is used directly.
 */
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;
using View = BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.Generic
{
    public partial class AddPhoto : ContentPage
    {
        /// <summary>
        /// Set by cancel and save before any awaited work so that extra taps are ignored; only save
        /// clears it, after the modal pop finishes.
        /// </summary>
        private bool Clicked;
        private readonly AddPhotoViewModel ViewModel = new();

        public AddPhoto(AddPhotoViewModel model)
        {
            InitializeComponent();
            ViewModel = model;
            BindingContext = ViewModel;
        }

        private async void CancelAssociatedImage(object sender, EventArgs e)
        {
            if (Clicked)
            {
                return;
            }
            Clicked = true;
            await Navigation.PopModalAsync();
        }

        private async void SaveAssociatedImage(object sender, EventArgs e)
        {
            if (Clicked)
            {
                return;
            }
            Clicked = true;
            var associatedImage = new AssociatedImage
            {
                certificate_id = ViewModel.CertificateId,
                note = ViewModel.Note,
                created = DateTime.Now,
                modified = DateTime.Now,
                number = ViewModel.Number,
                photo_url = ViewModel.PhotoURL
            };
            // A URL containing "camera_icon" is stored as empty, so that path is never kept as the
            // image's photo.
            if (associatedImage.photo_url.Contains("camera_icon"))
            {
                associatedImage.photo_url = "";
            }
            associatedImage.Save(true, true);

            var currentAddImageView = View.CertificateShell.Instance;
            // If there is no shell instance or no certificate, the image is saved but not added to
            // the in-memory list.
            currentAddImageView?.ViewModel.Certificate?.associated_images.Add(associatedImage);

            await Navigation.PopModalAsync();
            Clicked = false;
        }

        public async void AssociatedImageAsync(object sender, EventArgs e)
        {
            //Determine if the device supports capturing images, if not just do the select action (Simulator, Pad etc.)
            var btn = (IxsaNiaAsssociatedImageButton)sender;
            if (MediaPicker.Default.IsCaptureSupported)
            {
                var actions = new List<string> { PlatformSpecific.SelectImage, PlatformSpecific.TakeImage };
                var action = await App.Instance.OpenPickerForResponse("How do you want to add an image?", actions, true);
                // A null response from the picker means no choice was made, so nothing happens.
                if (action != null)
                {
                    DoAction(action, btn);
                }
            }
            else
            {
                //Default to the select action.
                DoAction(PlatformSpecific.SelectImage, btn);
            }
        }

        private static async void DoAction(string action, IxsaNiaAsssociatedImageButton btn)
        {
            if (action == PlatformSpecific.SelectImage)
            {
                var result = await btn.PickImageAsync();
                // The property pattern fails on a null result, so an alert shows only for a
                // non-null result whose status is ERROR, with data as the message.
                if (result is { status: TransferModels.WSResultStatus.ERROR })
                {
                    await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
                }
            }
            else if (action == PlatformSpecific.TakeImage)
            {
                btn.TakePhotoAsync();
            }
        }
    }
}
