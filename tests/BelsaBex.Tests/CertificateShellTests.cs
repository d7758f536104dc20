/*
 * Drives the certificate screens as a user would, all on the test thread. TestUi.Start puts in
 * place a dispatcher and main thread that run work at once, and makes one App with its window on
 * the first call. Tests build pages, send taps and clicks to the handler methods the screen would
 * call, and answer pop-ups by popping the PickerView and handing it the choice. CreateInShell
 * makes a certificate through the create overview and waits for the shell that replaces it.
 * OpenList, Search and RowMenu reach a certificate through the list. Work the app finishes on its
 * own tasks is waited for by polling with WaitFor.
 */
using System.Reflection;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;
using BelsaBex.Views.Generic;
using BelsaBex.Views.Generic.Modal;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Xunit;

namespace BelsaBex.Tests
{
    // The certificate jobs as a user runs them in the app's window: a new certificate made from the overview of
    // the shell's create mode, the list's column sort and search, and the row menu's open, copy, copy as EIC and
    // delete, answered in the app's own pop-ups; moving through an opened certificate's pages; validating from
    // the overview. Taps and clicks go to the handlers the way the screen sends them.
    [Collection("AppDatabase")]
    public class CertificateShellTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Start runs before every test.
        /// </summary>
        public CertificateShellTests(AppDatabaseFixture db) => TestUi.Start();

        /// <summary>
        /// Only valid once Start has made the App the current application.
        /// </summary>
        static App App => (App)Application.Current;

        /// <summary>New Certificate: the type and the client chosen, then Create Certificate on the overview.</summary>
        static async Task<CertificateShell> CreateInShell(string type, string jobNo = null)
        {
            // A saved client is needed because the certificate's client_id is set from its id
            // below.
            var client = new client { name = "Acme Ltd", address1 = "1 High St", town = "Leeds", postcode = "LS1 1AA" };
            client.Save(true, true);
            // A certificate with no stored id opens the shell in create mode, with only the create
            // overview page.
            var creating = new CertificateShell(new certificate { Version = "18.2" });
            App.Page = creating;
            Assert.True(creating.ViewModel.CreateMode);
            Assert.Equal("Create New Certificate", Assert.Single(creating.ViewModel.Pages).PageTitle);
            var cert = creating.ViewModel.Certificate;
            // The type must match exactly one of the types the create page offers.
            cert.TypeString = Assert.Single(creating.ViewModel.CertificateTypes, t => t == type);
            // Without a given job number, "SH-" plus eight hex characters of a new GUID keeps it
            // apart from other tests' certificates.
            cert.JobNo = jobNo ?? "SH-" + Guid.NewGuid().ToString("N")[..8];
            cert.client_id = client.id;
            cert.ClientIsInstallation = "Yes";

            // The click on the overview's button stores the certificate and replaces the shell.
            Click(creating.ViewModel.Pages[0].View, "Create Certificate");
            // Waits for the App's page to become a shell other than the create-mode one.
            var shell = await TestUi.WaitFor(() => App.Page is CertificateShell s && s != creating ? s : null);
            Assert.True(shell.ViewModel.EditMode);
            return shell;
        }

