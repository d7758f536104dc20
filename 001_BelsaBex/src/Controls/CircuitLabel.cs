/*
 * Label preset with a fixed background color, centered text both ways, font size 11 and black
 * text.
 */
namespace BelsaBex.Controls
{
    public class CircuitLabel : Label
    {
        public CircuitLabel()
        {
            BackgroundColor = Color.FromArgb("#E9EEF5");
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
            FontSize = 11;
            TextColor = Colors.Black;
        }

    }
}
