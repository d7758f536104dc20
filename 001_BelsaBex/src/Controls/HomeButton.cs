/*
 * Border preset with a fixed green fill, no stroke, corners rounded to radius 20 and 10 units of
 * padding.
 */
using Microsoft.Maui.Controls.Shapes;

namespace BelsaBex.Controls
{
    public class HomeButton : Border
    {
        public HomeButton() 
        { 
            BackgroundColor = Color.FromArgb("#7FA621");
            StrokeThickness = 0;
            StrokeShape = new RoundRectangle()
            {
                CornerRadius = 20
            };
            Padding = 10;
        }
    }
}
