/*
 * Maps a device name, rating, type and max_disc value to a display string. GetMaxZsFor first
 * checks its inputs and rewrites some device and type aliases. For the listed MCB and RCD/RCBO
 * names it computes the value from the rating with one of the Calculation helpers. Otherwise it
 * reads it from the max_zs_data table. Results are two-decimal formula strings, the raw table
 * value, "" for a zero point_four cell, or null for bad input or no match.
 */
using BelsaBex.Models;
namespace BelsaBex.Helpers
{
    public static class MaxZsHelper
    {
        public static string GetMaxZsFor(string device, string rating, string type, int max_zs, string max_disc)
        {
            // The rating must parse as a nonzero integer: "32" passes, while "32.5" or "0" return
            // null before any lookup.
            int irating = 0;
            if (!int.TryParse(rating, out irating))
            {
                return null;
            }

            if (irating == 0 || string.IsNullOrEmpty(device))
            {
                return null;
            }

            if (string.IsNullOrEmpty(max_disc))
            {
                return null;
            }

            // A missing or "N/A" type becomes "-1", which then only matches table rows whose type
            // is "-1".
            if (string.IsNullOrEmpty(type) || type.ToUpper() == "N/A")
            {
                type = "-1";
            }

            if (device == "IEC 60269-2")
            {
                device = "88-2 Fuse HRC";
                type = "gG";
            }

            // Example: "1362 Fuse Domestic" rated "5" is looked up as "1361 Fuse" type "1", while
            // rated "13" it becomes "1362 Fuse Dom." with type "-1". "BS 1361" or "1361 Fuse" at 3
            // or 13 is redirected the same way.
            if (device == "1362 Fuse Domestic" && rating != "3" && rating != "13")
            {
                device = "1361 Fuse";
                type = "1";
            }
            else if (device == "1362 Fuse Domestic")
            {
                device = "1362 Fuse Dom.";
                type = "-1";
            }
            else
            {
                if (device == "BS 1361")
                {
                    device = "1361 Fuse";
                }

                if (device == "1361 Fuse")
                {
                    if (rating == "3" || rating == "13")
                    {
                        device = "1362 Fuse Dom.";
                        type = "-1";
                    }
                }
            }

            // && binds tighter than ||, so the 125 limit applies to the first three names only,
            // and "60947-2 MCB" enters at any rating.
            if ((device == "60898 MCB" || device == "61009 RCD/RCBO" || device == "3871 MCB") && irating <= 125 || device == "60947-2 MCB")
            {
                // The 3871 checks must come before the plain letter checks, which would otherwise
                // catch them. Example at "6": 3871 type B gives 218.5/24 = 9.104 → "9.10", while
                // 60898 type B gives 43.7/6 = 7.283 → "7.28".
                if (type.ToUpper() == "B" && device == "3871 MCB")
                {
                    return Calculation5(rating);
                }
                if (type.ToUpper() == "B")
                {
                    return Calculation1(rating);
                }
                if (type.ToUpper() == "C" && device == "3871 MCB")
                {
                    return Calculation6(rating);
                }
                if (type.ToUpper() == "C")
                {
                    return Calculation2(rating);
                }
                if (type.ToUpper() == "D" && device == "3871 MCB")
                {
                    return Calculation7(rating, max_disc);
                }
                if (type.ToUpper() == "D")
                {
                    return Calculation3(rating, max_disc);
                };

                // Numeric types are computed only for 60898 and 3871. Other devices with these
                // types, and any letter besides B, C and D, fall through to the table lookup.
                if (type == "3")
                {
                    if (device == "60898 MCB" || device == "3871 MCB")
                    {
                        return Calculation2(rating);
                    }
                }
                if (type == "2")
                {
                    if (device == "60898 MCB" || device == "3871 MCB")
                    {
                        return Calculation4(rating);
                    }
                }
                if (type == "1")
                {
                    if (device == "60898 MCB" || device == "3871 MCB")
                    {
                        return Calculation5(rating);
                    }
                }
            }

            // The type match ignores case, and the first matching row is used.
            max_zs_data max_zs_data = AppSettings.Database.Table<max_zs_data>().Where(e => e.bs_en == device && e.rating == irating && e.max_zs == max_zs && e.type.ToUpper() == type.ToUpper()).FirstOrDefault();
            if (max_zs_data == null)
            {
                return null;
            }

            // Only "5" and "0.4" select a column; any other max_disc returns null here, including
            // "0.2", which Calculation3 and Calculation7 accept.
            if (max_disc == "5")
            {
                return max_zs_data.five.ToString();
            }
            if (max_disc == "0.4")
            {
                if (max_zs_data.point_four == 0)
                {
                    return "";
                }
                return max_zs_data.point_four.ToString();
            }

            return null;
        }

        /// <summary>
        /// Each CalculationN divides a constant by the rating, with Calculation4 to 7 also
        /// multiplying the rating. The result is rounded to two places and formatted with N2, and
        /// an unparsable rating gives null. Example: "32" → 43.7/32 = 1.3656 → "1.37".
        /// </summary>
        static string Calculation1(string strrating)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                return string.Format("{0:N2}", System.Math.Round((43.7 / db_rating), 2));
            }
            else
                return null;
        }

        static string Calculation2(string strrating)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                return string.Format("{0:N2}", System.Math.Round((21.86 / db_rating), 2));
            }
            else
                return null;
        }

        /// <summary>
        /// Example at rating "10": "5" gives 21.86/10 = 2.186 → "2.19", while "0.4" or "0.2" give
        /// 10.91/10 → "1.09".
        /// </summary>
        static string Calculation3(string strrating, string strmaxdisc)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                if (strmaxdisc == "5")
                { return string.Format("{0:N2}", System.Math.Round((21.86 / db_rating), 2)); }
                else if (strmaxdisc == "0.4" || strmaxdisc == "0.2")
                { return string.Format("{0:N2}", System.Math.Round((10.91 / db_rating), 2)); }
                else
                    return null;
            }
            else
                return null;
        }

        static string Calculation4(string strrating)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                return string.Format("{0:N2}", System.Math.Round((218.5 / (7 * db_rating)), 2));
            }
            else
                return null;
        }

        static string Calculation5(string strrating)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                return string.Format("{0:N2}", System.Math.Round((218.5 / (4 * db_rating)), 2));
            }
            else
                return null;
        }

        static string Calculation6(string strrating)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                return string.Format("{0:N2}", System.Math.Round((218.5 / (10 * db_rating)), 2));
            }
            else
                return null;
        }

        /// <summary>
        /// For "5" this equals Calculation6, and "0.4" or "0.2" doubles the divisor. Example at
        /// "16": 218.5/160 → "1.37" versus 218.5/320 → "0.68".
        /// </summary>
        static string Calculation7(string strrating, string maxdisc)
        {
            double db_rating = 0;
            if (double.TryParse(strrating, out db_rating))
            {
                if (maxdisc == "5")
                { return string.Format("{0:N2}", System.Math.Round((218.5 / (10 * db_rating)), 2)); }
                else if (maxdisc == "0.4" || maxdisc == "0.2")
                { return string.Format("{0:N2}", System.Math.Round((218.5 / (20 * db_rating)), 2)); }
                else
                    return null;
            }
            else
                return null;
        }
    }
}
