/*
 * Adds Android-specific mapping steps under the key "all" to the Entry, Editor and ScrollView
 * handler mappers, so they run for those controls. For entries and editors, the control's
 * background color is converted to an Android ARGB color and set as the native background tint,
 * with horizontal padding applied. Scroll views get a permanently visible, non-fading scrollbar.
 * Initialise only forwards through All to Generic.
 */
using Microsoft.Maui.Handlers;
using Android.Content.Res;
using Android.Graphics;

namespace BelsaBex.Handlers
{
    public class CustomEntryHandler
    {
        //add handlers
        public static void Initialise()
        {
            All();
        }
        static void All()
        {
            Generic();
        }
        static void Generic()
        {
            EntryHandler.Mapper.AppendToMapping("all", (handler, view) =>
            {
                // These defaults give opaque black whenever the view is not an Entry or no color
                // comes from its background.
                int alpha = 255; // Full opacity
                int red = 0, blue = 0, green = 0;

                if (view is Entry)
                {
                    var color = view.Background.ToColor();
                    if (color != null)
                    {
                        // Components run from 0 to 1 and are scaled to 0 to 255 with truncation;
                        // for example, alpha 0.5 gives 127.
                        alpha = (int)(color.Alpha * 255);
                        red = (int)(color.Red * 255);
                        blue = (int)(color.Blue * 255);
                        green = (int)(color.Green * 255);
                    }
                }

                handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Argb(alpha, red, green, blue));

                // Android SetPadding takes pixels: 5 left and right, 0 top and bottom, replacing
                // the native padding.
                handler.PlatformView.SetPadding(5, 0, 5, 0);


            });
            EditorHandler.Mapper.AppendToMapping("all", (handler, view) =>
            {
                // The same conversion as for entries: opaque black unless the Editor supplies a
                // background color.
                int alpha = 255; // Full opacity
                int red = 0, blue = 0, green = 0;

                if (view is Editor)
                {
                    var color = view.Background.ToColor();
                    if (color != null)
                    {
                        alpha = (int)(color.Alpha * 255);
                        red = (int)(color.Red * 255);
                        blue = (int)(color.Blue * 255);
                        green = (int)(color.Green * 255);
                    }
                }

                handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Argb(alpha, red, green, blue));

                handler.PlatformView.SetPadding(5, 0, 5, 0);


            });

            // Shows the vertical scrollbar at all times without fading, draws it over the content,
            // and adds a 20-pixel fading edge at the vertical ends.
            ScrollViewHandler.Mapper.AppendToMapping("all", (handler, view) =>
            {
                handler.PlatformView.SetVerticalScrollBarVisibility(ScrollBarVisibility.Always);
                handler.PlatformView.VerticalFadingEdgeEnabled = true;
                handler.PlatformView.SetFadingEdgeLength(20);
                handler.PlatformView.ScrollbarFadingEnabled = false;
                handler.PlatformView.ScrollBarFadeDuration = 0;
                handler.PlatformView.ScrollBarStyle = Android.Views.ScrollbarStyles.InsideOverlay;

            });
        }
    }
}
