using System.Reflection;
using System.Runtime.CompilerServices;
using BelsaBex.ViewModels.Generic;
using BelsaBex.Views.Generic;
using Microsoft.Maui.Controls;
using Xunit.Sdk;

namespace BelsaBex.Tests
{
    /// <summary>
    /// Gives each test of the AppDatabase collection a clean start and end (TestUi.End): the app's database and window
    /// are static and shared, and the next test may open another database (SyncTests' devices) while this test's pages
    /// still work in the background. On the collection's definition (CoreDataTests.cs), so it runs around every test in it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class EndsItsScreensAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest) => TestUi.End();

        public override void After(MethodInfo methodUnderTest) => TestUi.End();
    }

    static partial class TestUi
    {
        /// <summary>
        /// Takes the test's pages (and any pop-up over them) off the window, so no later sync (SyncComplete) or closing
        /// pop-up (OnAppearing) starts work on them; stops the timers they left; and waits until the certificate list's
        /// background refresh has finished, so it never reads a database that is being closed or switched.
        /// </summary>
        public static void End()
        {
            if (Application.Current is not App app || app.Windows.Count == 0)
                return;
            // A pop-up the app's task is pushing or popping just then is let finish first.
            for (var moved = DateTime.UtcNow.AddSeconds(10); Volatile.Read(ref modalMoves) > 0 && DateTime.UtcNow < moved;)
                Thread.Sleep(10);
            var left = app.Page;
            app.Page = new ContentPage();
            StopTimers();
            if (left is not CertificateList { BindingContext: CertificateListViewModel vm })
                return;
            // A refresh may still be queued (Task.Run from OnAppearing) or loading; it is over once the list has not been
            // loading, with no work queued on the thread pool, for a while.
            var until = DateTime.UtcNow.AddSeconds(30);
            for (var quiet = 0; quiet < 10 && DateTime.UtcNow < until; Thread.Sleep(20))
                quiet = vm.Loading || ThreadPool.PendingWorkItemCount > 0 ? 0 : quiet + 1;
        }

        /// <summary>Pop-ups being pushed or popped on the window now.</summary>
        static int modalMoves;

        /// <summary>Pop-ups whose push has finished.</summary>
        static readonly ConditionalWeakTable<Page, object> shown = new();

        /// <summary>
        /// Follows the window's pop-ups. The app pushes them from its own tasks, which here are not the main thread: a
        /// pop-up is already on the modal stack while its push still joins it to the window, and popping or pushing
        /// another one then would meet the half-joined page.
        /// </summary>
        static void WatchModals(Window window)
        {
            window.ModalPushing += (s, e) => Interlocked.Increment(ref modalMoves);
            window.ModalPushed += (s, e) =>
            {
                shown.AddOrUpdate(e.Modal, e);
                Interlocked.Decrement(ref modalMoves);
            };
            window.ModalPopping += (s, e) => Interlocked.Increment(ref modalMoves);
            window.ModalPopped += (s, e) => Interlocked.Decrement(ref modalMoves);
        }

        /// <summary>The pop-up on top, of the given kind, once its push has finished; else null.</summary>
        public static T Shown<T>(INavigation navigation) where T : Page =>
            navigation.ModalStack.LastOrDefault() is T top && shown.TryGetValue(top, out _) ? top : null;
    }
}
