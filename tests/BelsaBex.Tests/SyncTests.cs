using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Xunit;

namespace BelsaBex.Tests
{
    // Sync with the portal stand-in through the app's DataService and UpdateManager, as SyncHelper.RunFullSyncV2
    // runs them. Each "device" is its own data folder (database, photos) and device id; AppSettings is static, so
    // the class shares the AppDatabase collection and hands the shared database back when done.
    [Collection("AppDatabase")]
    public class SyncTests : IClassFixture<PortalServer>, IDisposable
    {
        const string Password = "Sparky123!";
        readonly AppDatabaseFixture db;
        readonly PortalServer portal;

        public SyncTests(AppDatabaseFixture db, PortalServer portal)
        {
            this.db = db;
            this.portal = portal;
            // The app runs on UK tablets: the portal's dates are dd/MM/yyyy.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            typeof(Connectivity).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { new Online() });
            DataService.ApiUrl = portal.ApiUrl;
        }

        public void Dispose()
        {
            Device.SetFileSystem(db.Root);
            AppSettings.LoadSettings(db.DbPath);
            Globals.UserProfile = new IxsaNia.Models.UserProfile { id = 1 };
        }

        sealed class Device
        {
            public readonly string Root = Directory.CreateTempSubdirectory("device").FullName;
            public readonly string Id = Guid.NewGuid().ToString();
            public readonly MyDeviceInfo Info;

            public Device(string name) =>
                Info = new MyDeviceInfo { DeviceName = name, DeviceModel = name, Platform = "Android", OSVersion = "14", AppVersion = "1.0" };

            /// <summary>Switches the app to this device's data, as App.StartApplication opens it.</summary>
            public void Use()
            {
                SetFileSystem(Root);
                AppSettings.LoadSettings(Path.Combine(FileManager.SQLFolder, "database.sql"));
                AppSettings.CheckDatabaseUpgrades();
                Globals.DeviceId = Id;
                UpdateManager.FinishSync();
                var registered = AppSettings.GetSetting("registration_date");
                if (!string.IsNullOrEmpty(registered))
                    UserManager.CreateOrGetUserProfile(DateTime.Parse(registered));
            }

            public static void SetFileSystem(string root) =>
                typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!
                    .Invoke(null, new object[] { new DeviceFiles(root) });
        }

        sealed class DeviceFiles : IFileSystem
        {
            readonly string root;
            public DeviceFiles(string root) => this.root = root;
            public string CacheDirectory => Path.Combine(root, "cache");
            public string AppDataDirectory => root;
            public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
            public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
        }

        sealed class Online : IConnectivity
        {
            public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
            public NetworkAccess NetworkAccess => NetworkAccess.Internet;
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
        }

        /// <summary>The four steps of SyncHelper.RunFullSyncV2: admin data down and up, certificates down and up.</summary>
        static async Task<SynnStatus> Sync()
        {
            if (string.IsNullOrEmpty(AppSettings.GetSetting("last_updated")))
                AppSettings.SetSetting("last_updated", DateTime.MinValue.ToString("dd/MM/yyyy HH:mm:ss"), false);
            foreach (var step in new Func<Task<SyncResult>>[] { DataService.SyncGet, DataService.SyncPost, DataService.SyncCertGetV2, DataService.SyncCertPostV2 })
            {
                var result = await step();
                if (result.Status != SynnStatus.Success)
                    return result.Status;
            }
            return SynnStatus.Success;
        }

        static async Task<string> Register(Device device, string first = "Sam")
        {
            device.Use();
            var user = Guid.NewGuid().ToString("N")[..8] + "@example.co.uk";
            Assert.True((await UserManager.RegisterUser(first, "Volt", user, Password, device.Info)).success);
            Assert.True((await UserManager.LogUserIn(user, Password, device.Info)).success);
            return user;
        }

        /// <summary>An EICR with a client, two circuits on its board and an observation with a photo, as the shell saves it.</summary>
        static async Task<certificate> NewCertificate(string job)
        {
            var customer = new client { name = "Acme Ltd", address1 = "1 High Street" };
            customer.Save(true, true);
            var cert = new certificate { type = CertificateType.EICR, Version = "18.2", job_no = job, client_id = customer.id, client_is_installation = "YES" };
            Assert.True(await cert.Create());
            cert.LoadDetails(false, false);
            cert.boards[0].designation = "DB1";
            cert.boards[0].Save(true, true);
            cert.boards[0].AddCircuit(1);
            cert.boards[0].circuits[1].designation = "Sockets";
            cert.boards[0].circuits[1].Save(true, true);
            cert.AddObservation();
            var obs = cert.observations[0];
            obs.comment = "No RCD on socket circuit";
            obs.result = ScheduleResult.C2;
            obs.photo_url = "ObservationPhotos/" + job + ".jpg";
            File.WriteAllBytes(Path.Combine(FileManager.ObsPhotoFolder, job + ".jpg"), new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 });
            obs.Save(true, true);
            cert.Save(true, true);
            return cert;
        }

