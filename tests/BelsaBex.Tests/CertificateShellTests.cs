using System.Reflection;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;
using BelsaBex.Views.Generic;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Xunit;

namespace BelsaBex.Tests
{
    // The certificate jobs as the editor and the list run them: a new certificate made in the shell's create mode,
    // the list's column sort and search, moving through an opened certificate's pages, copies opened in the shell,
    // validation from the overview's button, delete. The pages are built as the app builds them; taps and clicks
    // go to their handlers as the screen sends them.
    [Collection("AppDatabase")]
    public class CertificateShellTests
    {
        public CertificateShellTests(AppDatabaseFixture db) => TestUi.Start();

        static async Task<certificate> CreateInShell(string type)
        {
            var shell = new CertificateShell(new certificate { Version = "18.2" });
            Assert.True(shell.ViewModel.CreateMode);
            Assert.Equal("Create New Certificate", Assert.Single(shell.ViewModel.Pages).PageTitle);
            var cert = shell.ViewModel.Certificate;
            cert.TypeString = Assert.Single(shell.ViewModel.CertificateTypes, t => t == type);
            cert.job_no = "SH-" + Guid.NewGuid().ToString("N")[..8];
            Assert.True(await cert.Create());
            return cert;
        }

        static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
            root.GetVisualTreeDescendants().OfType<T>().First(match);

        [Fact]
        public async Task NewEicrAndEicOpenWithTheirOwnPagesAndMoveOnePageAtATime()
        {
            var eicr = await CreateInShell("EICR (Amd 2 - 2022)");
            var eic = await CreateInShell("EIC (Amd 2 - 2022)");

            var shell = new CertificateShell(AppSettings.Database.Find<certificate>(eic.id));
            var vm = shell.ViewModel;
            Assert.True(vm.EditMode);
            Assert.Equal("Certificate Overview", vm.CurrentPage.PageTitle);
            Assert.Contains(vm.Pages, p => p.PageTitle == "Design");
            Assert.Contains(vm.Pages, p => p.IsBoard);

            TestUi.Tap(Find<Label>(shell, l => l.Text == "Installation Details >"));
            Assert.Equal(1, vm.CurrentIndex);
            Assert.Same(vm.Pages[1].View, ((ContentView)shell.FindByName("page_host")).Content);
            Assert.Equal("Certificate Overview", vm.PrevTitle);

            var eicrPages = new CertificateShell(AppSettings.Database.Find<certificate>(eicr.id)).ViewModel.Pages;
            Assert.Contains(eicrPages, p => p.PageTitle == "Observations");
            Assert.DoesNotContain(eicrPages, p => p.PageTitle == "Design");
        }

        [Fact]
        public async Task ListSortsByTappedColumnBothWaysAndSearchesByReference()
        {
            var first = await CreateInShell("EICR (Amd 2 - 2022)");
            var second = await CreateInShell("EIC (Amd 2 - 2022)");
            var ours = new[] { first.job_no, second.job_no }.Order().ToArray();

            var list = new CertificateList();
            var vm = (CertificateListViewModel)list.BindingContext;
            vm.PerPage = 1000;
            vm.UpdateList();
            List<string> Shown() => vm.Certificates.Select(c => c.job_no).Where(ours.Contains).ToList();
            Assert.Equal(2, Shown().Count);

            var reference = (Label)list.FindByName("RefCol");
            TestUi.Tap(reference);
            Assert.Equal(ours, Shown());
            Assert.Equal("Cert. Ref. ▲", reference.Text);
            TestUi.Tap(reference);
            Assert.Equal(ours.Reverse(), Shown());
            Assert.Equal("Cert. Ref. ▼", reference.Text);
            Assert.Equal("Last Updated", ((Label)list.FindByName("ModifiedCol")).Text);

            vm.Search = first.job_no.ToUpper();
            Assert.Equal(first.id, Assert.Single(vm.Certificates).id);
        }

        [Fact]
        public async Task CopiesOpenAsTheirOwnCertificateAndAnEicrCopiedAsEicGetsEicPages()
        {
            var eicr = await CreateInShell("EICR (Amd 2 - 2022)");
            eicr.LoadDetails(false, true);

            var copy = new CertificateShell(eicr.Copy()).ViewModel;
            Assert.NotEqual(eicr.id, copy.Certificate.id);
            Assert.True(copy.EditMode);
            Assert.Contains(copy.Pages, p => p.PageTitle == "Observations");

            var asEic = eicr.Copy(true);
            await asEic.CreateSchedules(BelsaBex.Enums.CertificateType.EIC, "18.2");
            asEic.Save(true, true);
            var pages = new CertificateShell(asEic).ViewModel.Pages;
            Assert.Contains(pages, p => p.PageTitle == "Design");
            Assert.DoesNotContain(pages, p => p.PageTitle == "Observations");
        }

        [Fact]
        public async Task ValidateButtonShowsTheFirstBlankPage()
        {
            var cert = await CreateInShell("EICR (Amd 2 - 2022)");
            var shell = new CertificateShell(AppSettings.Database.Find<certificate>(cert.id));
            Assert.False(shell.ViewModel.HasValidationInfo);

            var overview = (View)shell.ViewModel.Pages[0].View;
            ((IButtonController)Find<Button>(overview, b => b.Text == "Validate")).SendClicked();

            Assert.True(shell.ViewModel.HasValidationInfo);
            Assert.False(shell.ViewModel.ValidationInfo.ValidationPassed);
            Assert.StartsWith("Details of installation", shell.ViewModel.ValidationInfo.ValidationMessage);
            Assert.Equal(shell.ViewModel.ValidationInfo.ValidationMessage, Find<Label>(overview, l => l.Text == shell.ViewModel.ValidationInfo.ValidationMessage).Text);
        }

        [Fact]
        public async Task DeletedCertificateLeavesTheList()
        {
            var cert = await CreateInShell("EIC (Amd 2 - 2022)");
            var vm = new CertificateListViewModel { PerPage = 1000 };
            vm.UpdateList();
            Assert.Contains(vm.Certificates, c => c.id == cert.id);

            await vm.Certificates.First(c => c.id == cert.id).DeleteEverythingAsync();
            vm.UpdateList();
            Assert.DoesNotContain(vm.Certificates, c => c.id == cert.id);
        }
    }

    /// <summary>
    /// The app's UI on the test's thread: the main thread and the dispatcher run work at once, and the App (with
    /// its resources) is the current application.
    /// </summary>
    static class TestUi
    {
        public static void Start()
        {
            DispatcherProvider.SetCurrent(new Inline());
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { (Func<bool>)(() => true), (Action<Action>)(a => a()) });
            if (Application.Current is not App)
            {
                typeof(VersionTracking).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!
                    .Invoke(null, new object[] { DispatchProxy.Create<IVersionTracking, Defaults>() });
                Application.Current = new App();
            }
        }

        /// <summary>A tap on the view, as the screen sends it to the view's tap recognizers.</summary>
        public static void Tap(View view)
        {
            var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!;
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                send.Invoke(tap, new object[] { view, null });
        }

        sealed class Inline : IDispatcher, IDispatcherProvider
        {
            public bool IsDispatchRequired => false;
            public bool Dispatch(Action action) { action(); return true; }
            public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
            public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
            public IDispatcher GetForCurrentThread() => this;
        }

        public class Defaults : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
