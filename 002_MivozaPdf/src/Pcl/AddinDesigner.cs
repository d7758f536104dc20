/*
 * Converts a string to a composed Unicode form in three passes over a StringBuilder. First, each
 * precomposed Hangul syllable is split into jamo and other characters are replaced by a table
 * decomposition. Second, runs of combining marks are reordered by their combining class. Third,
 * each starter is recombined with the marks that follow it. The lookups go through static tables
 * on CommandSite, MenuItemResolver, DeploymentTree and DiskInvoker, indexed by code unit or by the
 * high byte of a code unit.
 */
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    internal class AddinDesigner
    {
        private const int SyllableBase = 0xAC00;
        private const int LeadingBase = 0x1100;
        private const int VowelBase = 0x1161;
        private const int TrailingBase = 0x11A7;
        private const int LeadingCount = 19;
        private const int VowelCount = 21;
        private const int TrailingCount = 28;

        /// <summary>
        /// 21 * 28 = 588 syllables share each leading consonant, and 19 * 588 = 11172 syllables in
        /// all, so the last one is 0xAC00 + 11171 = 0xD7A3.
        /// </summary>
        static readonly int vowelTrailingCount = VowelCount * TrailingCount;
        static readonly int syllableCount = 19 * vowelTrailingCount;

        internal static string ShowFunction(string text)
        {
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                // This range matches syllableCount, so DecomposeHangul never takes its
                // out-of-range branch from here.
                if (c >= 0xAC00 && c <= 0xD7A3)
                {
                    result.Append(DecomposeHangul(c));
                }
                else
                {
                    int decompositionIndex = FindDecomposition(c);
                    if (decompositionIndex == -1)
                        result.Append(c);
                    else
                    {
                        // The replacement is appended once, as found, and is not itself decomposed
                        // again.
                        result.Append(MenuItemResolver.syncObjectAvailable[decompositionIndex]);
                    }
                }
            }

            // Marks must be in class order before recomposition, because the next loop only
            // compares each mark with the class of the character just before it.
            SortCombiningMarks(result);

            // starterIndex is the last character with class 0. lastClass is the class of the
            // character just before position i. A mark is tried against the starter unless the
            // previous character has the same nonzero class.
            int lastClass = 0;
            int starterIndex = 0;
            for (int i = 0; i < result.Length; i++)
            {
                int combiningClass = GetCombiningClass(result[i]);
                if (i > 0)
                {
                    if (lastClass == 0 || lastClass != combiningClass)
                    {
                        char c1 = result[starterIndex];
                        char c2 = result[i];
                        int composed = ComposePair(c1, c2);
                        if (composed != -1)
                        {
                            // The composed character replaces the starter in place, and the mark
                            // is removed. Then i is stepped back so that the character that slid
                            // into position i is examined next.
                            result[starterIndex] = (char)composed;
                            result.Remove(i, 1);
                            i--;
                            if (i == starterIndex)
                            {
                                // The mark sat right after the starter, so nothing blocks the next
                                // character.
                                lastClass = 0;
                            }
                            else
                                lastClass = GetCombiningClass(result[i - 1]);
                            continue;
                        }
                    }
                }
                if (combiningClass == 0)
                {
                    starterIndex = i;
                }

                lastClass = combiningClass;
            }

            return result.ToString();
        }

        static int FindDecomposition(char ch)
        {
            int low = 0;
            // The array holds (character, index) pairs side by side. The search runs over pair
            // numbers in [0, length/2) and returns -1 once the range narrows to one pair that does
            // not match.
            int high = CommandSite.syncObjectAvailable.Length / 2;
            while (true)
            {
                int middle = (low + high) / 2;
                int key = CommandSite.syncObjectAvailable[middle * 2];
                if (ch == key)
                {
                    return CommandSite.syncObjectAvailable[middle * 2 + 1];
                }
                if (middle == low)
                    return -1;
                if (ch > key)
                    low = middle;
                else
                    high = middle;
            }
        }

        static int GetCombiningClass(char ch)
        {
            // This is a two-level lookup. The high byte selects a page row through outputLength,
            // and the low byte selects the class within it. A page of -1 means every character on
            // that page has class 0.
            int page = ch >> 8;
            int offset = ch & 0xFF;

            int pageIndex = DeploymentTree.outputLength[page];
            if (pageIndex > -1)
                return DeploymentTree.syncObjectAvailable[pageIndex, offset];

            return 0;
        }

        static void SortCombiningMarks(StringBuilder text)
        {
            bool sorted = false;
            // Passes repeat until one makes no swap. Within a pass, a mark whose class is lower
            // than the one before it is bubbled left. It stops at the first character with a class
            // at or below its own, so equal classes keep their order and class-0 starters are
            // never crossed.
            while (!sorted)
            {
                sorted = true;
                int previousClass = 0;
                if (text.Length > 0)
                    previousClass = GetCombiningClass(text[0]);

                for (int i = 0; i < text.Length - 1; i++)
                {
                    int currentClass = GetCombiningClass(text[i + 1]);
                    if (currentClass != 0)
                    {
                        if (previousClass > currentClass)
                        {
                            for (int j = i + 1; j > 0; j--)
                            {
                                if (GetCombiningClass(text[j - 1]) <= currentClass)
                                    break;

                                char temp = text[j];
                                text[j] = text[j - 1];
                                text[j - 1] = temp;
                                sorted = false;
                            }

                            // After the move, the character now at i + 1 is the one with the
                            // larger class, so its class becomes the previous class for the next
                            // step.
                            currentClass = previousClass;
                        }
                    }

                    previousClass = currentClass;
                }
            }
        }

        static int GetCompositionIndex(char ch)
        {
            // Pages beyond the map have no composition entry.
            if (ch >> 8 >= DiskInvoker.outputMap.Length)
                return -1;

            int pageIndex = DiskInvoker.outputMap[ch >> 8];

            if (pageIndex == -1)
                return -1;

            return DiskInvoker.idHandle[pageIndex, ch & 0xFF];
        }

        /// <summary>
        /// A composition index falls into one of several ranges. From values up to
        /// previousVariable, the first character has one allowed partner, stored as a (second,
        /// result) row. From previousVariable upward, the second character has one allowed first,
        /// stored as a (first, result) row. Otherwise a first index below parentFilter and a second
        /// index in [parentFilter, values) address a jagged table.
        /// </summary>
        static int ComposePair(char first, char second)
        {
            int hangul = ComposeHangul(first, second);
            if (hangul != -1)
                return hangul;

            int firstIndex = GetCompositionIndex(first);

            if (firstIndex >= DiskInvoker.values && firstIndex < DiskInvoker.previousVariable)
            {
                if (second == DiskInvoker.outputLength[firstIndex - DiskInvoker.values, 0])
                    return DiskInvoker.outputLength[firstIndex - DiskInvoker.values, 1];

                return -1;
            }

            int secondIndex = GetCompositionIndex(second);
            if (secondIndex >= DiskInvoker.previousVariable)
            {
                if (first == DiskInvoker.namesEnabled[secondIndex - DiskInvoker.previousVariable, 0])
                    return DiskInvoker.namesEnabled[secondIndex - DiskInvoker.previousVariable, 1];

                return -1;
            }

            if (firstIndex >= 0 && firstIndex < DiskInvoker.parentFilter && secondIndex >= DiskInvoker.parentFilter && secondIndex < DiskInvoker.values)
            {
                char[] pairs = DiskInvoker.syncObjectAvailable[firstIndex];
                if (secondIndex - DiskInvoker.parentFilter < pairs.Length)
                {
                    char c = pairs[secondIndex - DiskInvoker.parentFilter];
                    // A zero in the jagged table marks a pair that does not compose.
                    if (c == 0) return -1;
                    return c;
                }
            }

            return -1;
        }

        static string DecomposeHangul(char ch)
        {
            // For example, U+AC01 gives index 1. The leading jamo is 0x1100 + 1/588 = 0x1100, the
            // vowel is 0x1161 + (1 % 588)/28 = 0x1161, and the trailing jamo is 0x11A7 + 1 =
            // 0x11A8.
            int syllableIndex = ch - SyllableBase;

            if (syllableIndex < 0 || syllableIndex >= syllableCount)
                return ch.ToString();

            StringBuilder result = new StringBuilder();

            int leading = LeadingBase + syllableIndex / vowelTrailingCount;
            int vowel = VowelBase + (syllableIndex % vowelTrailingCount) / TrailingCount;
            int trailing = TrailingBase + syllableIndex % TrailingCount;

            result.Append((char)leading);
            result.Append((char)vowel);
            // A trailing offset of 0 means the syllable has no final consonant, so only two jamo
            // are emitted.
            if (trailing != TrailingBase)
                result.Append((char)trailing);

            return result.ToString();
        }

        static int ComposeHangul(char first, char second)
        {
            // A leading jamo and a vowel give a syllable with no final consonant. For example,
            // 0x1100 + 0x1161 gives 0xAC00.
            int leadingIndex = first - LeadingBase;

            if (0 <= leadingIndex && leadingIndex < LeadingCount)
            {
                int vowelIndex = second - VowelBase;

                if (0 <= vowelIndex && vowelIndex < VowelCount)
                    return SyllableBase + (leadingIndex * VowelCount + vowelIndex) * TrailingCount;
            }

            int syllableIndex = first - SyllableBase;
            // Only a syllable without a final consonant (index divisible by 28) can take a
            // trailing jamo. For example, 0xAC00 + 0x11A8 gives 0xAC00 + 1 = 0xAC01.
            if (0 <= syllableIndex && syllableIndex < syllableCount && syllableIndex % TrailingCount == 0)
            {
                int trailingIndex = second - TrailingBase;
                if (0 <= trailingIndex && trailingIndex <= TrailingCount)
                    return first + trailingIndex;
            }

            return -1;
        }

        /// <summary>
        /// Every other member is static, so an instance carries no state.
        /// </summary>
        public AddinDesigner()
        {
        }
    }
}