        /// <summary>Changes the portal's stored state as its own web pages would (portal.json in its data folder).</summary>
        void ChangePortal(Action<JsonNode> change)
        {
            var file = Path.Combine(portal.DataFolder, "portal.json");
            var state = JsonNode.Parse(File.ReadAllText(file));
            change(state);
            File.WriteAllText(file, state.ToJsonString());
        }

        void DeleteOnPortal(string reference) => ChangePortal(state =>
        {
            var cert = state["Certificates"].AsArray().Single(e => (string)e["Ref"] == reference);
            cert["Deleted"] = true;
            cert["Revision"] = (long)cert["Revision"] + 1;
            cert["Updated"] = DateTime.Now.ToString("s");
        });

        void JoinCompany(string user, string colleagueOf) => ChangePortal(state =>
        {
            var accounts = state["Accounts"].AsArray();
            var company = (int)accounts.Single(e => (string)e["Username"] == colleagueOf)["CompanyId"];
            accounts.Single(e => (string)e["Username"] == user)["CompanyId"] = company;
        });

        static certificate Local(string reference)
        {
            var cert = AppSettings.Database.Table<certificate>().Where(e => e.ExternalReference == reference).FirstOrDefault();
            cert?.LoadDetails(false, false);
            return cert;
        }

        [Fact]
        public async Task CertificateMadeOnOneDeviceSyncsDownWholeOnAnotherAndChangesAndDeletesComeBack()
        {
            Device a = new("tablet A"), b = new("tablet B");
            var user = await Register(a);
            var made = await NewCertificate("J-100");
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.True(Local(made.ExternalReference).IsSynced);

            // The same user on a second device forces the first out.
            b.Use();
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info)).already_logged_in);
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info, true)).success);
            Assert.Equal(SynnStatus.Success, await Sync());
            var copy = Local(made.ExternalReference);
            Assert.False(copy.MissingData);
            Assert.Equal("J-100", copy.job_no);
            Assert.Equal("Acme Ltd", copy.client?.name);
            Assert.Equal(new[] { "DB1" }, copy.boards.Select(e => e.designation));
            Assert.Contains(copy.boards[0].circuits, e => e.designation == "Sockets");
            var obs = Assert.Single(copy.observations);
            Assert.Equal(ScheduleResult.C2, obs.result);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 }, File.ReadAllBytes(Path.Combine(FileManager.ObsPhotoFolder, FileManager.GetFileName(obs.photo_url))));

            // Device B changes it; device A, signed out by the portal (401), logs in again and gets the change.
            copy.boards[0].circuits[1].designation = "Kitchen sockets";
            copy.boards[0].circuits[1].Save(true, true);
            copy.Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());
            a.Use();
            Assert.Equal(SynnStatus.Unauthorised, (await DataService.SyncGet()).Status);
            Assert.True((await UserManager.LogUserIn(user, Password, a.Info, true)).success);
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.Contains(Local(made.ExternalReference).boards[0].circuits, e => e.designation == "Kitchen sockets");

            // Deleted on the portal: the next sync removes it from the device.
            DeleteOnPortal(made.ExternalReference);
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.Null(Local(made.ExternalReference));
        }

        [Fact]
        public async Task CertificateOfAnotherUserOfTheCompanyIsListedAndCopiedToThisDevice()
        {
            Device a = new("tablet A"), c = new("tablet C");
            var owner = await Register(a, "Owner");
            var made = await NewCertificate("J-200");
            Assert.Equal(SynnStatus.Success, await Sync());

            var colleague = await Register(c, "Colleague");
            JoinCompany(colleague, owner);
            Assert.Equal(SynnStatus.Success, await Sync());
            var listed = Assert.Single((await DataService.GetOtherUserCerts()).OtherUserCertificates);
            Assert.Equal(("J-200", "Owner Volt", "Acme Ltd"), (listed.CertificateReference, listed.CurrentUserName, listed.Client));

            Assert.Equal(SynnStatus.Success, (await DataService.CopyCert(listed.ExternalReference)).Status);
            var copied = AppSettings.Database.Table<certificate>().Where(e => e.job_no == "J-200").ToList();
            var cert = Assert.Single(copied);
            cert.LoadDetails(false, false);
            Assert.NotEqual(made.ExternalReference, cert.ExternalReference);
            Assert.Single(cert.observations);
            Assert.Equal("J-200 (copied)", Assert.Single((await DataService.GetOtherUserCerts()).OtherUserCertificates).CertificateReference);
        }
    }
}
