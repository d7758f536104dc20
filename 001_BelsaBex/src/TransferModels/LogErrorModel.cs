/*
 * Error report holding an access key, a timestamp and the error text.
 */
using System;

namespace BelsaBex.TransferModels
{
    public class LogErrorModel
    {
        public string access_key { get; set; }
        public DateTime date_stamp { get; set; }
        public string error_details { get; set; }
    }
}
