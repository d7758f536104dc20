// Stands in for Microsoft.Maui.MauiAppCompatActivity of MAUI's Android build: the activity that shows the app's window.
// OnCreate creates the window scope and the window (IApplication.CreateWindow) with its handler and raises
// IWindow.Created, which starts the app (Application.OnStart); OnResume activates the window (its page appears),
// OnPause/OnStop/OnDestroy deactivate, stop and destroy it; the back button goes to the window first. The activity's
// content view is the window's platform root; while an entry or editor has focus, the platform text field in it has
// focus and the soft keyboard shows, as MAUI's Android entry does.
using System;
using Android.OS;
using AndroidStandIn;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui
{
    public class MauiAppCompatActivity : Android.App.Activity
    {
        IServiceScope windowScope;
        Android.Widget.EditText textField;
        bool stopped;

        public MauiAppCompatActivity()
        {
        }

        /// <summary>The MAUI window this activity shows.</summary>
        public IWindow MauiWindow { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var root = new Android.Widget.FrameLayout(this);
            textField = new Android.Widget.EditText(this);
            root.AddView(textField);
            SetContentView(root);
            var app = MauiApplication.Current ?? throw new InvalidOperationException("The MauiApplication has not been created.");
            windowScope = app.Services.CreateScope();
            var windowContext = new MauiContext(new WindowServices(windowScope.ServiceProvider));
            MauiInternals.InitializeScopedServices(windowContext);
            MauiWindow = app.Application.CreateWindow(new ActivationState(windowContext));
            MauiWindow.Handler = new StandInWindowHandler(windowContext);
            Focus.KeyboardFocusChanged += OnKeyboardFocusChanged;
            MauiWindow.Created();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (stopped)
            {
                stopped = false;
                MauiWindow?.Resumed();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            MauiWindow?.Activated();
        }

        protected override void OnPause()
        {
            MauiWindow?.Deactivated();
            base.OnPause();
        }

        protected override void OnStop()
        {
            stopped = true;
            MauiWindow?.Stopped();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            Focus.KeyboardFocusChanged -= OnKeyboardFocusChanged;
            MauiWindow?.Destroying();
            windowScope?.Dispose();
            base.OnDestroy();
        }

        /// <summary>The back button: the window (its modal or page) may take it; if not, the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            if (MauiWindow != null && MauiWindow.BackButtonClicked())
                return;
            Finish();
        }

        void OnKeyboardFocusChanged(Microsoft.Maui.Controls.VisualElement element, bool focused)
        {
            if (focused)
            {
                textField.RequestFocus();
                return;
            }
            if (CurrentFocus == textField)
            {
                (GetSystemService(InputMethodService) as Android.Views.InputMethods.InputMethodManager)?.HideSoftInputFromWindow(textField.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                Window.Focused = null;
            }
        }
    }
}
