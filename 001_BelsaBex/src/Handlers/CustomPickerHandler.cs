/*
 * Adds Android mapping steps under the key "all" to the picker mappers. Date pickers get their
 * background color converted to an Android ARGB background tint plus horizontal padding, matching
 * the entry handling. Initialise only forwards through All to Generic.
 */
using Microsoft.Maui.Handlers;
using Android.Content.Res;
using Android.Views;

namespace BelsaBex.Handlers
{
    public class CustomPickerHandler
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
            // Registered with an empty body, so pickers keep their default handling.
            PickerHandler.Mapper.AppendToMapping("all", (handler, view) =>
            {
                //no custom picker so far

            });
            DatePickerHandler.Mapper.AppendToMapping("all", (handler, view) =>
            {

                // With no background color this stays opaque black; otherwise 0 to 1 components
                // scale to 0 to 255, so red 1.0 gives 255.
                int alpha = 255; // Full opacity
                int red = 0, blue= 0, green = 0;

                if(view is DatePicker)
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
        }
    }
}
