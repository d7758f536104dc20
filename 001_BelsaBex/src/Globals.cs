/*
 * Holds app-wide static state and a keyboard helper: a tap on any view passed to SetKeyboard
 * unfocuses whichever view is stored in LastEntry.
 */
using Microsoft.Maui.Graphics;
using Plugin.SimpleAudioPlayer;
using IxsaNia.Models;
using BelsaBex.Helpers;


namespace BelsaBex
{
    public static class Globals
    {
        public static string DeviceId { get; set; }
        public static UserProfile UserProfile { get; set; }
        public static View LastEntry { get; set; }

        public static void SetKeyboard(View view)
        {
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += (s, e) =>
            {
                CloseKeyboard();
            };
            view?.GestureRecognizers.Add(tgr);
        }

        public static void CloseKeyboard()
        {
            if (LastEntry != null)
            {
                LastEntry.Unfocus();
                LastEntry.IsEnabled = false;
                LastEntry.IsEnabled = true;
                // Clearing it makes later taps do nothing until another view is stored in
                // LastEntry.
                LastEntry = null;
            }
        }

        /// <summary>
        /// The comparison ignores case, so "yes" or "Yes" also turns the setting on.
        /// </summary>
        public static bool SyncOverWifi { get { return AppSettings.GetSetting("sync_over_wifi").Equals("YES", StringComparison.CurrentCultureIgnoreCase); } }
        
    }


}
