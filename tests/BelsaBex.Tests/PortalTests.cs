using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using Xunit;

namespace BelsaBex.Tests
{
    /// <summary>Starts the portal stand-in (stubs/Portal, built beside the tests) on a free port with its own data folder.</summary>
    public sealed class PortalServer : IDisposable
    {
        readonly Process process;
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("portal").FullName;
        public string ApiUrl { get; }

        public PortalServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ApiUrl = $"http://localhost:{port}/api/";
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Portal.dll"), DataFolder, "--urls", $"http://localhost:{port}" })
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            // It prints one line once it listens; the rest is drained so it never blocks.
            var ready = process.StandardOutput.ReadLineAsync();
            if (!ready.Wait(TimeSpan.FromSeconds(30)) || ready.Result == null)
                throw new InvalidOperationException("The portal did not start");
            _ = process.StandardOutput.ReadToEndAsync();
        }

        /// <summary>Moves the account's stored licence expiry to yesterday, as time passing would.</summary>
        public void ExpireLicence(string username)
        {
            var file = Path.Combine(DataFolder, "portal.json");
            var state = JsonNode.Parse(File.ReadAllText(file));
            foreach (var account in state["Accounts"].AsArray().Where(a => (string)a["Username"] == username))
                account["Expiry"] = DateTime.Now.AddDays(-1).ToString("o");
            File.WriteAllText(file, state.ToJsonString());
        }

        /// <summary>Opens the link of the portal's verification mail to the user, as the user would.</summary>
        public void VerifyEmail(string username)
        {
            var outbox = Path.Combine(DataFolder, "outbox");
            foreach (var mail in Directory.Exists(outbox) ? Directory.GetFiles(outbox, username + "*") : [])
            {
                var link = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(mail), @"https?://\S+");
                if (link.Success)
                    new HttpClient().GetStringAsync(link.Value).Wait();
            }
        }

        public void Dispose()
        {
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }

    // The portal's rules that the app's account and sync jobs meet through its own DataService (the jobs
    // themselves are in AccountTests and SyncTests): e-mail verification before the first login, and a
    // certificate changed on another device since this one last had it, overwritten only when forced.
    [Collection("AppDatabase")]
    public class PortalTests : IClassFixture<PortalServer>
    {
        const string Password = "Sparky123!";
        readonly PortalServer portal;

        public PortalTests(AppDatabaseFixture db, PortalServer portal)
        {
            this.portal = portal;
            DataService.ApiUrl = portal.ApiUrl;
        }

        static Task<RegisterResponseModel> Register(string user) => DataService.Register(new RegisterModel
        {
            username = user, password = Password, first_name = "Sam", last_name = "Volt",
            device_name = "tablet A", model = "tablet A", platform = "Android", app_version = "1.0"
        });

        static Task<LoginResponseModel> ForceLogin(string user, string device) => DataService.ForceLogin(new LoginModel
        {
            username = user, password = Password, device_name = device, model = device, platform = "Android", app_version = "1.0", trial_mode_version = 1
        });

        /// <summary>What login leaves for DataService on a device: the access key and the device id.</summary>
        static void UseDevice(string accessKey, string deviceId)
        {
            AppSettings.SetSetting("access_key", accessKey);
            Globals.DeviceId = deviceId;
        }

        static async Task<bool> Upload(CertificateDto cert, bool force = false) =>
            ((AppCertPostUpdateResponseDto)(await DataService.UploadCertData(cert, force)).data).UpdateSinceLast;

        [Fact]
        public async Task LoginWaitsForTheLinkInTheVerificationMail()
        {
            Assert.True((await Register("new@example.co.uk")).success);
            var early = await ForceLogin("new@example.co.uk", "tablet A");
            Assert.False(early.success);
            Assert.Contains("verify", early.error_message);

            portal.VerifyEmail("new@example.co.uk");
            Assert.True((await ForceLogin("new@example.co.uk", "tablet A")).success);
        }

        [Fact]
        public async Task ACertificateChangedOnAnotherDeviceIsOverwrittenOnlyWhenForced()
        {
            const string user = "sync@example.co.uk";
            await Register(user);
            portal.VerifyEmail(user);
            UseDevice((await ForceLogin(user, "tablet A")).access_key, "dev-A");
            var cert = new CertificateDto { ExternalReference = "cert-1", type = 2, job_no = "J1" };
            Assert.False(await Upload(cert));

            UseDevice((await ForceLogin(user, "tablet B")).access_key, "dev-B");
            var fetched = ((AppCertGetResponseDto)(await DataService.DownloadCertData("cert-1")).data).Certificate;
            Assert.Equal("J1", fetched.job_no);
            await DataService.ConfirmCertData(new List<string> { "cert-1" });
            fetched.job_no = "J2";
            Assert.False(await Upload(fetched));

            // Device A last had J1: the cloud's J2 stays unless the user chooses to overwrite it.
            UseDevice((await ForceLogin(user, "tablet A")).access_key, "dev-A");
            cert.job_no = "J3";
            Assert.True(await Upload(cert));
            Assert.False(await Upload(cert, true));
            Assert.Equal("J3", ((AppCertGetResponseDto)(await DataService.DownloadCertData("cert-1")).data).Certificate.job_no);
        }
    }
}
