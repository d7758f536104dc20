/*
 * Fits the list's page size and row height to the window height before refreshing it, and wraps a
 * cloud sync in a modal progress page.
 */
using AutoMapper;
using IxsaNia.Controls;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Generic;

public partial class CertificateList : ContentPage, ISyncablePage
{
    void OnLoading()
    {
        ViewModel.Loading = true;
    }
    async Task Loading()
    {
        await Task.Delay(50);
        var h = App.Instance.Windows.FirstOrDefault()?.Page?.Height;
        var h2 = h ?? 1280;
        h2 -= (42 + 200 + 3);
        // 200 + 3, list + border
        ViewModel.PerPage = (int)(h2 / 41);
        // With the 1280 fallback, 1035 / 41 gives 25 rows, and the leftover 10 spread over 25 rows
        // makes each row 40.4 high.
        var plus = (h2 - (41 * ViewModel.PerPage)) / ViewModel.PerPage;
        ViewModel.RowHeight = 40 + plus;
        ViewModel.UpdateList();
        ViewModel.Loading = false;
    }
    async Task BeforeSyncingAsync()
    {
        await Navigation.PushModalAsync(new SyncProgress("Downloading certificate data from the cloud..."));
    }
    async Task SyncingEndedAsync()
    {
        await Task.Run(async () =>
        {
            await SyncProgress.SetText("Syncing ended");
        });
        // Leaves the end message on screen briefly before the modal is popped.
        await Task.Delay(500);
        Focus();
        await Navigation.PopModalAsync();
    }
}
