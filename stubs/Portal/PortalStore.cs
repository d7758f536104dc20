// Stand-in for the company portal server's storage (the real portal behind DataService.ApiUrl).
// Everything lives in the data folder given on the command line: portal.json (accounts, companies,
// admin data, certificate index), certificates/<ref>.json (certificate bodies as the app posted
// them), uploads/ (AppUploadData), outbox/ (verification and password reset mails) and errors.log (AppLogError).
// portal.json is read again for every request, so its stored dates (e.g. a trial expiry) can be
// changed on disk while the portal runs.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using BelsaBex.TransferModels;

namespace Portal
{
    public class Account
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PasswordSalt { get; set; }
        public string PasswordHash { get; set; }
        public int CompanyId { get; set; }
        public string Role { get; set; }
        public DateTime Registered { get; set; }
        /// <summary>End of the trial or subscription. Past it the account needs a subscription.</summary>
        public DateTime Expiry { get; set; }
        public bool Trial { get; set; }
        public bool MustChangePassword { get; set; }
        /// <summary>Set when the link in the verification mail is opened; login waits for it.</summary>
        public bool Verified { get; set; }
        public string VerifyToken { get; set; }
        /// <summary>The one signed-in device: its access key and what it called itself.</summary>
        public string AccessKey { get; set; }
        public string DeviceName { get; set; }
        public string DeviceModel { get; set; }
        public string DevicePlatform { get; set; }

        [JsonIgnore]
        public string FullName => (FirstName + " " + LastName).Trim();
        [JsonIgnore]
        public bool Expired => Expiry < DateTime.Now;
    }

    public class Company
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Registered { get; set; }
        public AppSettingDto Settings { get; set; }
        public DateTime SettingsUpdated { get; set; }
    }

    /// <summary>One admin record (client, installation, engineer or contractor) of a company.</summary>
    public class Stored<T>
    {
        public int CompanyId { get; set; }
        public DateTime Updated { get; set; }
        /// <summary>The access key of the device that sent it, which is not handed it back.</summary>
        public string SentBy { get; set; }
        public T Item { get; set; }
    }

    public class CertRecord
    {
        public string Ref { get; set; }
        public string AccountId { get; set; }
        public DateTime Updated { get; set; }
        public string UpdatedDevice { get; set; }
        public string UpdatedBy { get; set; }
        public bool Deleted { get; set; }
        public int Type { get; set; }
        public string JobNo { get; set; }
        public string ClientRef { get; set; }
        public string InstallationRef { get; set; }
        public bool InstallationIsClient { get; set; }
        public string Version { get; set; }
        /// <summary>Goes up by one with every stored change.</summary>
        public long Revision { get; set; }
        /// <summary>Per device id, the revision that device last sent or confirmed.</summary>
        public Dictionary<string, long> DeviceSeen { get; set; } = new();
        /// <summary>The accounts that have copied this certificate (AppCopyCert).</summary>
        public List<string> CopiedBy { get; set; } = new();
    }

    public class PortalState
    {
        public List<Account> Accounts { get; set; } = new();
        public List<Company> Companies { get; set; } = new();
        public List<Stored<ClientDto>> Clients { get; set; } = new();
        public List<Stored<InstallationDto>> Installations { get; set; } = new();
        public List<Stored<EngineerDto>> Engineers { get; set; } = new();
        public List<Stored<RelatedCompanyDto>> RelatedCompanies { get; set; } = new();
        public List<CertRecord> Certificates { get; set; } = new();

        public Account ByKey(string key) =>
            string.IsNullOrEmpty(key) ? null : Accounts.FirstOrDefault(a => a.AccessKey == key);

        public Account ByUsername(string username) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Username, username?.Trim(), StringComparison.OrdinalIgnoreCase));

        public Company CompanyOf(Account account) => Companies.First(c => c.Id == account.CompanyId);
    }

    public class PortalStore
    {
        /// <summary>The server's date strings, as the app parses them.</summary>
        public const string DateFormat = "dd/MM/yyyy HH:mm:ss";
        public const int TrialDays = 7;

        static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
        readonly SemaphoreSlim gate = new(1, 1);

        public string Folder { get; }
        string StateFile => Path.Combine(Folder, "portal.json");

        public PortalStore(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            Directory.CreateDirectory(Path.Combine(Folder, "certificates"));
        }

        /// <summary>Runs one request's work on the stored state, one request at a time, and saves it.</summary>
        public async Task<T> Use<T>(Func<PortalState, T> work)
        {
            await gate.WaitAsync();
            try
            {
                var state = File.Exists(StateFile)
                    ? JsonSerializer.Deserialize<PortalState>(File.ReadAllText(StateFile), Options)
                    : new PortalState();
                var result = work(state);
                var temp = StateFile + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(state, Options));
                File.Move(temp, StateFile, true);
                return result;
            }
            finally
            {
                gate.Release();
            }
        }

        public static DateTime Now()
        {
            var now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Local);
        }

        public static string Format(DateTime date) => date.ToString(DateFormat, CultureInfo.InvariantCulture);

        /// <summary>An empty or unreadable since date means "everything".</summary>
        public static DateTime ParseSince(string since) =>
            DateTime.TryParseExact(since, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

        public static string NewKey() => Guid.NewGuid().ToString("N");

        public static void SetPassword(Account account, string password)
        {
            account.PasswordSalt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            account.PasswordHash = Hash(password, account.PasswordSalt);
        }

        public static bool CheckPassword(Account account, string password) =>
            password != null && CryptographicOperations.FixedTimeEquals(
                Encoding.ASCII.GetBytes(Hash(password, account.PasswordSalt)), Encoding.ASCII.GetBytes(account.PasswordHash));

        static string Hash(string password, string salt) =>
            Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));

        string CertFile(string reference)
        {
            var safe = new string(reference.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_').ToArray());
            return Path.Combine(Folder, "certificates", safe + ".json");
        }

        public void WriteCertificate(string reference, string json) => File.WriteAllText(CertFile(reference), json);

        public string ReadCertificate(string reference) =>
            File.Exists(CertFile(reference)) ? File.ReadAllText(CertFile(reference)) : null;

        public void DeleteCertificate(string reference) => File.Delete(CertFile(reference));

        public void AppendError(string line)
        {
            File.AppendAllText(Path.Combine(Folder, "errors.log"), line + Environment.NewLine);
        }

        public string WriteUpload(string username, byte[] data)
        {
            var dir = Path.Combine(Folder, "uploads");
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, Safe(username) + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".sql");
            File.WriteAllBytes(file, data);
            return file;
        }

        public void SendMail(string to, string subject, string body)
        {
            var dir = Path.Combine(Folder, "outbox");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, Safe(to) + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt"),
                $"To: {to}{Environment.NewLine}Subject: {subject}{Environment.NewLine}{Environment.NewLine}{body}{Environment.NewLine}");
        }

        static string Safe(string s) => new string((s ?? "").Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '@' ? c : '_').ToArray());
    }
}
