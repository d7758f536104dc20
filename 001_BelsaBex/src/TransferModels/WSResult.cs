/*
 * A web-service result that the caller never changes reports success with data true.
 * ServerResponse carries a status, message, payload and error text with no defaults.
 */
using BelsaBex.Enums;

namespace BelsaBex.TransferModels
{
    public class WSResult
    {
        public object data { get; set; }
        public WSResultStatus status { get; set; }

        public WSResult()
        {
            // Defaults make success the starting state, so failure paths must set status
            // explicitly.
            status = WSResultStatus.SUCCESS;
            data = true;
        }
    }

    public class ServerResponse
    {
        public ResponseStatus Status { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
        public string ErrorDescription { get; set; }
    }
}
