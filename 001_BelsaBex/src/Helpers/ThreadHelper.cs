/*
 * Records the main thread's managed id once through Initialize, then runs an action inline when
 * already on that thread or queues it on the main thread otherwise.
 */
namespace BelsaBex.Helpers
{
    public static class ThreadHelper
    {
        public static int MainThreadId { get; private set; }

        public static void Initialize(int mainThreadId)
        {
            MainThreadId = mainThreadId;
        }

        public static bool IsOnMainThread
        {
            get { return Environment.CurrentManagedThreadId == MainThreadId; }
        }

        public static void RunOnMainThread(Action function)
        {
            if (IsOnMainThread)
            {
                function.Invoke();
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(function);
            }
        }
    }
}
