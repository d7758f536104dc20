/*
 * Entry preset for login fields that also records itself in the shared Globals.LastEntry whenever
 * it gains focus.
 */
namespace BelsaBex.Controls
{

    public class LoginEntry : Entry
    {
        public LoginEntry()
		{
            FontSize = 12;
			BackgroundColor = Colors.White;
			TextColor = Colors.Black;
			PlaceholderColor = Colors.Gray;
            HeightRequest = 35;
            VerticalTextAlignment = TextAlignment.Center;
            this.Focused += OnFocused;
        }

        private void OnFocused(object? sender, FocusEventArgs e)
        {
            // Overwritten on each focus and never cleared on unfocus, so it holds the most
            // recently focused LoginEntry.
            Globals.LastEntry = this;
        }
	}
}
