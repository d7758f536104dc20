/*
 * Full-page loading screen with an optional message that ignores the back button while shown.
 */
namespace BelsaBex.Views.Generic;

public partial class LoadingOverlay : ContentPage
{
	public LoadingOverlay(string message)
	{
		InitializeComponent();
        if(!string.IsNullOrEmpty(message))
        {
            messageLbl.Text = message;
        }
	}

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the press as handled, so back cannot dismiss the overlay.
        return true;
    }
}
