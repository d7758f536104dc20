/*
 * A SQLite-mapped base_model row holding bs_en, type, rating and max_zs, plus the decimals
 * point_four and five.
 */
using SQLite;

namespace BelsaBex.Models
{
    public class max_zs_data : base_model
    {
        public string bs_en { get; set; }
        public int rating { get; set; }
        public int max_zs { get; set; }
        public decimal point_four { get; set; }
        public decimal five { get; set; }
        public string type { get; set; }
    }
}
