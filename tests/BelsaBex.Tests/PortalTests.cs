using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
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

        public void Dispose()
        {
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }

    // The portal's account, licence and certificate rules, over plain HTTP in the app's JSON.
    public class PortalTests : IClassFixture<PortalServer>
    {
        readonly PortalServer portal;
        static readonly HttpClient http = new();

        public PortalTests(PortalServer portal) => this.portal = portal;

        JsonNode Post(string endpoint, string json)
        {
            var response = http.PostAsync(portal.ApiUrl + endpoint, new StringContent(json, Encoding.UTF8, "application/json")).Result;
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }

        string Register(string user) =>
            (string)Post("AppRegister", $$"""{"username":"{{user}}","password":"Sparky123!","first_name":"Sam","last_name":"Volt","device_name":"tablet A","model":"tablet A","platform":"Android"}""")["access_key"];

        JsonNode Login(string user, string device, string endpoint = "AppLogin") =>
            Post(endpoint, $$"""{"username":"{{user}}","password":"Sparky123!","device_name":"{{device}}","model":"{{device}}","platform":"Android","trial_mode_version":1}""");

        [Fact]
        public void SecondDeviceIsRefusedUntilItForcesTheFirstOut()
        {
            var firstKey = Register("one@example.co.uk");
            var second = Login("one@example.co.uk", "tablet B");
            Assert.False((bool)second["success"]);
            Assert.True((bool)second["already_logged_in"]);

            var forced = Login("one@example.co.uk", "tablet B", "AppForceLogin");
            Assert.True((bool)forced["success"]);
            Assert.True((bool)forced["trial_mode"]);
            // CheckinAction.INVALID_ACCESSKEY = 8, WSResultStatus2.UNAUTHORIZED = 401
            Assert.Equal(8, (int)Post("AppCheckin", $$"""{"access_key":"{{firstKey}}","action":0}""")["action"]);
            Assert.Equal(401, (int)Post("AppGetUpdates", $$"""{"access_key":"{{firstKey}}","SinceDate":""}""")["Status"]);
        }

        [Fact]
        public void PastTheTrialLoginAndCheckinAskForASubscriptionAndNoPurchasePasses()
        {
            var key = Register("two@example.co.uk");
            portal.ExpireLicence("two@example.co.uk");
            // CheckinAction.SUBSCRIPTION_NEEDED = 5
            Assert.Equal(5, (int)Post("AppCheckin", $$"""{"access_key":"{{key}}","action":0}""")["action"]);
            Assert.True((bool)Login("two@example.co.uk", "tablet A")["needs_subscription"]);
            Assert.False((bool)Post("AppPurchase", $$"""{"access_key":"{{key}}","purchase_id":"sub","purchase_token":"t","purchase_state":0}""")["success"]);
        }

        [Fact]
        public void CertificatePostedFromOneDeviceIsFetchedByAnotherAndAConflictIsReported()
        {
            var keyA = Register("three@example.co.uk");
            string PostCert(string key, string device, string job, bool force = false) =>
                Post("AppCertPostUpdate", $$$"""{"access_key":"{{{key}}}","DeviceId":"{{{device}}}","Force":{{{(force ? "true" : "false")}}},"Certificate":{"ExternalReference":"c-1","type":2,"job_no":"{{{job}}}"}}""").ToJsonString();
            Assert.Contains("\"UpdateSinceLast\":false", PostCert(keyA, "dev-A", "J1"));

            var keyB = (string)Login("three@example.co.uk", "tablet B", "AppForceLogin")["access_key"];
            var updates = Post("AppCertGetUpdates", $$"""{"access_key":"{{keyB}}","SinceDate":"","DeviceId":"dev-B"}""");
            Assert.Equal("c-1", (string)updates["Certificates"][0]["CertificateExternalReference"]);
            var cert = Post("AppCertGet", $$"""{"ApiKey":"{{keyB}}","CertificateExternalReference":"c-1","IncludeAdminData":false}""");
            Assert.Equal("J1", (string)cert["Certificate"]["job_no"]);
            Post("AppCertConfirm", $$"""{"ApiKey":"{{keyB}}","DeviceId":"dev-B","CertificateExternalReferences":["c-1"]}""");
            Assert.Empty(Post("AppCertGetUpdates", $$"""{"access_key":"{{keyB}}","SinceDate":"","DeviceId":"dev-B"}""")["Certificates"].AsArray());
            Assert.Contains("\"UpdateSinceLast\":false", PostCert(keyB, "dev-B", "J2"));

            // Device A had only J1: its post is held back unless forced.
            var keyA2 = (string)Login("three@example.co.uk", "tablet A", "AppForceLogin")["access_key"];
            Assert.Contains("\"UpdateSinceLast\":true", PostCert(keyA2, "dev-A", "J3"));
            Assert.Contains("\"UpdateSinceLast\":false", PostCert(keyA2, "dev-A", "J3", true));
        }
    }
}
