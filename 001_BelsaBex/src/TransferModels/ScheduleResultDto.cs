/*
 * Result of one schedule item on a certificate, held as an integer code with a comment.
 */
namespace BelsaBex.TransferModels
{
    public class ScheduleResultDto : BaseCertDto
    {
        public int schedule_item_id { get; set; }
        public int certificate_id { get; set; }
        public int scheduleresult { get; set; }
        public string comment { get; set; }
    }
}
