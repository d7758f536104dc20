// Stands in for MAUI's Android handlers: it gives the application, the window and every element shown in the window a
// handler, so pages are platform-enabled as on Android (alerts, pending actions, IsLoaded, focus). Nothing is drawn;
// the Device program reads the element tree itself. The window's MauiContext answers MAUI 10's keyed alert services
// (DisplayAlert, DisplayActionSheet, DisplayPrompt) by asking the user through Phone, as Android's dialogs would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

namespace AndroidStandIn
{
    /// <summary>The handler of the application and of elements that are not views.</summary>
    public class StandInElementHandler : IElementHandler
    {
        readonly object platformView = new object();

        public StandInElementHandler(IMauiContext mauiContext)
        {
            MauiContext = mauiContext;
        }

        public object PlatformView => VirtualView == null ? null : platformView;

        public IElement VirtualView { get; private set; }

        public IMauiContext MauiContext { get; private set; }

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

        public virtual void SetVirtualView(IElement view)
        {
            VirtualView = view;
            if (view.Handler != this)
                view.Handler = this;
        }

        public void UpdateValue(string property)
        {
        }

        public virtual void Invoke(string command, object args = null)
        {
        }

        public virtual void DisconnectHandler()
        {
        }
    }

    /// <summary>The handler of pages, layouts and controls.</summary>
    public class StandInViewHandler : StandInElementHandler, IViewHandler
    {
        public StandInViewHandler(IMauiContext mauiContext) : base(mauiContext)
        {
        }

        public bool HasContainer { get; set; }

        public object ContainerView => null;

        IView IViewHandler.VirtualView => VirtualView as IView;

        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

        public void PlatformArrange(Rect frame)
        {
        }

        public override void Invoke(string command, object args = null)
        {
            switch (command)
            {
                case "Focus":
                    var focused = VirtualView is VisualElement ve && Focus.Move(ve);
                    (args as FocusRequest)?.TrySetResult(focused);
                    break;
                case "Unfocus":
                    if (VirtualView is VisualElement ue)
                        Focus.Clear(ue);
                    break;
                case nameof(IStackNavigation.RequestNavigation):
                    // A NavigationPage's stack changes at once (nothing to animate).
                    if (VirtualView is IStackNavigation stack && args is NavigationRequest request)
                        stack.NavigationFinished(request.NavigationStack);
                    break;
            }
        }
    }

    /// <summary>The window's handler: hands every element that joins the window a handler, and subscribes the alerts.</summary>
    public class StandInWindowHandler : StandInElementHandler, IWindowHandler
    {
        public StandInWindowHandler(IMauiContext mauiContext) : base(mauiContext)
        {
        }

        IWindow IWindowHandler.VirtualView => VirtualView as IWindow;

        object IWindowHandler.PlatformView => PlatformView;

        public override void SetVirtualView(IElement view)
        {
            base.SetVirtualView(view);
            if (view is Window window)
            {
                window.DescendantAdded -= OnDescendantAdded;
                window.DescendantAdded += OnDescendantAdded;
                foreach (var element in Tree.All(window))
                    Attach(element);
            }
        }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            Attach(e.Element);
        }

