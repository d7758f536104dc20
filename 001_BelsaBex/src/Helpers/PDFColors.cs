/*
 * String constants naming four colours, each equal to its own upper-case name.
 */
namespace BelsaBex.Helpers
{
    public static class PDFColors
    {
        public const string GREEN = "GREEN";
        public const string BLUE = "BLUE";
        public const string RED = "RED";
        public const string PURPLE = "PURPLE";
    }
}
