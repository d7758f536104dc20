namespace BelsaBex.Models
{
    /// <summary>
    /// What has been made for a board on this device: ccf is the file of its circuit schedule PDF,
    /// empty while there is none.
    /// </summary>
    public class board_log
    {
        public string ccf { get; set; } = "";
    }
}
