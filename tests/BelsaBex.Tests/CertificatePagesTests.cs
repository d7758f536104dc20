using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Certificates.DEIC;
using BelsaBex.Views.Certificates.EICR;
using BelsaBex.Views.Certificates.MinorWorks182;
using BelsaBex.Views.Certificates.Schedule;
using BelsaBex.Views.Certificates.Supply;
using BelsaBex.Views.Generic;
using IxsaNia.Views.Certificates.EmergencyLighting;
using Microsoft.Maui.Controls;
using Xunit;

namespace BelsaBex.Tests
{
    // The certificate section pages as a user fills them in the certificate editor: a field typed on a page, the
    // editor left and the certificate opened again shows it. Every page of the certificate is shown once on the way,
    // so each page's Load and Save run.
    [Collection("AppDatabase")]
    public class CertificatePagesTests
    {
        public CertificatePagesTests(AppDatabaseFixture db) => TestUi.Start();

        static async Task<CertificateShell> Open(CertificateType type, string version)
        {
            var cert = new certificate { type = type, Version = version, job_no = "PG-" + Guid.NewGuid().ToString("N")[..8] };
            Assert.True(await cert.Create());
            var shell = new CertificateShell(AppSettings.Database.Find<certificate>(cert.id));
            for (int i = 0; i < shell.ViewModel.Pages.Count; i++)
                shell.ViewModel.CurrentIndex = i;
            return shell;
        }

        /// <summary>Leaves the editor as its back button does, and opens the stored certificate again.</summary>
        static certificate Reopen(CertificateShell shell)
        {
            shell.SaveCertificate();
            return new CertificateShell(AppSettings.Database.Find<certificate>(shell.ViewModel.Certificate.id)).ViewModel.Certificate;
        }

        static T Show<T>(CertificateShell shell) where T : View
        {
            var vm = shell.ViewModel;
            vm.CurrentIndex = vm.Pages.IndexOf(vm.Pages.First(p => p.View is T));
            return (T)vm.CurrentPage.View;
        }

        static T In<T>(Element root, Func<T, bool> match = null) where T : Element =>
            root.GetVisualTreeDescendants().OfType<T>().First(match ?? (_ => true));

        /// <summary>A row of a list, as the list makes it for one of its items.</summary>
        static View Row(Element page, object item)
        {
            var row = (View)In<CollectionView>(page).ItemTemplate.CreateContent();
            row.BindingContext = item;
            return row;
        }

        static void Click(Element root, string text) => ((IButtonController)In<Button>(root, b => b.Text == text)).SendClicked();

        [Fact]
        public async Task EicrReasonsScheduleOutcomeAndObservationWithPhotoComeBack()
        {
            var shell = await Open(CertificateType.EICR, "18.2");
            In<IxsaNiaEditor>(Show<ReasonsForProducingReport>(shell)).Text = "Change of occupancy";

            // A C2 on an inspection item makes its observation.
            var schedule = Show<Schedule_18_2>(shell);
            var item = shell.ViewModel.Certificate.schedules.First(s => s.heading == 0 && s.ShowOutcome2 && !s.IsFloodFill);
            var outcome = In<IxsaNiaOutcomePicker>(Row(schedule, item));
            In<Picker>(outcome).SelectedIndex = outcome.Choices.ToList().IndexOf(ScheduleResult.C2);

            var observations = Show<Observations>(shell);
            Click(observations, "Add Observation");
            var added = shell.ViewModel.Certificate.observations.Last();
            var row = Row(observations, added);
            In<IxsaNiaEditor>(row).Text = "Socket cover cracked";
            In<IxsaNiaPhotoButton>(row).ImageURL = "/ObservationPhotos/socket.jpg";
            Click(row, "Copy");
            Assert.Equal(3, shell.ViewModel.Certificate.observations.Count);
            // A row moved up shows its new number at once.
            var last = Row(observations, shell.ViewModel.Certificate.observations.Last());
            Click(last, "Up");
            Assert.Equal("2", In<IxsaNiaFieldLabel>(last).Text);
            Show<SummaryOfTheCondition>(shell);

            var again = Reopen(shell);
            Assert.Equal("Change of occupancy", again.certificate_details.report_reasons);
            Assert.Equal(ScheduleResult.C2, again.schedules.First(s => s.id == item.id).result.result);
            Assert.Equal(new[] { 1, 2, 3 }, again.observations.Select(o => o.number));
            Assert.Equal(ScheduleResult.C2, again.observations[0].result);
            Assert.StartsWith(item.ItemNo, again.observations[0].comment);
            Assert.All(again.observations.Skip(1), o => Assert.Equal("Socket cover cracked", o.comment));
            Assert.All(again.observations.Skip(1), o => Assert.Equal("/ObservationPhotos/socket.jpg", o.photo_url));
        }

