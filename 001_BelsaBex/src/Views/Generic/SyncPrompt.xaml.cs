/*
 * A modal page asks whether to turn on automatic cloud sync and saves the answer as app settings.
 * Each button handler may first confirm through a picker from the app instance. If the wanted
 * answer is not chosen, the handler returns and the modal stays open. Otherwise it writes settings
 * and pops the modal.
 */
using BelsaBex.ViewModels.Generic;
using BelsaBex.Helpers;

namespace BelsaBex.Views.Generic;

public partial class SyncPrompt : ContentPage
{
    readonly SyncPromptViewModel ViewModel = new();
    public SyncPrompt()
    {
        InitializeComponent();
        BindingContext = ViewModel;
    }

    private async void SaveChangedClicked(object sender, EventArgs e)
    {
        // Syncing over mobile data needs an explicit "Yes". Any other response returns without
        // saving or closing.
        if (!ViewModel.OnlyWifi)
        {
            var questionPrompt = await App.Instance.OpenPickerForResponse("You have opted to use mobile data for syncing. Are you sure?", new() { "Yes" });

            if(questionPrompt is not "Yes")
                return;
        }

        AppSettings.SetSetting("auto_cloud_sync", "Yes");
        AppSettings.SetSetting("auto_sync_prompt_accepted", "Yes");
        // The Wi-Fi-only setting is written only when chosen. Otherwise any value it already holds
        // is left unchanged.
        if (ViewModel.OnlyWifi)
        {
            AppSettings.SetSetting("sync_over_wifi", "Yes");
        }

        await Navigation.PopModalAsync();
    }

    private async void DismissClicked(object sender, EventArgs e)
    {
        var responsePrompt = await App.Instance.OpenPickerForResponse("Are you sure you do not want to enable auto synchronisation?", new() { "I do not need to sync my data" });
        if(responsePrompt is not "I do not need to sync my data")
            return;

        AppSettings.SetSetting("last_sync_check", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        
        await Navigation.PopModalAsync();
    }

    private async void DoNotShowAgainClicked(object sender, EventArgs e)
    {
        var responsePrompt = await App.Instance.OpenPickerForResponse("Not enabling auto synchronisation puts your data at risk. Are you sure you do not want the app to auto sychronise?", new() { "Go back and turn on auto sync", "Do not auto sync,\r\n I understand and accept the risk" }, false);
        // Only this exact answer goes back. Any other response, including none, carries on to
        // decline auto sync.
        if(responsePrompt is "Go back and turn on auto sync")
            return;
    
        var sevenDaysPrompt = await App.Instance.OpenPickerForResponse("", new() { "Remind me in 7 days" }, false);
        // Any response other than the reminder, including none, falls to the else branch and
        // stores "NEVER".
        if (sevenDaysPrompt is "Remind me in 7 days")
        {
            AppSettings.SetSetting("last_sync_check", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }
         else
        {
            AppSettings.SetSetting("last_sync_check", "NEVER");
        }

        await Navigation.PopModalAsync();
    }
}
