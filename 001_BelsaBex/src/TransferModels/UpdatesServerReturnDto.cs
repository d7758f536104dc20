/*
 * Defines the reply to a general sync and the image payloads it carries. Signatures, logos and
 * observation photos each pair a file name with Base64 content. Each also records the engineer or
 * related company it belongs to, by external reference and by numeric id.
 */
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class UpdatesServerReturnDto
    {
        public bool Success { get; set; }
        public List<SignatureDto>? Signatures { get; set; }
        public List<LogoDto>? Logos { get; set; }

        public List<ObservationImageDto>? Photos { get; set; }
        
        public string Message { get; set; }

        /// <summary>
        /// Signatures and Logos start as empty lists, but Photos stays null until set, so readers
        /// must check Photos for null before using it.
        /// </summary>
        public UpdatesServerReturnDto() 
        {
            Signatures = new List<SignatureDto>();
            Logos = new List<LogoDto>();
        }
    }

    /// <summary>
    /// The shape is the same as SignatureDto, with the engineer linked by both external reference
    /// and numeric id.
    /// </summary>
    public class ObservationImageDto
    {
        public string? fileName { get; set; }
        public string? base64 { get; set; }
        public string? EngineerExternalReference { get; set; }
        public int EngineerId { get; set; }
    }

    public class SignatureDto
    {
        public string? fileName { get; set; }
        public string? base64 { get; set; }
        public string? EngineerExternalReference { get; set; }
        public int EngineerId { get; set; }
    }

    public class LogoDto
    {
        public string? fileName { get; set; }
        public string? base64 { get; set; }

        //Foreign reference to related company - should be synched after related compnay and must match Reference field at server
        public string? RelatedCompanyExternalReference { get; set; }
        /// <summary>
        /// The numeric id is a second link to the same company, alongside the external reference
        /// above.
        /// </summary>
        public int RelatedCompanyId { get; set; }
    }
}
