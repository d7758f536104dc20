// Stands in for the Android device that runs the app: its screen and touch, as a console program. It starts the app as
// Android does (the [Application] class, then the main launcher activity, on the UI thread), then shows the current
// page (and any modal on top) as numbered text lines and takes commands on stdin:
//   tap N | type N TEXT | pick N ITEM | back | show | wait [SECONDS] | quit
// Alerts, action sheets, prompts and the media picker are printed and answered by the next line (quit still quits). Piped input makes a
// scripted run; each command waits until the app has settled, but not for its timers that fire a second or more later: a
// person's repeated taps on one line come at once (the app counts them within a few seconds; lines given together, piped
// or pasted, run so; a `wait` between spaces them), while any other command first lets those timers fire.
//   dotnet run --project stubs/Device -- <datafolder>
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AndroidStandIn;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DeviceStandIn
{
    public static class Program
    {
        static UiLoop loop;
        static Screen screen;
        static MauiAppCompatActivity activity;
        static readonly bool echo = Console.IsInputRedirected;
        static readonly object outGate = new object();

        public static int Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "device-data");
            Directory.CreateDirectory(dataFolder);
            Android.OS.Environment.DeviceRoot = dataFolder;
            var appPackage = args.Length > 1 ? args[1] : null;
            if (appPackage != null)
                PlatformServices.AppPackageFolder = Path.GetFullPath(appPackage);

            var (applicationType, activityType) = FindApp();
            Print($"[Device] data folder {Android.OS.Environment.DeviceRoot}; starting {applicationType.FullName}, {activityType.FullName}");
            Phone.Print = Print;
            HttpActivity.Start();

            loop = new UiLoop();
            loop.UnhandledException += ex => Print("[Device] unhandled exception on the UI thread (Android would stop the app): " + ex);
            screen = new Screen(() => Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault());
            var reader = new Thread(ReadCommands) { IsBackground = true, Name = "Device input" };
            loop.Run(() =>
            {
                try
                {
                    var app = (MauiApplication)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                    app.OnCreate();
                    activity = (MauiAppCompatActivity)Activator.CreateInstance(activityType);
                    activity.PerformCreate(null);
                    activity.PerformStart();
                    activity.PerformResume();
                }
                finally
                {
                    // Even when the start fails (the failure is printed), the user can still read the screen and quit.
                    reader.Start();
                }
            });
            return 0;
        }

        /// <summary>The app's [Application] class and its main launcher activity, from the assemblies beside this program that build on Android.</summary>
        static (Type application, Type activity) FindApp()
        {
            var types = new List<Type>();
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(path);
                    if (name.Name == "Mono.Android")
                        continue;
                    var assembly = Assembly.Load(name);
                    if (assembly.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android"))
                        types.AddRange(assembly.GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types.AddRange(ex.Types.Where(t => t != null));
                }
                catch (Exception)
                {
                }
            }
            var application = types.FirstOrDefault(t => !t.IsAbstract && typeof(MauiApplication).IsAssignableFrom(t) && t.GetCustomAttribute<Android.App.ApplicationAttribute>() != null)
                ?? throw new InvalidOperationException("No [Application] MauiApplication class in the app.");
            var activity = types.FirstOrDefault(t => !t.IsAbstract && typeof(MauiAppCompatActivity).IsAssignableFrom(t) && t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No main launcher activity in the app.");
            return (application, activity);
        }

        static void Print(string text)
        {
            lock (outGate)
            {
                Console.Out.Write(text.EndsWith("\n") ? text : text + "\n");
                Console.Out.Flush();
            }
        }

        static void OnUi(Action action) => loop.Send(_ => action(), null);

        static void ReadCommands()
        {
            new Thread(ReadInput) { IsBackground = true, Name = "Device stdin" }.Start();
            string lastTap = null;
            try
            {
                while (true)
                {
                    // A tap that the next line already repeats follows at once, as a person's repeated taps do.
                    if (lastTap != null && PeekLine() == lastTap)
                        WaitLoop(TimeSpan.FromSeconds(5));
                    else
                        WaitSettled(TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(1));
                    var question = Phone.NextQuestion;
                    if (question != null)
                    {
                        Print(Describe(question));
                        var answer = ReadLine();
                        if (answer == null || answer.Trim() == "quit")
                            break;
                        AnswerQuestion(question, answer);
                        lastTap = null;
                        continue;
                    }
                    string shown = null;
                    OnUi(() => shown = screen.Render());
                    Print(shown);
                    var line = ReadLine()?.Trim();
                    var repeatTap = line != null && line == lastTap;
                    lastTap = line != null && line.StartsWith("tap ") ? line : null;
                    if (!repeatTap && !loop.IsIdle(TimeSpan.Zero, TimeSpan.FromSeconds(3)))
                        WaitSettled(TimeSpan.FromSeconds(20));
                    if (line == null || !Execute(line))
                        break;
                }
            }
            catch (Exception ex)
            {
                Print("[Device] " + ex);
            }
            Quit();
        }

        static readonly Queue<string> input = new Queue<string>();
        static bool inputEnded;

        /// <summary>Reads stdin ahead, so that lines given at once (piped or pasted) are seen at once.</summary>
        static void ReadInput()
        {
            while (true)
            {
                var line = Console.In.ReadLine();
                lock (input)
                {
                    if (line == null)
                        inputEnded = true;
                    else
                        input.Enqueue(line);
                    Monitor.PulseAll(input);
                }
                if (line == null)
                    return;
            }
        }

        /// <summary>The next line if it has already been given, trimmed; else null.</summary>
        static string PeekLine()
        {
            lock (input)
                return input.Count > 0 ? input.Peek().Trim() : null;
        }

        static string ReadLine()
        {
            string line;
            lock (input)
            {
                if (!echo && input.Count == 0)
                    Console.Out.Write("> ");
                while (input.Count == 0 && !inputEnded)
                    Monitor.Wait(input);
                line = input.Count > 0 ? input.Dequeue() : null;
            }
            if (echo && line != null)
                Print("> " + line);
            return line;
        }

        static string Describe(PhoneQuestion q)
        {
            var text = $"-- {q.What}{(string.IsNullOrEmpty(q.Title) ? "" : ": " + q.Title)} --\n";
            if (!string.IsNullOrEmpty(q.Message))
                text += q.Message + "\n";
            if (q.Kind == PhoneQuestionKind.Choice)
            {
                for (int i = 0; i < q.Choices.Count; i++)
                    text += $"{i + 1,3} {q.Choices[i]}\n";
                text += "(answer with a number or a button's text)";
            }
            else
            {
                if (!string.IsNullOrEmpty(q.Placeholder))
                    text += $"(placeholder: {q.Placeholder})\n";
                if (!string.IsNullOrEmpty(q.InitialValue))
                    text += $"(it holds: {q.InitialValue})\n";
                text += "(answer with a line of text)";
            }
            return text;
        }

        static void AnswerQuestion(PhoneQuestion q, string answer)
        {
            if (q.Kind == PhoneQuestionKind.Text)
            {
                q.AnswerText(q.What == "Prompt" && answer.Trim() == "<cancel>" ? null : answer);
                return;
            }
            var a = answer.Trim();
            var index = q.Choices.ToList().FindIndex(c => string.Equals(c, a, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && int.TryParse(a, out var k) && k >= 1 && k <= q.Choices.Count)
                index = k - 1;
            if (index < 0)
            {
                Print("[Device] no such button; answer with a number from 1 to " + q.Choices.Count);
                return;
            }
            q.Choose(index);
        }

        /// <returns>false to stop.</returns>
        static bool Execute(string line)
        {
            if (line.Length == 0)
                return true;
            var parts = line.Split(' ', 3, StringSplitOptions.None);
            var verb = parts[0].ToLowerInvariant();
            string note = null;
            try
            {
                switch (verb)
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "show":
                        return true;
                    case "back":
                        if (activity == null)
                            throw new UserError("The app has no activity.");
                        OnUi(() =>
                        {
                            Touch();
                            activity.OnBackPressed();
                            if (activity.IsFinishing)
                                note = "[Device] the activity finished (the app left the screen)";
                        });
                        if (activity.IsFinishing)
                        {
                            Print(note);
                            return false;
                        }
                        break;
                    case "wait":
                        var seconds = parts.Length > 1 && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1;
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        break;
                    case "tap":
                        OnUi(() => { Touch(); note = screen.Tap(Number(parts)); });
                        break;
                    case "type":
                        var text = line.Split(' ', 3).Length > 2 ? line.Split(' ', 3)[2] : "";
                        OnUi(() => { Touch(); note = screen.Type(Number(parts), text); });
                        break;
                    case "pick":
                        if (parts.Length < 3)
                            throw new UserError("pick N ITEM");
                        OnUi(() => { Touch(); note = screen.Pick(Number(parts), parts[2].Trim()); });
                        break;
                    case "help":
                    default:
                        note = "Commands: tap N | type N TEXT | pick N ITEM | back | show | wait [SECONDS] | quit";
                        break;
                }
            }
            catch (UserError ex)
            {
                note = ex.Message;
            }
            catch (Exception ex) when (ex.InnerException is UserError ue)
            {
                note = ue.Message;
            }
            if (note != null)
                Print(note);
            return true;
        }

        static int Number(string[] parts)
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out var n))
                throw new UserError("Give the line's number.");
            return n;
        }

        /// <summary>A finger goes down on the screen: the activity sees the touch first (MainActivity hides the keyboard).</summary>
        static void Touch()
        {
            var now = Environment.TickCount64;
            activity?.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(now, now, Android.Views.MotionEventActions.Down, 0, 0, 0));
        }

        /// <summary>
        /// Waits until the UI loop has been idle a while, no worker thread is busy and no HTTP request is out; or until a
        /// question is asked. Timers due within 3 s are waited for; with <paramref name="timersShorterThan"/>, only those of a
        /// shorter interval.
        /// </summary>
        static void WaitSettled(TimeSpan max, TimeSpan? timersShorterThan = null)
        {
            var watch = Stopwatch.StartNew();
            var quietSince = -1L;
            while (watch.Elapsed < max)
            {
                if (Phone.NextQuestion != null && loop.IsIdle(TimeSpan.FromMilliseconds(100), TimeSpan.Zero))
                    return;
                ThreadPool.GetMaxThreads(out var maxWorkers, out _);
                ThreadPool.GetAvailableThreads(out var freeWorkers, out _);
                var settled = loop.IsIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(3), timersShorterThan) &&
                    maxWorkers - freeWorkers == 0 && ThreadPool.PendingWorkItemCount == 0 && HttpActivity.InFlight == 0;
                if (!settled)
                    quietSince = -1;
                else if (quietSince < 0)
                    quietSince = watch.ElapsedMilliseconds;
                else if (watch.ElapsedMilliseconds - quietSince >= 300)
                    return;
                Thread.Sleep(25);
            }
        }

        /// <summary>Waits only until the UI loop has run what is queued now and what that queues in turn.</summary>
        static void WaitLoop(TimeSpan max)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < max && !loop.IsIdle(TimeSpan.FromMilliseconds(50), TimeSpan.Zero))
                Thread.Sleep(10);
        }

        static void Quit()
        {
            // Android pauses, stops and destroys the activity; a UI thread that no longer answers is not waited for.
            using var done = new ManualResetEventSlim();
            loop.Post(() =>
            {
                try
                {
                    if (activity == null)
                        return;
                    if (!activity.IsFinishing)
                        activity.Finish();
                    activity.PerformPause();
                    activity.PerformStop();
                    activity.PerformDestroy();
                }
                catch (Exception ex)
                {
                    Print("[Device] " + ex.Message);
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(15)))
            {
                Print("[Device] the UI thread does not answer; stopped");
                Environment.Exit(1);
            }
            Print("[Device] stopped");
            loop.Quit();
        }
    }

    /// <summary>Counts the HTTP requests the app has out, from the runtime's own diagnostics.</summary>
    static class HttpActivity
    {
        static int inFlight;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start() => DiagnosticListener.AllListeners.Subscribe(new Listeners());

        sealed class Listeners : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Events(), (name, _, _) => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        sealed class Events : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref inFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref inFlight);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