        /// <summary>Gives the element (and what it holds) a handler, as the platform does when it shows them; a page
        /// shown is laid out at the screen's size (Page.Width and Height), as Android lays out its content.</summary>
        public void Attach(Element element)
        {
            foreach (var e in Tree.All(element))
            {
                if (e is VisualElement ve && ve.Handler == null)
                {
                    ve.Handler = new StandInViewHandler(MauiContext);
                    if (ve is Page page && page.Parent is Microsoft.Maui.Controls.Window)
                        ((IView)page).Arrange(new Rect(0, 0, Android.Views.Window.ScreenWidth, Android.Views.Window.ScreenHeight));
                }
            }
        }
    }

    /// <summary>Walks an element tree: logical children and visual children (templates) alike, each element once.</summary>
    public static class Tree
    {
        public static IEnumerable<Element> All(Element root)
        {
            var seen = new HashSet<Element>();
            var stack = new Stack<Element>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var e = stack.Pop();
                if (!seen.Add(e))
                    continue;
                yield return e;
                foreach (var child in Children(e).Reverse())
                    stack.Push(child);
            }
        }

        public static IEnumerable<Element> Children(Element e)
        {
            var list = new List<Element>();
            if (e is IVisualTreeElement vt)
            {
                foreach (var c in vt.GetVisualChildren())
                {
                    if (c is Element ce)
                        list.Add(ce);
                }
            }
            foreach (var c in e.LogicalChildren)
            {
                if (!list.Contains(c))
                    list.Add(c);
            }
            return list;
        }
    }

    /// <summary>Which element has input focus; an entry with focus raises the soft keyboard.</summary>
    public static class Focus
    {
        public static VisualElement Current { get; private set; }

        /// <summary>Raised when an element that takes text gains (true) or loses (false) focus.</summary>
        public static event Action<VisualElement, bool> KeyboardFocusChanged;

        public static bool Move(VisualElement element)
        {
            if (element == null || !element.IsEnabled || !element.IsVisible)
                return false;
            if (Current == element)
                return true;
            Clear(Current);
            Current = element;
            ((IView)element).IsFocused = true;
            if (TakesText(element))
                KeyboardFocusChanged?.Invoke(element, true);
            return true;
        }

        public static void Clear(VisualElement element)
        {
            if (element == null || Current != element)
                return;
            Current = null;
            ((IView)element).IsFocused = false;
            if (TakesText(element))
                KeyboardFocusChanged?.Invoke(element, false);
        }

        public static bool TakesText(VisualElement e) => e is InputView || e is SearchBar;
    }

    /// <summary>The window scope's services, with MAUI 10's keyed alert services answered by the user.</summary>
    sealed class WindowServices : IServiceProvider, IKeyedServiceProvider
    {
        const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";
        const string ActionSheetKey = "Microsoft.Maui.Controls.DisplayActionSheet";
        const string PromptKey = "Microsoft.Maui.Controls.DisplayPrompt";

        readonly IServiceProvider inner;
        readonly Func<Page, AlertArguments, Task<bool>> alert = Alert;
        readonly Func<Page, ActionSheetArguments, Task<string>> actionSheet = ActionSheet;
        readonly Func<Page, PromptArguments, Task<string>> prompt = Prompt;

        public WindowServices(IServiceProvider inner)
        {
            this.inner = inner;
        }

        public object GetService(Type serviceType) => inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey)
        {
            if (serviceKey is string key)
            {
                if (key == AlertKey && serviceType == alert.GetType())
                    return alert;
                if (key == ActionSheetKey && serviceType == actionSheet.GetType())
                    return actionSheet;
                if (key == PromptKey && serviceType == prompt.GetType())
                    return prompt;
            }
            return (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
        }

        public object GetRequiredKeyedService(Type serviceType, object serviceKey)
            => GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No keyed service {serviceType} '{serviceKey}'.");

        static async Task<bool> Alert(Page page, AlertArguments args)
        {
            var choices = new List<string>();
            if (args.Accept != null)
                choices.Add(args.Accept);
            choices.Add(args.Cancel);
            var q = new PhoneQuestion("Alert", args.Title, args.Message, choices);
            await Phone.Ask(q);
            return args.Accept != null && q.ChosenIndex == 0;
        }

        static Task<string> ActionSheet(Page page, ActionSheetArguments args)
        {
            var choices = (args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
            if (args.Destruction != null)
                choices.Add(args.Destruction);
            if (args.Cancel != null)
                choices.Add(args.Cancel);
            return Phone.Ask(new PhoneQuestion("Action sheet", args.Title, null, choices));
        }

        static Task<string> Prompt(Page page, PromptArguments args)
        {
            var message = args.Message;
            var buttons = $"a line presses {args.Accept}; the line <cancel> presses {args.Cancel}";
            return Phone.Ask(new PhoneQuestion("Prompt", args.Title, string.IsNullOrEmpty(message) ? buttons : message + " (" + buttons + ")",
                args.Placeholder, args.InitialValue));
        }
    }

    /// <summary>MAUI's internal scoped-service start-up, called as its own MakeWindowScope does.</summary>
    static class MauiInternals
    {
        public static void InitializeScopedServices(IMauiContext context)
        {
            var type = typeof(MauiContext).Assembly.GetType("Microsoft.Maui.MauiContextExtensions");
            type?.GetMethod("InitializeScopedServices", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, new object[] { context });
        }
    }
}
