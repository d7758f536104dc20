/*
 * Bit flags for text search that can be combined; case-insensitive search is what applies when
 * CaseSensitiveSearch is absent.
 */
using System;

namespace Mivoza.Pdf.Content
{
    [Flags]
    public enum PdfTextSearchOptions
    {
        /// <summary>
        /// Zero is no flag at all, so HasFlag(CaseInsensitiveSearch) is true for every value; test
        /// that CaseSensitiveSearch is absent instead.
        /// </summary>
        CaseInsensitiveSearch = 0,
        CaseSensitiveSearch = 0x1,
        WholeWordSearch = 0x2,
        RegExSearch = 0x4,
        IgnoreNewLineSpace = 0x8
    }
}
