/*
 * Builds the app's database once in a throwaway folder and runs the data-model tests against it.
 * AppDatabaseFixture installs a file system rooted in that folder and sets the signed-in profile.
 * It then opens database.sql under FileManager.SQLFolder and runs the upgrade step that creates
 * tables and seed rows. xUnit builds the fixture once for the "AppDatabase" collection and
 * disposes it at the end, which closes the database and removes the folder. Every class in the
 * collection shares this one database and MAUI's global state, so their tests run one at a time,
 * and each test makes its own certificate with a fresh job number instead of reusing another
 * test's rows.
 */
using System.Reflection;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using IxsaNia.Models;
using Microsoft.Maui.Storage;
using Xunit;

namespace BelsaBex.Tests
{
    // The app's database as App.StartApplication opens it: AppData/SQL/database.sql, here under a temp folder that
    // stands in for the app data folder, with the tables and seed data of CheckDatabaseUpgrades.
    public sealed class AppDatabaseFixture : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no dashes) per fixture, so separate runs get
        /// separate folders and a folder left behind by a failed delete is never reused.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "belsabex-core-" + Guid.NewGuid().ToString("N"));
        public string DbPath { get; }

        /// <summary>
        /// The order matters: the file system is installed before anything asks MAUI Essentials for
        /// a folder, because those calls throw until one is installed, and the profile is set
        /// before any certificate is created.
        /// </summary>
        public AppDatabaseFixture()
        {
            Directory.CreateDirectory(Root);
            SetFileSystem(new TempFileSystem(Root));
            // Created certificates record this id;
            // CreatedCertificateGetsSupplyDetailsBoardAndScheduleRows expects LocalUserId to be 1.
            Globals.UserProfile = new UserProfile { id = 1 };
            DbPath = Path.Combine(FileManager.SQLFolder, "database.sql");
            AppSettings.LoadSettings(DbPath);
            // Runs after LoadSettings because it works on the database that call opened; the Max
            // Zs rows read by MaxZsComesFromTheSeededTable come from here.
            AppSettings.CheckDatabaseUpgrades();
        }

        public void Dispose()
        {
            // The null check lets Dispose run even if the constructor failed before a database was
            // opened; closing comes first because an open database file can block deleting the
            // folder.
            AppSettings.Database?.Close();
            // A folder that still can't be deleted is left behind rather than failing the whole
            // run.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>MAUI's net10.0 Essentials throw until an implementation is installed; the installer is internal.</summary>
        internal static void SetFileSystem(IFileSystem files) =>
            typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { files });

        /// <summary>The app's data and cache folders under root; no package files.</summary>
        internal sealed class TempFileSystem : IFileSystem
        {
            readonly string root;
            public TempFileSystem(string root) => this.root = root;
            /// <summary>
            /// Only a path: nothing here creates the cache folder.
            /// </summary>
            public string CacheDirectory => Path.Combine(root, "cache");
            public string AppDataDirectory => root;
            /// <summary>
            /// An expression-bodied throw in a Task-returning method throws at the call, not
            /// through a faulted task.
            /// </summary>
            public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
            /// <summary>
            /// Reporting no package files lets callers that check before opening skip the throwing
            /// open.
            /// </summary>
            public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
        }
    }

    // Every test of the collection starts and ends with the window cleared and its pages' background work done (TestEnd.cs).
    [EndsItsScreens]
    [CollectionDefinition("AppDatabase")]
    public class AppDatabaseCollection : ICollectionFixture<AppDatabaseFixture> { }

    [Collection("AppDatabase")]
    public class CoreDataTests
    {
        /// <summary>
        /// Kept only for DbPath, which the settings test reopens.
        /// </summary>
        readonly AppDatabaseFixture db;
        public CoreDataTests(AppDatabaseFixture db) => this.db = db;

        /// <summary>
        /// The job number is "J-" plus the first six hex digits of a GUID, for example "J-3f9a1c",
        /// so certificates from different tests don't share one. Create must report success, and
        /// the reload fills the related objects the tests read as boards, schedules and
        /// main_supply.
        /// </summary>
        static async Task<certificate> NewCertificate(CertificateType type, string version)
        {
            var cert = new certificate { type = type, Version = version, job_no = "J-" + Guid.NewGuid().ToString("N")[..6] };
            Assert.True(await cert.Create());
            cert.LoadDetails(false, false);
            return cert;
        }

        [Fact]
        public async Task CreatedCertificateGetsSupplyDetailsBoardAndScheduleRows()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");

            // Re-read by id so the checks see what was stored, not the object in memory.
            var stored = AppSettings.Database.Find<certificate>(cert.id);
            Assert.NotNull(AppSettings.Database.Find<supply>(stored.main_supply_id));
            Assert.NotNull(AppSettings.Database.Find<certificate_details>(stored.certificate_details_id));
            Assert.Equal(1, stored.LocalUserId);

            // One result row is expected per seeded item of the EICR 18.2 schedule; checking items
            // > 0 first keeps the equality from passing as 0 = 0.
            int items = AppSettings.Database.Table<schedule_item>().Where(e => e.type == ScheduleType.EICR18_2).Count();
            Assert.True(items > 0);
            Assert.Equal(items, AppSettings.Database.Table<schedule_result>().Where(e => e.certificate_id == cert.id).Count());
            Assert.All(cert.schedules, s => Assert.NotNull(s.result));
            // The A2 condition report prints sections 1 to 6 over three pages: 4.17 and 5.21 end a page, 7.2 and 8.2 are boxes.
            Assert.Contains(cert.schedules, s => s.ItemNo == "4.17");
            Assert.Contains(cert.schedules, s => s.ItemNo == "5.21");
            Assert.Contains(cert.schedules, s => s.ItemNo == "7.2" && s.IsFreetext);

            // Assert.Single both checks that a new certificate has exactly one board and returns
            // it.
            var board = Assert.Single(cert.boards);
            Assert.Single(board.circuits);
        }

        [Fact]
        public async Task CopyCarriesBoardsCircuitsAndSupplyFeeds()
        {
            var cert = await NewCertificate(CertificateType.EIC, "18.2");
            var first = cert.boards[0];
            // The board starts with one circuit, so after this it has two and circuits[1] is the
            // one just added.
            first.AddCircuit(1);
            // The second board is fed from that added circuit; the copy must point its own second
            // board at its own copy of that circuit.
            var second = new board(cert.id, cert.installation_id, 2) { supply_from = first.circuits[1].id };
            second.Save(true, true);
            cert.main_supply.system_type = "TN-C-S";
            cert.main_supply.Save(true, true);
            // Reloaded so cert.boards includes the second board before copying.
            cert.LoadDetails(false, false);

            var copy = cert.Copy();

            Assert.NotEqual(cert.id, copy.id);
            Assert.NotEqual(cert.ExternalReference, copy.ExternalReference);
            Assert.Equal("TN-C-S", copy.main_supply.system_type);
            Assert.NotEqual(cert.main_supply_id, copy.main_supply_id);
            // Pairs are compared in order, so the copy needs the same designations with two
            // circuits on the first board and one on the second.
            Assert.Equal(cert.boards.Select(b => (b.designation, b.circuits.Count)), copy.boards.Select(b => (b.designation, b.circuits.Count)));
            // No copied board may keep an id of the original's boards.
            Assert.DoesNotContain(copy.boards, b => cert.boards.Any(o => o.id == b.id));
            // The copied sub-board is fed from the copied circuit, not the original's.
            Assert.Equal(copy.boards[0].circuits[1].id, copy.boards[1].supply_from);
            // The original keeps its own rows.
            Assert.Equal(2, AppSettings.Database.Table<board>().Where(e => e.certificate_id == cert.id).Count());
        }

        [Fact]
        public async Task ValidateReportsTheFirstBlankPage()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");

            // A fresh EICR stops at page 2 because estimated age is blank; filling the six fields
            // below moves the first failure to page 3.
            var result = cert.Validate();
            Assert.False(result.ValidationPassed);
            Assert.Equal(2, result.PageNo);
            Assert.Contains("estimated age", result.ValidationMessage);

            var details = cert.certificate_details;
            details.estimated_age = "10 Years";
            details.records_available = "No";
            details.premises_description = "Domestic";
            details.alterations_made = "No";
            details.previous_date_known = "No";
            details.previous_report_no = "N/A";
            result = cert.Validate();
            Assert.Equal(3, result.PageNo);
            Assert.StartsWith("Extent of the installation", result.ValidationMessage);
            // The outcome is kept on the certificate.
            Assert.Equal(3, AppSettings.Database.Find<certificate>(cert.id).validate_failed_page);
        }

        [Fact]
        public async Task DeleteEverythingLeavesNoRowsOfTheCertificate()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");
            // Taken from the fully loaded certificate, because the listed copy below is loaded
            // with only its client.
            int boardId = cert.boards[0].id;
            // As the certificate list calls it: with only the client loaded.
            var listed = AppSettings.Database.Find<certificate>(cert.id);
            listed.LoadDetails(true, false);

            // Supply, details, circuits and schedule results must all go even though the listed
            // object was loaded with only its client.
            await listed.DeleteEverythingAsync();

            Assert.Null(AppSettings.Database.Find<certificate>(cert.id));
            Assert.Null(AppSettings.Database.Find<supply>(cert.main_supply_id));
            Assert.Null(AppSettings.Database.Find<certificate_details>(cert.certificate_details_id));
            Assert.Equal(0, AppSettings.Database.Table<circuit>().Where(e => e.board_id == boardId).Count());
            Assert.Equal(0, AppSettings.Database.Table<schedule_result>().Where(e => e.certificate_id == cert.id).Count());
        }

        [Fact]
        public void EngineerWhoseContractorIsClearedKeepsNoLinkToIt()
        {
            // Clearing the contractor through the setter resets the id to 0 and the reference to
            // an empty string rather than null.
            var e = new engineer { contractor = new contractor { id = 7, ExternalReference = "C-7" } };

            e.contractor = null;

            Assert.Null(e.contractor);
            Assert.Equal(0, e.contractor_id);
            Assert.Equal("", e.RelatedCompanyExternalReference);
        }

        [Theory]
        [InlineData("88-2 Fuse HRC", "32", "gG", "0.4", "0.99")]
        [InlineData("1362 Fuse Domestic", "13", "N/A", "5", "3.64")]
        [InlineData("3036 Fuse", "45", "N/A", "0.4", "")]
        public void MaxZsComesFromTheSeededTable(string device, string rating, string type, string disc, string expected)
        {
            // The third case expects an empty string as its answer.
            Assert.Equal(expected, MaxZsHelper.GetMaxZsFor(device, rating, type, 100, disc));
        }

        [Fact]
        public void SettingReadsBackAfterTheDatabaseIsReopened()
        {
            // This writes to the shared database, so ref_prefix stays "SPK-" for later tests in
            // the collection; reopening shows the value was stored, and a key never set reads as
            // an empty string.
            AppSettings.SetSetting("ref_prefix", "SPK-");
            AppSettings.LoadSettings(db.DbPath);

            Assert.Equal("SPK-", AppSettings.GetSetting("ref_prefix"));
            Assert.Equal("", AppSettings.GetSetting("never_set"));
        }
    }
}
