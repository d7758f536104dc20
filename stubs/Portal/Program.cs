// Stand-in for the company portal server that the app talks to at DataService.ApiUrl
// (the app's "Local" environment, http://localhost:54779/api/). It does the work of each endpoint the app calls:
// accounts with e-mail verification and one signed-in device each, access keys, trial licence to a stored expiry,
// check-in, password change and reset, company admin data and certificates kept and handed back by
// date and device, account delete, data upload and error log. It never validates a purchase.
// Mails (verification links, temporary passwords) are written to <datafolder>/outbox/.
//   dotnet run --project stubs/Portal -- <datafolder> [--urls http://localhost:54779]
using System.Text.Json.Nodes;
using BelsaBex.TransferModels;
using Portal;

// Runs an ASP.NET Core host on the data folder named by the first argument (or PortalData), with
// the arguments from the first "--" onward passed to the host. PortalApi maps the /api endpoints.
// Most handlers build a Func<PortalState, T> from the request and hand it to Store.Use, which runs
// it on the loaded state one request at a time and saves the state back. An access key set at
// sign-in names the account, and the admin-data and certificate endpoints also need an unexpired
// licence. Certificates sync by per-device revision, so a post over another device's newer change
// is refused unless Force is set.
var dataFolder = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "PortalData";
var builder = WebApplication.CreateBuilder(args.SkipWhile(a => !a.StartsWith("--")).ToArray());
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://localhost:54779");
}
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var app = builder.Build();
var api = new PortalApi(new PortalStore(dataFolder));
api.Map(app);
app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"Portal on {string.Join(", ", app.Urls)}/api/, data in {api.Store.Folder}"));
app.Run();

namespace Portal
{
    public class PortalApi
    {
        public PortalStore Store { get; }

        public PortalApi(PortalStore store) => Store = store;

        public void Map(WebApplication app)
        {
            // A body the app's serializer could not have written is a bad request.
            app.Use(async (context, next) =>
            {
                try { await next(); }
                catch (Exception e) when (e is System.Runtime.Serialization.SerializationException or System.Text.Json.JsonException or FormatException)
                {
                    context.Response.StatusCode = 400;
                }
            });
            var api = app.MapGroup("/api");
            api.MapPost("AppRegister", async (HttpRequest r) => Wire.Json(await Store.Use(Register(await Wire.Read<RegisterModel>(r), $"{r.Scheme}://{r.Host}"))));
            // The link in the verification mail.
            api.MapGet("VerifyEmail", async (string token) => Results.Text(await Store.Use(VerifyEmail(token))));
            api.MapPost("AppLogin", async (HttpRequest r) => Wire.Json(await Store.Use(Login(await Wire.Read<LoginModel>(r), false))));
            api.MapPost("AppForceLogin", async (HttpRequest r) => Wire.Json(await Store.Use(Login(await Wire.Read<LoginModel>(r), true))));
            api.MapPost("AppLogout", async (HttpRequest r) => Wire.Json(await Store.Use(Logout(await Wire.Read<LogoutModel>(r)))));
            api.MapPost("AppDeleteAccount", async (HttpRequest r) => Wire.Json(await Store.Use(DeleteAccount(await Wire.Read<LogoutModel>(r)))));
            api.MapPost("AppCheckin", async (HttpRequest r) => Wire.Json(await Store.Use(Checkin(await Wire.Read<CheckinModel>(r)))));
            api.MapPost("AppChangePassword", async (HttpRequest r) => Wire.Json(await Store.Use(ChangePassword(await Wire.Read<ChangePasswordModel>(r)))));
            api.MapPost("AppForgotPassword", async (HttpRequest r) => Wire.Json(await Store.Use(ForgotPassword(await Wire.Read<ForgotPasswordModel>(r)))));
            api.MapPost("AppPurchase", async (HttpRequest r) => Wire.Json(Purchase(await Wire.Read<PurchaseModel>(r))));
            api.MapPost("AppLogError", async (HttpRequest r) => Wire.Json(await Store.Use(LogError(await Wire.Read<LogErrorModel>(r)))));
            api.MapPost("AppUploadData", async (HttpRequest r) => Wire.Json(await Store.Use(UploadData(await Wire.Read<UploadDataModel>(r)))));
            api.MapPost("AppGetUpdates", async (HttpRequest r) => Wire.Json(await Store.Use(GetUpdates(await Wire.Read<GetUpdatesDto>(r)))));
            api.MapPost("AppPostUpdates", async (HttpRequest r) => Wire.Json(await Store.Use(PostUpdates(await Wire.Read<CheckUpdatesDto>(r)))));
            api.MapPost("AppCertGetUpdates", async (HttpRequest r) => Wire.Json(await Store.Use(CertGetUpdates(await Wire.Read<GetUpdatesDto>(r)))));
            api.MapPost("AppCertGet", async (HttpRequest r) => Wire.Node(await Store.Use(CertGet(await Wire.Read<AppCertGetDto>(r)))));
            api.MapPost("AppCertConfirm", async (HttpRequest r) => Wire.Json(await Store.Use(CertConfirm(await Wire.Read<AppCertConfirmDto>(r)))));
            api.MapPost("AppCertPostUpdate", async (HttpRequest r) => Wire.Json(await Store.Use(CertPostUpdate(await Wire.ReadNode(r)))));
            api.MapPost("AppGetUserCerts", async (HttpRequest r) => Wire.Json(await Store.Use(GetUserCerts(await Wire.Read<OtherUserCertsRequest>(r)))));
            api.MapPost("AppCopyCert", async (HttpRequest r) => Wire.Json(await Store.Use(CopyCert(await Wire.ReadNode(r)))));
        }

