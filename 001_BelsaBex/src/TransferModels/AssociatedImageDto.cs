/*
 * Describes one image attached to a certificate, linked by both the certificate's numeric id and
 * its external reference. Every string except external_reference starts empty rather than null.
 */
using BelsaBex.Models;

namespace BelsaBex.TransferModels
{
    public class AssociatedImageDto 
    {
        public int certificate_id { get; set; }
        public string certificate_external_reference { get; set; } = "";
        public string external_reference { get; set; }
        public string photo_url { get; set; } = "";
        public string PhotoBase64 { get; set; } = "";
        public int number { get; set; }
        public string note { get; set; } = "";
    }
}
