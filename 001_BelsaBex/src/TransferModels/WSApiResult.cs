/*
 * Defines two web-service reply shapes. WSApiResult starts in the ERROR status until code sets
 * otherwise. WSResponse defaults to SUCCESS with data true.
 */
using BelsaBex.Enums;

namespace BelsaBex.TransferModels
{
    public class WSApiResult
    {
        public WSResultStatus2 Status { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
        public WSApiResult()
        {
            // A result that is never updated reports ERROR.
            Status = WSResultStatus2.ERROR;
        }
    }

    public class WSResponse 
    {
        public object data { get; set; } = true;
        public WSResultStatus status { get; set; } = WSResultStatus.SUCCESS;
       
    }
}
