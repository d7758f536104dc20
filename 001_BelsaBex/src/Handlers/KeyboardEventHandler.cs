/*
 * Forwards keyboard notifications to the static MainActivity.KeyboardOpened delegate. Subscribe
 * adds one handler, while Unsubscribe sets the delegate to null, dropping every subscriber at
 * once, including ones added elsewhere.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace BelsaBex.Handlers
{
    public class KeyboardEventHandler
    {

        public static void Subscribe(EventHandler<bool> KeyboardOpened)
        {
            PlatformSubscribe(KeyboardOpened);
        }

        public static void Unsubscribe()
        {
            PlatformUnsubscribe();

        }

        static void PlatformSubscribe(EventHandler<bool> KeyboardOpened)
        {
            MainActivity.KeyboardOpened += KeyboardOpened;
        }

        static void PlatformUnsubscribe()
        {
            MainActivity.KeyboardOpened = null;
        }
    }

}
