/*
 * Splits the bytes of a PdfStream into PDF-style tokens. NextToken reads one byte, skips
 * whitespace and comments, and dispatches on that byte to ReadName, ReadLiteralString,
 * ReadHexString or ReadNumber. Bare words are classified afterwards by GetKeywordType. The only
 * shared state is the stream position. Each reader stops on the byte after its token and pushes
 * that byte back with Seek(-1, SeekOrigin.Current), so the next NextToken call starts exactly
 * there. Token bytes go into a caller-owned buffer, and no reader writes past buffer.Length.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Tokenizer over a PdfStream: each NextToken call reads one token into a caller-supplied
    /// buffer and reports its kind through tokenType.
    /// </summary>
    internal class PdfTokenizer
    {
        /// <summary>
        /// Every method that reads moves this stream's position forward. Many of them step back one
        /// byte with Seek(-1, SeekOrigin.Current), so the stream has to support that relative
        /// backward seek.
        /// </summary>
        private PdfStream stream;

        /// <summary>
        /// The tokenizer keeps no position of its own. It starts reading wherever the given stream
        /// is positioned.
        /// </summary>
        internal PdfTokenizer(PdfStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Returns true for '0'-'9', 'A'-'F' and 'a'-'f', and false for anything else, including -1
        /// at end of stream.
        /// </summary>
        internal static bool IsHexDigit(int c)
        {
            // Each range that fails passes on to the next test. Reaching the final return means
            // one of the first two ranges matched.
            if (!(c >= '0' && c <= '9'))
            {
                if (!(c >= 'A' && c <= 'F'))
                {
                    return c >= 'a' && c <= 'f';
                }
            }
            return true;
        }

        /// <summary>
        /// Value of one hex digit, for example 'C' or 'c' gives 12. Any non-hex input gives 0, so
        /// callers should check with IsHexDigit first when that matters.
        /// </summary>
        internal static int HexDigitValue(int c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'A' && c <= 'F')
            {
                return (c - 'A') + 10;
            }
            if (c >= 'a' && c <= 'f')
            {
                return (c - 'a') + 10;
            }
            return 0;
        }

        /// <summary>
        /// Maps a bare token of `length` bytes to its keyword kind. The match is exact and
        /// case-sensitive: "nulls" or "Null" gives Keyword, not Null. The first byte
        /// picks the case, and the length check stops a longer token that shares a prefix from
        /// matching.
        /// </summary>
        internal static PdfTokenType GetKeywordType(byte[] token, int length)
        {
            // A zero length never reads token[0] and gives Keyword.
            if (length > 0)
            {
                // The first byte chooses the candidate keywords. Each case then checks the exact
                // length and every byte, so "trueX" and "tru" both fall through to Keyword.
                switch (token[0])
                {
                    case (byte)'R':
                        if (length == 1 && token[0] == (byte)'R')
                        {
                            return PdfTokenType.Reference;
                        }
                        break;
                    case (byte)'f':
                        if (length == 5 && token[0] == (byte)'f' &&
                            token[1] == (byte)'a' && token[2] == (Byte)'l' &&
                            token[3] == (byte)'s' && token[4] == (byte)'e')
                        {
                            return PdfTokenType.False;
                        }
                        break;
                    case (byte)'e':
                        if (length == 6 && token[0] == (byte)'e' &&
                            token[1] == (byte)'n' && token[2] == (Byte)'d' &&
                            token[3] == (byte)'o' && token[4] == (byte)'b' &&
                            token[5] == (byte)'j')
                        {
                            return PdfTokenType.EndObj;
                        }
                        if (length == 9 && token[0] == (byte)'e' &&
                            token[1] == (byte)'n' && token[2] == (Byte)'d' &&
                            token[3] == (byte)'s' && token[4] == (byte)'t' &&
                            token[5] == (byte)'r' && token[6] == (byte)'e' &&
                            token[7] == (byte)'a' && token[8] == (byte)'m')
                        {
                            return PdfTokenType.EndStream;
                        }
                        break;
                    case (byte)'n':
                        if (length == 4 && token[0] == (byte)'n' &&
                            token[1] == (byte)'u' && token[2] == (Byte)'l' &&
                            token[3] == (byte)'l')
                        {
                            return PdfTokenType.Null;
                        }
                        break;
                    case (byte)'o':
                        if (length == 3 && token[0] == (byte)'o' &&
                            token[1] == (byte)'b' && token[2] == (Byte)'j')
                        {
                            return PdfTokenType.Obj;
                        }
                        break;
                    case (byte)'s':
                        if (length == 6 && token[0] == (byte)'s' &&
                            token[1] == (byte)'t' && token[2] == (Byte)'r' &&
                            token[3] == (byte)'e' && token[4] == (byte)'a' &&
                            token[5] == (byte)'m')
                        {
                            return PdfTokenType.Stream;
                        }
                        if (length == 9 && token[0] == (byte)'s' &&
                            token[1] == (byte)'t' && token[2] == (Byte)'a' &&
                            token[3] == (byte)'r' && token[4] == (byte)'t' &&
                            token[5] == (byte)'x' && token[6] == (byte)'r' &&
                            token[7] == (byte)'e' && token[8] == (byte)'f')
                        {
                            return PdfTokenType.StartXref;
                        }
                        break;
                    case (byte)'t':
                        if (length == 4 && token[0] == (byte)'t' &&
                            token[1] == (byte)'r' && token[2] == (Byte)'u' &&
                            token[3] == (byte)'e')
                        {
                            return PdfTokenType.True;
                        }
                        if (length == 7 && token[0] == (byte)'t' &&
                            token[1] == (byte)'r' && token[2] == (Byte)'a' &&
                            token[3] == (byte)'i' && token[4] == (byte)'l' &&
                            token[5] == (byte)'e' && token[6] == (byte)'r')
                        {
                            return PdfTokenType.Trailer;
                        }
                        break;
                    case (byte)'x':
                        if (length == 4 && token[0] == (byte)'x' &&
                            token[1] == (byte)'r' && token[2] == (Byte)'e' &&
                            token[3] == (byte)'f')
                        {
                            return PdfTokenType.Xref;
                        }
                        break;
                }
            }
            // Any bare word that is not one of the listed keywords falls through to Keyword.
            return PdfTokenType.Keyword;
        }

        /// <summary>
        /// Reads bytes for as long as PdfByteUtility.IsWhitespace accepts them. It then steps back
        /// one byte so the byte that stopped the loop is read next. At end of stream there is
        /// nothing to step back over.
        /// </summary>
        internal void SkipWhitespace()
        {
            // The loop runs at least once, so the byte at the current position is always read,
            // even when it is not whitespace.
            int num = 0;
            do
            {
                num = this.stream.ReadByte();
            }
            while (PdfByteUtility.IsWhitespace(num));
            // When the loop stopped because of a non-whitespace byte, that byte has already been
            // read. Stepping back lets the caller read it as the start of the next token.
            if (num != -1)
            {
                this.stream.Seek(-1, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Called after '%' has been consumed. It discards bytes up to and including the first CR
        /// or LF, or up to end of stream. For a CRLF ending, only the CR is consumed, and NextToken
        /// then skips the LF as ordinary whitespace.
        /// </summary>
        internal void SkipComment()
        {
            int num = 0;
            do
            {
                num = this.stream.ReadByte();
            }
            while (num != 10 && num != 13 && num != -1);
        }

        /// <summary>
        /// Reads a number such as "-12", "3.5" or ".25". It takes an optional sign or digit, then
        /// digits, then at most one '.', then fraction digits. tokenType stays Integer
        /// for integers and becomes Real once a '.' is seen. Returns the byte count, capped
        /// by buffer.Length. If the first byte starts no number, it is pushed back and 0 is
        /// returned.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out PdfTokenType tokenType)
        {
            int num = 0;
            tokenType = PdfTokenType.Integer;
            // flag records that a '.' has been stored and the fraction loop must run. flag2
            // records that a sign or digit started an integer part.
            bool flag = false;
            bool flag2 = false;
            // A "+" or "-" with no digits after it still comes back as a one-byte Integer token,
            // because only this first byte is needed to set flag2.
            int num2 = this.stream.ReadByte();
            switch (num2)
            {
                case -1:
                    break;
                // A leading '.' skips the integer loop and goes straight to the fraction loop. For
                // example ".25" stores '.', then '2' and '5', and returns 3 as Real.
                case '.':
                    buffer[num++] = (byte)num2;
                    tokenType = PdfTokenType.Real;
                    flag = true;
                    break;
                case '+':
                case '-':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    buffer[num++] = (byte)num2;
                    flag2 = true;
                    break;
                default:
                    this.stream.Seek(-1, SeekOrigin.Current);
                    break;
            }
            // Integer part. The loop stops at end of stream, at the first '.', or at the first
            // non-digit, which is pushed back. It also stops once the buffer is full, and any
            // remaining digits then stay in the stream.
            if (flag2)
            {
                bool flag3 = false;
                while (num < buffer.Length)
                {
                    num2 = this.stream.ReadByte();
                    switch (num2)
                    {
                        case -1:
                            flag3 = true;
                            break;
                        // The '.' is stored and ends this loop. Setting flag hands control to the
                        // fraction loop below, so at most one '.' is ever accepted.
                        case '.':
                            buffer[num++] = (byte)num2;
                            tokenType = PdfTokenType.Real;
                            flag = true;
                            flag3 = true;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            buffer[num++] = (byte)num2;
                            break;
                        default:
                            this.stream.Seek(-1, SeekOrigin.Current);
                            flag3 = true;
                            break;
                    }
                    if (flag3)
                    {
                        break;
                    }
                }
            }
            // Fraction part. For "-12.5 " the integer loop stores "-12" and the '.', this loop
            // stores '5', and the space is pushed back. The result is 5 bytes as Real. A second
            // '.' is pushed back here as a non-digit.
            if (flag)
            {
                bool flag3 = false;
                while (num < buffer.Length)
                {
                    num2 = this.stream.ReadByte();
                    switch (num2)
                    {
                        case -1:
                            flag3 = true;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            buffer[num++] = (byte)num2;
                            break;
                        default:
                            this.stream.Seek(-1, SeekOrigin.Current);
                            flag3 = true;
                            break;
                    }
                    if (flag3)
                    {
                        break;
                    }
                }
            }
            // num is the number of bytes written. It is 0 only when the first byte was end of
            // stream or started no number.
            return num;
        }

        /// <summary>
        /// Reads a name body into buffer and returns its length. NextToken calls it after consuming
        /// '/', or after pushing back the first byte of a bare word. The loop ends at end of
        /// stream, at a terminating byte, or when the buffer is full.
        /// </summary>
        internal int ReadName(byte[] buffer)
        {
            int num = 0;
            bool flag = false;
            while (num < buffer.Length)
            {
                int num2 = this.stream.ReadByte();
                switch (num2)
                {
                    case -1:
                        flag = true;
                        break;
                    // These are the byte values NextToken treats as whitespace or as the start of
                    // another token. Any of them ends the name without being stored.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case 37:
                    case 40:
                    case 41:
                    case 47:
                    case 60:
                    case 62:
                    case 91:
                    case 93:
                    case 123:
                    case 125:
                        {
                            // The delimiter stays in the stream so NextToken sees it as the start
                            // of the next token.
                            this.stream.Seek(-1, SeekOrigin.Current);
                            flag = true;
                            break;
                        }
                    // Byte 35 ('#') starts a two-hex-digit escape that stores one byte. For
                    // example "#20" becomes a single byte of value 0x20. The '#' itself is never
                    // stored.
                    case 35:
                        {
                            int num3 = 0;
                            num2 = this.stream.ReadByte();
                            switch (num2)
                            {
                                case -1:
                                    flag = true;
                                    break;
                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    // Subtraction binds tighter than the shift, so this computes
                                    // (digit) << 4. For '2' that gives 2 << 4 = 32, the high
                                    // nibble.
                                    num3 = num2 - '0' << 4;
                                    break;
                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    num3 = (num2 - 'a' + 10) << 4;
                                    break;
                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    num3 = (num2 - 'A' + 10) << 4;
                                    break;
                                default:
                                    // If the byte after '#' is not a hex digit, it is pushed back
                                    // and the name ends at this point.
                                    this.stream.Seek(-1, SeekOrigin.Current);
                                    flag = true;
                                    break;
                            }
                            // This break only leaves the switch. The flag check after the outer
                            // switch then ends the while loop.
                            if (flag)
                            {
                                break;
                            }
                            num2 = this.stream.ReadByte();
                            switch (num2)
                            {
                                case -1:
                                    // When the stream ends after one escape digit, the high nibble
                                    // alone is stored. For example "#4" then end of stream stores
                                    // 0x40.
                                    buffer[num++] = (byte)num3;
                                    flag = true;
                                    break;
                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    num2 -= '0';
                                    break;
                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    // Subtracting ('a' - 10) maps 'a'..'f' to 10..15, so "#4f"
                                    // gives 0x40 + 15 = 0x4F.
                                    num2 -= (int)('a' - 10);
                                    break;
                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    num2 -= (int)('A' - 10);
                                    break;
                                default:
                                    this.stream.Seek(-1, SeekOrigin.Current);
                                    flag = true;
                                    break;
                            }
                            if (!flag)
                            {
                                // Combines the high nibble from the first digit with the low
                                // nibble from the second, then stores the result as one byte.
                                buffer[num++] = (byte)(num3 + num2);
                            }
                            break;
                        }
                    default:
                        // Every other byte is stored as it is. This includes the first byte of a
                        // bare word that NextToken pushed back.
                        buffer[num++] = (byte)num2;
                        break;
                }
                if (flag)
                {
                    break;
                }
            }
            return num;
        }

        /// <summary>
        /// Reads a literal string body after NextToken has consumed the opening '('. It returns the
        /// number of decoded bytes. num2 tracks paren depth and starts at 1 for the '(' already
        /// read. num3 holds an escape's numeric value.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer)
        {
            int num = 0;
            int result = 0;
            int num2 = 1;
            int num3 = 0;
            int num4 = 0;
            while (num < buffer.Length)
            {
                num4 = this.stream.ReadByte();
                switch (num4)
                {
                    // Setting num to buffer.Length is how this method leaves the while loop.
                    // result keeps the real byte count.
                    case -1:
                        result = num;
                        num = buffer.Length;
                        break;
                    // Unescaped parentheses nest. For "(a(b)c)" the inner '(' raises depth to 2,
                    // and its ')' lowers it back to 1. Both are stored, so the body becomes
                    // "a(b)c".
                    case '(':
                        num2++;
                        buffer[num++] = (byte)num4;
                        break;
                    case ')':
                        num2--;
                        // Only the ')' that brings depth back to 0 ends the string, and that ')'
                        // is not stored.
                        if (num2 == 0)
                        {
                            result = num;
                            num = buffer.Length;
                        }
                        else
                        {
                            buffer[num++] = (byte)num4;
                        }
                        break;
                    case '\\':
                        // The byte after a backslash picks the escape. "\(", "\)" and "\\" store
                        // the plain character, which lets a string hold unbalanced parentheses.
                        num4 = this.stream.ReadByte();
                        switch (num4)
                        {
                            case -1:
                                result = num;
                                num = buffer.Length;
                                break;
                            case '(':
                                buffer[num++] = 40;
                                break;
                            case ')':
                                buffer[num++] = 41;
                                break;
                            case '\\':
                                buffer[num++] = 92;
                                break;
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                {
                                    // Up to three digits are combined in base 8. For "\101" this
                                    // gives 1, then 1*8+0 = 8, then 8*8+1 = 65, and the single
                                    // byte 65 is stored. The cast to byte keeps only the low 8
                                    // bits of larger values.
                                    num3 = num4 - 48;
                                    num4 = this.stream.ReadByte();
                                    if (num4 >= '0' && num4 <= '9')
                                    {
                                        num3 = num3 * 8 + (num4 - '0');
                                        num4 = this.stream.ReadByte();
                                        if (num4 >= '0' && num4 <= '9')
                                        {
                                            num3 = num3 * 8 + (num4 - '0');
                                        }
                                        else if (num4 != -1)
                                        {
                                            // A non-digit after the second digit ends the escape
                                            // early. It is pushed back so it is read as the next
                                            // string byte.
                                            this.stream.Seek(-1, SeekOrigin.Current);
                                        }
                                    }
                                    else if (num4 != -1)
                                    {
                                        this.stream.Seek(-1, SeekOrigin.Current);
                                    }
                                    buffer[num++] = (byte)num3;
                                    break;
                                }
                            // The letter escapes b, f, n, r and t become the control bytes 8, 12,
                            // 10, 13 and 9.
                            case 'b':
                                buffer[num++] = 8;
                                break;
                            case 'f':
                                buffer[num++] = 12;
                                break;
                            case 'n':
                                buffer[num++] = 10;
                                break;
                            case 'r':
                                buffer[num++] = 13;
                                break;
                            case 't':
                                buffer[num++] = 9;
                                break;
                            // A backslash before a line end is a line continuation and stores
                            // nothing. After CR, an LF that follows is also consumed. Any other
                            // byte is pushed back.
                            case '\r':
                                num4 = this.stream.ReadByte();
                                if (num4 != 10 && num4 != -1)
                                {
                                    this.stream.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            case '\n':
                                break;
                            // A backslash before any other byte drops the backslash and stores
                            // that byte as it is.
                            default:
                                buffer[num++] = (byte)num4;
                                break;
                        }
                        break;
                    default:
                        buffer[num++] = (byte)num4;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Decodes a hex string body after NextToken has consumed the '&lt;'. Digits are paired
        /// into bytes, and the method returns how many bytes were written. A '&gt;' or end of
        /// stream ends it.
        /// </summary>
        internal int ReadHexString(byte[] buffer)
        {
            int num = 0;
            int result = 0;
            // flag is true while a high nibble is waiting in num2 for its low digit. It flips
            // after every hex digit.
            bool flag = false;
            int num2 = 0;
            while (num < buffer.Length)
            {
                int num3 = this.stream.ReadByte();
                switch (num3)
                {
                    case -1:
                    case '>':
                        result = num;
                        num = buffer.Length;
                        break;
                    // These whitespace bytes are skipped, so "<48 65>" decodes the same as
                    // "<4865>". Any byte with no case here, such as 'G', is also skipped without
                    // being stored.
                    case 0:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 32:
                        break;
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                    case 'A':
                    case 'B':
                    case 'C':
                    case 'D':
                    case 'E':
                    case 'F':
                    case 'a':
                    case 'b':
                    case 'c':
                    case 'd':
                    case 'e':
                    case 'f':
                        if (flag)
                        {
                            // Second digit of a pair. For "<4F>" this stores 4*16 + 15 = 79. If
                            // the string ends with an unpaired digit, that digit is never written.
                            buffer[num++] = (byte)(num2 * 16 + HexDigitValue(num3));
                        }
                        else
                        {
                            num2 = HexDigitValue(num3);
                        }
                        flag = !flag;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the next token, first skipping whitespace and comments. For strings, names,
        /// numbers and keywords, the bytes go into buffer and the length is returned. Delimiters
        /// return 0 and report only their kind. A stray ')' or a single '&gt;' makes it return -1
        /// with Error.
        /// </summary>
        internal int NextToken(byte[] buffer, out PdfTokenType tokenType)
        {
            // result stays 0 for every token kind that writes nothing into buffer, including
            // EndOfFile and the one-byte delimiters.
            int result = 0;
            int num = 0;
            bool flag = true;
            // The loop only repeats after whitespace or a comment. Every token branch returns
            // directly, and only the two Error branches clear flag.
            while (flag)
            {
                num = this.stream.ReadByte();
                switch (num)
                {
                    case -1:
                        {
                            tokenType = PdfTokenType.EndOfFile;
                            return result;
                        }
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                        {
                            // The whitespace byte is already consumed. SkipWhitespace skips
                            // whatever follows it, and then the loop goes on to the next byte.
                            SkipWhitespace();
                            break;
                        }
                    case 37:
                        {
                            // The comment runs to the end of the line. The loop then goes on with
                            // the byte that follows it.
                            SkipComment();
                            break;
                        }
                    case 47:
                        {
                            // The '/' has already been consumed, so the name bytes exclude it.
                            result = ReadName(buffer);
                            tokenType = PdfTokenType.Name;
                            return result;
                        }
                    case 40:
                        {
                            // The '(' has already been consumed, which matches the starting depth
                            // of 1 in ReadLiteralString.
                            result = ReadLiteralString(buffer);
                            tokenType = PdfTokenType.String;
                            return result;
                        }
                    case 41:
                        {
                            // A ')' with no open literal string cannot start a token. It is
                            // consumed, and the method reports Error with -1.
                            tokenType = PdfTokenType.Error;
                            flag = false;
                            break;
                        }
                    case 60:
                        {
                            // Needs one byte of lookahead: "<<" opens a dictionary, while a single
                            // '<' starts a hex string. The peeked byte is pushed back so
                            // ReadHexString sees it.
                            num = this.stream.ReadByte();
                            if (num == 60)
                            {
                                tokenType = PdfTokenType.DictionaryStart;
                                return result;
                            }
                            this.stream.Seek(-1, SeekOrigin.Current);
                            result = ReadHexString(buffer);
                            tokenType = PdfTokenType.String;
                            return result;
                        }
                    case 62:
                        {
                            // Only ">>" is a valid token starting with '>', namely DictionaryEnd.
                            // A lone '>' falls to Error. The byte read after it is not pushed
                            // back.
                            num = this.stream.ReadByte();
                            if (num == 62)
                            {
                                tokenType = PdfTokenType.DictionaryEnd;
                                return result;
                            }
                            tokenType = PdfTokenType.Error;
                            flag = false;
                            break;
                        }
                    case 91:
                        {
                            // Brackets and braces are single-byte tokens. They return 0 and leave
                            // buffer untouched.
                            tokenType = PdfTokenType.ArrayStart;
                            return result;
                        }
                    case 93:
                        {
                            tokenType = PdfTokenType.ArrayEnd;
                            return result;
                        }
                    case 123:
                        {
                            tokenType = PdfTokenType.ProcedureStart;
                            return result;
                        }
                    case 125:
                        {
                            tokenType = PdfTokenType.ProcedureEnd;
                            return result;
                        }
                    case 43:
                    case 45:
                    case 46:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        {
                            // The sign, dot or digit is pushed back because ReadNumber reads
                            // the number from its first byte.
                            this.stream.Seek(-1, SeekOrigin.Current);
                            // ReadNumber sets the final kind, Integer or Real. The return value is
                            // the number of bytes stored.
                            result = ReadNumber(buffer, out tokenType);
                            return result;
                        }
                    default:
                        {
                            // Any other byte starts a bare word, such as true, obj or R. It is
                            // read like a name body and then classified by GetKeywordType.
                            this.stream.Seek(-1, SeekOrigin.Current);
                            result = ReadName(buffer);
                            tokenType = GetKeywordType(buffer, result);
                            return result;
                        }
                }
            }
            // Reached only through the Error branches for ')' and a lone '>'. The -1 result lets
            // callers tell this case apart from an empty token of length 0.
            tokenType = PdfTokenType.Error;
            return -1;
        }
    }
}
