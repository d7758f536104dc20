/*
 * Holds ten static string-to-int dictionaries that the whole process shares. None of them is
 * created here, so each stays null until code assigns it, and a lookup before that throws
 * NullReferenceException.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Every field is static, so instances carry no state and all callers see the same maps.
    /// </summary>
    internal class PageList
    {
        internal static Dictionary<string, int> colorSet;
        internal static Dictionary<string, int> valuesLength;
        internal static Dictionary<string, int> idPosition;
        internal static Dictionary<string, int> sessionTokenAndnamesEnabled;
        internal static Dictionary<string, int> pathIDAndnamesEnabled;
        internal static Dictionary<string, int> userDataEnabledAndnamesEnabled;
        internal static Dictionary<string, int> rootVariableAndnamesEnabled;
        internal static Dictionary<string, int> currentNamesAndnamesEnabled;
        internal static Dictionary<string, int> nextAddressAndnamesEnabled;
        internal static Dictionary<string, int> versionSetAndnamesEnabled;
    }
}
