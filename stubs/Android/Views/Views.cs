// Stand-in for Android.Views of Mono.Android: views, the window they sit in, the layout observer and touch events that
// MainActivity calls. There is no screen: a window has the stand-in device's size (a landscape tablet, 1280 x 800 px
// at baseline density) less the system bars, and the content view shrinks by the soft keyboard's height while the
// keyboard shows (the app asks for "adjust resize").
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null)
        {
        }

        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext)
        {
        }
    }

    public class View : Java.Lang.Object
    {
        internal Window window;
        internal ViewGroup parent;
        ViewTreeObserver ownObserver;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public ViewGroup Parent => parent;

        public View RootView
        {
            get
            {
                View v = this;
                while (v.parent != null)
                    v = v.parent;
                return v;
            }
        }

        /// <summary>The window's observer once the view is attached; before that, the view's own.</summary>
        public ViewTreeObserver ViewTreeObserver => window?.Observer ?? (ownObserver ??= new ViewTreeObserver());

        /// <summary>The token of the window the view is attached to, or null.</summary>
        public IBinder WindowToken => window?.Token;

        public bool IsFocused => window != null && window.Focused == this;

        /// <summary>Gives the view focus in its window; false when it is not attached.</summary>
        public bool RequestFocus()
        {
            if (window == null)
                return false;
            window.Focused = this;
            if (this is Android.Widget.EditText)
                ((Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(Context.InputMethodService))?.ShowSoftInput(this, 0);
            return true;
        }

        /// <summary>The part of the window not covered by system bars or the soft keyboard, in screen pixels.</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            if (window == null)
            {
                outRect.Set(0, 0, Window.ScreenWidth, Window.ScreenHeight);
                return;
            }
            window.VisibleFrame(outRect);
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        internal virtual void Layout(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        internal virtual void Attach(Window w)
        {
            window = w;
            if (ownObserver != null)
            {
                w.Observer.Merge(ownObserver);
                ownObserver = null;
            }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child)
        {
            if (child.parent != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            children.Add(child);
            child.parent = this;
            if (window != null)
            {
                child.Attach(window);
                window.RequestLayout();
            }
        }

        public void RemoveAllViews()
        {
            foreach (var c in children)
                c.parent = null;
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
                return this;
            foreach (var c in children)
            {
                var found = c.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            for (int i = children.Count - 1; i >= 0; i--)
                if (children[i].DispatchTouchEvent(e))
                    return true;
            return base.DispatchTouchEvent(e);
        }

        /// <summary>Children fill the group (a frame layout).</summary>
        internal override void Layout(int left, int top, int width, int height)
        {
            base.Layout(left, top, width, height);
            foreach (var c in children)
                c.Layout(0, 0, width, height);
        }

        internal override void Attach(Window w)
        {
            base.Attach(w);
            foreach (var c in children)
                c.Attach(w);
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            if (listener == null)
                throw new ArgumentNullException(nameof(listener));
            globalLayoutListeners.Add(listener);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => globalLayoutListeners.Remove(listener);

        /// <summary>Tells every listener that a layout pass has happened.</summary>
        public void DispatchOnGlobalLayout()
        {
            foreach (var l in globalLayoutListeners.ToArray())
                l.OnGlobalLayout();
        }

        internal void Merge(ViewTreeObserver other) => globalLayoutListeners.AddRange(other.globalLayoutListeners);
    }

    /// <summary>Stands in for android.view.Window: the decor view with its content frame, focus and soft keyboard.</summary>
    public class Window : Java.Lang.Object
    {
        internal const int ScreenWidth = 1280;
        internal const int ScreenHeight = 800;
        /// <summary>The soft keyboard's height, in pixels, while it shows.</summary>
        internal const int KeyboardHeight = 320;

        static readonly Dictionary<IBinder, Window> byToken = new Dictionary<IBinder, Window>();

        readonly ViewGroup decor;
        readonly ViewGroup content;

        public Window(Context context)
        {
            Context = context;
            Token = new Binder();
            byToken[Token] = this;
            decor = new Android.Widget.FrameLayout(context);
            content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(content);
            decor.Attach(this);
            Layout();
        }

        public Context Context { get; }

        public View DecorView => decor;

        internal ViewGroup ContentParent => content;

        internal IBinder Token { get; }

        internal ViewTreeObserver Observer { get; } = new ViewTreeObserver();

        internal View Focused { get; set; }

        public View CurrentFocus => Focused;

        internal bool KeyboardShown { get; private set; }

        internal static Window ForToken(IBinder token) => token != null && byToken.TryGetValue(token, out var w) ? w : null;

        public View FindViewById(int id) => decor.FindViewById(id);

        public void SetContentView(View view)
        {
            content.RemoveAllViews();
            content.AddView(view);
        }

        public bool SuperDispatchTouchEvent(MotionEvent e) => decor.DispatchTouchEvent(e);

        internal void SetKeyboardShown(bool shown)
        {
            if (KeyboardShown == shown)
                return;
            KeyboardShown = shown;
            RequestLayout();
        }

        /// <summary>A layout pass: sizes the views, then tells the layout listeners.</summary>
        internal void RequestLayout()
        {
            Layout();
            Observer.DispatchOnGlobalLayout();
        }

        void Layout()
        {
            var r = new Rect();
            VisibleFrame(r);
            decor.Layout(0, 0, ScreenWidth, ScreenHeight);
            content.Layout(r.Left, r.Top, r.Width(), r.Height());
        }

        internal void VisibleFrame(Rect r)
        {
            var res = Context?.Resources;
            int status = res == null ? 0 : res.GetDimensionPixelSize(res.GetIdentifier("status_bar_height", "dimen", "android"));
            int nav = res == null ? 0 : res.GetDimensionPixelSize(res.GetIdentifier("navigation_bar_height", "dimen", "android"));
            r.Set(0, status, ScreenWidth, ScreenHeight - nav - (KeyboardShown ? KeyboardHeight : 0));
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent()
        {
        }

        public MotionEventActions Action { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }

        float x, y;

        public float GetX() => x;
        public float GetY() => y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public enum ShowFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    /// <summary>Stands in for the input method manager: shows and hides the soft keyboard of a window.</summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>Shows the keyboard for a focused view; false when the view has no window.</summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            var w = Window.ForToken(view?.WindowToken);
            if (w == null)
                return false;
            w.SetKeyboardShown(true);
            return true;
        }

        /// <summary>Hides the keyboard of the window with this token; true when it was showing.</summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            var w = Window.ForToken(windowToken);
            if (w == null || !w.KeyboardShown)
                return false;
            w.SetKeyboardShown(false);
            return true;
        }
    }
}