        // ---------------------------------------------------------------- accounts and licence

        Func<PortalState, RegisterResponseModel> Register(RegisterModel m, string portalUrl) => state =>
        {
            var username = m.username?.Trim();
            if (string.IsNullOrEmpty(username) || !username.Contains('@'))
                return new RegisterResponseModel { error_message = "A valid email address is required." };
            if (string.IsNullOrEmpty(m.password) || m.password.Length < 8)
                return new RegisterResponseModel { error_message = "Password must be at least 8 characters long." };
            if (state.ByUsername(username) != null)
                return new RegisterResponseModel { error_message = "An account with this email address already exists." };

            var now = PortalStore.Now();
            // A new account starts its own company, which it runs.
            var company = new Company
            {
                Id = state.Companies.Select(c => c.Id).DefaultIfEmpty(0).Max() + 1,
                Name = (m.first_name + " " + m.last_name).Trim(),
                Registered = now,
                SettingsUpdated = now,
                Settings = new AppSettingDto
                {
                    PrimaryColor = "",
                    TableHeaderColor = "GREEN",
                    NextCertNumber = 1,
                    CertNumberPrefix = "",
                    CertNumberSuffix = "",
                    EngineerCanChangeSettings = true
                }
            };
            var account = new Account
            {
                Id = Guid.NewGuid().ToString(),
                Username = username,
                FirstName = m.first_name,
                LastName = m.last_name,
                CompanyId = company.Id,
                Role = "Super",
                Registered = now,
                Trial = true,
                Expiry = now.AddDays(PortalStore.TrialDays),
                VerifyToken = PortalStore.NewKey()
            };
            company.Settings.Id = company.Id;
            PortalStore.SetPassword(account, m.password);
            SignIn(account, m.device_name, m.model, m.platform);
            state.Companies.Add(company);
            state.Accounts.Add(account);
            Store.SendMail(account.Username, "Verify your email address",
                $"Open this link to verify your email address before you log in: {portalUrl}/api/VerifyEmail?token={account.VerifyToken}");
            return new RegisterResponseModel { success = true, access_key = account.AccessKey, expiry = PortalStore.Format(account.Expiry) };
        };

