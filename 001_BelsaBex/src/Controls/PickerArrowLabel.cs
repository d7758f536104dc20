/*
 * Styles a label as a picker arrow: a downward triangle by default, or a right-pointing one with 3
 * units of bottom padding when rightArrow is true. The text is white, centred and size 20, on the
 * green #7FA621 that PCPicker also restores when enabled.
 */
namespace BelsaBex.Controls
{
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui;

    public class PickerArrowLabel : Microsoft.Maui.Controls.Label
    {
        public PickerArrowLabel(bool rightArrow = false)
        {
            if (rightArrow)
            {
                this.Text = "▶";
                this.Padding = new Thickness(0, 0, 0, 3);
            }
            else
            {
                this.Text = "▼";
            }

            this.HorizontalTextAlignment = TextAlignment.Center;
            this.VerticalTextAlignment = TextAlignment.Center;
            this.FontSize = 20;
            this.TextColor = Colors.White;
            this.BackgroundColor = Color.FromArgb("#7FA621");
        }
    }
}
