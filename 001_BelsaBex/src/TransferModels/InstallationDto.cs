/*
 * Installation record linked to its client both by the client's external reference and by numeric
 * id. It is sent with the caller's access key.
 */
namespace BelsaBex.TransferModels
{
    public class InstallationDto : BaseDto
    {
        public string Occupiers { get; set; }
        public string Reference { get; set; }
        public string ClientExternalReference { get; set; }
        public int ClientId { get; set; }
        public string Access_key { get; set; }

        public InstallationDto()
        {

        }
    }
}
