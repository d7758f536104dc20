using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Certificates.EICR;

/// <summary>
/// The condition report's observations: each with its comment, code and photo, added, copied,
/// moved and deleted through the certificate's own AddObservation/CopyObservation/MoveObservation.
/// Observations linked to a schedule item or circuit are changed from there, not here.
/// </summary>
public partial class Observations : ContentView, ISliderView
{
    public Observations()
    {
        InitializeComponent();
    }

    private static certificate Certificate => CertificateShell.Instance?.ViewModel.Certificate;

    /// <summary>
    /// Offers the X and note codes on every observation when the certificate allows them.
    /// </summary>
    public void Load()
    {
        if (Certificate?.observations == null)
            return;
        var allow = CertificateShell.Instance.ViewModel.AllowNoteCode ? "true" : null;
        foreach (var obs in Certificate.observations)
        {
            obs.AllowX ??= allow;
            obs.AllowNote ??= allow;
        }
    }

    /// <summary>
    /// The rows bind straight to the observations, so saving stores what was typed in each.
    /// </summary>
    public void Save()
    {
        if (Certificate?.observations == null)
            return;
        foreach (var obs in Certificate.observations)
        {
            obs.Save(true, true);
        }
    }

    private static observation Row(object sender) => ((Button)sender).CommandParameter as observation;

    private void Add_Clicked(object sender, EventArgs e)
    {
        Certificate?.AddObservation();
    }

    private void Copy_Clicked(object sender, EventArgs e)
    {
        var obs = Row(sender);
        if (Certificate == null || obs == null)
            return;
        Certificate.CopyObservation(obs);
        var index = Certificate.observations.IndexOf(obs);
        Certificate.observations[index + 1].Save(true, true);
    }

    private void Up_Clicked(object sender, EventArgs e)
    {
        var obs = Row(sender);
        if (Certificate != null && obs != null)
            Certificate.MoveObservation(-1, obs);
    }

    private void Down_Clicked(object sender, EventArgs e)
    {
        var obs = Row(sender);
        if (Certificate != null && obs != null)
            Certificate.MoveObservation(1, obs);
    }

    private async void Delete_Clicked(object sender, EventArgs e)
    {
        var obs = Row(sender);
        if (Certificate == null || obs == null)
            return;
        if (await App.Instance.DisplayAlert("", "Are you sure you want to delete this observation?", "Delete", "Keep"))
        {
            Certificate.observations.Remove(obs);
            obs.Delete(true);
        }
    }

    /// <summary>
    /// Takes or picks the observation's photo, as the AddObservation modal does, and stores it.
    /// </summary>
    private async void Photo_Clicked(object sender, EventArgs e)
    {
        var btn = (IxsaNiaPhotoButton)sender;
        var action = PlatformSpecific.SelectImage;
        if (MediaPicker.IsCaptureSupported)
        {
            action = await App.Instance.OpenPickerForResponse("How do you want to add an image?", new List<string> { PlatformSpecific.SelectImage, PlatformSpecific.TakeImage }, true);
        }
        if (action == PlatformSpecific.SelectImage)
        {
            WSResult result = await btn.PickImageAsync();
            if (result != null && result.status == WSResultStatus.ERROR)
            {
                await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
            }
        }
        else if (action == PlatformSpecific.TakeImage)
        {
            btn.TakePhotoAsync();
        }
        (btn.BindingContext as observation)?.Save(true, true);
    }
}