        Func<PortalState, LoginResponseModel> Login(LoginModel m, bool force) => state =>
        {
            var account = state.ByUsername(m.username);
            if (account == null || !PortalStore.CheckPassword(account, m.password))
                return new LoginResponseModel { error_message = "The email address or password is incorrect." };
            if (!account.Verified)
                return new LoginResponseModel { error_message = "Please verify your email address before you log in. Check your email inbox (possibly spam) for our verification email." };
            // One device per account: another device's session stands until the user forces it out.
            if (!force && account.AccessKey != null && !SameDevice(account, m))
                return new LoginResponseModel
                {
                    already_logged_in = true,
                    error_message = $"This account is already logged in on another device ({account.DeviceName})."
                };
            SignIn(account, m.device_name, m.model, m.platform);
            var company = state.CompanyOf(account);
            return new LoginResponseModel
            {
                success = true,
                access_key = account.AccessKey,
                expiry = PortalStore.Format(account.Expiry),
                needs_subscription = account.Expired,
                registration_date = PortalStore.Format(account.Registered),
                companyRegistrationDate = PortalStore.Format(company.Registered),
                CurrentRole = account.Role,
                trial_mode = account.Trial,
                Settings = company.Settings
            };
        };

        Func<PortalState, string> VerifyEmail(string token) => state =>
        {
            var account = string.IsNullOrEmpty(token) ? null : state.Accounts.FirstOrDefault(a => a.VerifyToken == token);
            if (account == null)
                return "This verification link is not valid.";
            account.Verified = true;
            return "Your email address has been verified. You can now log in to the app.";
        };

        static bool SameDevice(Account a, LoginModel m) =>
            a.DeviceName == m.device_name && a.DeviceModel == m.model && a.DevicePlatform == m.platform;

        static void SignIn(Account account, string deviceName, string model, string platform)
        {
            account.AccessKey = PortalStore.NewKey();
            account.DeviceName = deviceName;
            account.DeviceModel = model;
            account.DevicePlatform = platform;
        }

        static WSResult Unauthorised() => new WSResult { status = WSResultStatus.UNAUTHORISED, data = "Invalid access key" };

        Func<PortalState, WSResult> Logout(LogoutModel m) => state =>
        {
            var account = state.ByKey(m.AccessKey);
            if (account == null)
                return Unauthorised();
            account.AccessKey = null;
            return new WSResult();
        };

        Func<PortalState, WSResult> DeleteAccount(LogoutModel m) => state =>
        {
            var account = state.ByKey(m.AccessKey);
            if (account == null)
                return Unauthorised();
            foreach (var cert in state.Certificates.Where(c => c.AccountId == account.Id).ToList())
            {
                Store.DeleteCertificate(cert.Ref);
                state.Certificates.Remove(cert);
            }
            state.Accounts.Remove(account);
            // A company with no account left goes with its admin data.
            if (!state.Accounts.Any(a => a.CompanyId == account.CompanyId))
            {
                state.Companies.RemoveAll(c => c.Id == account.CompanyId);
                state.Clients.RemoveAll(c => c.CompanyId == account.CompanyId);
                state.Installations.RemoveAll(c => c.CompanyId == account.CompanyId);
                state.Engineers.RemoveAll(c => c.CompanyId == account.CompanyId);
                state.RelatedCompanies.RemoveAll(c => c.CompanyId == account.CompanyId);
            }
            return new WSResult();
        };

        Func<PortalState, CheckinResponseModel> Checkin(CheckinModel m) => state =>
        {
            var account = state.ByKey(m.access_key);
            if (account == null)
                return new CheckinResponseModel { action = CheckinAction.INVALID_ACCESSKEY };
            var response = new CheckinResponseModel
            {
                verified = true,
                expiry_date = PortalStore.Format(account.Expiry),
                Role = account.Role,
                IsTrial = account.Trial,
                action = CheckinAction.NO_ACTION
            };
            if (m.action == CheckinAction.CLEAR_DEVICE)
                account.AccessKey = null;
            else if (account.Expired)
                response.action = CheckinAction.SUBSCRIPTION_NEEDED;
            else if (account.MustChangePassword)
                response.action = CheckinAction.CHANGE_PASSWORD;
            return response;
        };

