/*
 * Company record linked to a client by numeric id, with its governing body and enrolment details.
 * The logo can be given as Logo text, a file name or Base64 data.
 */
namespace BelsaBex.TransferModels
{
    public class RelatedCompanyDto : BaseDto
    {
        public string Access_key { get; set; }
        public string Occupiers { get; set; }
        public string Reference { get; set; }
        public int ClientId { get; set; }
        public string GoverningBody { get; set; }
        public string EnrollmentNumber { get; set; }
        public string BranchNumber { get; set; }
        public string Logo { get; set; }
        public string LogoFileName { get; set; }
        public bool IsDefaultAccountContractor { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This is nullable, so the record can be sent without logo data.
        /// </summary>
        public string? LogoBase64 { get; set; }
    }
}
