/*
 * Shows the current certificate's associated images as a slider page and keeps their numbers
 * running from 1 in list order. Load refreshes the images from the shell's certificate and then
 * renumbers and saves each one. Picking or photographing an image is handed to the button that
 * raised the event, with the user choosing between the two only when camera capture is supported.
 * Deleting asks for confirmation, removes the image, renumbers the rest and scrolls to an image
 * near the deleted one.
 */
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.Generic;

public partial class Attachments : ContentView, ISliderView
{
    public Attachments()
    {
        InitializeComponent();
    }

    public void Load()
    {            
        CertificateShell.Instance?.ViewModel?.Certificate?.RefreshAssociatedImages();
        // Calls the renumbering handler directly after the refresh, passing placeholder arguments,
        // which the handler ignores.
        AssociatedImagesUpdated(new object(), new EventArgs());

    }

    public void Save() { }

    private async void Delete_Help(object sender, EventArgs e)
    {
        await App.Instance.DisplayAlert("", "To delete images on touch enabled devices, slide the row to the left to reveal the delete button." + Environment.NewLine + Environment.NewLine +
            " For non-touch devices, right click on the Image No.", "Dismiss");

    }

    private void AssociatedImagesUpdated( object sender, EventArgs e )
    {
        // A null shell or certificate makes this comparison false, so nothing is renumbered.
        if (CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Count > 0 )
        { 
            int ctr = 1;
            // Numbers follow list order: three images become 1, 2 and 3, and each one is saved as
            // soon as its number is set.
            foreach( var img in CertificateShell.Instance.ViewModel.Certificate.associated_images.Select( i => i as AssociatedImage ) )
            {
                img!.Number = ctr;
                img.Save(true, true);
                ctr++; 
            }

        }
    }

    public async void AssociatedImageAsync( object sender, EventArgs e )
    {
        var btn = (IxsaNiaAsssociatedImageButton)sender;

        // Without camera capture the user is not asked and file selection starts straight away.
        if (MediaPicker.IsCaptureSupported)
        {
            List<string> opts = [PlatformSpecific.SelectImage, PlatformSpecific.TakeImage ];
               
            var response = await App.Instance.OpenPickerForResponse("How do you want to change an image?", opts, true );
            // A null response from the picker does nothing.
            if( response != null ) { DoAction( response, btn ) ; }
                
        }
        else
        {
            DoAction( PlatformSpecific.SelectImage, btn );
        }
    }

    private static async void DoAction( string action, IxsaNiaAsssociatedImageButton btn )
    {
        
        if (action == PlatformSpecific.SelectImage)
        {
            
            WSResult result = await btn.PickImageAsync();

            // Only an error result produces an alert, and its data is the message shown.
            if (result != null && result.status == WSResultStatus.ERROR)
            {
                await App.Instance.DisplayAlert("" , result.data!.ToString()!,"OK");
            }
            
        }
        else if (action == PlatformSpecific.TakeImage)
        {
            btn.TakePhotoAsync();
        }
    }

#region Layout & Styling Functions
    protected override void OnSizeAllocated( double width, double height )
    {
        base.OnSizeAllocated( width, height );

        // On WinUI the scroll view is sized 20 narrower than the width given, then hidden and
        // shown again.
        if ( width >= 0 && DeviceInfo.Platform == DevicePlatform.WinUI )
        {
            scroll.WidthRequest = width - 20;
            scroll.IsVisible = false;
            scroll.IsVisible = true;
        }
    }

    private async void OnDelete( object sender, EventArgs e )
    {
        AssociatedImage? img;
        // A context-menu item carries the image as its command parameter; otherwise the sender is
        // a red cross button whose first gesture recognizer carries it.
        if (sender is MenuFlyoutItem menuItem)
        {
            img = menuItem.CommandParameter as AssociatedImage;
        }
        else
        {
            var tap = (TapGestureRecognizer?)((RedCrossButton)sender).GestureRecognizers[0];
            img = (AssociatedImage?)tap?.CommandParameter;
        }
        if (img == null) return;

        if (await App.Instance.DisplayAlert("","Are you sure you want to delete this image?","Delete", "Keep"))
        {
            CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Remove(img);
            img.Delete(true);

            // Renumbering the remaining images closes the gap: deleting image 2 of 3 leaves images
            // numbered 1 and 2.
            if (CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Count > 0)
            {
                int ctr = 1;
                foreach (var associmg in CertificateShell.Instance.ViewModel.Certificate.associated_images.Select(i => i as AssociatedImage))
                {
                    associmg!.Number = ctr;
                    associmg.Save(true, true);
                    ctr++;
                }
            }

            //ScrollTo with the image index doesn't properly work after deletion
            //this addresses that issue by scrolling to one index lower after deletion has occured.
            int index = img.number;

            if( CertificateShell.Instance?.ViewModel.Certificate?.associated_images != null )
            { 
                // The removed image keeps its old number. Deleting image 2 of 3 gives index 2,
                // which equals the new count of 2, so the index drops to 1, the last image.
                // Deleting image 1 of 3 gives index 1, which is the image now numbered 2.
                if( index >= CertificateShell.Instance.ViewModel.Certificate?.associated_images.Count )
                {
                    index = CertificateShell.Instance.ViewModel.Certificate.associated_images.Count - 1;
                }
            }
            await Task.Delay( 500 );

            // When the last image has been deleted, no scroll is attempted.
            if( CertificateShell.Instance?.ViewModel.Certificate?.associated_images.Count > 0 )
            { 
                 var img1 = (AssociatedImage?)CertificateShell.Instance.ViewModel.Certificate.associated_images[index];
                 scroll.ScrollTo( img1, null, ScrollToPosition.MakeVisible, true );                 
            }

        }
    }
#endregion
}