        Func<PortalState, ChangePasswordResponseModel> ChangePassword(ChangePasswordModel m) => state =>
        {
            var account = state.ByKey(m.access_key);
            if (account == null)
                return new ChangePasswordResponseModel { message = "Invalid access key" };
            if (!PortalStore.CheckPassword(account, m.old_password))
                return new ChangePasswordResponseModel { message = "The current password is incorrect." };
            if (string.IsNullOrEmpty(m.new_password) || m.new_password.Length < 8)
                return new ChangePasswordResponseModel { message = "Password must be at least 8 characters long." };
            PortalStore.SetPassword(account, m.new_password);
            account.MustChangePassword = false;
            return new ChangePasswordResponseModel { success = true, message = "Your password has been changed." };
        };

        Func<PortalState, ForgotPasswordResponseModel> ForgotPassword(ForgotPasswordModel m) => state =>
        {
            var account = state.ByUsername(m.username);
            if (account == null)
                return new ForgotPasswordResponseModel { message = "No account was found with that email address." };
            // A temporary password is mailed; the next check-in asks for a new one.
            var temporary = "Tmp" + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(4)).ToLowerInvariant() + "9!";
            PortalStore.SetPassword(account, temporary);
            account.MustChangePassword = true;
            Store.SendMail(account.Username, "Your password has been reset",
                $"Your temporary password is {temporary}. You will be asked to choose a new one when you next use the app.");
            return new ForgotPasswordResponseModel { success = true, message = "A temporary password has been sent to your email address." };
        };

        static PurchaseResponseModel Purchase(PurchaseModel m) =>
            new PurchaseResponseModel { message = "This portal cannot validate store purchases." };

        Func<PortalState, bool> LogError(LogErrorModel m) => state =>
        {
            var who = state.ByKey(m.access_key)?.Username ?? "(no account)";
            Store.AppendError($"{PortalStore.Format(m.date_stamp)} {who}: {m.error_details}");
            return true;
        };

        Func<PortalState, WSResult> UploadData(UploadDataModel m) => state =>
        {
            var account = state.ByKey(m.access_key);
            if (account == null)
                return Unauthorised();
            if (string.IsNullOrEmpty(m.data))
                return new WSResult { status = WSResultStatus.EMPTY, data = "No data" };
            Store.WriteUpload(account.Username, Convert.FromBase64String(m.data));
            return new WSResult { status = WSResultStatus.OK, data = true };
        };

        // ---------------------------------------------------------------- company admin data

        /// <summary>The signed-in account with a live licence; null for a wrong key or a lapsed licence.</summary>
        static Account Licensed(PortalState state, string key)
        {
            var account = state.ByKey(key);
            return account == null || account.Expired ? null : account;
        }

        Func<PortalState, CheckUpdatesDto> GetUpdates(GetUpdatesDto m) => state =>
        {
            var account = Licensed(state, m.access_key);
            if (account == null)
                return new CheckUpdatesDto { Status = WSResultStatus2.UNAUTHORIZED };
            var since = PortalStore.ParseSince(m.SinceDate);
            var company = state.CompanyOf(account);
            List<T> Changed<T>(List<Stored<T>> list) =>
                list.Where(x => x.CompanyId == company.Id && x.Updated >= since && x.SentBy != account.AccessKey).Select(x => x.Item).ToList();
            return new CheckUpdatesDto
            {
                SinceDate = m.SinceDate,
                Clients = Changed(state.Clients),
                Installations = Changed(state.Installations),
                Engineers = Changed(state.Engineers),
                RelatedCompanies = Changed(state.RelatedCompanies),
                Settings = company.SettingsUpdated >= since ? company.Settings : null,
                Success = true,
                CurrentRole = account.Role,
                ServerTime = PortalStore.Format(PortalStore.Now()),
                Status = WSResultStatus2.OK
            };
        };

