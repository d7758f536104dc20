/*
 * Shows the emergency lighting deviations of the certificate held by CertificateShell, and lets
 * the user add, delete and save them. Adding ties a new deviation to the open certificate's id,
 * saves it, appends it to the collection and scrolls to it. Deleting refuses deviations linked to
 * a checklist result, asks for confirmation, then removes and deletes the deviation and re-saves
 * the rest. The remaining handlers only show explanatory alerts, and Load does nothing.
 */
using IxsaNia.Models;
using BelsaBex;
using BelsaBex.Controls;
using BelsaBex.Views.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class Deviations : ContentView, ISliderView
{
	public Deviations()
	{
		InitializeComponent();
	}
    public void Load()
	{
	}
	/// <summary>
	/// Stores what was typed in each deviation's row.
	/// </summary>
	public void Save()
	{
		// If the shell or certificate is null, an empty collection is iterated, so nothing is
		// saved.
		foreach (var dev in CertificateShell.Instance?.ViewModel.Certificate?.deviations ?? new System.Collections.ObjectModel.ObservableCollection<EmergencyLightingDeviation>())
		{
			dev.Save(true, true);
		}
	}
	private async void Delete_Help(object sender, EventArgs e)
	{
		await App.Instance.DisplayAlert("Deleting Deviations", "Use the red button with the cross to delete deviations. If a red button is not next to a deviation, this is because it was automatically created from a checklist and needs to be removed via changing the checklist item from a cross to a tick or N/A", "Dismiss");

	}
	private async void AddObs_Clicked(object sender, TappedEventArgs e)
	{
        // Returning here means a new deviation always gets the id of an open certificate.
        if (CertificateShell.Instance == null || CertificateShell.Instance.ViewModel.Certificate == null)
            return;
		var dev = new EmergencyLightingDeviation { CertificateId = BelsaBex.Views.Generic.CertificateShell.Instance.ViewModel.Certificate.id };
		// The deviation is saved before it is added to the collection that the list shows.
		dev.Save(true, true);
        CertificateShell.Instance.ViewModel.Certificate.deviations.Add(dev);
        await Task.Delay(500);
        scroll.ScrollTo(dev, null, ScrollToPosition.End, true);
    }

    private async void OnDelete(object sender, EventArgs e)
	{
        // The tapped view's first gesture recognizer must be a TapGestureRecognizer carrying the
        // deviation as its CommandParameter, otherwise the casts throw.
        var tapGesture = (TapGestureRecognizer)((View)sender).GestureRecognizers[0];
        var parameter = (EmergencyLightingDeviation)tapGesture.CommandParameter;

        if (parameter != null)
        {
            // A positive schedule result id marks a deviation created from a checklist, and it can
            // only be removed through that checklist.
            if (parameter.EmergencyLightingScheduleResultId > 0)
            {
                await App.Instance.DisplayAlert("", "This deviation has been created from a checklist item result and cannot be deleted here. Please go to the checklist, and update the result from there.","OK");
                return;
            }
            var resp = await App.Instance.DisplayAlert("", "Are you sure you want to delete this deviation?", "Delete", "Keep");
            if (resp)
            {
                // The index is read before removal so that a nearby row can be scrolled to
                // afterwards.
                var index = CertificateShell.Instance?.ViewModel.Certificate?.deviations.IndexOf(parameter);
                CertificateShell.Instance?.ViewModel.Certificate?.deviations.Remove(parameter);
                parameter.Delete(true);
                if (CertificateShell.Instance?.ViewModel.Certificate?.deviations.Count > 0)
                {
                    foreach (var dev in CertificateShell.Instance.ViewModel.Certificate.deviations)
                    {
                        dev.Save(true, true);
                    }
                }
                // This clamps the index to the new last position. For example, deleting item 2 of
                // 3 leaves a count of 2, so the index becomes 1. An emptied list gives -1.
                if (index > CertificateShell.Instance?.ViewModel.Certificate?.deviations.Count - 1)
                    index = CertificateShell.Instance?.ViewModel.Certificate?.deviations.Count - 1;
                await Task.Delay(500);
                // The count check skips scrolling when the list is empty, which covers the -1
                // index.
                if (CertificateShell.Instance?.ViewModel.Certificate?.deviations.Count > 0 && index.HasValue)
                {
                    var dev = CertificateShell.Instance.ViewModel.Certificate.deviations[index.Value];
                    scroll.ScrollTo(dev, null, ScrollToPosition.MakeVisible, false);
                }
                    
            }
        }

    }
    private async void ReadOnly(object sender, TappedEventArgs e)
    {
		await App.Instance.DisplayAlert("Cannot edit", "The Clause Number cannot be edited as this deviation was added from the compliance checklist. You can change this via the Compliance Checklist section.", "OK");
    }
    private async void CantDelete(object sender, TappedEventArgs e)
    {
        await App.Instance.DisplayAlert("Cannot delete", "The deviation has been added from a checklist item marked as 'No'. To delete this deviation, return to the Compliance Checklist section and change the result to 'Yes' or 'N/A'", "OK");
    }
    private async void NoOptions(object sender, TappedEventArgs e)
    {
        await App.Instance.DisplayAlert("Cannot edit", "The deviation type/category cannot be edited as this deviation was added from the compliance checklist and the checklist item only applied to the currently selected type/category", "OK");
    }
}
