/*
 * A SQLite-mapped base_model record holding a single Path string.
 */
using SQLite;

namespace BelsaBex.Models
{
    public class ContractorLogosToDelete : base_model
    {
        public string Path { get; set; }
    }
}
