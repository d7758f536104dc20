/*
 * Client record exchanged with the server, carrying the caller's access key with the client's name
 * and reference.
 */
namespace BelsaBex.TransferModels
{
    public class ClientDto : BaseDto
    {
        public string Name { get; set; }
        public string Reference { get; set; }
        public string Access_key { get; set; }

        public ClientDto()
        {

        }
    }
}
