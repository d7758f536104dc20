/*
 * Runs the app's account and admin code against the PortalServer fixture and checks the results
 * through AppSettings, the database and the view models. Every test gets a new class instance, so
 * the constructor points DataService at the fixture before each test, and Dispose afterwards
 * restores the signed-in profile and API address that a test may have overwritten. Accounts,
 * names, towns and postcodes carry a random token, so rows left in the shared database by earlier
 * tests never match a later search. The page tests call TestUi.Start, set App.Page, drive controls
 * directly, and then poll with WaitFor until the expected state appears.
 */
using System.Globalization;
using System.Reflection;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.Controls;
using BelsaBex.ViewModels.Settings;
using BelsaBex.Views.Settings;
using IxsaNia.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Xunit;

namespace BelsaBex.Tests
{
    // The account jobs as the account pages run them (UserManager against the portal stand-in), and the admin
    // data and settings the settings pages keep (models, list view models, AppSettings), in the shared test database.
    [Collection("AppDatabase")]
    public class AccountTests : IClassFixture<PortalServer>, IDisposable
    {
        const string Password = "Sparky123!";
        /// <summary>
        /// The two devices differ only in name and model, which is enough for the portal to treat a
        /// login from TabletB as a second device on the same account.
        /// </summary>
        static readonly MyDeviceInfo TabletA = new() { DeviceName = "tablet A", DeviceModel = "SM-T1", Platform = "android", OSVersion = "14", AppVersion = "1.0" };
        static readonly MyDeviceInfo TabletB = new() { DeviceName = "tablet B", DeviceModel = "SM-T2", Platform = "android", OSVersion = "14", AppVersion = "1.0" };
        readonly PortalServer portal;
        readonly AppDatabaseFixture db;
        /// <summary>
        /// Captured when the instance is built so that Dispose can put back whatever a login
        /// replaced.
        /// </summary>
        readonly UserProfile profile = Globals.UserProfile;
        /// <summary>
        /// Saved because the constructor and one test replace DataService.ApiUrl, which is global
        /// and would otherwise carry into later tests.
        /// </summary>
        readonly string apiUrl = DataService.ApiUrl;

        public AccountTests(AppDatabaseFixture db, PortalServer portal)
        {
            this.db = db;
            this.portal = portal;
            // The app runs on UK tablets: the portal's dates are dd/MM/yyyy.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            // Runs before every test, because xUnit builds a new instance of the class for each
            // test.
            SyncTests.Connect(ConnectionProfile.WiFi);
            DataService.ApiUrl = portal.ApiUrl;
        }

        public void Dispose()
        {
            Globals.UserProfile = profile;
            DataService.ApiUrl = apiUrl;
        }

        /// <summary>
        /// Takes the first eight hex digits of a new GUID, for example "3f2a9c1b", to make a value
        /// unique in the shared database.
        /// </summary>
        static string Token() => Guid.NewGuid().ToString("N")[..8];

        /// <summary>
        /// A new address for each call, so registering never runs into an account made by an
        /// earlier test.
        /// </summary>
        static string NewUser() => Token() + "@example.co.uk";

        /// <summary>
        /// Registers, has the fixture mark the email as verified, then logs in on TabletA,
        /// asserting that each step succeeds; it returns the address for later logins.
        /// </summary>
        async Task<string> RegisterAndLogIn()
        {
            var user = NewUser();
            Assert.True((await UserManager.RegisterUser("Sam", "Volt", user, Password, TabletA)).success);
            portal.VerifyEmail(user);
            Assert.True((await UserManager.LogUserIn(user, Password, TabletA)).success);
            return user;
        }

        [Fact]
        public async Task RegisteringGivesATrialThatLoggingInStores()
        {
            var user = NewUser();
            var registered = await UserManager.RegisterUser("Sam", "Volt", user, Password, TabletA);
            Assert.True(registered.success);
            // Registering alone already stores load_content as lower-case "true".
            Assert.Equal("true", AppSettings.GetSetting("load_content"));

            portal.VerifyEmail(user);
            var login = await UserManager.LogUserIn(user, Password, TabletA);
            Assert.True(login.success && login.trial_mode && !login.needs_subscription);
            // trial_mode is stored as "True", with a capital letter, and the comparison is exact.
            Assert.Equal("True", AppSettings.GetSetting("trial_mode"));
            Assert.Equal(login.access_key, AppSettings.GetSetting("access_key"));
            Assert.True(Globals.UserProfile.id > 0);
        }