        Func<PortalState, CheckUpdatesDto> PostUpdates(CheckUpdatesDto m) => state =>
        {
            var account = Licensed(state, m.access_key);
            if (account == null)
                return new CheckUpdatesDto { Status = WSResultStatus2.UNAUTHORIZED };
            var now = PortalStore.Now();
            void Keep<T>(List<Stored<T>> list, List<T> items) where T : BaseDto
            {
                foreach (var item in items ?? new List<T>())
                {
                    if (string.IsNullOrEmpty(item.ExternalReference))
                        continue;
                    list.RemoveAll(x => x.CompanyId == account.CompanyId && x.Item.ExternalReference == item.ExternalReference);
                    list.Add(new Stored<T> { CompanyId = account.CompanyId, Updated = now, SentBy = account.AccessKey, Item = item });
                }
            }
            // A picture comes as its file name plus SignatureBase64/LogoBase64, and goes back down as the
            // picture's base64 in Signature/Logo with its file name beside it (UpdateManager.UpdateAdminData).
            foreach (var e in m.Engineers ?? new List<EngineerDto>())
                (e.SignatureFileName, e.Signature, e.SignatureBase64) = (e.Signature, string.IsNullOrEmpty(e.SignatureBase64) ? null : e.SignatureBase64, null);
            foreach (var c in m.RelatedCompanies ?? new List<RelatedCompanyDto>())
                (c.LogoFileName, c.Logo, c.LogoBase64) = (c.Logo, string.IsNullOrEmpty(c.LogoBase64) ? null : c.LogoBase64, null);
            Keep(state.Clients, m.Clients);
            Keep(state.Installations, m.Installations);
            Keep(state.Engineers, m.Engineers);
            Keep(state.RelatedCompanies, m.RelatedCompanies);
            var company = state.CompanyOf(account);
            if (m.Settings != null && (account.Role == "Super" || company.Settings.EngineerCanChangeSettings))
            {
                m.Settings.Id = company.Id;
                company.Settings = m.Settings;
                company.SettingsUpdated = now;
            }
            return new CheckUpdatesDto
            {
                Clients = new(), Installations = new(), Engineers = new(), RelatedCompanies = new(),
                Success = true,
                CurrentRole = account.Role,
                ServerTime = PortalStore.Format(now),
                Status = WSResultStatus2.OK
            };
        };

        // ---------------------------------------------------------------- certificates

        static long Seen(CertRecord cert, string deviceId) =>
            cert.DeviceSeen.TryGetValue(deviceId ?? "", out var seen) ? seen : 0;

        Func<PortalState, AppCertGetUpdatesDto> CertGetUpdates(GetUpdatesDto m) => state =>
        {
            var account = Licensed(state, m.access_key);
            if (account == null)
                return new AppCertGetUpdatesDto { Status = WSResultStatus.UNAUTHORISED };
            var since = PortalStore.ParseSince(m.SinceDate);
            // What this device has not had yet: each certificate changed since it last sent or confirmed it.
            var changed = state.Certificates
                .Where(c => c.AccountId == account.Id && c.Updated >= since && Seen(c, m.DeviceId) < c.Revision)
                .ToList();
            var deleted = changed.Where(c => c.Deleted).ToList();
            foreach (var cert in deleted)
                cert.DeviceSeen[m.DeviceId ?? ""] = cert.Revision;
            return new AppCertGetUpdatesDto
            {
                DeletedCerts = deleted.Select(c => c.Ref).ToList(),
                Certificates = changed.Where(c => !c.Deleted).Select(c => new CertificateDownloadDto
                {
                    CertificateExternalReference = c.Ref,
                    ClientExternalReference = c.ClientRef,
                    InstallationIsClient = c.InstallationIsClient,
                    InstallationExternalReference = c.InstallationRef,
                    CertificateReference = c.JobNo,
                    CertificateLastUpdate = PortalStore.Format(c.Updated),
                    CertificateType = c.Type,
                    Version = c.Version
                }).ToList(),
                Success = true,
                Status = WSResultStatus.OK
            };
        };

