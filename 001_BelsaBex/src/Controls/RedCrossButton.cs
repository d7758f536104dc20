namespace BelsaBex.Controls
{
    /// <summary>
    /// The red cross that deletes or clears the thing beside it; the page adds the tap gesture.
    /// </summary>
    public class RedCrossButton : Label
    {
        public RedCrossButton()
        {
            Text = "✕";
            TextColor = Colors.Red;
            FontSize = 18;
            FontAttributes = FontAttributes.Bold;
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
            WidthRequest = 30;
        }
    }
}
