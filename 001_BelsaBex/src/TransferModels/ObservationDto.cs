/*
 * An observation on a certificate. It links to the certificate, schedule item and circuit by
 * numeric ids, and can embed the circuit and a Base64 photo beside its photo URL.
 */
namespace BelsaBex.TransferModels
{
    public class ObservationDto : BaseCertDto
    {
        public int certificate_id { get; set; }
        public int schedule_item_id { get; set; }
        public int circuit_id { get; set; }
        /// <summary>
        /// This is nullable, so an observation may have no circuit reference.
        /// </summary>
        public string? circuit_external_reference { get; set; }
        public string comment { get; set; }
        public int ScheduleResult { get; set; }
        public int number { get; set; }
        public string photo_url { get; set; }
        public CircuitDto? circuit { get; set; }
        public string? PhotoBase64 { get; set; }
    }
}
