using System.Diagnostics;
using SQLite;
using Xunit;

namespace BelsaBex.Tests
{
    // The start job, as a user runs it: the Device stand-in (stubs/Device, built beside the tests) starts the app on a
    // data folder of its own and quits.
    public class StartTests
    {
        static string RunDevice(string dataFolder, string input)
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The tests' runtime config and dependency list cover the Device and what it loads (the portal's reference
            // brings ASP.NET Core's shared framework, which then holds Microsoft.Extensions.* for everything here).
            foreach (var arg in new[] { "exec", "--runtimeconfig", "BelsaBex.Tests.runtimeconfig.json", "--depsfile", "BelsaBex.Tests.deps.json", "Device.dll" })
                start.ArgumentList.Add(arg.EndsWith(".json") || arg.EndsWith(".dll") ? Path.Combine(AppContext.BaseDirectory, arg) : arg);
            start.ArgumentList.Add(dataFolder);
            using var process = Process.Start(start);
            var errors = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            if (!process.WaitForExit(TimeSpan.FromSeconds(90)))
            {
                process.Kill(true);
                Assert.Fail("The device did not stop: " + output.Result);
            }
            return output.Result + errors.Result;
        }

        static string DeviceId(string database)
        {
            using var db = new SQLiteConnection(database);
            return db.ExecuteScalar<string>("select value from app_setting where key = ?", "device_id");
        }

        [Fact]
        public void FreshStartShowsLoginAndTheNextStartFindsItsDatabase()
        {
            var data = Directory.CreateTempSubdirectory("device").FullName;
            try
            {
                var first = RunDevice(data, "quit\n");
                Assert.Contains("== LoginNew", first);
                Assert.Contains("[Device] stopped", first);
                var database = Directory.GetFiles(data, "database.sql", SearchOption.AllDirectories).Single();
                var deviceId = DeviceId(database);
                Assert.False(string.IsNullOrEmpty(deviceId));

                var second = RunDevice(data, "quit\n");
                Assert.Contains("== LoginNew", second);
                Assert.Equal(deviceId, DeviceId(database));
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
