/*
 * Draws its own scroll position bar: a green BoxView 3 units wide whose height reflects how much
 * of the content is visible and whose vertical offset follows ScrollY. Start sizes the bar and
 * places it in the Grid three parents up, in column 2 across rows 1 and 2. End removes it, and the
 * Scrolled handler moves it while it is shown.
 */
namespace BelsaBex.Controls
{
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Controls;
    using System;

    public class PCScrollView : Microsoft.Maui.Controls.ScrollView
    {
        private Microsoft.Maui.Controls.BoxView boxView;

        public PCScrollView()
        {
            this.Scrolled += PCScrollView_Scrolled;
            boxView = new BoxView();
            boxView.BackgroundColor = Colors.Green;
            boxView.WidthRequest = 3;
            boxView.HeightRequest = 0;
            boxView.HorizontalOptions = new LayoutOptions(LayoutAlignment.End, false);
            boxView.VerticalOptions = new LayoutOptions(LayoutAlignment.Start, false);
        }

        public void Start()
        {
            // Example: a 400-high viewport over 1600 of content gives a scale of 0.25 and a bar
            // 100 high. The view must already be laid out, and its great-grandparent must be a
            // Grid for the cast to succeed.
            double realheight = this.Height + this.Padding.Top + this.Padding.Bottom;
            double heightScale = realheight / this.ContentSize.Height;
            boxView.HeightRequest = realheight * heightScale;
            Grid grid = ((Grid)this.Parent.Parent.Parent);
            grid.Children.Add(boxView);
            Grid.SetColumn(boxView, 2);
            Grid.SetRow(boxView, 1);
            Grid.SetRowSpan(boxView, 2);
        }

        public void End()
        {
            Grid grid = ((Grid)this.Parent.Parent.Parent);
            grid.Children.Remove(boxView);
        }

        private void PCScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            System.Console.WriteLine("Height: " + this.Height + " Content Height: " + this.ContentSize.Height + " Top: " + e.ScrollY);
            double realheight = this.Height + this.Padding.Top + this.Padding.Bottom;
            // Continuing the example, there are 1200 scrollable units and 300 units of bar travel,
            // so ScrollY 600 gives pos 0.5 and an offset of 150, which is then clamped to 0..300.
            double don = this.ContentSize.Height - realheight;
            double don2 = realheight - boxView.Height;
            double pos = e.ScrollY / don;
            double output = don2 * pos;
            if (output < 0)
            {
                output = 0;
            }
            else if (output > don2)
            {
                output = don2;
            }

            boxView.TranslationY = output;
        }
    }
}
