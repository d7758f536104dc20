/*
 * Asks for changes since a date, given as text, for one device.
 */
namespace BelsaBex.TransferModels
{
    public class GetUpdatesDto
    {
        public string access_key { get; set; }
        public string SinceDate { get; set; }
        public string DeviceId { get; set; }
    }
}
