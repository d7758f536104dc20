/*
 * Displays a caller-supplied message; its Done handler swaps the app's page for a new login page.
 */
namespace BelsaBex.Views.Account;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RegistrationComplete : ContentPage
{
    public RegistrationComplete(string message)
    {
        InitializeComponent();

        // XAML bindings resolve against this plain string.
        BindingContext = message;

        Globals.SetKeyboard(Content);
    }

    private void Done(object sender, EventArgs e)
    {
        App.Instance.Page = new LoginNew();
    }
}
