/*
 * Declares internal static character arrays, jagged character arrays and string arrays that every
 * member of StringPrepTables and other code in the assembly can share.
 */
namespace Mivoza.Pdf.Pcl
{
    partial class StringPrepTables
    {
        /// <summary>
        /// No field here has an initializer, so each one stays null until something assigns it;
        /// indexing before then throws.
        /// </summary>
        internal static char[][] syncObjectAvailable;

        internal static char[] outputLength;

        internal static char[] namesEnabled;

        internal static string[] parentFilter;

        internal static char[] values;

        internal static string[] previousVariable;

        internal static char[] outputMap;

        internal static char[] idHandle;

        /// <summary>
        /// Inner arrays of jagged fields may differ in length.
        /// </summary>
        internal static char[][] versionInstance;

        internal static char[][] colorSet;

        internal static char[][] childName;

        internal static char[][] previousOptions;

        internal static char[][] parentSession;

        internal static char[][] valuesSet;

        internal static char[][] logInitialized;

        internal static char[][] parentMessage;

        internal static char[][] cancelSet;

        internal static char[][] nextNode;

    }
}
