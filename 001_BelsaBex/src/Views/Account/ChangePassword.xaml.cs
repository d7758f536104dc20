/*
 * Code-behind for a password change page. The constructor decides whether cancelling is offered.
 * Submit_Clicked checks the current password, the new password pair and network access, then sets
 * Loading and runs SendChangePassword on a thread-pool thread. SendChangePassword sends the
 * result's alerts or success handling back to the main thread. PasswordChangeSuccess either closes
 * the modal or replaces the app page with Home.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Networking;
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Account;
using BelsaBex.Views.Generic;

namespace BelsaBex.Views.Account;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChangePassword : ContentPage
{
    private readonly ViewModels.Account.ChangePasswordViewModel ViewModel = new();
    public ChangePassword(bool force_password_change)
    {
        InitializeComponent();
        // ShowCancel is false for a forced change, and PasswordChangeSuccess later reads it to
        // choose between popping the modal and swapping the root page.
        ViewModel.ShowCancel = !force_password_change;
        BindingContext = ViewModel;
        Globals.SetKeyboard(this.Content);
    }

    private async void Cancel_Clicked(object sender, EventArgs e)
    {
        // Cancel is ignored while Loading is true, so the page cannot close while a change request
        // is in flight.
        if (!ViewModel.Loading)
            await this.Navigation.PopModalAsync();
    }

    private async void Submit_Clicked(object sender, EventArgs e)
    {
        if (String.IsNullOrEmpty(ViewModel.OldPassword))
        {
            await App.Instance.DisplayAlert("", "Current Password is required", "OK");
            return;
        }
        var message=Validation.ValidatePassword(ViewModel.Password, ViewModel.Password2);
        // An alert appears only for a non-null, non-success result that carries data; a null
        // result or a success falls through to the network check.
        if (message!=null && message.status != TransferModels.WSResultStatus.SUCCESS && message.data!=null)
        {
            await App.Instance.DisplayAlert("", message.data.ToString(), "OK");
            return;
        }
        if(Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            await App.Instance.DisplayAlert("", "You are not connected to internet.", "OK");
            return;
        }
        ViewModel.Loading = true;
        await Task.Run(() => SendChangePassword());
    }

    protected async void SendChangePassword()
    {
        var response=await UserManager.ChangePassword(ViewModel.OldPassword,ViewModel.Password);
        if(response!=null)
        {
            if (response.success)
            {
                // This method runs on a thread-pool thread, so UI work is dispatched to the main
                // thread.
                MainThread.BeginInvokeOnMainThread(() => {  PasswordChangeSuccess(); });                
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () => {await App.Instance.DisplayAlert("", response.message, "OK"); });
            }
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(async () => { await App.Instance.DisplayAlert("", $"Connection to remote server has failed.", "OK"); });
        }
        // Loading is reset after any response, including a failed connection, so Cancel works
        // again.
        ViewModel.Loading = false;
    }

    protected async void PasswordChangeSuccess()
    {
        AppSettings.PlayPrompt();
        await App.Instance.DisplayAlert("", "Password updated successfully!", "OK");
        if (ViewModel.ShowCancel)
            await this.Navigation.PopModalAsync();
        else
        {
            App.Instance.Page = new Home();
        }
    }

    private async void PasswordHelp(object sender, EventArgs e)
    {
        await App.Instance.DisplayAlert("Password Help", "Passwords must contain at least:" + Environment.NewLine +
                                "8 characters" + Environment.NewLine +
                                "1 lower case letter" + Environment.NewLine +
                                "1 upper case letter" + Environment.NewLine +
                                "1 number" + Environment.NewLine +
                                "1 symbol from the following: $ @ ! % * ? & £ ( ) ' # < >"
                               , "OK");
    }
}
