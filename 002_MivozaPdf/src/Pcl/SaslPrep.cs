/*
 * Checks and normalizes a password string in a fixed order: reject anything in one table, strip
 * the characters of a second, turn a third set into spaces, apply Unicode NFC, then reject the
 * result if it hits any of nine tables or has characters from both cancelSet and nextNode. All
 * tables come from StringPrepTables. The private helpers treat a table either as a flat list of
 * characters or as entries that are one character or an inclusive two-character range. Every
 * rejection is an exception; on success the processed string is returned.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    internal class SaslPrep
    {
        public SaslPrep()
        {
        }

        internal static string RebuildQueue(string password)
        {
            if (password == null) throw new NullReferenceException();

            // All steps edit this StringBuilder in place until NFC replaces it.
            var processed = new StringBuilder(password);

            // This check runs on the input exactly as given, before any character is removed or
            // mapped.
            if (ContainsAny(processed, StringPrepTables.syncObjectAvailable))
                throw new ArgumentException("Password contains unassigned codepoints.");

            RemoveAll(processed, StringPrepTables.outputLength);

            // replace mapped characters with space
            for (int index = 0; index < processed.Length; ++index)
            {
                // Each match is swapped one-for-one, so the length and the loop index stay valid.
                if (Array.IndexOf(StringPrepTables.idHandle, processed[index]) != -1)
                    processed[index] = ' ';
            }

            // The NFC result is checked again below, because that call may produce
            // characters that were not in the input.
            processed = new StringBuilder(processed.ToString().Normalize(NormalizationForm.FormC));

            // final check for prohibited characters
            if (ContainsAny(processed, StringPrepTables.idHandle) || 
                ContainsAny(processed, StringPrepTables.versionInstance) || 
                ContainsAny(processed, StringPrepTables.colorSet) || 
                ContainsAny(processed, StringPrepTables.childName) || 
                ContainsAny(processed, StringPrepTables.previousOptions) ||
                ContainsAny(processed, StringPrepTables.parentSession) ||
                ContainsAny(processed, StringPrepTables.valuesSet) ||
                ContainsAny(processed, StringPrepTables.logInitialized) ||
                ContainsAny(processed, StringPrepTables.parentMessage))
            {
                throw new ArgumentException("Password contains prohibited characters.");
            }

            // Each flag is true if at least one character falls in its table. Both being true is
            // rejected, e.g. one character from each table anywhere in the string.
            bool containsLTR = ContainsAny(processed, StringPrepTables.cancelSet);
            bool containsRTL = ContainsAny(processed, StringPrepTables.nextNode);
            if (containsLTR && containsRTL) throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");

            if (containsRTL)
            {
                // When RTL characters are present, the first and the last character must both be
                // in that table. An empty result never reaches this line, because neither flag can
                // be set for an empty string.
                if (!ContainsAny(processed[0], StringPrepTables.nextNode) || !ContainsAny(processed[processed.Length - 1], StringPrepTables.nextNode))
                    throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
            }

            // Reaching here means every check passed, and the string is the NFC form after removal
            // and mapping.
            return processed.ToString();
        }

        /// <summary>
        /// This is the flat-list check. It returns true as soon as any listed character occurs
        /// anywhere in str, and an empty list or empty str gives false.
        /// </summary>
        private static bool ContainsAny(StringBuilder str, char[] chars)
        {
            int charsLength = chars.Length;
            int strLength = str.Length;
            char ch;
            for (int charsIndex = 0; charsIndex < charsLength; charsIndex++)
            {
                ch = chars[charsIndex];
                for (int strIndex = 0; strIndex < strLength; strIndex++)
                {
                    if (ch == str[strIndex])
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each entry is one character or an inclusive low-high pair, e.g. an entry {'a','f'}
        /// matches 'c'. Entries of any other length match nothing.
        /// </summary>
        private static bool ContainsAny(StringBuilder str, char[][] chars)
        {
            int charsLength = chars.Length;
            int strLength = str.Length;
            char[] range;
            for (int charsIndex = 0; charsIndex < charsLength; charsIndex++)
            {
                range = chars[charsIndex];
                if (1 == range.Length)
                {
                    char ch = range[0];
                    for (int strIndex = 0; strIndex < strLength; strIndex++)
                    {
                        if (ch == str[strIndex])
                            return true;
                    }
                }
                else if (2 == range.Length)
                {
                    char ch1 = range[0];
                    char ch2 = range[1];

                    for (int strIndex = 0; strIndex < strLength; strIndex++)
                    {
                        if (ch1 <= str[strIndex] && ch2 >= str[strIndex])
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This is the single-character form of the range check, used to test only the first and
        /// last characters.
        /// </summary>
        private static bool ContainsAny(char ch, char[][] chars)
        {
            int charsLength = chars.Length;
            char[] range;
            for (int charsIndex = 0; charsIndex < charsLength; charsIndex++)
            {
                range = chars[charsIndex];
                if (1 == range.Length)
                {
                    if (ch == range[0])
                        return true;
                }
                else if (2 == range.Length)
                {
                    char ch1 = range[0];
                    char ch2 = range[1];

                    if (ch1 <= ch && ch2 >= ch)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The index advances only when nothing was removed, so runs of the same character all go:
        /// removing 'a' from "aab" leaves "b".
        /// </summary>
        private static void RemoveAll(StringBuilder str, char[] chars)
        {
            int charsLength = chars.Length;
            char ch;
            for (int charsIndex = 0; charsIndex < charsLength; charsIndex++)
            {
                ch = chars[charsIndex];
                int strIndex = 0;
                while (strIndex < str.Length)
                {
                    if (ch == str[strIndex])
                        str.Remove(strIndex, 1);
                    else
                        strIndex++;
                }
            }
        }

        /// <summary>
        /// The same removal loop runs per entry. A two-character entry deletes everything in its
        /// inclusive range, and other lengths are ignored.
        /// </summary>
        private static void RemoveAll(StringBuilder str, char[][] chars)
        {
            int charsLength = chars.Length;
            char[] charsItem;
            for (int charsIndex = 0; charsIndex < charsLength; charsIndex++)
            {
                charsItem = chars[charsIndex];
                if (1 == charsItem.Length)
                {
                    char ch = charsItem[0];
                    int strIndex = 0;
                    while (strIndex < str.Length)
                    {
                        if (ch == str[strIndex])
                            str.Remove(strIndex, 1);
                        else
                            strIndex++;
                    }
                }
                else if (2 == charsItem.Length)
                {
                    char ch1 = charsItem[0];
                    char ch2 = charsItem[1];

                    int strIndex = 0;
                    while (strIndex < str.Length)
                    {
                        if (ch1 <= str[strIndex] && ch2 >= str[strIndex])
                            str.Remove(strIndex, 1);
                        else
                            strIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// mapping[i] replaces each occurrence of chars[i], and a null mapping just deletes the
        /// character.
        /// </summary>
        private static void ReplaceAll(StringBuilder str, char[] chars, string[] mapping)
        {
            int charsLength = chars.Length;
            char ch;
            for (int charsIndex = 0; charsIndex < charsLength; charsIndex++)
            {
                ch = chars[charsIndex];
                int strIndex = 0;
                while (strIndex < str.Length)
                {
                    if (ch == str[strIndex])
                    {
                        str.Remove(strIndex, 1);

                        if (mapping[charsIndex] != null)
                        {
                            str.Insert(strIndex, mapping[charsIndex]);
                            // The index moves to the last inserted character, so that character is
                            // compared again next: mapping 'a' to "xy" in "ab" gives "xyb" with
                            // the index at 1, on 'y'.
                            strIndex += (mapping[charsIndex].Length - 1);
                        }
                    }
                    else
                        strIndex++;
                }
            }
        }
    }
}
