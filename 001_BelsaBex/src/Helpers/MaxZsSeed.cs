using BelsaBex.Models;

namespace BelsaBex.Helpers
{
    /// <summary>
    /// The max_zs_data rows MaxZsHelper looks up: the maximum earth fault loop impedance in ohms
    /// of the fuses whose figures come from a table rather than a formula (BS 7671 tables 41.2 and
    /// 41.4, 230 V, Cmin 0.95), at 0.4 s (point_four, 0 where the table gives none) and 5 s
    /// (five). bs_en and type are the names MaxZsHelper maps the pickers onto; "-1" is a fuse
    /// with no type. max_zs 100 marks the full table values, which is what the circuits ask for.
    /// </summary>
    public static class MaxZsSeed
    {
        static readonly (string bs_en, string type, (int rating, decimal point_four, decimal five)[] rows)[] Tables =
        {
            ("88-2 Fuse HRC", "gG", new[]
            {
                (2, 33.1m, 44.0m), (4, 15.6m, 21.0m), (6, 7.80m, 12.8m), (10, 4.65m, 6.80m), (16, 2.43m, 4.00m),
                (20, 1.68m, 2.80m), (25, 1.29m, 2.20m), (32, 0.99m, 1.70m), (40, 0.75m, 1.30m), (50, 0.57m, 0.99m),
                (63, 0.42m, 0.78m), (80, 0m, 0.55m), (100, 0m, 0.42m), (125, 0m, 0.32m), (160, 0m, 0.27m), (200, 0m, 0.18m)
            }),
            ("88-3 Fuse", "-1", new[]
            {
                (5, 9.93m, 16.4m), (16, 2.30m, 4.50m), (20, 1.93m, 3.30m), (32, 0.91m, 1.80m), (45, 0m, 1.00m),
                (63, 0m, 0.64m), (80, 0m, 0.46m), (100, 0m, 0.34m)
            }),
            ("3036 Fuse", "-1", new[]
            {
                (5, 7.67m, 16.8m), (15, 2.04m, 5.08m), (20, 1.38m, 3.64m), (30, 0.87m, 2.51m), (45, 0m, 1.51m),
                (60, 0m, 1.07m), (100, 0m, 0.51m)
            }),
            ("1361 Fuse", "1", new[]
            {
                (5, 9.93m, 15.6m), (15, 3.12m, 4.75m), (20, 1.62m, 2.66m), (30, 1.09m, 1.75m), (45, 0m, 0.91m),
                (60, 0m, 0.67m), (80, 0m, 0.48m), (100, 0m, 0.34m)
            }),
            ("1361 Fuse", "2", new[]
            {
                (5, 9.93m, 15.6m), (15, 3.12m, 4.75m), (20, 1.62m, 2.66m), (30, 1.09m, 1.75m), (45, 0m, 0.91m),
                (60, 0m, 0.67m), (80, 0m, 0.48m), (100, 0m, 0.34m)
            }),
            ("1362 Fuse Dom.", "-1", new[]
            {
                (3, 15.6m, 22.0m), (13, 2.30m, 3.64m)
            }),
        };

        public static List<max_zs_data> Rows()
        {
            return Tables.SelectMany(t => t.rows.Select(r => new max_zs_data
            {
                bs_en = t.bs_en,
                type = t.type,
                rating = r.rating,
                max_zs = 100,
                point_four = r.point_four,
                five = r.five
            })).ToList();
        }
    }
}
