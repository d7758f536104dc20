/*
 * Pairs a success flag with a WSResultStatus value and carries no other data.
 */
namespace BelsaBex.TransferModels
{
    public class AppCertConfirmResponseDto
    {
        public bool Success { get; set; }
        public WSResultStatus Status { get; set; }
    }
}
