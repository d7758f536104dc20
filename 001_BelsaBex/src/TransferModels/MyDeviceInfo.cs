/*
 * Describes the running device and app version. Every field is nullable, so any of them can be
 * left out.
 */
namespace BelsaBex.TransferModels
{
    public class MyDeviceInfo
    {
        public string? DeviceName { get; set; }
        public string? DeviceModel { get; set; }
        public string? Platform { get; set; }
        public string? OSVersion { get; set; }
        public string? AppVersion { get; set; }
    }
}