        [Fact]
        public async Task APickedPhotoThatCannotBeReadKeepsTheStoredOne()
        {
            DependencyService.Register<IMediaService, Droid.Services.MediaService>();
            Directory.CreateDirectory(Microsoft.Maui.Storage.FileSystem.CacheDirectory);
            PickedPhoto.Path = System.IO.Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "scan.jpg");
            File.WriteAllText(PickedPhoto.Path, "not an image");
            typeof(Microsoft.Maui.Media.MediaPicker).GetMethod("SetDefault", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!
                .Invoke(null, new object[] { System.Reflection.DispatchProxy.Create<Microsoft.Maui.Media.IMediaPicker, PickedPhoto>() });
            var button = new IxsaNiaPhotoButton { ImageURL = "/ObservationPhotos/socket.jpg" };

            Assert.Null(await button.PickImageAsync());
            Assert.Equal("/ObservationPhotos/socket.jpg", button.ImageURL);
        }

        /// <summary>The gallery, handing back the file at Path.</summary>
        public class PickedPhoto : System.Reflection.DispatchProxy
        {
            internal static string Path;
            protected override object Invoke(System.Reflection.MethodInfo method, object[] args) => Task.FromResult(AndroidStandIn.PickedFile.Create(Path));
        }

        [Fact]
        public async Task EicExtentNextInspectionAndASecondSupplyComeBack()
        {
            var shell = await Open(CertificateType.EIC, "18.2");
            In<IxsaNiaEditor>(Show<DetailsExtentInstallation>(shell)).Text = "Kitchen ring final circuit";
            In<IxsaNiaNextInspectionTimeLength>(Show<NextInspection>(shell)).Text = "5 Years";

            var sources = In<IxsaNiaGreyEntry>(Show<SupplyCharacteristics_18_2>(shell), e => e.Keyboard == Keyboard.Numeric && e.MaxLength == 2);
            sources.Text = "2";
            ((IView)sources).IsFocused = true;
            ((IView)sources).IsFocused = false;
            Assert.Contains(shell.ViewModel.Pages, p => p.PageTitle == "Additional Supply 1: Particulars of Installation");

            var again = Reopen(shell);
            Assert.Equal("Kitchen ring final circuit", again.certificate_details.installation_extent);
            Assert.Equal("5 Years", again.certificate_details.next_inspection);
            Assert.Single(again.additional_supplies);
            Assert.Equal("2", again.main_supply.number_of_sources);
        }

        [Fact]
        public async Task ObsoleteEicrParticularsAndOldScheduleRowComeBack()
        {
            var shell = await Open(CertificateType.EICR, "");
            In<IxsaNiaUnitEntry>(Show<ParticularsOfInstallation>(shell), e => e.Unit == "kA").Entry.Text = "16";

            var schedule = Show<BelsaBex.Views.Certificates.Schedule.Schedule>(shell);
            var item = shell.ViewModel.Certificate.schedules.First(s => s.heading == 0 && s.ShowOutcome2 && !s.IsFloodFill);
            var outcome = In<IxsaNiaOutcomePicker>(Row(schedule, item));
            In<Picker>(outcome).SelectedIndex = outcome.Choices.ToList().IndexOf(ScheduleResult.C3);

            var again = Reopen(shell);
            Assert.Equal("16", again.main_supply.Capacity);
            Assert.Equal(ScheduleResult.C3, Assert.Single(again.observations).result);
        }

        [Fact]
        public async Task MinorWorksEssentialTestsAndRingReadingsComeBack()
        {
            var shell = await Open(CertificateType.MW, "18.2");
            var page3 = Show<Page3_18_2>(shell);
            In<IxsaNiaMaxEarthFaultUnitEntry>(page3).Entry.Text = "0.35";
            In<IxsaNiaEntry>(page3, e => e.Text == "N/A").Text = "0.31";
            Show<Part4_18_2>(shell);

            var again = Reopen(shell);
            Assert.Equal("0.35", again.minor_works.earth_fault);
            Assert.Equal("0.31", again.minor_works.ResistanceR1R1);

            // The older edition's four parts build, load and save as well.
            Assert.Equal(5, (await Open(CertificateType.MW, "")).ViewModel.Pages.Count);
        }

        [Fact]
        public async Task EmergencyLightingDeviationAndNextInspectionComeBack()
        {
            var shell = await Open(CertificateType.EmergencyLightingExistingSiteComplianceCertificate, "1.0");
            var checklist = Show<IxsaNia.Views.Certificates.EmergencyLighting.Schedule>(shell);
            var item = shell.ViewModel.Certificate.EmergencyLightingSchedule.First(i => i.result != null);
            In<IxsaNiaValueButton>(Row(checklist, item), b => b.AllowsNa).Tap();

            var deviations = Show<Deviations>(shell);
            TestUi.Tap(In<Grid>(deviations, g => g.GestureRecognizers.Count > 0));
            var deviation = Assert.Single(shell.ViewModel.Certificate.deviations);
            In<PCEditor>(Row(deviations, deviation), e => e.MaxLength == 3000).Text = "Exit sign missing at stair 2";
            In<IxsaNiaNextInspectionTimeLength>(Show<NextInspection>(shell)).Text = "1 Year";

            var again = Reopen(shell);
            Assert.Equal("Exit sign missing at stair 2", Assert.Single(again.deviations).Details);
            Assert.Equal("1 Year", again.certificate_details.next_inspection);
            Assert.Equal("NA", again.EmergencyLightingSchedule.First(i => i.id == item.id).result.Outcome);
        }
    }
}
