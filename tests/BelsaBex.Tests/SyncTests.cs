/*
 * Runs whole sync scenarios between app "devices" and a portal server process that is shared by
 * every test in the class, then checks the results in the device database and in the portal's own
 * JSON files. A test calls Register to switch to a device and sign a new account in, builds data
 * with NewCertificate or the app's models, runs Sync, and reads the result back through Local or
 * the portal's files. ChangePortal and its helpers edit the portal's stored state between syncs to
 * simulate changes made elsewhere. Because AppSettings, Globals, Connectivity and the file system
 * are static, Device.Use must come before any work on a device. Dispose puts the collection's
 * shared database back.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Generic;
using BelsaBex.Views.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Xunit;

namespace BelsaBex.Tests
{
    // Sync with the portal stand-in through the app's SyncHelper, DataService and UpdateManager. Each "device" is
    // its own data folder (database, photos) and device id; AppSettings is static, so the class shares the
    // AppDatabase collection and hands the shared database back when done.
    [Collection("AppDatabase")]
    public class SyncTests : IClassFixture<PortalServer>, IDisposable
    {
        /// <summary>
        /// Every account these tests register uses this password, and so does every later login,
        /// including the forced ones.
        /// </summary>
        const string Password = "Sparky123!";
        /// <summary>
        /// Kept only so that Dispose can point the app back at the collection's shared database and
        /// folder.
        /// </summary>
        readonly AppDatabaseFixture db;
        readonly PortalServer portal;

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test, while
        /// the portal process lives for the whole class.
        /// </summary>
        public SyncTests(AppDatabaseFixture db, PortalServer portal)
        {
            this.db = db;
            this.portal = portal;
            // The app runs on UK tablets: the portal's dates are dd/MM/yyyy.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            // Connectivity is static, and one test switches it to mobile data, so each test starts
            // again on WiFi.
            Connect(ConnectionProfile.WiFi);
            // ApiUrl is static and PortalTests sets it too, so it is pointed at this class's
            // portal each time.
            DataService.ApiUrl = portal.ApiUrl;
        }

        /// <summary>
        /// Dispose works in order: it ends the UI first, then restores the shared folder, then
        /// loads the shared database, then resets the profile.
        /// </summary>
        public void Dispose()
        {
            // The test's pages finish their background work on this device's database before it is switched.
            TestUi.End();
            // This calls the nested Device class's static helper and hands it the collection's
            // root instead of a device folder.
            Device.SetFileSystem(db.Root);
            AppSettings.LoadSettings(db.DbPath);
            // This replaces the profile left by this test's last device with a fresh one whose id
            // is 1.
            Globals.UserProfile = new IxsaNia.Models.UserProfile { id = 1 };
        }

        /// <summary>
        /// One simulated tablet: its own temporary folder for the database and photos, a new id,
        /// and the device details that registration and login send.
        /// </summary>
        sealed class Device
        {
            public readonly string Root = Directory.CreateTempSubdirectory("device").FullName;
            /// <summary>
            /// A new GUID for each device, so the portal sees tablet A and tablet B as different
            /// devices; Use copies it into Globals.DeviceId.
            /// </summary>
            public readonly string Id = Guid.NewGuid().ToString();
            public readonly MyDeviceInfo Info;

            /// <summary>
            /// The name serves as both the device name and the model.
            /// </summary>
            public Device(string name) =>
                Info = new MyDeviceInfo { DeviceName = name, DeviceModel = name, Platform = "Android", OSVersion = "14", AppVersion = "1.0" };

            /// <summary>Switches the app to this device's data, as App.StartApplication opens it.</summary>
            public void Use()
            {
                // The file system is switched first, because FileManager.SQLFolder on the next
                // line resolves under it.
                SetFileSystem(Root);
                // This opens the device's database.sql in its own folder; it is the same path each
                // time that device is used again.
                AppSettings.LoadSettings(Path.Combine(FileManager.SQLFolder, "database.sql"));
                // Upgrades are applied before anything reads the tables.
                AppSettings.CheckDatabaseUpgrades();
                Globals.DeviceId = Id;
                UpdateManager.FinishSync();
                // A device with no registered user yet has no registration_date, so no profile is
                // made. A device that is used again, such as device A after B, gets its profile
                // back from the stored date, which is parsed in the en-GB culture set by the
                // constructor (dd/MM/yyyy).
                var registered = AppSettings.GetSetting("registration_date");
                if (!string.IsNullOrEmpty(registered))
                    UserManager.CreateOrGetUserProfile(DateTime.Parse(registered));
            }

            /// <summary>
            /// This is static so that Dispose can reuse it with the collection's root.
            /// </summary>
            public static void SetFileSystem(string root) => AppDatabaseFixture.SetFileSystem(new AppDatabaseFixture.TempFileSystem(root));
        }

        /// <summary>The device's connection, as Connectivity reports it; the account pages go online through this too.</summary>
        internal static void Connect(ConnectionProfile profile) =>
            typeof(Connectivity).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { new Online(profile) });

        /// <summary>
        /// Connectivity that always reports Internet access; only the given profile varies, so WiFi
        /// and mobile data can be told apart.
        /// </summary>
        sealed class Online : IConnectivity
        {
            readonly ConnectionProfile profile;
            public Online(ConnectionProfile profile) => this.profile = profile;
            /// <summary>
            /// There is exactly one profile, so a check for "WiFi only" sees either WiFi or
            /// Cellular and nothing else.
            /// </summary>
            public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { profile };
            public NetworkAccess NetworkAccess => NetworkAccess.Internet;
            /// <summary>
            /// The event is never raised; adding or removing handlers has no effect.
            /// </summary>
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
        }

        /// <summary>A sync as Sync Now and the automatic sync run it: admin data down and up, certificates down and up.</summary>
        static async Task<SynnStatus> Sync()
        {
            // The UI helper is started before each sync, so any pop-ups the sync opens can be
            // answered.
            TestUi.Start();
            // Only the overall status is returned; tests that need more call the DataService steps
            // one by one.
            return (await SyncHelper.RunFullSyncV2()).Status;
        }

        /// <summary>
        /// Registers a new account on the device and logs it in there, returning the username.
        /// </summary>
        async Task<string> Register(Device device, string first = "Sam")
        {
            // Use comes first so that the registration is written into this device's database and
            // not the previous one's.
            device.Use();
            // The first eight hex digits of a fresh GUID give a new username on each call, so
            // tests sharing the same portal never collide over an account.
            var user = Guid.NewGuid().ToString("N")[..8] + "@example.co.uk";
            Assert.True((await UserManager.RegisterUser(first, "Volt", user, Password, device.Info)).success);
            // The user opens the link of the portal's verification mail.
            var outbox = Path.Combine(portal.DataFolder, "outbox");
            // Only mails whose file names start with the username are read; if there is no outbox
            // folder, the loop does nothing and no link is opened.
            foreach (var mail in Directory.Exists(outbox) ? Directory.GetFiles(outbox, user + "*") : [])
            {
                // The first http or https URL in the mail, up to the next whitespace, is taken as
                // the verification link.
                var link = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(mail), @"https?://\S+");
                if (link.Success)
                    await new HttpClient().GetStringAsync(link.Value);
            }
            // Login comes only after the link has been opened, because the portal refuses an
            // unverified account.
            Assert.True((await UserManager.LogUserIn(user, Password, device.Info)).success);
            return user;
        }

        /// <summary>An EICR with a client, two circuits on its board and an observation with a photo, as the shell saves it.</summary>
        static async Task<certificate> NewCertificate(string job)
        {
            // The client is saved first so that its id exists before the certificate points at it
            // through client_id.
            var customer = new client { name = "Acme Ltd", address1 = "1 High Street" };
            customer.Save(true, true);
            var cert = new certificate { type = CertificateType.EICR, Version = "18.2", job_no = job, client_id = customer.id, client_is_installation = "YES" };
            Assert.True(await cert.Create());
            // Loading the details after Create is what fills boards, so boards[0] can be read on
            // the next line.
            cert.LoadDetails(false, false);
            cert.boards[0].designation = "DB1";
            cert.boards[0].Save(true, true);
            // circuits[1] is read next, so after AddCircuit(1) the board must hold at least two
            // circuits.
            cert.boards[0].AddCircuit(1);
            cert.boards[0].circuits[1].designation = "Sockets";
            cert.boards[0].circuits[1].Save(true, true);
            cert.AddObservation();
            var obs = cert.observations[0];
            obs.comment = "No RCD on socket circuit";
            obs.result = ScheduleResult.C2;
            // The photo path is stored relative to the root, for example
            // "ObservationPhotos/J-100.jpg", and the file itself is written to ObsPhotoFolder
            // under the same name.
            obs.photo_url = "ObservationPhotos/" + job + ".jpg";
            File.WriteAllBytes(Path.Combine(FileManager.ObsPhotoFolder, job + ".jpg"), new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 });
            obs.Save(true, true);
            // The certificate is saved last, after its board, circuit and observation.
            cert.Save(true, true);
            return cert;
        }

        /// <summary>Changes the portal's stored state as its own web pages would (portal.json in its data folder).</summary>
        void ChangePortal(Action<JsonNode> change)
        {
            // Reads the portal's whole state file, lets the caller change it, and writes it back.
            // Each helper below changes one record.
            var file = Path.Combine(portal.DataFolder, "portal.json");
            var state = JsonNode.Parse(File.ReadAllText(file));
            change(state);
            File.WriteAllText(file, state.ToJsonString());
        }

        /// <summary>
        /// Marks the certificate as deleted on the portal and moves its revision and update time
        /// forward, as any change on the portal would (for example, revision 3 becomes 4).
        /// </summary>
        void DeleteOnPortal(string reference) => ChangePortal(state =>
        {
            // Single throws if the reference is missing or appears twice, which makes the test
            // fail at once.
            var cert = state["Certificates"].AsArray().Single(e => (string)e["Ref"] == reference);
            cert["Deleted"] = true;
            cert["Revision"] = (long)cert["Revision"] + 1;
            cert["Updated"] = DateTime.Now.ToString("s");
        });

        /// <summary>
        /// Moves the user into the company of the given colleague by copying the colleague's
        /// CompanyId.
        /// </summary>
        void JoinCompany(string user, string colleagueOf) => ChangePortal(state =>
        {
            var accounts = state["Accounts"].AsArray();
            var company = (int)accounts.Single(e => (string)e["Username"] == colleagueOf)["CompanyId"];
            accounts.Single(e => (string)e["Username"] == user)["CompanyId"] = company;
        });

        /// <summary>
        /// Returns null when the device has no certificate with that reference, which the deletion
        /// test relies on; details are loaded only when one is found.
        /// </summary>
        static certificate Local(string reference)
        {
            // ToList runs the query in SQLite first, so SingleOrDefault then works on the loaded
            // rows.
            var cert = AppSettings.Database.Table<certificate>().Where(e => e.ExternalReference == reference).ToList().SingleOrDefault();
            cert?.LoadDetails(false, false);
            return cert;
        }

        [Fact]
        public async Task CertificateMadeOnOneDeviceSyncsDownWholeOnAnotherAndChangesAndDeletesComeBack()
        {
            // Two tablets with separate folders and ids, both used by one account.
            Device a = new("tablet A"), b = new("tablet B");
            var user = await Register(a);
            var made = await NewCertificate("J-100");
            made.certificate_details.alterations_made = "Yes";
            made.certificate_details.alterations_age = "10 years";
            made.certificate_details.Save(true, true);
            // The signature file sits in SignatureFolder, and the engineer's signature_url points
            // to it relative to the root.
            var signature = new byte[] { 0x89, 0x50, 0x4E, 0x47, 7, 7 };
            File.WriteAllBytes(Path.Combine(FileManager.SignatureFolder, "sam.png"), signature);
            new engineer { name = "Sam Volt", signature_url = "Signatures/sam.png" }.Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.True(Local(made.ExternalReference).IsSynced);

            // The same user on a second device forces the first out.
            b.Use();
            // The first login on B is refused as already logged in elsewhere; the second passes
            // true to force it.
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info)).already_logged_in);
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info, true)).success);
            Assert.Equal(SynnStatus.Success, await Sync());
            var copy = Local(made.ExternalReference);
            Assert.False(copy.MissingData);
            Assert.Equal("J-100", copy.job_no);
            Assert.Equal("10 years", copy.certificate_details.alterations_age);
            Assert.Empty(copy.additional_supplies);
            Assert.Equal("Acme Ltd", copy.client?.name);
            var engineer = Assert.Single(AppSettings.Database.Table<engineer>().ToList());
            // The signature must arrive on B byte for byte, at the root plus the engineer's
            // relative URL.
            Assert.Equal(signature, File.ReadAllBytes(Path.Combine(FileManager.RootFolder, engineer.signature_url)));
            Assert.Equal(new[] { "DB1" }, copy.boards.Select(e => e.designation));
            Assert.Contains(copy.boards[0].circuits, e => e.designation == "Sockets");
            var obs = Assert.Single(copy.observations);
            Assert.Equal(ScheduleResult.C2, obs.result);
            // The photo is looked up by file name in B's photo folder and compared byte for byte
            // with what A wrote.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 }, File.ReadAllBytes(Path.Combine(FileManager.ObsPhotoFolder, FileManager.GetFileName(obs.photo_url))));

            // Device B changes it; device A, signed out by the portal (401), logs in again and gets the change.
            copy.boards[0].circuits[1].designation = "Kitchen sockets";
            copy.boards[0].circuits[1].Save(true, true);
            copy.Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());
            a.Use();
            // B's forced login has signed A out, so A's first sync reports Unauthorised until A
            // logs in again with force.
            Assert.Equal(SynnStatus.Unauthorised, await Sync());
            Assert.True((await UserManager.LogUserIn(user, Password, a.Info, true)).success);
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.Contains(Local(made.ExternalReference).boards[0].circuits, e => e.designation == "Kitchen sockets");

            // Deleted on the portal: the next sync removes it from the device.
            DeleteOnPortal(made.ExternalReference);
            // After the deletion is marked on the portal, a successful sync leaves no local row,
            // so Local returns null.
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.Null(Local(made.ExternalReference));
        }

        [Fact]
        public async Task ClientEditedAfterASyncReachesThePortalAtTheNextAndStaysEditable()
        {
            // The test checks a client, not a certificate: one edited after its first sync must be
            // sent at the second sync and must not end up locked.
            await Register(new Device("tablet A"));
            var acme = new client { name = "Acme Ltd", contact_name = "Jo First" };
            acme.Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());
            acme.contact_name = "Pat Post";
            acme.Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());

            Assert.Contains("Pat Post", File.ReadAllText(Path.Combine(portal.DataFolder, "portal.json")));
            var stored = AppSettings.Database.Find<client>(acme.id);
            Assert.Equal("Pat Post", stored.contact_name);
            // After both syncs the client's row is not locked.
            Assert.False(stored.IsLocked);
        }

        /// <summary>
        /// A certificate whose data could not be downloaded stays listed as cloud-only, and tapping
        /// its row in the list fetches the data.
        /// </summary>
        [Fact]
        public async Task CloudOnlyCertificateGetsItsDataFromItsRowInMyCertificates()
        {
            Device a = new("tablet A"), b = new("tablet B");
            var user = await Register(a);
            var made = await NewCertificate("J-500");
            Assert.Equal(SynnStatus.Success, await Sync());
            // While the portal cannot hand out its data, device B lists it as cloud-only.
            var body = Path.Combine(portal.DataFolder, "certificates", made.ExternalReference + ".json");
            // Moving the body file aside makes the portal unable to hand out the certificate's
            // data, so B gets only the list entry.
            File.Move(body, body + ".away");
            b.Use();
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info, true)).success);
            Assert.Equal(SynnStatus.Success, await Sync());
            Assert.True(Local(made.ExternalReference).MissingData);
            File.Move(body + ".away", body);
            // last_sync_check is set to NEVER before the list page opens.
            AppSettings.SetSetting("last_sync_check", "NEVER");

            // The list page is laid out at tablet size, made the app's page, and the test then
            // waits until its view model has certificates and is no longer loading.
            var list = new CertificateList();
            ((IView)list).Arrange(new Microsoft.Maui.Graphics.Rect(0, 0, 1280, 800));
            var vm = (CertificateListViewModel)list.BindingContext;
            ((App)Application.Current).Page = list;
            await TestUi.WaitFor(() => vm.OriginalCertificates != null && !vm.Loading ? vm : null);
            vm.Search = "J-500";
            // The row to tap is the grid bound to this certificate that carries a gesture
            // recognizer.
            TestUi.Tap(list.GetVisualTreeDescendants().OfType<Grid>().First(g => g.BindingContext is certificate c && c.ExternalReference == made.ExternalReference && g.GestureRecognizers.Count > 0));
            await TestUi.Answer("Download Certificate Data");
            // The test waits until the local row has its data, then checks that the circuits came
            // with it.
            var cert = await TestUi.WaitFor(() => Local(made.ExternalReference) is { MissingData: false } c ? c : null);
            Assert.Contains(cert.boards[0].circuits, e => e.designation == "Sockets");
            // The list reloads in the background whenever a pop-up over it closes: the test ends once it has settled.
            for (var quiet = 0; quiet < 10; quiet = vm.Loading || list.Navigation.ModalStack.Any() ? 0 : quiet + 1)
                await Task.Delay(50);
        }

        [Fact]
        public async Task CertificateThatFailsToDownloadDoesNotUndoTheOnesDownloadedBeforeIt()
        {
            Device a = new("tablet A"), b = new("tablet B");
            var user = await Register(a);
            var first = await NewCertificate("J-600");
            var second = await NewCertificate("J-601");
            Assert.Equal(SynnStatus.Success, await Sync());
            // The second one's download breaks off (the portal fails on it).
            File.WriteAllText(Path.Combine(portal.DataFolder, "certificates", second.ExternalReference + ".json"), "{");

            b.Use();
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info, true)).success);
            // The sync's status is not checked, since one download fails; only the local results
            // are.
            await Sync();
            // The first certificate keeps its downloaded data, and the second one's row still
            // exists.
            Assert.False(Local(first.ExternalReference).MissingData);
            Assert.NotNull(Local(second.ExternalReference));
        }

        [Fact]
        public async Task CertificateWhoseUpdateFailsKeepsItsBoardsOnTheDevice()
        {
            Device a = new("tablet A"), b = new("tablet B");
            var user = await Register(a);
            var made = await NewCertificate("J-602");
            Assert.Equal(SynnStatus.Success, await Sync());
            b.Use();
            Assert.True((await UserManager.LogUserIn(user, Password, b.Info, true)).success);
            Assert.Equal(SynnStatus.Success, await Sync());

            // The portal's next version has a board date the app cannot read.
            var body = Path.Combine(portal.DataFolder, "certificates", made.ExternalReference + ".json");
            var json = JsonNode.Parse(File.ReadAllText(body));
            // The new board date is not a date, so the update cannot be read.
            json["Boards"][0]["signed_date"] = "soon";
            File.WriteAllText(body, json.ToJsonString());
            // The revision is moved forward so the next certificate download fetches the broken
            // version.
            ChangePortal(state =>
            {
                var stored = state["Certificates"].AsArray().Single(e => (string)e["Ref"] == made.ExternalReference);
                stored["Revision"] = (long)stored["Revision"] + 1;
                stored["Updated"] = DateTime.Now.ToString("s");
            });
            // Only the certificate download step runs, not a full sync.
            await DataService.SyncCertGetV2();
            // The failed update leaves exactly one board, still holding its circuit.
            Assert.Contains(Assert.Single(Local(made.ExternalReference).boards).circuits, e => e.designation == "Sockets");
        }

        [Fact]
        public async Task CloudCopyChangedSinceThisDeviceHadItIsOverwrittenWhenTheUserChoosesTo()
        {
            Device a = new("tablet A");
            await Register(a);
            var made = await NewCertificate("J-300");
            Assert.Equal(SynnStatus.Success, await Sync());
            var cert = Local(made.ExternalReference);
            cert.boards[0].circuits[1].designation = "Cooker";
            cert.boards[0].circuits[1].Save(true, true);
            cert.Save(true, true);

            // Changed on the portal after this device fetched the updates and before it posts its own.
            foreach (var step in new Func<Task<SyncResult>>[] { DataService.SyncGet, DataService.SyncPost, DataService.SyncCertGetV2 })
                Assert.Equal(SynnStatus.Success, (await step()).Status);
            ChangePortal(state =>
            {
                var stored = state["Certificates"].AsArray().Single(e => (string)e["Ref"] == made.ExternalReference);
                stored["Revision"] = (long)stored["Revision"] + 1;
                // A new revision saved by another device means the post finds the cloud copy newer
                // than the one this device last had.
                stored["UpdatedDevice"] = "portal";
            });
            TestUi.Start();
            // The post is started without awaiting it, so the overwrite question it asks can be
            // answered before its status is read.
            var post = DataService.SyncCertPostV2();
            await TestUi.Answer("Overwrite cloud data");
            Assert.Equal(SynnStatus.Success, (await post).Status);

            Assert.True(Local(made.ExternalReference).IsSynced);
            // The portal's stored body now holds the device's edited circuit name.
            Assert.Contains("\"Cooker\"", File.ReadAllText(Path.Combine(portal.DataFolder, "certificates", made.ExternalReference + ".json")));
        }

        [Fact]
        public async Task BoardStoredWithoutAReferenceIsSentWithItsCircuitsOnIt()
        {
            await Register(new Device("tablet A"));
            var made = await NewCertificate("J-401");
            // With the board's reference blanked, its circuits must still reach the portal under
            // whatever reference the board is sent with.
            made.boards[0].ExternalReference = "";
            made.boards[0].Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());

            var board = JsonNode.Parse(File.ReadAllText(Path.Combine(portal.DataFolder, "certificates", made.ExternalReference + ".json")))["Boards"][0];
            Assert.NotEmpty(board["Circuits"].AsArray());
            // Every circuit's board reference equals the reference of the board it is stored under
            // on the portal.
            Assert.All(board["Circuits"].AsArray(), c => Assert.Equal((string)board["ExternalReference"], (string)c["BoardExternalReference"]));
        }

        [Fact]
        public async Task MainSupplyStoredWithoutAReferenceKeepsTheReferenceItIsSentWith()
        {
            await Register(new Device("tablet A"));
            var made = await NewCertificate("J-402");
            made.main_supply.ExternalReference = "";
            made.main_supply.Save(true, true);
            // DateTime.MinValue takes everything as changed, as a first full upload does; the
            // reference given to the blanked supply must also be stored on the device.
            var sent = (await UpdateManager.GetCertDataPost(DateTime.MinValue)).Certificates.Single().MainSupply.ExternalReference;
            Assert.Equal(sent, Local(made.ExternalReference).main_supply.ExternalReference);

            // The reference is blanked again so that a whole sync is tested as well, comparing the
            // portal's copy with the local one.
            made.main_supply.ExternalReference = "";
            made.main_supply.Save(true, true);
            Assert.Equal(SynnStatus.Success, await Sync());
            var stored = JsonNode.Parse(File.ReadAllText(Path.Combine(portal.DataFolder, "certificates", made.ExternalReference + ".json")))["MainSupply"];
            Assert.Equal((string)stored["ExternalReference"], Local(made.ExternalReference).main_supply.ExternalReference);
        }

        [Fact]
        public async Task CircuitStoredWithoutAReferenceIsSentAtTheFirstFullUploadWithTheReferenceItKeeps()
        {
            await Register(new Device("tablet A"));
            var made = await NewCertificate("J-403");
            var sockets = made.boards[0].circuits[1];
            sockets.ExternalReference = "";
            sockets.Save(true, true);
            // The blanked circuit is sent with a reference that is not empty, and the database row
            // keeps that same reference.
            var sent = (await UpdateManager.GetCertDataPost(DateTime.MinValue)).Certificates.Single().Boards[0].Circuits.Single(c => c.designation == "Sockets").ExternalReference;
            Assert.NotEmpty(sent);
            Assert.Equal(sent, AppSettings.Database.Find<circuit>(sockets.id).ExternalReference);
        }

        [Fact]
        public async Task DefaultContractorIsSentFlaggedAsTheAccountsDefault()
        {
            await Register(new Device("tablet A"));
            var sparks = new contractor { name = "Sparks Ltd" };
            sparks.Save(true, true);
            sparks.Default = "Yes";
            Assert.Equal(SynnStatus.Success, await Sync());

            // The contractor is found among the portal's related companies by its
            // ExternalReference.
            var stored = JsonNode.Parse(File.ReadAllText(Path.Combine(portal.DataFolder, "portal.json")))["RelatedCompanies"].AsArray().Single(e => (string)e["Item"]["ExternalReference"] == sparks.ExternalReference);
            Assert.True((bool)stored["Item"]["IsDefaultAccountContractor"]);
        }

        [Fact]
        public async Task CertificateThatCannotBeSentKeepsTheSyncErrorTheListShows()
        {
            await Register(new Device("tablet A"));
            // No client is set, so this certificate cannot be sent.
            var cert = new certificate { type = CertificateType.EICR, Version = "18.2", job_no = "J-400" };
            Assert.True(await cert.Create());

            // The overall sync still succeeds; only this certificate is marked.
            Assert.Equal(SynnStatus.Success, await Sync());
            var stored = Local(cert.ExternalReference);
            // The row is flagged with a sync error, stays unsynced, and keeps the message the list
            // shows.
            Assert.True(stored.SyncError && !stored.IsSynced);
            Assert.Contains("No client selected", stored.SyncErrorMessage);
        }

        [Fact]
        public async Task CompanySettingsThatCannotBeSavedFailTheSyncAndComeDownAgainAtTheNext()
        {
            var user = await Register(new Device("tablet A"));
            // Each call also moves SettingsUpdated forward, so the next sync downloads the
            // settings again.
            void SetHeaderColour(string colour) => ChangePortal(state =>
            {
                var id = (int)state["Accounts"].AsArray().Single(e => (string)e["Username"] == user)["CompanyId"];
                var company = state["Companies"].AsArray().Single(e => (int)e["Id"] == id);
                company["Settings"]["TableHeaderColor"] = colour;
                company["SettingsUpdated"] = DateTime.Now.ToString("s");
            });
            SetHeaderColour(null);
            // A null header colour cannot be saved, so the sync reports Error; after a valid
            // colour it succeeds.
            Assert.Equal(SynnStatus.Error, await Sync());
            SetHeaderColour("blue");
            Assert.Equal(SynnStatus.Success, await Sync());
            // The colour comes down as the pdf_template setting, in upper case.
            Assert.Equal("BLUE", AppSettings.GetSetting("pdf_template"));
        }

        [Fact]
        public async Task WithSyncOnlyOverWifiNoSyncRunsOnMobileData()
        {
            await Register(new Device("tablet A"));
            AppSettings.SetSetting("sync_over_wifi", "Yes");
            Connect(ConnectionProfile.Cellular);
            // Access is still reported as Internet, but with WiFi-only set, mobile data gives
            // NoInternet.
            Assert.Equal(SynnStatus.NoInternet, await Sync());
            Connect(ConnectionProfile.WiFi);
            Assert.Equal(SynnStatus.Success, await Sync());
        }

        [Fact]
        public async Task CertificateOfAnotherUserOfTheCompanyIsListedAndCopiedToThisDevice()
        {
            Device a = new("tablet A"), c = new("tablet C");
            var owner = await Register(a, "Owner");
            var made = await NewCertificate("J-200");
            Assert.Equal(SynnStatus.Success, await Sync());

            // Register switches to tablet C first, so the colleague's account lives only there.
            var colleague = await Register(c, "Colleague");
            // The company is joined after registration, and the next sync brings in the owner's
            // certificate listing.
            JoinCompany(colleague, owner);
            Assert.Equal(SynnStatus.Success, await Sync());

            // Cloud Certificates lists it; a tap on its row copies it to this device.
            TestUi.Start();
            var page = new OtherCerts();
            ((App)Application.Current).Page = page;
            var listed = await TestUi.WaitFor(() => (page.BindingContext as UserCertificateListViewModel)?.UserCertificates?.SingleOrDefault());
            Assert.Equal(("J-200", "Owner Volt", "Acme Ltd"), (listed.CertificateReference, listed.CurrentUserName, listed.Client));
            // The row is built from the list's own item template and bound to the listed entry,
            // then tapped.
            var row = (View)page.FindByName<CollectionView>("certificates_list").ItemTemplate.CreateContent();
            row.BindingContext = listed;
            TestUi.Tap(row);
            await TestUi.Answer("Copy");
            await TestUi.Answer("OK");

            var cert = Assert.Single(AppSettings.Database.Table<certificate>().Where(e => e.job_no == "J-200").ToList());
            cert.LoadDetails(false, false);
            // The copy gets a reference of its own but keeps the board and the observation.
            Assert.NotEqual(made.ExternalReference, cert.ExternalReference);
            Assert.Equal("DB1", Assert.Single(cert.boards).designation);
            Assert.Single(cert.observations);
            // The test waits until the cloud list also shows the copy under its "(copied)"
            // reference.
            await TestUi.WaitFor(() => (page.BindingContext as UserCertificateListViewModel)?.UserCertificates?.SingleOrDefault(e => e.CertificateReference == "J-200 (copied)"));
        }
    }
}
