using System;
using System.Threading.Tasks;

#if ANDROID
using Android.App;
using Android.Content;
#endif

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Networking;
using Microsoft.Maui.ApplicationModel;

using Microsoft.Maui.Graphics;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Account;

using BelsaBex.Views.Account;
using BelsaBex.TransferModels;

namespace BelsaBex.Views.Account;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ForgottenPassword : ContentPage
{
    readonly ForgotPasswordViewModel ViewModel = new ForgotPasswordViewModel();

    public ForgottenPassword()
    {
        InitializeComponent();
        BindingContext = ViewModel;
        Globals.SetKeyboard(Content);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        entry1.Loaded += (b, c) => entry1.Focus();
    }


    private async void Submit_Clicked(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(ViewModel.Username))
        {
            await App.Instance.DisplayAlert("", "Email address is required", "OK");
            entry1.Focus();
            return;
        }
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            await App.Instance.DisplayAlert("", "You are not connected to internet.", "OK");
            return;
        }
        ViewModel.Loading = true;
        await Task.Run(() => SendRequest());
	   
    }

    public async void SendRequest(){
        var model = await UserManager.ForgotPassword(ViewModel.Username);
       
        if(model != null)
        {
            if (model.success)
            {
                MainThread.BeginInvokeOnMainThread(() => ConfirmRequest(model.message));
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () => await App.Instance.DisplayAlert("", model.message, "OK"));
            }
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(async () => await App.Instance.DisplayAlert("", "Connection to remote server has failed.", "OK"));
        }
        MainThread.BeginInvokeOnMainThread(() => ViewModel.Loading = false);
    }

    public static async void ConfirmRequest(string message){
        AppSettings.PlayPrompt();
        await App.Instance.DisplayAlert("", message, "OK");
        App.Instance.Page = new LoginNew();
    }

    private void Cancel_Clicked(object sender, EventArgs e)
    {
        App.Instance.Page = new LoginNew();
    }
}
