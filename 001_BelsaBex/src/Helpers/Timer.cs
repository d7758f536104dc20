using Microsoft.Maui.Dispatching;


namespace BelsaBex.Helpers
{
    /// <summary>
    /// Timers are not returned to the caller, so a repeating timer cannot be stopped from outside.
    /// </summary>
    public static class Timer
    {
        /// <summary>
        /// Starts a dispatcher timer that raises the event handler after the given time
        /// </summary>
        public static void StartTimer(TimeSpan time, EventHandler eventHandler, bool repeat = false)
        {
            IDispatcherTimer timer = App.Instance.Dispatcher.CreateTimer();
            timer.Interval = time;
            // The handler is attached before the stop handler, so it runs on the first tick and
            // only then is a one-shot timer stopped.
            timer.Tick += eventHandler;
            timer.Tick += (s, e1) =>
            {
                if (!repeat)
                    timer.Stop();
            };
            timer.Start();
        }

        /// <summary>
        /// Starts a dispatcher timer that runs the action after the given time
        /// </summary>
        public static void StartTimer(TimeSpan time, Action action, bool repeat = false)
        {
            IDispatcherTimer timer = App.Instance.Dispatcher.CreateTimer();
            timer.Interval = time;
            timer.Tick += (s, e1) =>
            {
                // If the action throws, Stop is skipped and a one-shot timer keeps firing.
                action.Invoke();
                if (!repeat)
                    timer.Stop();
            };
            timer.Start();
        }
    }
}
