/*
 * Shows the associated images of the certificate held by CertificateShell.Instance and keeps them
 * numbered from 1 in list order. It saves each image after renumbering or saving. Load refreshes
 * that shared collection and renumbers it. Image buttons let the user either pick a file or take a
 * photo, depending on whether the device can capture. Deleting asks for confirmation, removes and
 * deletes the image, renumbers the rest and scrolls to a nearby remaining image.
 */
using System;
using System.Threading.Tasks;
using BelsaBex.Controls;
using BelsaBex.Models;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Media;
using System.Collections.Generic;

namespace BelsaBex.Views.Generic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssociatedImages : ContentView, ISliderView
    {
        public AssociatedImages()
        {
            InitializeComponent();
        }

        public void Load()
        {
            // Refreshes first so the renumbering below works on the current set of images.
            CertificateShell.Instance?.ViewModel?.Certificate?.RefreshAssociatedImages();

            // Calls the update handler directly, with a throwaway sender, to reuse its
            // renumber-and-save pass.
            AssociatedImagesUpdated(new object(), new EventArgs());
        }

        /// <summary>
        /// Stores the notes typed against each image.
        /// </summary>
        public void Save()
        {
            // When there is no shell instance or no certificate, this loops over a new empty
            // collection, so nothing is saved.
            foreach (AssociatedImage img in CertificateShell.Instance?.ViewModel.Certificate?.associated_images ?? new System.Collections.ObjectModel.ObservableCollection<AssociatedImage>())
            {
                img.Save(true, true);
            }
        }

        async void Delete_Help(System.Object sender, System.EventArgs e)
        {
            await App.Instance.DisplayAlert("", "To delete images on touch enabled devices, slide the row to the left to reveal the delete button." + Environment.NewLine + Environment.NewLine + " For non-touch devices, right click on the Image No.", "Dismiss");
        }

        void AssociatedImagesUpdated(System.Object sender, System.EventArgs e)
        {
            // A missing instance or certificate makes the left side null, so the comparison is
            // false and nothing is renumbered.
            if(CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Count > 0)
            {
                // Numbers are 1-based and follow collection order; for three images they become 1,
                // 2 and 3, and each one is saved.
                int index = 1;
                foreach (AssociatedImage img in CertificateShell.Instance.ViewModel.Certificate.associated_images)
                {
                    img.Number = index;
                    img.Save(true, true);
                    index++;
                }
            }
        }


        public async void AssociatedImageAsync(object sender, System.EventArgs e)
        {
            var btn = (IxsaNiaAsssociatedImageButton)sender;

            // Only devices that can capture get the two-way choice; a null answer, as from
            // dismissing the picker, does nothing.
            if (MediaPicker.IsCaptureSupported)
            {
                List<string> options = new List<string>() { PlatformSpecific.SelectImage, PlatformSpecific.TakeImage };
                var action = await App.Instance.OpenPickerForResponse("How do you want to change an image?", options, true);

                if (action != null)
                {
                    DoAction(action, btn);
                }
            }
            else
            {
                // Without capture support, selecting a file is the only path.
                DoAction(PlatformSpecific.SelectImage, btn);
            }
        }

        static async void DoAction(string action, IxsaNiaAsssociatedImageButton btn)
        {
            if (action == PlatformSpecific.SelectImage)
            {
                var response = await btn.PickImageAsync();

                // Only an ERROR status is reported, with the response data shown as the message; a
                // null response or any other status passes silently.
                if (response != null && response.status == TransferModels.WSResultStatus.ERROR)
                {
                    await App.Instance.DisplayAlert("", response.data.ToString(), "OK");
                }
            }
            else if (action == PlatformSpecific.TakeImage)
            {
                btn.TakePhotoAsync();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips size passes where the width is negative, which MAUI reports before a real size
            // is allocated.
            if (width >= 0)
            {
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    scroll.WidthRequest = width - 20; // Overcome a bug where the CollectionView doesnt lay itself out correctly initially. This crudimentary hack seems to make it redraw correctly
                    scroll.IsVisible = false;
                    scroll.IsVisible = true;
                }
            }
        }

        async void OnDelete(object sender, EventArgs e)
        {
            AssociatedImage img;

            // Two senders reach here: the context-menu item used for right clicks, and the red
            // cross button revealed by swiping. The button carries the image as the parameter of
            // its first gesture recognizer.
            if (sender is MenuFlyoutItem menuItem)
            {
                img = (AssociatedImage)menuItem.CommandParameter;
            }
            else
            {
                var button = (RedCrossButton)sender;
                var gesture = (TapGestureRecognizer)button.GestureRecognizers[0];

                img = (AssociatedImage)gesture.CommandParameter;
            }

            if (img == null)
            {
                return;
            }

            if (await App.Instance.DisplayAlert("", "Are you sure you want to delete this image?", "Delete", "Keep"))
            {
                CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Remove(img);

                img.Delete(true);

                if (CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Count > 0)
                {
                    // Re-number remaining images
                    int index = 1;

                    foreach (AssociatedImage rimg in CertificateShell.Instance.ViewModel.Certificate.associated_images)
                    {
                        rimg.Number = index;
                        rimg.Save(true, true);
                        index++;
                    }
                }

                // Get focus on an appropriate image
                // deleted image is now out of range or beyond the end? drop back to final image
                int atIndex = img.number;
                if (CertificateShell.Instance?.ViewModel.Certificate != null)
                {
                    if (CertificateShell.Instance.ViewModel.Certificate?.associated_images != null)
                    {
                        if (atIndex >= CertificateShell.Instance.ViewModel.Certificate?.associated_images.Count)
                        {
                            // Emptying the list gives -1 here; the Count check below stops that
                            // index from being used.
                            atIndex = CertificateShell.Instance.ViewModel.Certificate.associated_images.Count - 1;
                        }
                    }
                }

                await Task.Delay(500);

                // Now set the focus to it
                if (CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Count > 0)
                {
					AssociatedImage atImage = CertificateShell.Instance.ViewModel.Certificate.associated_images[atIndex];

                    scroll.ScrollTo(atImage, null, ScrollToPosition.Start, true);
                }
            }
        }
    }
}