        /// <summary>
        /// Sends the click through IButtonController, the same call the platform button makes.
        /// First throws if no button has that text.
        /// </summary>
        static void Click(Element root, string text) =>
            ((IButtonController)root.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == text)).SendClicked();

        /// <summary>
        /// First throws when nothing matches, so a call with its result unused serves as an
        /// assertion that the element exists.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
            root.GetVisualTreeDescendants().OfType<T>().First(match);

        /// <summary>The certificate list on a 1280 x 800 screen, once it has loaded.</summary>
        static async Task<(CertificateList page, CertificateListViewModel vm)> OpenList()
        {
            var list = new CertificateList();
            ((IView)list).Arrange(new Microsoft.Maui.Graphics.Rect(0, 0, 1280, 800));
            var vm = (CertificateListViewModel)list.BindingContext;
            App.Page = list;
            // Waits until the view model holds the loaded certificates and is no longer loading.
            await TestUi.WaitFor(() => vm.OriginalCertificates != null && !vm.Loading ? vm : null);
            Assert.True(vm.PerPage > 0);
            return (list, vm);
        }

        /// <summary>The list narrowed to the certificate's reference, as typed in the search box.</summary>
        static async Task<CertificateList> Search(certificate cert)
        {
            var (list, vm) = await OpenList();
            // Setting Search filters the list at once, so the single result can be checked
            // straight away.
            vm.Search = cert.job_no;
            Assert.Equal(cert.id, Assert.Single(vm.Certificates).id);
            return list;
        }

        /// <summary>A tap on the certificate's row, then a choice in the row menu.</summary>
        static async Task RowMenu(CertificateList list, int certificateId, string action)
        {
            // The row is the grid bound to this certificate that carries a gesture recogniser, so
            // other grids bound to the same certificate are skipped.
            TestUi.Tap(Find<Grid>(list, g => g.BindingContext is certificate c && c.id == certificateId && g.GestureRecognizers.Count > 0));
            await TestUi.Answer(action);
        }

        [Fact]
        public async Task NewEicrAndEicOpenFromTheListAndMoveOnePageAtATime()
        {
            var eicr = (await CreateInShell("EICR (Amd 2 - 2022)")).ViewModel.Certificate;
            var eic = (await CreateInShell("EIC (Amd 2 - 2022)")).ViewModel.Certificate;
            // The stored type comes from the text picked on the create page.
            Assert.Equal(CertificateType.EIC, AppSettings.Database.Find<certificate>(eic.id).type);

            var (_, vm) = await OpenList();
            Assert.Contains(vm.Certificates, c => c.id == eicr.id);
            Assert.Contains(vm.Certificates, c => c.id == eic.id);
            await RowMenu(await Search(eic), eic.id, "Open Certificate");
            var shell = await TestUi.WaitFor(() => App.Page as CertificateShell);
            Assert.Equal(eic.id, shell.ViewModel.Certificate.id);
            Assert.Equal("Certificate Overview", shell.ViewModel.CurrentPage.PageTitle);
            Assert.Contains(shell.ViewModel.Pages, p => p.PageTitle == "Design");
            // An EIC gets a Design page and no Observations page.
            Assert.DoesNotContain(shell.ViewModel.Pages, p => p.PageTitle == "Observations");

            // The next-page label moves the shell on one page and puts that page's view in
            // page_host.
            TestUi.Tap(Find<Label>(shell, l => l.Text == "Installation Details >"));
            Assert.Equal(1, shell.ViewModel.CurrentIndex);
            Assert.Same(shell.ViewModel.Pages[1].View, ((ContentView)shell.FindByName("page_host")).Content);
            TestUi.Tap(Find<Label>(shell, l => l.Text == "< Certificate Overview"));
            Assert.Equal(0, shell.ViewModel.CurrentIndex);
        }

        [Fact]
        public async Task AutoReferenceKeepsItsWidthWhenTheNumberCarries()
        {
            // With auto reference on, a new certificate takes the next number and the stored
            // number moves on.
            AppSettings.SetSetting("auto_ref", "Yes");
            AppSettings.SetSetting("ref_next_number", "0099");
            try
            {
                await CreateInShell("EICR (Amd 2 - 2022)");
                // After 0099 comes 0100: the four-digit width is kept when the number carries.
                Assert.Equal("0100", await TestUi.WaitFor(() => AppSettings.GetSetting("ref_next_number") is var next && next != "0099" ? next : null));
            }
            finally
            {
                // Only auto_ref is set back here; ref_next_number keeps its new value.
                AppSettings.SetSetting("auto_ref", "");
            }
        }

        [Fact]
        public async Task ListSortsByTappedColumnBothWaysAndSearchesByReference()
        {
            // A prefix of "SO" plus six hex characters marks the two certificates, so the search
            // returns only these.
            var prefix = "SO" + Guid.NewGuid().ToString("N")[..6];
            var first = (await CreateInShell("EICR (Amd 2 - 2022)", prefix + "-B")).ViewModel.Certificate;
            var second = (await CreateInShell("EIC (Amd 2 - 2022)", prefix + "-A")).ViewModel.Certificate;
            // The two references in ascending order, -A then -B.
            var ours = new[] { first.job_no, second.job_no }.Order().ToArray();

            var (list, vm) = await OpenList();
            vm.Search = prefix;
            List<string> Shown() => vm.Certificates.Select(c => c.job_no).ToList();
            // Before any column is tapped, the -A certificate (created second) comes before the -B
            // one.
            Assert.Equal(new[] { second.job_no, first.job_no }, Shown());
            var reference = (Label)list.FindByName("RefCol");
            // The first tap sorts by reference ascending and marks the header with ▲. A second tap
            // reverses it and shows ▼.
            TestUi.Tap(reference);
            Assert.Equal(ours, Shown());
            Assert.Equal("Cert. Ref. ▲", reference.Text);
            TestUi.Tap(reference);
            Assert.Equal(ours.Reverse(), Shown());
            Assert.Equal("Cert. Ref. ▼", reference.Text);
            // The other columns carry no marker.
            Assert.Equal("Last Updated", ((Label)list.FindByName("ModifiedCol")).Text);

            // An upper-case search still finds the reference, and the sort marker stays.
            vm.Search = first.job_no.ToUpper();
            Assert.Equal(first.id, Assert.Single(vm.Certificates).id);
            Assert.Equal("Cert. Ref. ▼", reference.Text);
        }

        [Fact]
        public async Task SortByClientFollowsTheClientsNameWhenTheSearchMatchedTheReference()
        {
            var prefix = "SC" + Guid.NewGuid().ToString("N")[..6];
            // The client names run opposite to the references: Zeta has -1 and Alpha has -2.
            foreach (var (name, jobNo) in new[] { ("Zeta Ltd", prefix + "-1"), ("Alpha Ltd", prefix + "-2") })
            {
                var client = new client { name = name, address1 = "1 High St", town = "Leeds", postcode = "LS1 1AA" };
                client.Save(true, true);
                Assert.True(await new certificate { type = CertificateType.EICR, Version = "18.2", job_no = jobNo, client_id = client.id }.Create());
            }

            var (list, vm) = await OpenList();
            vm.Search = prefix;
            TestUi.Tap((Label)list.FindByName("ClientCol"));
            // Sorting by client puts Alpha's -2 first, though the search matched on the
            // references.
            Assert.Equal(new[] { prefix + "-2", prefix + "-1" }, vm.Certificates.Select(c => c.job_no));
        }

        [Fact]
        public async Task ASearchThatFindsNothingShowsTheEmptyMessage()
        {
            // At least one certificate exists, so the message comes from the search finding
            // nothing.
            Assert.True(await new certificate { type = CertificateType.EICR, Version = "18.2", job_no = "EM-1" }.Create());
            var (list, vm) = await OpenList();
            vm.Search = "nothing-" + Guid.NewGuid().ToString("N");
            // The message's parent grid is shown.
            Assert.True(Find<Label>(list, l => l.Text == "You currently have no certificates").Parent is Grid { IsVisible: true });
        }

        [Fact]
        public async Task CopyAndCopyAsEicOpenNewCertificatesOfTheirType()
        {
            var eicr = (await CreateInShell("EICR (Amd 2 - 2022)")).ViewModel.Certificate;
            // The report's observation is there to show which copy keeps it.
            eicr.AddObservation();
            List<observation> Observations(certificate cert) => AppSettings.Database.Table<observation>().Where(e => e.certificate_id == cert.id).ToList();

            await RowMenu(await Search(eicr), eicr.id, "Copy Certificate");
            await TestUi.Answer("Yes");
            // The copy opens in a new shell with a new id, the same job number and the observation
            // copied.
            var copy = (await TestUi.WaitFor(() => App.Page as CertificateShell)).ViewModel;
            Assert.NotEqual(eicr.id, copy.Certificate.id);
            Assert.Equal(eicr.job_no, copy.Certificate.job_no);
            Assert.Contains(copy.Pages, p => p.PageTitle == "Observations");
            Assert.Single(Observations(copy.Certificate));

            var list = (await OpenList()).page;
            ((CertificateListViewModel)list.BindingContext).Search = eicr.ExternalReference;
            await RowMenu(list, eicr.id, "Copy to EIC A2");
            await TestUi.Answer("Yes");
            // Waits for a shell whose view model differs from the first copy's.
            var asEic = (await TestUi.WaitFor(() => App.Page is CertificateShell s && s.ViewModel != copy ? s : null)).ViewModel;
            Assert.Equal(CertificateType.EIC, AppSettings.Database.Find<certificate>(asEic.Certificate.id).type);
            Assert.Contains(asEic.Pages, p => p.PageTitle == "Design");
            Assert.DoesNotContain(asEic.Pages, p => p.PageTitle == "Observations");
            // The EIC keeps none of the report's observations and only its own schedule's results.
            Assert.Empty(Observations(asEic.Certificate));
            // Ids of every item of the EIC 18.2 schedule, in order.
            var eicItems = AppSettings.Database.Table<schedule_item>().Where(e => e.type == ScheduleType.EIC18_2).ToList().Select(e => e.id).Order();
            // The EIC's stored results are exactly one for each of those items.
            Assert.Equal(eicItems, AppSettings.Database.Table<schedule_result>().Where(e => e.certificate_id == asEic.Certificate.id).ToList().Select(e => e.schedule_item_id).Order());
            // The report it was copied from is still an EICR.
            Assert.Equal(CertificateType.EICR, AppSettings.Database.Find<certificate>(eicr.id).type);
        }

        [Fact]
        public void AStoredPdfIsShownFromItsOwnPathOnAndroid()
        {
            var path = Path.Combine(FileManager.PDFFolder, "cert12.pdf");
            // The current device is kept so the finally block can put it back for the other tests.
            var device = DeviceInfo.Current;
            // DeviceInfo's internal SetCurrent swaps in a proxy that reports Android.
            typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { DispatchProxy.Create<IDeviceInfo, TestUi.OnAndroid>() });
            try
            {
                var page = new ViewPDF(new document { uri = path }, null);
                // On Android the PDF view is given the stored file's own path.
                Assert.Equal(path, page.GetVisualTreeDescendants().OfType<Maui.PDFView.PdfView>().Single().Uri);
            }
            finally
            {
                typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { device });
            }
        }

        [Fact]
        public async Task ValidateButtonNamesTheFirstBlankPage()
        {
            var shell = await CreateInShell("EICR (Amd 2 - 2022)");
            // No validation has run yet on the new certificate.
            Assert.False(shell.ViewModel.HasValidationInfo);

            var overview = shell.ViewModel.Pages[0].View;
            Click(overview, "Validate");

            Assert.True(shell.ViewModel.HasValidationInfo);
            Assert.False(shell.ViewModel.ValidationInfo.ValidationPassed);
            // The first blank page the new certificate reaches is the installation details, and
            // the message starts with its name.
            Assert.StartsWith("Details of installation", shell.ViewModel.ValidationInfo.ValidationMessage);
            // Find throws unless a visible label on the overview shows the message.
            Find<Label>(overview, l => l.Text == shell.ViewModel.ValidationInfo.ValidationMessage && l.IsVisible);
        }

        [Fact]
        public async Task NumberOfSourcesAddsAndRemovesAdditionalSuppliesWithTheirPages()
        {
            var shell = await CreateInShell("EICR (Amd 2 - 2022)");
            var pages = shell.ViewModel.Pages.Count;
            // A page index is set before the change to check it is kept.
            shell.ViewModel.CurrentIndex = 4;

            // Going from one source to three adds two additional supplies, and their pages with
            // them: four more pages in all.
            shell.ChangeAdditionalSupply(1, 3);
            Assert.Equal(pages + 4, shell.ViewModel.Pages.Count);
            Assert.Contains(shell.ViewModel.Pages, p => p.PageTitle == "Additional Supply 2: Particulars of Installation");
            Assert.Equal(4, shell.ViewModel.CurrentIndex);

            // Reopening from the database shows the two supplies were stored.
            var reopened = new CertificateShell(AppSettings.Database.Find<certificate>(shell.ViewModel.Certificate.id));
            Assert.Equal(2, reopened.ViewModel.Certificate.additional_supplies.Count);
            // Going back to one source removes both supplies' pages and their stored rows, leaving
            // only the main supply.
            reopened.ChangeAdditionalSupply(3, 1);
            Assert.Equal(pages, reopened.ViewModel.Pages.Count);
            Assert.Empty(AppSettings.Database.Table<supply>().Where(e => e.certificate_id == shell.ViewModel.Certificate.id && e.id != shell.ViewModel.Certificate.main_supply_id).ToList());
        }

        [Fact]
        public async Task DeleteAsksTwiceThenTheCertificateLeavesTheList()
        {
            var cert = (await CreateInShell("EIC (Amd 2 - 2022)")).ViewModel.Certificate;

            var list = await Search(cert);
            var vm = (CertificateListViewModel)list.BindingContext;
            await RowMenu(list, cert.id, "Delete Certificate");
            // Yes answers the first question; Keep at the second leaves the certificate stored.
            await TestUi.Answer("Yes");
            await TestUi.Answer("Keep");
            Assert.NotNull(AppSettings.Database.Find<certificate>(cert.id));

            await RowMenu(list, cert.id, "Delete Certificate");
            await TestUi.Answer("Yes");
            // Delete at the second question removes it.
            await TestUi.Answer("Delete");
            // Waits until the list's own task has taken the row out.
            await TestUi.WaitFor(() => vm.Certificates.Any(c => c.id == cert.id) ? null : "gone");
            Assert.Null(AppSettings.Database.Find<certificate>(cert.id));
        }
    }

    /// <summary>
    /// The app's window on the test's thread: the main thread and the dispatcher run work at once, the App (with
    /// its resources) is the current application with its one window, and the app's pop-ups are answered here.
    /// </summary>
    static partial class TestUi
    {
        public static void Start()
        {
            // Dispatched work runs at once on the calling thread.
            DispatcherProvider.SetCurrent(new Inline());
            // The internal hook makes code that asks whether it is on the main thread get true,
            // and work sent to the main thread run at once.
            SetInternal(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => true), (Action<Action>)(a => a()));
            // Only the first call builds the App. Later calls keep the same App and window and
            // only put the dispatcher and main thread back.
            if (Application.Current is not App)
            {
                // Version tracking and device info are replaced with default proxies before new
                // App() runs, so anything read from them gets default values.
                SetInternal(typeof(VersionTracking), "SetDefault", DispatchProxy.Create<IVersionTracking, Defaults>());
                SetInternal(typeof(DeviceInfo), "SetCurrent", DispatchProxy.Create<IDeviceInfo, Defaults>());
                var app = new App();
                Application.Current = app;
                ((IApplication)app).CreateWindow(null);
                WatchModals(app.Windows[0]);
            }
        }

        /// <summary>
        /// Calls a non-public static method by name; if the name is not found the call throws.
        /// </summary>
        static void SetInternal(Type type, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args);

        /// <summary>A tap on the view, as the screen sends it to the view's tap recognizers.</summary>
        public static void Tap(View view)
        {
            // SendTapped is looked up with any visibility.
            var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!;
            // Each tap recogniser on the view gets the tap, with the view as sender. A view with
            // none is left untouched.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                send.Invoke(tap, new object[] { view, null });
        }

        /// <summary>
        /// Polls until the screen gets there; patient (30 s), as a slow or busy machine can take seconds. A look that meets
        /// a list the app's own task is changing just then (InvalidOperationException) looks again.
        /// </summary>
        public static async Task<T> WaitFor<T>(Func<T> get) where T : class
        {
            // The deadline is 30 s from the first look, with 20 ms between looks.
            for (var until = DateTime.UtcNow.AddSeconds(30); ; await Task.Delay(20))
            {
                try
                {
                    // A null result means the screen is not there yet.
                    if (get() is T found)
                        return found;
                }
                catch (InvalidOperationException) when (DateTime.UtcNow < until)
                {
                }
                if (DateTime.UtcNow >= until)
                    throw new TimeoutException("The screen did not get there");
            }
        }

        /// <summary>Picks the choice in the pop-up on top (its dismiss button too), as a tap on it would.</summary>
        public static async Task Answer(string choice)
        {
            var navigation = ((App)Application.Current).Page.Navigation;
            // Waits for a picker pop-up on top of the App page's navigation.
            var picker = await WaitFor(() => Shown<PickerView>(navigation));
            var vm = (PickerViewViewModel)picker.BindingContext;
            // The dismiss text counts as the dismiss button (index -1) only while that button is
            // shown. Otherwise the choice is looked up among the items, where a missing one gives
            // -1 too.
            var index = vm.Dismiss == choice && vm.ShowDismiss ? -1 : vm.Items.IndexOf(choice);
            // Fails the test when the choice is neither an item nor the shown dismiss button.
            Assert.True(index >= 0 || vm.Dismiss == choice, choice + " is not offered");
            // The pop-up is taken off the stack before its choice is sent, so anything the choice
            // opens next is not left under it.
            await navigation.PopModalAsync(false);
            picker.SelectedEvent(picker, index);
        }

        /// <summary>
        /// Answers the page's own prompt (DisplayPromptAsync) as a line typed into it would: a page with no platform
        /// keeps the prompt among its pending actions, so the answer goes to the prompt's arguments there.
        /// </summary>
        public static async Task AnswerPrompt(Page page, string text)
        {
            // The page's private list of pending actions, where the prompt waits.
            var pending = (List<Action>)typeof(Page).GetField("_pendingActions", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(page);
            // The prompt is the pending action whose target has an "args" field holding
            // PromptArguments.
            var asked = await WaitFor(() => pending.FirstOrDefault(a => a.Target?.GetType().GetField("args")?.GetValue(a.Target) is PromptArguments));
            // Removing it keeps the prompt from being shown later, after it has been answered
            // here.
            pending.Remove(asked);
            ((PromptArguments)asked.Target.GetType().GetField("args").GetValue(asked.Target)).SetResult(text);
        }

        /// <summary>
        /// DispatchDelayed ignores the delay and runs the action at once. Timers come from Ticker.
        /// </summary>
        internal sealed class Inline : IDispatcher, IDispatcherProvider
        {
            public bool IsDispatchRequired => false;
            public bool Dispatch(Action action) { action(); return true; }
            public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
            public IDispatcherTimer CreateTimer() => new Ticker();
            public IDispatcher GetForCurrentThread() => this;
        }

        sealed class Ticker : IDispatcherTimer
        {
            System.Threading.Timer timer;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            /// <summary>
            /// A timer counts as running while it holds a System.Threading.Timer.
            /// </summary>
            public bool IsRunning => timer != null;
            public event EventHandler Tick;
            public void Start()
            {
                lock (Tickers)
                    Tickers.Add(this);
                // Registered first so StopTimers can find it. A one-shot timer stops itself before
                // it raises Tick. The first tick comes after Interval, then every Interval if
                // repeating.
                timer = new System.Threading.Timer(_ => { if (!IsRepeating) Stop(); Tick?.Invoke(this, EventArgs.Empty); }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }
            public void Stop()
            {
                // Stop also runs from a one-shot timer's own callback on a thread-pool thread,
                // which is why it takes the Tickers lock.
                timer?.Dispose();
                timer = null;
                lock (Tickers)
                    Tickers.Remove(this);
            }

            /// <summary>Stops the timer and waits for a tick that is running now.</summary>
            public void StopAndWait()
            {
                // The exchange takes the timer out in one step, so a Stop running in a tick at the
                // same time finds null and does not dispose it twice.
                var running = Interlocked.Exchange(ref timer, null);
                lock (Tickers)
                    Tickers.Remove(this);
                using var done = new ManualResetEvent(false);
                // Dispose with a wait handle signals once every running callback has finished. The
                // wait is capped at 10 s.
                if (running != null && running.Dispose(done))
                    done.WaitOne(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>The timers the app's pages started and that have not stopped.</summary>
        static readonly HashSet<Ticker> Tickers = new();

        /// <summary>Stops the timers the test's pages left running (TestUi.End): their pages are gone.</summary>
        static void StopTimers()
        {
            // The timers are copied under the lock and stopped outside it. StopAndWait may wait
            // for a tick whose Stop needs the same lock, so holding it here would leave both
            // waiting.
            Ticker[] left;
            lock (Tickers)
                left = Tickers.ToArray();
            foreach (var ticker in left)
                ticker.StopAndWait();
        }

        public class Defaults : DispatchProxy
        {
            /// <summary>
            /// Every member of the proxied interface returns the default of its value type, or null
            /// for reference types and void.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        /// <summary>The defaults, on an Android device.</summary>
        public class OnAndroid : Defaults
        {
            /// <summary>
            /// Only the Platform getter is answered differently; everything else keeps the
            /// defaults.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "get_Platform" ? DevicePlatform.Android : base.Invoke(method, args);
        }
    }
}
