/*
 * Registration page: the page binds to its own view model, then on submit checks names, email,
 * matching passwords, the terms flag and internet access in that order, showing an alert and
 * stopping at the first failure. Once all pass, it sets Loading and runs SendRegistration on a
 * background task. That sends the details with device info through UserManager.RegisterUser, then
 * shows the returned error or switches the app to the completion page. Alerts and page changes go
 * through the main thread, since they can be called from that background task.
 */
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Account;
namespace BelsaBex.Views.Account;

public partial class Register : ContentPage
{
	/// <summary>
	/// Created with the page and set as its binding context, so the bound fields hold what the user
	/// typed when Register_Clicked reads them.
	/// </summary>
	readonly RegisterViewModel ViewModel = new RegisterViewModel();
	public Register()
	{

        InitializeComponent();

        BindingContext = ViewModel;
        Globals.SetKeyboard(Content);
	}
    void Terms_tapped(object sender, EventArgs e)
    {
        Launcher.OpenAsync(new Uri("https://www.vendor.example/terms-of-use"));
    }
    void Policy_tapped(object sender, EventArgs e)
    {
        Launcher.OpenAsync(new Uri("https://www.vendor.example/privacy-policy"));
    }
	void Register_Clicked(object sender, EventArgs e)
    {

        // On failure, result.data carries the message to show.
        WSResult result = BelsaBex.Helpers.Validation.ValidateRegister(ViewModel.FirstName, ViewModel.LastName);
        if(result.status != WSResultStatus.SUCCESS)
        {
            ShowErrorMessage(result.data.ToString() ?? "");
            return;
        }
        result = Validation.ValidateEmail(ViewModel.Username);
        if (result.status != WSResultStatus.SUCCESS)
        {
            ShowErrorMessage(result.data.ToString() ?? "");
            return;
        }
        result = Validation.ValidatePassword(ViewModel.Password, ViewModel.Password2);
        if (result.status != WSResultStatus.SUCCESS)
        {
            ShowErrorMessage(result.data.ToString() ?? "");
            return;
        }
        // Only the exact string "Yes" passes; null or any other value blocks registration.
        if(ViewModel.Accepted != "Yes")
        {
            ShowErrorMessage("You must agree to the terms of use and privacy policy");
            return;
        }
        if (!(Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet))
        {
            ShowErrorMessage("You are not connected to internet.");
            return;
        }
        // Cleared by SendRegistration after RegisterUser returns, on both success and failure.
        ViewModel.Loading = true;
        Task.Run(() =>
        {
            SendRegistration();
        });
    }
    async void PasswordHelp(object sender, EventArgs e)
    {
        await App.Instance.DisplayAlert("Password Help",
                "Passwords must contain at least:" + Environment.NewLine +
                "8 characters" + Environment.NewLine +
                "1 lower case letter" + Environment.NewLine +
                "1 upper case letter" + Environment.NewLine +
                "1 number" + Environment.NewLine +
                "1 symbol from the following: $ @ ! % * ? & £ ( ) ' # < >",
                "OK");
    }
    private async void SendRegistration()
    {
        MyDeviceInfo deviceInfo = Utility.GetDeviceInfo();
        var result = await UserManager.RegisterUser(ViewModel.FirstName, ViewModel.LastName, ViewModel.Username, ViewModel.Password, deviceInfo);

        if (!result.success)
        {
            ShowErrorMessage(result.error_message);
        }
        else if (result.success)
        {
            PushNextScreen("Thank you for registering. You will need to verify your email address before you log in. Please check your email inbox (possibly spam) for our verification email.");
        }
        ViewModel.Loading = false;
    }
    /// <summary>
    /// Sets App.Instance.Page to the completion screen, built with the given message.
    /// </summary>
    private static void PushNextScreen(string message)
    {
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            App.Instance.Page = new RegistrationComplete(message);
        });
    }
    private static void ShowErrorMessage(string message)
    {
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await App.Instance.DisplayAlert("", message, "OK");
        });
    }
    void Cancel_Clicked(object sender, EventArgs e)
    {
        // Goes back to the login screen without checking or sending anything.
        App.Instance.Page = new LoginNew();
    }
}
