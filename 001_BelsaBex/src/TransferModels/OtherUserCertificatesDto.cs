using System;
using System.Collections.Generic;
using BelsaBex.Enums;

namespace BelsaBex.TransferModels
{
    /// <summary>
    /// List of certificates belonging to other users, together with a status code.
    /// </summary>
    public class OtherUserCertificatesDto
    {
        public List<OtherUserCertificate>? OtherUserCertificates { get; set; }
        public int Status { get; set; }
      
    }

    public class OtherUserCertificate
    {
        //Used for the grids etc when view list of certificates
        public int CertificateId { get; set; }
        public string? ExternalReference { get; set; } //External reference as given in standard apis
        public string? CurrentUserId { get; set; } //The ID of the engineer from the main database - This is only for the super admin use only
        public string? CurrentUserName { get; set; } 
        public string? CertType { get; set; }
        public string? Client { get; set; }
        public string? Installation { get; set; }
        public String? LastUpdated { get; set; }
        public bool HasBeenCopied { get; set; } = false;
        public string CertificateReference { get; set; }
        public CertificateStatus Status { get; set; }
        /// <summary>
        /// Maps the status to a label; any value other than NotStarted or Completed shows as In
        /// Progress.
        /// </summary>
        public string StatusStr 
        { 
            get
            {
                switch (Status)
                {
                    case CertificateStatus.NotStarted:
                        return "Not Started";
                    case CertificateStatus.Completed:
                        return "Completed";
                    default:
                        return "In Progress"; // CertificateStatus.InProgress
                }
            } 
        }
        /// <summary>
        /// Short label taken from the last four characters of ExternalReference; for example, a
        /// reference ending "A1B2" gives "A1B2".
        /// </summary>
        public string LastFourID
        {
            get
            {
                if (string.IsNullOrEmpty(ExternalReference)) return string.Empty;
                return ExternalReference.Length <= 4 ? ExternalReference : ExternalReference.Substring(ExternalReference.Length - 4);
            }
        }
    }


    public class OtherUserCertsRequest
    {
        public string Access_key { get; set; }
    }
}