        [Fact]
        public async Task AnotherDeviceLogsInOnlyByForcingTheSessionOver()
        {
            var user = await RegisterAndLogIn();
            var firstKey = AppSettings.GetSetting("access_key");

            var second = await UserManager.LogUserIn(user, Password, TabletB);
            // The second device is refused with already_logged_in set, and the first device's key
            // stays in settings unchanged.
            Assert.True(!second.success && second.already_logged_in);
            Assert.Equal(firstKey, AppSettings.GetSetting("access_key"));

            // Passing true forces the session over to TabletB, which brings and stores a new
            // access key.
            Assert.True((await UserManager.LogUserIn(user, Password, TabletB, true)).success);
            Assert.NotEqual(firstKey, AppSettings.GetSetting("access_key"));
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndStoresNothing()
        {
            var user = NewUser();
            Assert.True((await UserManager.RegisterUser("Sam", "Volt", user, Password, TabletA)).success);
            // Clears what registering stored, so the empty access_key checked below can only come
            // from the failed login storing nothing.
            AppSettings.ClearSettings();

            var login = await UserManager.LogUserIn(user, "Wrong123!", TabletA);
            Assert.False(login.success);
            Assert.False(string.IsNullOrEmpty(login.error_message));
            // A setting that was never stored reads back as an empty string, not null.
            Assert.Equal("", AppSettings.GetSetting("access_key"));
        }

        [Fact]
        public async Task ChangedPasswordIsTheOneThatLogsInAfterLogout()
        {
            var user = await RegisterAndLogIn();
            // With a wrong current password the change is refused, and the original password stays
            // valid.
            Assert.False((await UserManager.ChangePassword("Wrong123!", "Sparky456!")).success);
            Assert.True((await UserManager.ChangePassword(Password, "Sparky456!")).success);

            // Logging out with true clears the stored access key.
            await UserManager.LogUserOut(true);
            Assert.Equal("", AppSettings.GetSetting("access_key"));
            Assert.False((await UserManager.LogUserIn(user, Password, TabletA)).success);
            Assert.True((await UserManager.LogUserIn(user, "Sparky456!", TabletA)).success);
        }

        [Fact]
        public async Task ForgottenPasswordIsSentOnlyForAKnownAccount()
        {
            var user = await RegisterAndLogIn();
            // A fresh address that never registered is refused.
            Assert.False((await UserManager.ForgotPassword(NewUser())).success);
            Assert.True((await UserManager.ForgotPassword(user)).success);
        }

        [Fact]
        public async Task CheckInKeepsTheTrialUntilExpiryThenNeedsASubscriptionThatNoPurchaseGives()
        {
            var user = await RegisterAndLogIn();
            // While the trial has not expired, check-in asks for nothing.
            Assert.Equal(CheckinAction.NO_ACTION, await UserManager.CheckUserIn(TabletA));

            // The fixture moves the licence expiry into the past, so the next check-in reports
            // that a subscription is needed.
            portal.ExpireLicence(user);
            Assert.Equal(CheckinAction.SUBSCRIPTION_NEEDED, await UserManager.CheckUserIn(TabletA));
            // Purchase validation against the fixture fails, so the account stays unsubscribed.
            var purchase = await DataService.ValidatePurchase(new PurchaseModel
            {
                access_key = AppSettings.GetSetting("access_key"), purchase_id = "monthly_subscription_plan", purchase_token = "token", purchase_state = 0
            });
            Assert.False(purchase.success);
            Assert.Equal(CheckinAction.SUBSCRIPTION_NEEDED, await UserManager.CheckUserIn(TabletA));

            // With no answer from the portal the stored (past) expiry decides.
            DataService.ApiUrl = "http://localhost:1/api/";
            // The answer here is LOGOUT_REQUIRED rather than SUBSCRIPTION_NEEDED; Dispose puts
            // ApiUrl back afterwards.
            Assert.Equal(CheckinAction.LOGOUT_REQUIRED, await UserManager.CheckUserIn(TabletA));
        }

        [Fact]
        public async Task DeletedAccountCannotLogInAgain()
        {
            var user = await RegisterAndLogIn();
            Assert.Equal(WSResultStatus.SUCCESS, (await UserManager.DeleteAccount()).status);
            Assert.False((await UserManager.LogUserIn(user, Password, TabletA)).success);
        }

        [Fact]
        public async Task FourTapsOnTheLoginLogoSwitchToTheLocalPortalAndLogoutKeepsIt()
        {
            TestUi.Start();
            var app = (App)Application.Current;
            var login = new Views.Account.LoginNew();
            app.Page = login;
            // The logo is found as the first Image that has a gesture recognizer attached.
            var logo = login.GetVisualTreeDescendants().OfType<Image>().First(i => i.GestureRecognizers.Count > 0);
            for (int i = 0; i < 4; i++)
                TestUi.Tap(logo);
            // The four taps open a choice, and choosing "Local" stores DataService.LocalUrl as
            // portal_url and makes it the ApiUrl.
            await TestUi.Answer("Local");
            // The lambda returns something other than null only once the setting has changed,
            // which ends the wait.
            await TestUi.WaitFor(() => AppSettings.GetSetting("portal_url") == DataService.LocalUrl ? login : null);
            Assert.Equal(DataService.LocalUrl, DataService.ApiUrl);

            await UserManager.LogUserOut();
            // Logging out leaves the chosen portal in settings.
            Assert.Equal(DataService.LocalUrl, AppSettings.GetSetting("portal_url"));
            // Clears portal_url so that later tests in the shared database do not start against
            // the local portal.
            AppSettings.SetSetting("portal_url", "", false);
        }

        [Fact]
        public async Task ClientIsSavedAndFoundByItsPostcode()
        {
            await RegisterAndLogIn();
            // With a token the postcode becomes, for example, "LS1 3f2a9c1b", so exactly one
            // client can match it.
            var postcode = "LS1 " + Token();
            var c = new client { name = "Acme Ltd", address1 = "1 Mill Rd", town = "Leeds", postcode = postcode };
            Assert.Equal(WSResultStatus.SUCCESS, c.Validate().status);
            c.Save(true, true);

            // OriginalClients is set before Search, so the search filters the full list.
            var vm = new ClientsViewModel { OriginalClients = client.GetClients() };
            // Searching "ls1 3f2a9c1b" still finds the stored "LS1 3f2a9c1b", so postcode matching
            // ignores case.
            vm.Search = postcode.ToLower();
            Assert.Equal(c.id, Assert.Single(vm.Clients).id);
        }

        [Fact]
        public async Task InstallationNeedsAClientAndIsFoundByItsClientsName()
        {
            await RegisterAndLogIn();
            var c = new client { name = "Acme " + Token(), address1 = "1 Mill Rd", town = "Leeds", postcode = "LS1 1AA" };
            c.Save(true, true);
            var i = new installation { occupiers = "Unit 4", address1 = "4 Dock St", town = "Hull", postcode = "HU1 2BB" };
            // Validate gives its message in data; the client is the field that is missing.
            Assert.Equal("Client is a required field.", i.Validate().data);
            i.client = c;
            Assert.Equal(WSResultStatus.SUCCESS, i.Validate().status);
            i.Save(true, true);

            var vm = new InstallationsViewModel { OriginalInstallations = installation.GetInstallations() };
            // The installation itself holds no client name, so finding it through the upper-case
            // name shows that the search reaches into the linked client.
            vm.Search = c.name.ToUpper();
            Assert.Equal(c.id, Assert.Single(vm.Installations).client.id);
        }

        [Fact]
        public async Task ContractorIsSavedAndFoundByItsTown()
        {
            await RegisterAndLogIn();
            var co = new contractor { name = "Volt Electrical", address1 = "2 High St", town = "York " + Token(), postcode = "YO1 3CC" };
            Assert.Equal(WSResultStatus.SUCCESS, co.Validate().status);
            co.Save(true, true);

            var vm = new ContractorsViewModel { OriginalContractors = contractor.GetContractors() };
            vm.Search = co.town;
            Assert.Equal(co.id, Assert.Single(vm.Contractors).id);
        }

        [Fact]
        public async Task EngineerNeedsAContractorAndKeepsItsInstrumentSerials()
        {
            await RegisterAndLogIn();
            var co = new contractor { name = "Volt " + Token(), address1 = "2 High St", town = "York", postcode = "YO1 3CC" };
            co.Save(true, true);
            var e = new engineer { name = "Jo Spark", position = "Inspector", serial_multifunction = "MFT-123" };
            // An engineer without a contractor fails validation with this message.
            Assert.Equal("Contractor is a required field.", e.Validate().data);
            e.contractor = co;
            // Saved without validating again once the contractor is set.
            e.Save(true, true);

            var vm = new EngineersViewModel { OriginalEngineers = engineer.GetEngineers() };
            vm.Search = co.name;
            var found = Assert.Single(vm.Engineers);
            Assert.Equal("MFT-123", found.serial_multifunction);
            Assert.Equal(co.id, found.contractor.id);
        }

        [Fact]
        public async Task SelectorHandsThePickedClientToTheCertificateAndCloses()
        {
            TestUi.Start();
            var c = new client { name = "Pick " + Token(), address1 = "1 Mill Rd", town = "Leeds", postcode = "LS1 1AA" };
            c.Save(true, true);
            var app = (App)Application.Current;
            app.Page = new ContentPage();
            client picked = null;
            // The callback receives the picked client; true opens the page in its selecting mode.
            var selector = new Clients(true, (s, x) => picked = x);
            await app.Page.Navigation.PushModalAsync(selector);

            var list = selector.GetVisualTreeDescendants().OfType<CollectionView>().Single();
            // Setting SelectedItem in code stands for a user's tap on the row with the saved
            // client's id.
            list.SelectedItem = ((IEnumerable<client>)list.ItemsSource).Single(x => x.id == c.id);
            // The wait ends only when the selector has closed itself and the callback has set
            // picked.
            await TestUi.WaitFor(() => app.Page.Navigation.ModalStack.Count == 0 ? picked : null);
            Assert.Equal(c.id, picked.id);
        }

        [Fact]
        public async Task EngineerEditorSavesTheDrawnSignatureAsAFile()
        {
            TestUi.Start();
            var co = new contractor { name = "Volt " + Token(), address1 = "2 High St", town = "York", postcode = "YO1 3CC" };
            co.Save(true, true);
            var e = new engineer { name = "Jo Spark", position = "Inspector", contractor = co };
            var app = (App)Application.Current;
            app.Page = new ContentPage();
            var editor = new EngineerEditor(e);
            await app.Page.Navigation.PushModalAsync(editor);

            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            // The pad takes its signature as base64 text, and the test compares against the same
            // bytes later.
            editor.GetVisualTreeDescendants().OfType<OSignaturePad>().Single().Signature = Convert.ToBase64String(png);
            ((IButtonController)editor.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == "Save")).SendClicked();
            await TestUi.WaitFor(() => app.Page.Navigation.ModalStack.Count == 0 ? e : null);

            // Reading by id returns the row as the editor stored it.
            var saved = AppSettings.Database.Find<engineer>(e.id);
            // signature_url holds a path starting with "Signatures", and only its file name part
            // is joined onto FileManager.SignatureFolder.
            Assert.StartsWith("Signatures", saved.signature_url);
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(FileManager.SignatureFolder, FileManager.GetFileName(saved.signature_url))));
        }

        [Fact]
        public async Task GeneralSettingSavedOnTheSettingsPageIsThereAfterARestart()
        {
            TestUi.Start();
            // A company with no brand colour stores none; the page still opens.
            AppSettings.SetSetting("primary_red", "");
            var app = (App)Application.Current;
            var page = new Views.Settings.Settings();
            app.Page = page;
            // For example "EL-3f2a": the first four characters of a new token.
            var prefix = "EL-" + Token()[..4];
            ((GeneralSettingsViewModel)page.BindingContext).Prefix = prefix;
            // The handler is called directly with a null sender, in place of a button press.
            page.Save_Clicked(null, EventArgs.Empty);
            await TestUi.WaitFor(() => AppSettings.GetSetting("ref_prefix") == prefix ? prefix : null);

            // Loading settings again from the fixture's database path acts as a restart, so the
            // new page must read the prefix back from storage.
            AppSettings.LoadSettings(db.DbPath);
            var again = new Views.Settings.Settings();
            app.Page = again;
            Assert.Equal(prefix, ((GeneralSettingsViewModel)again.BindingContext).Prefix);
        }

        [Fact]
        public void ActionLogListsTheNewestFirst()
        {
            var first = "Login appeared " + Token();
            var second = "Home appeared " + Token();
            LogManager.AddAction(first);
            LogManager.AddAction(second);
            // GetLogs lists the later entry first, so the two newest actions come back in the
            // reverse order of adding.
            Assert.Equal(new[] { second, first }, LogManager.GetLogs().Select(l => l.Action).Take(2));
        }
    }
}
