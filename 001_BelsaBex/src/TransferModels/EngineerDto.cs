/*
 * Engineer profile exchanged with the server, holding test-instrument serial numbers and a
 * signature. The related company is linked both by external reference and by numeric id. The
 * signature can travel as a file name or as Base64 text.
 */
namespace BelsaBex.TransferModels
{
    public class EngineerDto : BaseDto
    {
        public string Name { get; set; }
        public string Position { get; set; }
        public string Signature { get; set; }
        public string SignatureFileName { get; set; }
        public string MultifunctionSerialNo { get; set; }
        public string ContinuitySerialNumber { get; set; }
        public string ResistanceSerialNumber { get; set; }
        public string EarthFaultSerialNumber { get; set; }
        public string RcdSerialNumber { get; set; }
        public string OtherSerialNumber { get; set; }
        public string RelatedCompanyExternalReference { get; set; }

        public int RelatedCompanyId { get; set; }

        /// <summary>
        /// This is nullable, so a profile can be sent without image data.
        /// </summary>
        public string? SignatureBase64 { get; set; }
        public string Access_key { get; set; }
        
        public bool IsCurrentUser { get; set; }
    }
}
