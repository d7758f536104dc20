// Stands in for Android's main thread (its Looper and Handler) as MAUI's Android build uses it: one UI thread that runs
// posted work and timer ticks in order, with MAUI's dispatcher on top (IDispatcher, IDispatcherTimer and the
// IDispatcherProvider that DispatcherProvider.SetCurrent installs). The host runs the loop on its main thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Maui.Dispatching;

namespace AndroidStandIn
{
    /// <summary>The UI thread's message queue; also its SynchronizationContext, so awaits on the UI thread come back to it.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<LoopTimer> timers = new List<LoopTimer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long lastWork;
        bool quitting;

        public UiLoop()
        {
            Dispatcher = new LoopDispatcher(this);
        }

        /// <summary>The loop of the UI thread, once one runs.</summary>
        public static UiLoop Main { get; private set; }

        public Thread Thread { get; private set; }

        public IDispatcher Dispatcher { get; }

        /// <summary>Told of an exception that escaped a posted item (Android would end the app).</summary>
        public event Action<Exception> UnhandledException;

        public bool IsLoopThread => Thread == System.Threading.Thread.CurrentThread;

        public void Post(Action action) => Post(_ => action(), null);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(s =>
            {
                try { d(s); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            }, state);
            done.Wait();
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Makes the calling thread the UI thread, installs the dispatcher and runs until Quit.</summary>
        public void Run(Action first = null)
        {
            Thread = System.Threading.Thread.CurrentThread;
            Main = this;
            SetSynchronizationContext(this);
            DispatcherProvider.SetCurrent(new LoopDispatcherProvider(this));
            if (first != null)
                Post(first);
            while (true)
            {
                (SendOrPostCallback callback, object state) item = default;
                LoopTimer due = null;
                lock (gate)
                {
                    while (true)
                    {
                        if (quitting)
                            return;
                        if (queue.Count > 0)
                        {
                            item = queue.Dequeue();
                            break;
                        }
                        long now = clock.ElapsedMilliseconds;
                        long wait = -1;
                        foreach (var t in timers)
                        {
                            if (t.DueAt <= now)
                            {
                                due = t;
                                break;
                            }
                            long w = t.DueAt - now;
                            if (wait < 0 || w < wait)
                                wait = w;
                        }
                        if (due != null)
                        {
                            timers.Remove(due);
                            break;
                        }
                        Monitor.Wait(gate, wait < 0 ? Timeout.Infinite : (int)Math.Min(wait, int.MaxValue));
                    }
                }
                try
                {
                    if (due != null)
                        due.Fire();
                    else
                        item.callback(item.state);
                }
                catch (Exception ex)
                {
                    var handler = UnhandledException;
                    if (handler == null)
                        throw;
                    handler(ex);
                }
                finally
                {
                    if (due == null || !due.IsRepeating || due.Ticks <= 1)
                        Interlocked.Exchange(ref lastWork, clock.ElapsedMilliseconds);
                }
            }
        }

        public void Quit()
        {
            lock (gate)
            {
                quitting = true;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// True when nothing is queued, the last piece of work ended at least <paramref name="quiet"/> ago, and no
        /// timer's first tick falls due within <paramref name="horizon"/> (later ticks of a repeating timer don't count: such a
        /// timer never settles). With <paramref name="shorterThan"/>, only timers of a shorter interval count.
        /// </summary>
        public bool IsIdle(TimeSpan quiet, TimeSpan horizon, TimeSpan? shorterThan = null)
        {
            lock (gate)
            {
                long now = clock.ElapsedMilliseconds;
                if (queue.Count > 0 || now - Interlocked.Read(ref lastWork) < quiet.TotalMilliseconds)
                    return false;
                foreach (var t in timers)
                {
                    if ((!t.IsRepeating || t.Ticks == 0) && t.DueAt - now <= horizon.TotalMilliseconds && (shorterThan == null || t.Interval < shorterThan))
                        return false;
                }
                return true;
            }
        }

        internal void Schedule(LoopTimer timer, TimeSpan delay)
        {
            lock (gate)
            {
                timers.Remove(timer);
                timer.DueAt = clock.ElapsedMilliseconds + (long)Math.Max(0, delay.TotalMilliseconds);
                timers.Add(timer);
                Monitor.PulseAll(gate);
            }
        }

        internal void Unschedule(LoopTimer timer)
        {
            lock (gate)
            {
                timers.Remove(timer);
            }
        }
    }

    /// <summary>MAUI's dispatcher for the UI loop (Android's is a Handler on the main Looper).</summary>
    sealed class LoopDispatcher : IDispatcher
    {
        readonly UiLoop loop;

        public LoopDispatcher(UiLoop loop)
        {
            this.loop = loop;
        }

        public bool IsDispatchRequired => !loop.IsLoopThread;

        public bool Dispatch(Action action)
        {
            loop.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            var timer = new LoopTimer(loop) { Interval = delay, IsRepeating = false };
            timer.Tick += (s, e) => action();
            timer.Start();
            return true;
        }

        public IDispatcherTimer CreateTimer() => new LoopTimer(loop);
    }

    /// <summary>A dispatcher timer whose ticks run on the UI loop.</summary>
    sealed class LoopTimer : IDispatcherTimer
    {
        readonly UiLoop loop;

        public LoopTimer(UiLoop loop)
        {
            this.loop = loop;
        }

        internal long DueAt { get; set; }

        internal int Ticks { get; private set; }

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            loop.Schedule(this, Interval);
        }

        public void Stop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            loop.Unschedule(this);
        }

        internal void Fire()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                IsRunning = false;
            else
                loop.Schedule(this, Interval);
            Ticks++;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The UI thread has the loop's dispatcher; other threads have none, as on Android.</summary>
    sealed class LoopDispatcherProvider : IDispatcherProvider
    {
        readonly UiLoop loop;

        public LoopDispatcherProvider(UiLoop loop)
        {
            this.loop = loop;
        }

        public IDispatcher GetForCurrentThread() => loop.IsLoopThread ? loop.Dispatcher : null;
    }
}
