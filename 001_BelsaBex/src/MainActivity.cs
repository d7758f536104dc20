/*
 * Hosts the MAUI app in a landscape Android activity, tracks whether the soft keyboard is shown,
 * and hides the keyboard when the user touches the screen while a text field has focus. OnCreate
 * stores the activity in the static Instance and then attaches a global layout listener to the
 * content root. On every layout pass the listener compares the root's height with a threshold of
 * display height minus status bar minus 100 pixels. When the height has changed since the last
 * pass, it raises the static KeyboardOpened event with true or false.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System;

using views = Android.Views;
using widget = Android.Widget;
using graphics = Android.Graphics;
using Microsoft.Maui.Devices;

namespace BelsaBex;

[Activity(Label = "IxsaNia", Icon = "@mipmap/icon", Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.SensorLandscape)]
public class MainActivity : Microsoft.Maui.MauiAppCompatActivity
{
    /// <summary>
    /// Static, so one set of subscribers is shared by every activity instance; the sender is the
    /// activity that detected the change.
    /// </summary>
    public static EventHandler<bool> KeyboardOpened;
    /// <summary>
    /// Display height minus the root height, measured right after the listener is attached.
    /// </summary>
    public double NaturalHeightDifference;
    /// <summary>
    /// Per instance, so the layout listener is attached at most once for each MainActivity
    /// instance, and a recreated activity attaches its own.
    /// </summary>
    bool keyboardListenerAttached;
    public ViewGroup rootLayout;

    KeyboardLayoutListener keyboardLayoutListener;

    public long AvailableSpace { get; set; }

    /// <summary>
    /// The listener reaches the root view and the show and hide handlers only through this
    /// property, so it always acts on the most recently created activity.
    /// </summary>
    public static MainActivity Instance { get; private set; }

    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);

        Instance = this;
        AttachedKeyboardListener();
        // Bytes usable on the volume that holds the app's external files directory.
        AvailableSpace = this.GetExternalFilesDir(null).UsableSpace;
    }

    void OnShowKeyboard(int height)
    {
        if (KeyboardOpened != null)
            KeyboardOpened(this, true);
    }

    /// <summary>
    /// Each read builds a fresh default configuration, so lookups ignore the device's current
    /// settings such as font scale.
    /// </summary>
    public override Android.Content.Res.Resources Resources
    {
        get
        {
            var config = new Android.Content.Res.Configuration();
            config.SetToDefaults();
            var res = this.CreateConfigurationContext(config).Resources;
            return res;
        }
    }

    void OnHideKeyboard()
    {
        if (KeyboardOpened != null)
            KeyboardOpened(this, false);
    }

    public override bool DispatchTouchEvent(MotionEvent motionEvent)
    {
        // Only the initial press counts; the event still goes to the base dispatch so the tap is
        // handled normally.
        if (motionEvent?.Action == MotionEventActions.Down)
        {
            var view = CurrentFocus;

            if (view is EditText)
            {
                var gone = (GetSystemService(InputMethodService) as Android.Views.InputMethods.InputMethodManager);

                if (gone != null)
                {
                    gone.HideSoftInputFromWindow(view.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                }
            }
        }

        return base.DispatchTouchEvent(motionEvent);
    }

    public class KeyboardLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Root height from the previous pass; starting at 0 makes the first pass always raise an
        /// event.
        /// </summary>
        double lastHeight = 0;

        public void OnGlobalLayout()
        {
            var r = new graphics.Rect();

            MainActivity.Instance.rootLayout.GetWindowVisibleDisplayFrame(r);

            // Calcula a diferença entre a altura da raiz e a altura visível
            int heightDifference = (int)(MainActivity.Instance.rootLayout.Height - r.Height());

            var height = MainActivity.Instance.rootLayout.RootView.Height;
            var displayHeight = MainActivity.Instance.rootLayout.Height;

            double displayHeightDifference = DeviceDisplay.MainDisplayInfo.Height - MainActivity.Instance.rootLayout.Height;

            // Obter o tamanho da barra de navegação
            int navigationBarHeight = 0;
            // GetIdentifier returns 0 when the dimension is missing, leaving the height at 0.
            var resourceId = MainActivity.Instance.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                navigationBarHeight = MainActivity.Instance.Resources.GetDimensionPixelSize(resourceId);
            }

            // Obter o tamanho da barra de estado
            int statusBarHeight = 0;
            resourceId = MainActivity.Instance.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                statusBarHeight = MainActivity.Instance.Resources.GetDimensionPixelSize(resourceId);
            }

            // With a display height of 2400 and a status bar of 60, the threshold is 2240: a root
            // height of 1400 counts as keyboard shown, and 2300 counts as hidden.
            double displayHeightSize = DeviceDisplay.MainDisplayInfo.Height - statusBarHeight - 100;

            // Layout passes that keep the same height raise nothing, so subscribers see only
            // transitions.
            if (MainActivity.Instance.rootLayout.Height != lastHeight)
            {
                if (MainActivity.Instance.rootLayout.Height < displayHeightSize)
                    MainActivity.Instance.OnShowKeyboard(heightDifference);
                else
                    MainActivity.Instance.OnHideKeyboard();
            }

            lastHeight = MainActivity.Instance.rootLayout.Height;
        }
    }

    void AttachedKeyboardListener()
    {
        // Guards against a second listener on the same root if this runs again.
        if (keyboardListenerAttached)
            return;

        rootLayout = FindViewById(Android.Resource.Id.Content) as ViewGroup;
        keyboardLayoutListener = new KeyboardLayoutListener();
        rootLayout.ViewTreeObserver.AddOnGlobalLayoutListener(keyboardLayoutListener);

        keyboardListenerAttached = true;

        NaturalHeightDifference = DeviceDisplay.MainDisplayInfo.Height - Instance.rootLayout.Height;
    }
}
