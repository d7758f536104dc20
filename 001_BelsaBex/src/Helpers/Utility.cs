using IxsaNia.Models;
using BelsaBex.TransferModels;
using System.IO.Compression;

namespace BelsaBex.Helpers
{
    public static class Utility
    {

        /// <summary>
        /// Returns null both for an empty file and for any exception, including a missing file or a
        /// failed server call.
        /// </summary>
        public static async Task<WSResult?> UploadData()
        {
            try
            {
                var sqlFolder = FileManager.SQLFolder;
                string base64 = "";

                // FileShare.ReadWrite lets the file be read while another handle holds it open for
                // writing; the whole file is loaded into memory before encoding.
                using (FileStream fs = new FileStream(Path.Combine(sqlFolder, "database.sql"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var memstream = new MemoryStream())
                {
                    fs.CopyTo(memstream);
                    base64 = Convert.ToBase64String(memstream.ToArray());
                }

                if (string.IsNullOrEmpty(base64))
                    return null;

                return await DataService.UploadData(new UploadDataModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    data = base64
                });
            }
            catch (Exception e)
            {
                return null;
            }




        }

        public static void ClearLogos()
        {
            // Deletes each listed file by name from the CLogos folder under AppDataDirectory.
            List<string> logfoDeleteList = DataService.GetLogosToDelete();

            foreach (var logoName in logfoDeleteList)
            {
                // Each deletion has its own try, so one failure does not stop the rest.
                try
                {

                    // Get directory of app
                    var baseDir = FileSystem.AppDataDirectory;

                    var fileName = FileManager.GetFileName(logoName);
                    var logosFolder = Path.Combine(baseDir, "CLogos");
                    if (Directory.Exists(logosFolder))
                    {
                        File.Delete(Path.Combine(logosFolder, fileName));
                    }
                }
                catch
                {

                }
            }

            // The queue is cleaned up whenever it was non-empty, even if some deletions failed or
            // the folder was missing.
            if (logfoDeleteList.Any())
            {
                DataService.CleanUpLogosToDelete();
            }
        }

        public static MyDeviceInfo GetDeviceInfo()
        {
            MyDeviceInfo DeviceInfo = new MyDeviceInfo();

            // Only Android and iOS set Platform, to "android" or "apple"; on other platforms it is
            // left unset.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == DevicePlatform.Android)
            {
                DeviceInfo.Platform = "android";

            }
            else if (Microsoft.Maui.Devices.DeviceInfo.Platform == DevicePlatform.iOS)
            {
                DeviceInfo.Platform = "apple";
            }
            DeviceInfo.DeviceModel = Microsoft.Maui.Devices.DeviceInfo.Model;
            DeviceInfo.DeviceName = Microsoft.Maui.Devices.DeviceInfo.Name;
            DeviceInfo.OSVersion = Microsoft.Maui.Devices.DeviceInfo.VersionString;
            DeviceInfo.AppVersion = VersionTracking.CurrentVersion;

            return DeviceInfo;
        }

        /// <summary>
        /// Adds one to ref_next_number and keeps its width, for example "007" becomes "008" and
        /// "0099" becomes "0100".
        /// </summary>
        public static void IncreaseAutoCertNumbersIfRequired()
        {

            // Runs only when auto_ref is "Yes".
            if (AppSettings.GetSetting("auto_ref") == "Yes")
            {
                string refNoString = AppSettings.GetSetting("ref_next_number");

                // int.Parse throws on an empty or non-numeric value. PadLeft never shortens, so
                // "999" becomes "1000".
                var refNo = int.Parse(refNoString);
                refNo++;

                AppSettings.SetSetting("ref_next_number", refNo.ToString().PadLeft(refNoString.Length, '0'));

            }
        }







    }
}
