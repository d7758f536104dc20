/*
 * Result holder that starts as a failure with an empty message.
 */
namespace BelsaBex.Controls
{
    public class StoreResult
    {
        public String Message { get; set; }

        public Boolean Success { get; set; }

        public StoreResult() { 
            Success = false;
            Message = "";
        }
    }
}