        Func<PortalState, JsonObject> CertGet(AppCertGetDto m) => state =>
        {
            var account = Licensed(state, m.ApiKey);
            if (account == null)
                return new JsonObject { ["Success"] = false, ["Status"] = (int)WSResultStatus.UNAUTHORISED };
            var cert = state.Certificates.FirstOrDefault(c => c.AccountId == account.Id && c.Ref == m.CertificateExternalReference && !c.Deleted);
            var json = cert == null ? null : Store.ReadCertificate(cert.Ref);
            var body = json == null ? null : JsonNode.Parse(json) as JsonObject;
            if (body == null)
                return new JsonObject { ["Success"] = false, ["Status"] = (int)WSResultStatus.NOT_FOUND };
            if (m.IncludeAdminData)
            {
                // The client and installation records the certificate names, from the company's admin data.
                var client = state.Clients.FirstOrDefault(x => x.CompanyId == account.CompanyId && x.Item.ExternalReference == cert.ClientRef);
                var installation = state.Installations.FirstOrDefault(x => x.CompanyId == account.CompanyId && x.Item.ExternalReference == cert.InstallationRef);
                if (client != null)
                    body["Client"] = JsonNode.Parse(Wire.Write(client.Item));
                if (installation != null)
                    body["Installation"] = JsonNode.Parse(Wire.Write(installation.Item));
            }
            return new JsonObject { ["Certificate"] = body, ["Status"] = (int)WSResultStatus.OK, ["Success"] = true };
        };

        Func<PortalState, AppCertConfirmResponseDto> CertConfirm(AppCertConfirmDto m) => state =>
        {
            var account = Licensed(state, m.ApiKey);
            if (account == null)
                return new AppCertConfirmResponseDto { Status = WSResultStatus.UNAUTHORISED };
            foreach (var reference in m.CertificateExternalReferences ?? new List<string>())
            {
                var cert = state.Certificates.FirstOrDefault(c => c.AccountId == account.Id && c.Ref == reference);
                if (cert != null)
                    cert.DeviceSeen[m.DeviceId ?? ""] = cert.Revision;
            }
            return new AppCertConfirmResponseDto { Success = true, Status = WSResultStatus.OK };
        };

        Func<PortalState, AppCertPostUpdateResponseDto> CertPostUpdate(JsonObject m) => state =>
        {
            var account = Licensed(state, Wire.Str(m, "access_key"));
            if (account == null)
                return new AppCertPostUpdateResponseDto { Status = WSResultStatus.UNAUTHORISED };
            var body = m["Certificate"] as JsonObject;
            var reference = Wire.Str(body, "ExternalReference");
            if (string.IsNullOrEmpty(reference))
                return new AppCertPostUpdateResponseDto { Status = WSResultStatus.ERROR };
            var deviceId = Wire.Str(m, "DeviceId") ?? "";
            var now = PortalStore.Now();
            var cert = state.Certificates.FirstOrDefault(c => c.AccountId == account.Id && c.Ref == reference);
            // Another device changed it since this one last had it: the user decides (re-post with Force).
            if (cert != null && !Wire.Bool(m, "Force") && cert.UpdatedDevice != deviceId && Seen(cert, deviceId) < cert.Revision)
                return new AppCertPostUpdateResponseDto
                {
                    ServerTimeStamp = PortalStore.Format(now),
                    Status = WSResultStatus.OK,
                    UpdateSinceLast = true,
                    LastSyncDate = PortalStore.Format(cert.Updated),
                    LastSyncUser = cert.UpdatedBy
                };
            if (cert == null)
            {
                cert = new CertRecord { Ref = reference, AccountId = account.Id };
                state.Certificates.Add(cert);
            }
            cert.Updated = now;
            cert.Revision++;
            cert.UpdatedDevice = deviceId;
            cert.UpdatedBy = $"{account.FullName} ({account.DeviceName})";
            cert.DeviceSeen[deviceId] = cert.Revision;
            cert.Deleted = Wire.Bool(body, "IsDeleted");
            cert.Type = Wire.Int(body, "type");
            cert.JobNo = Wire.Str(body, "job_no");
            cert.ClientRef = Wire.Str(body, "client_external_reference");
            cert.InstallationRef = Wire.Str(body, "installation_external_reference");
            cert.InstallationIsClient = string.Equals(Wire.Str(body, "client_is_installation"), "YES", StringComparison.OrdinalIgnoreCase);
            cert.Version = Wire.Str(body, "Version");
            body["last_updated_string"] = PortalStore.Format(now);
            Store.WriteCertificate(reference, body.ToJsonString());
            return new AppCertPostUpdateResponseDto
            {
                ServerTimeStamp = PortalStore.Format(now),
                Status = WSResultStatus.OK,
                LastSyncDate = PortalStore.Format(now),
                LastSyncUser = cert.UpdatedBy
            };
        };
    
