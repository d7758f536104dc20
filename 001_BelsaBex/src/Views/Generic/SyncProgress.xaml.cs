namespace BelsaBex.Views.Generic;

/// <summary>
/// The modal shown while a sync runs. The sync code reports through the static members, from any
/// thread, to the progress page currently open (the last one made); with none open they do nothing.
/// </summary>
public partial class SyncProgress : ContentPage
{
    public const string REPLACE_LOCAL_DATA = "Replace Local Data";
    public const string KEEP_LOCAL_DATA = "Keep Local Data";
    public const string CANCEL_SYNC = "Cancel Sync";

    private static SyncProgress Current;
    private int Total;

    /// <summary>
    /// Set when the user asks to stop; the sync loops read it between certificates and clear it.
    /// </summary>
    public static bool CancelSyncClicked { get; set; }

    public SyncProgress(string text)
    {
        InitializeComponent();
        message_label.Text = text;
        CancelSyncClicked = false;
        Current = this;
    }

    /// <summary>
    /// The back button cannot close the page while the sync runs.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }

    private void Cancel_Clicked(object sender, EventArgs e)
    {
        CancelSyncClicked = true;
        cancel_button.IsVisible = false;
        message_label.Text = "Cancelling sync...";
    }

    private static Task OnPage(Action<SyncProgress> action)
    {
        var page = Current;
        if (page == null)
        {
            return Task.CompletedTask;
        }
        return MainThread.InvokeOnMainThreadAsync(() => action(page));
    }

    public static Task SetText(string text)
    {
        return OnPage(p => p.message_label.Text = text);
    }

    public static void SetTotal(int total)
    {
        _ = OnPage(p =>
        {
            p.Total = total;
            p.count_label.Text = "0/" + total;
        });
    }

    public static void SetProgressOnCurrent(int current)
    {
        _ = OnPage(p =>
        {
            p.progress.Progress = p.Total > 0 ? Math.Min(1.0, (double)current / p.Total) : 0;
            p.count_label.Text = current + "/" + p.Total;
        });
    }

    public static void ShowProgressBar()
    {
        _ = OnPage(p =>
        {
            p.activity.IsVisible = false;
            p.activity.IsRunning = false;
            p.progress.IsVisible = true;
            p.count_label.IsVisible = true;
        });
    }

    public static Task ShowActivityIndicator()
    {
        return OnPage(p =>
        {
            p.progress.IsVisible = false;
            p.count_label.IsVisible = false;
            p.activity.IsVisible = true;
            p.activity.IsRunning = true;
        });
    }

    public static void ShowCancel()
    {
        _ = OnPage(p => p.cancel_button.IsVisible = true);
    }

    public static void HideCancel()
    {
        _ = OnPage(p => p.cancel_button.IsVisible = false);
    }

    /// <summary>
    /// Asks the user what to do about a conflict during the sync: REPLACE_LOCAL_DATA,
    /// KEEP_LOCAL_DATA or CANCEL_SYNC. The question cannot be dismissed.
    /// </summary>
    public static async Task<string> DisplayAction(string message)
    {
        var answer = await App.Instance.OpenPickerForResponse(message, new List<string> { REPLACE_LOCAL_DATA, KEEP_LOCAL_DATA, CANCEL_SYNC }, false);
        return answer ?? CANCEL_SYNC;
    }
}
