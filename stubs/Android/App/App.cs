// Stand-in for Android.App of Mono.Android: Application, Activity and the attributes that register them.
// Android's ActivityThread drives an activity through hidden perform* calls; here the host calls the public
// Perform* methods below in the same order (create, start, resume; pause, stop, destroy), and each calls the
// activity's On* override, as Android does. The first layout pass follows resume.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    /// <summary>Stands in for android.app.Application: the process's single application context.</summary>
    public class Application : ContextWrapper
    {
        static Context context;

        public Application() : base(null)
        {
            context = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>The application context (Android.App.Application.Context).</summary>
        public static Context Context => context ??= new Application();

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }
    }

    /// <summary>Stands in for android.app.Activity.</summary>
    public class Activity : ContextThemeWrapper
    {
        Window window;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public Window Window => window ??= new Window(this);

        public Application Application => Application.Context as Application;

        public override string PackageName => Application.Context.PackageName;

        /// <summary>The view that has focus in this activity's window, or null.</summary>
        public View CurrentFocus => Window.CurrentFocus;

        public bool IsFinishing { get; private set; }

        public View FindViewById(int id) => Window.FindViewById(id);

        public void SetContentView(View view) => Window.SetContentView(view);

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (Window.SuperDispatchTouchEvent(ev))
                return true;
            return OnTouchEvent(ev);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual void Finish() => IsFinishing = true;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        /// <summary>Resumes the activity, then lays its window out (the first pass tells the layout listeners).</summary>
        public void PerformResume()
        {
            OnResume();
            Window.RequestLayout();
        }

        public void PerformPause() => OnPause();

        public void PerformStop() => OnStop();

        public void PerformDestroy() => OnDestroy();
    }
}
