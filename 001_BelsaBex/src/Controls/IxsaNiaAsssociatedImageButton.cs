/*
 * Shows a tappable image that stands for one stored observation photo. It can fill that photo from
 * the camera or the gallery. A tap only raises OnClick, so the owner decides whether to call
 * TakePhotoAsync or PickImageAsync. Both methods read the chosen image, resize it through
 * IMediaService and write it under a new GUID name in the app data ObservationPhotos folder. They
 * then delete the file that AsstImage.photo_url pointed to, set ImageURL and save AsstImage. Every
 * ImageURL change runs HandleImageURLChanged, which shows either the camera icon or the stored
 * file.
 */
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BelsaBex.Controls
{
    public class IxsaNiaAsssociatedImageButton : Image
    {
        public delegate void ClickedHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised once per tap, with this control as the sender rather than the gesture recognizer.
        /// </summary>
        public event ClickedHandler OnClick;

        /// <summary>
        /// When set, its photo_url locates the previous file to delete, and Save(true, true) runs
        /// after a new image is stored; when null, both steps are skipped.
        /// </summary>
        public static readonly BindableProperty AsstImageProperty =
            BindableProperty.Create(nameof(AsstImage), typeof(AssociatedImage), typeof(IxsaNiaAsssociatedImageButton), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Every change runs HandleImageURLChanged to refresh Source, including the writes made
        /// after a photo is stored; TwoWay, so those writes also reach a bound source.
        /// </summary>
        public static readonly BindableProperty ImageURLProperty =
            BindableProperty.Create(nameof(ImageURL), typeof(string), typeof(IxsaNiaAsssociatedImageButton), defaultBindingMode: BindingMode.TwoWay, propertyChanged: HandleImageURLChanged);
        public AssociatedImage AsstImage
        {
            get => (AssociatedImage)GetValue(AsstImageProperty);
            set => SetValue(AsstImageProperty, value);
        }
        public string ImageURL
        {
            get => (string)GetValue(ImageURLProperty);
            set => SetValue(ImageURLProperty, value);
        }

        public IxsaNiaAsssociatedImageButton()
        {
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            this.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
            // The camera icon shows until ImageURL names a stored photo.
            this.Source = PlatformSpecific.CameraIcon;
            this.Aspect = Aspect.AspectFit;

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => { Btn_ClickedAsync(s, e); };

            GestureRecognizers.Add(tapGestureRecognizer);

        }
        private void Btn_ClickedAsync(object sender, EventArgs e)
        {
            if (OnClick != null) OnClick.Invoke(this, e);
        }
        /// <summary>
        /// async void, so callers cannot await it; errors are caught below and shown as an alert
        /// instead of reaching the caller.
        /// </summary>
        public async void TakePhotoAsync()
        {
            try
            {
                // On devices without capture support it returns without any alert.
                if (!MediaPicker.IsCaptureSupported)
                    return;

                FileResult photo = await MediaPicker.CapturePhotoAsync();
                if (photo == null)
                    return;

                // save the file into local storage
                var stream = await photo.OpenReadAsync();
                if (stream != null)
                {
                    // Path.Combine with a single argument returns the app data directory
                    // unchanged; CreateDirectory does nothing if the folder already exists.
                    var newFile = Path.Combine(FileSystem.AppDataDirectory);
                    var ObservationsFolder = Path.Combine(newFile, "ObservationPhotos");
                    Directory.CreateDirectory(ObservationsFolder);

                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        byte[] imageBytes = ms.ToArray();
                        string ext = ".jpg";
                        // Only a lowercase ".png" suffix keeps PNG; "IMG_1.PNG" or "a.heic" is
                        // stored with ".jpg".
                        if (photo.FileName.EndsWith(".png")) ext = ".png";
                        // The GUID makes every capture a new file, so an earlier photo is never
                        // overwritten in place.
                        var filename = "AsstImg" + Guid.NewGuid().ToString() + ext;

                        // WinUI uses the awaited resize and other platforms the synchronous one;
                        // both get 400, 400 and the format without its dot, e.g. ".png" becomes
                        // "png".
                        if (DeviceInfo.Platform == DevicePlatform.WinUI)
                            imageBytes = await DependencyService.Get<IMediaService>().ResizeImageAsync(imageBytes, 400, 400, ext.Replace(".",""));
                        else
                            imageBytes = DependencyService.Get<IMediaService>().ResizeImage(imageBytes, 400, 400, ext.Replace(".",""));

                        // If resizing returns null nothing is written and the stored image is
                        // kept.
                        if (imageBytes == null)
                        {
                            stream.Dispose();
                            return;
                        }
                        // The new file is written before the old one is deleted, so an exception
                        // while writing leaves the previous image on disk.
                        File.WriteAllBytes(Path.Combine(ObservationsFolder, filename), imageBytes);// write to local storage

                        //delete old image
                        if (AsstImage != null && !string.IsNullOrEmpty(AsstImage.photo_url) && filename != AsstImage.photo_url)
                        {
                            // The old file is found by the name part of photo_url inside this same
                            // folder; a file that no longer exists is skipped.
                            string oldfile = FileManager.GetFileName(AsstImage.photo_url);
                            string oldfileurl = Path.Combine(ObservationsFolder, oldfile);
                            if (File.Exists(oldfileurl))
                                File.Delete(oldfileurl);
                        }

                        // Stored as a relative "/ObservationPhotos/<name>"; HandleImageURLChanged
                        // resolves it against FileManager.ObsPhotoFolder.
                        ImageURL = "/ObservationPhotos/" + filename;

                        if (AsstImage != null)
                            AsstImage.Save(true, true);

                        // Source is also set directly from the absolute path just written.
                        this.Source = ImageSource.FromFile(Path.Combine(ObservationsFolder, filename));
                    }
                    stream.Dispose();
                }
            }
            catch (Exception ex)
            {
                // On iOS, permission and iCloud guidance replaces the raw exception message.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                    await App.Instance.DisplayAlert("Error", "Make sure this app has camera and gallery permissions turned on, and your selected image is local on your device and not in iCloud", "OK");
                else
                    await App.Instance.DisplayAlert("Error", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Returns a WSResult only to report an unsupported format; a cancelled pick, an image that
        /// cannot be resized and a stored image all return null.
        /// </summary>
        public async Task<WSResult> PickImageAsync()
        {
            // Unlike TakePhotoAsync there is no try/catch here, so exceptions reach the awaiting
            // caller.
            FileResult photo = await MediaPicker.PickPhotoAsync();
            if (photo == null)
                return null;

            // save the file into local storage
            var stream = await photo.OpenReadAsync();
            if (stream != null)
            {
                var newFile = Path.Combine(FileSystem.AppDataDirectory);
                var ObservationsFolder = Path.Combine(newFile, "ObservationPhotos");
                Directory.CreateDirectory(ObservationsFolder);

                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    byte[] imageBytes = ms.ToArray();
                    string ext = ".jpg";
                    // The check is case-insensitive: "Photo.JPEG" gives ".jpg", "scan.PNG" gives
                    // ".png", and "img.heic" returns the error before anything is written.
                    if (photo.FileName.ToLower().EndsWith(".png"))
                        ext = ".png";
                    else if (photo.FileName.ToLower().EndsWith(".jpg") || photo.FileName.ToLower().EndsWith(".jpeg"))
                        ext = ".jpg";
                    else
                        return new WSResult() { status = WSResultStatus.ERROR, data = "Images must be PNG or JPG format." };

                    var filename = "AsstImg" + Guid.NewGuid().ToString() + ext;

                    // Same resize call as in TakePhotoAsync, with the same 400, 400 bounds.
                    if (DeviceInfo.Platform == DevicePlatform.WinUI)
                        imageBytes = await DependencyService.Get<IMediaService>().ResizeImageAsync(imageBytes, 400, 400, ext.Replace(".", ""));
                    else
                        imageBytes = DependencyService.Get<IMediaService>().ResizeImage(imageBytes, 400, 400, ext.Replace(".", ""));

                    // As in TakePhotoAsync, if resizing returns null nothing is written and the
                    // stored image is kept.
                    if (imageBytes == null)
                    {
                        stream.Dispose();
                        return null;
                    }
                    // Write first, then delete the old file, then set ImageURL and save, in the
                    // same order as TakePhotoAsync.
                    File.WriteAllBytes(Path.Combine(ObservationsFolder, filename), imageBytes);// write to local storage

                    //delete old image
                    if (AsstImage != null && !string.IsNullOrEmpty(AsstImage.photo_url) && filename != AsstImage.photo_url)
                    {
                        string oldfile = FileManager.GetFileName(AsstImage.photo_url);
                        string oldfileurl = Path.Combine(ObservationsFolder, oldfile);
                        if (File.Exists(oldfileurl))
                            File.Delete(oldfileurl);
                    }

                    ImageURL = "/ObservationPhotos/" + filename;

                    if (AsstImage != null)
                        AsstImage.Save(true, true);                        
                    this.Source = ImageSource.FromFile(Path.Combine(ObservationsFolder, filename));

                }
                stream.Dispose();
            }
            // Success also returns null, so callers can tell only the ERROR status apart from the
            // other outcomes.
            return null;
        }
        /// <summary>
        /// Handles null, empty and any value containing "camera_icon" in any letter case by showing
        /// the camera icon; other values show a file from FileManager.ObsPhotoFolder.
        /// </summary>
        private static void HandleImageURLChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Source is set on the UI thread: directly when already there, otherwise the same
            // logic is queued below.
            if (ThreadHelper.IsOnMainThread)
            {
                // Set the image
                if (string.IsNullOrEmpty((string)newValue) || ((string)newValue).ToLower().Contains("camera_icon"))
                {
                    ((IxsaNiaAsssociatedImageButton)bindable).Source = ImageSource.FromFile(PlatformSpecific.CameraIcon);
                    return;
                }
                // Only the FileManager.GetFileName result of the value is kept, so the stored
                // path's folder part does not decide where the file is looked up.
                string file = FileManager.GetFileName((string)newValue);
                string fileurl = Path.Combine(FileManager.ObsPhotoFolder, file);
                ((IxsaNiaAsssociatedImageButton)bindable).Source = ImageSource.FromFile(fileurl);
            }
            else
            {
                // Queued rather than run at once, so Source changes after this handler has
                // returned.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Set the image
                    if (string.IsNullOrEmpty((string)newValue) || ((string)newValue).ToLower().Contains("camera_icon"))
                    {
                        ((IxsaNiaAsssociatedImageButton)bindable).Source = ImageSource.FromFile(PlatformSpecific.CameraIcon);
                        return;
                    }
                    string file = FileManager.GetFileName((string)newValue);
                    string fileurl = Path.Combine(FileManager.ObsPhotoFolder, file);
                    ((IxsaNiaAsssociatedImageButton)bindable).Source = ImageSource.FromFile(fileurl);
                });
            }
        }
    }
}
