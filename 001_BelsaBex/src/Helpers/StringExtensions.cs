using System.Text.RegularExpressions;

namespace BelsaBex.Helpers
{
    /// <summary>
    /// String helpers used by the list searches and the enum display converters.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when value occurs in source, ignoring case. A null source contains nothing; a null
        /// or empty value is contained in any source.
        /// </summary>
        public static bool ContainsAnyCase(this string source, string value)
        {
            if (source == null)
            {
                return false;
            }

            return source.Contains(value ?? "", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Puts a space between the words of a PascalCase name, so "NotStarted" gives "Not Started"
        /// and "EmergencyLightingPeriodInspectionCertificate" gives "Emergency Lighting Period
        /// Inspection Certificate". Runs of capitals stay together ("DEICR").
        /// </summary>
        public static string SplitCamelCase(this string source)
        {
            return Regex.Replace(source, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }
    }
}