        // ---------------------------------------------------------------- other users' certificates

        /// <summary>A certificate of another account of the company, as the cloud certificates list shows it.</summary>
        static OtherUserCertificate Listed(PortalState state, CertRecord cert, JsonObject body, Account owner, Account viewer) => new OtherUserCertificate
        {
            ExternalReference = cert.Ref,
            CurrentUserId = owner.Id,
            CurrentUserName = owner.FullName,
            CertType = ((BelsaBex.Enums.CertificateType)cert.Type).ToString(),
            Client = state.Clients.FirstOrDefault(x => x.CompanyId == owner.CompanyId && x.Item.ExternalReference == cert.ClientRef)?.Item.Name,
            Installation = state.Installations.FirstOrDefault(x => x.CompanyId == owner.CompanyId && x.Item.ExternalReference == cert.InstallationRef)?.Item.Address1,
            LastUpdated = PortalStore.Format(cert.Updated),
            HasBeenCopied = cert.CopiedBy.Contains(viewer.Id),
            CertificateReference = cert.JobNo,
            Status = (BelsaBex.Enums.CertificateStatus)Wire.Int(body, "status")
        };

        Func<PortalState, OtherUserCertificatesDto> GetUserCerts(OtherUserCertsRequest m) => state =>
        {
            var account = Licensed(state, m.Access_key);
            if (account == null)
                return new OtherUserCertificatesDto { Status = (int)WSResultStatus.UNAUTHORISED };
            // The certificates of the company's other accounts.
            var list = new List<OtherUserCertificate>();
            foreach (var cert in state.Certificates.Where(c => !c.Deleted && c.AccountId != account.Id))
            {
                var owner = state.Accounts.FirstOrDefault(a => a.Id == cert.AccountId);
                if (owner == null || owner.CompanyId != account.CompanyId)
                    continue;
                var item = Listed(state, cert, JsonNode.Parse(Store.ReadCertificate(cert.Ref) ?? "{}") as JsonObject, owner, account);
                item.CertificateId = list.Count + 1;
                list.Add(item);
            }
            return new OtherUserCertificatesDto { OtherUserCertificates = list, Status = (int)WSResultStatus.OK };
        };

        Func<PortalState, OtherUserCertificatesDto> CopyCert(JsonObject m) => state =>
        {
            var account = Licensed(state, Wire.Str(m, "AccessKey"));
            if (account == null)
                return new OtherUserCertificatesDto { Status = (int)WSResultStatus.UNAUTHORISED };
            var original = state.Certificates.FirstOrDefault(c => c.Ref == Wire.Str(m, "ExternalReference") && !c.Deleted);
            var owner = original == null ? null : state.Accounts.FirstOrDefault(a => a.Id == original.AccountId);
            if (owner == null || owner.CompanyId != account.CompanyId)
                return new OtherUserCertificatesDto { Status = (int)WSResultStatus.NOT_FOUND };
            // The copy is a certificate of this account under a new reference; the device downloads and confirms it.
            var body = JsonNode.Parse(Store.ReadCertificate(original.Ref)) as JsonObject;
            var copy = new CertRecord
            {
                Ref = Guid.NewGuid().ToString(),
                AccountId = account.Id,
                Updated = PortalStore.Now(),
                Revision = 1,
                UpdatedBy = $"{account.FullName} ({account.DeviceName})",
                Type = original.Type,
                JobNo = original.JobNo,
                ClientRef = original.ClientRef,
                InstallationRef = original.InstallationRef,
                InstallationIsClient = original.InstallationIsClient,
                Version = original.Version
            };
            body["ExternalReference"] = copy.Ref;
            body["last_updated_string"] = PortalStore.Format(copy.Updated);
            Store.WriteCertificate(copy.Ref, body.ToJsonString());
            state.Certificates.Add(copy);
            if (!original.CopiedBy.Contains(account.Id))
                original.CopiedBy.Add(account.Id);
            return new OtherUserCertificatesDto
            {
                OtherUserCertificates = new List<OtherUserCertificate> { Listed(state, copy, body, account, account) },
                Status = (int)WSResultStatus.OK
            };
        };
    }
}
