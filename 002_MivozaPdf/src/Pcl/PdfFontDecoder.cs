/*
 * Builds a PdfEncoding for one font dictionary and uses it to split content-string bytes into
 * glyphs with codes, byte counts and text. The constructor runs LoadEncoding once. A named or
 * dictionary Encoding entry picks a base encoding, with Differences applied to a fresh copy, and a
 * ToUnicode stream then replaces whatever was chosen with a PdfToUnicodeEncoding filled by
 * LoadToUnicodeMap. DecodeGlyphs branches on the runtime type of that encoding to decide how many
 * bytes make each code. The private loaders write the encoding field directly, and LoadEncoding
 * returns that same object so the constructor's assignment keeps it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfFontDecoder
    {
        private PdfEncoding encoding;

        internal PdfFontDecoder(PdfCosDictionary fontDictionary, PdfEncodingCollection encodings)
        {
            encoding = LoadEncoding(fontDictionary, encodings);
        }

        internal PdfEncoding Encoding
        {
            get { return encoding; }
        }

        /// <summary>
        /// Each encoding type has its own rule for splitting bytes into codes. An encoding of none
        /// of the listed types, including null, falls to the last branch, which maps every byte
        /// straight to the char of the same value.
        /// </summary>
        internal List<PdfTextGlyph> DecodeGlyphs(byte[] data)
        {
            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
            if (encoding is PdfSingleByteEncoding)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.Code = data[i];
                    glyph.Text = new string(encoding.GetChars(data[i]));
                    glyphs.Add(glyph);
                }
            }
            else if (encoding is PdfMixedByteEncoding)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    // Bytes below 128 stand alone; a higher byte joins the next byte as a two-byte
                    // code. For example, 0x81 then 0x40 gives 0x81*256+0x40 = 33088. A high byte
                    // at the very end is decoded alone.
                    if (data[i] < 128 || i + 1 >= data.Length)
                    {
                        glyph.Code = data[i];
                        glyph.Text = new string(encoding.GetChars(data[i]));
                    }
                    else
                    {
                        glyph.Code = data[i] * 256 + data[i + 1];
                        glyph.ByteCount = 2;
                        glyph.Text = new string(encoding.GetChars(glyph.Code));
                        i++;
                    }
                    glyphs.Add(glyph);
                }
            }
            else if (encoding is PdfToUnicodeEncoding)
            {
                PdfToUnicodeEncoding toUnicodeEncoding = encoding as PdfToUnicodeEncoding;
                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    // A byte listed as a one-byte code takes that code first. If it and the next
                    // byte form a known two-byte code, the two-byte code overrides it and both
                    // bytes are consumed. A byte matching neither keeps Code at its default of 0.
                    if (toUnicodeEncoding.IsOneByteCode(data[i]))
                    {
                        glyph.Code = data[i];
                    }
                    if (i + 1 < data.Length)
                    {
                        int twoByteCode = data[i] * 256 + data[i + 1];
                        if (toUnicodeEncoding.IsTwoByteCode(twoByteCode))
                        {
                            i++;
                            glyph.Code = twoByteCode;
                            glyph.ByteCount = 2;
                        }
                    }
                    char[] chars = encoding.GetChars(glyph.Code);
                    // Text stays null when the map has no entry for the code.
                    if (chars != null)
                    {
                        glyph.Text = new string(chars);
                    }
                    glyphs.Add(glyph);
                }
            }
            else if (encoding is PdfCjkCMapEncoding || encoding is PdfIdentityHEncoding)
            {
                // Always reads fixed pairs, high byte first; an odd trailing byte is dropped, so 5
                // bytes yield 2 glyphs.
                for (int i = 0; i < data.Length / 2; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.ByteCount = 2;
                    glyph.Code = data[2 * i] * 256 + data[2 * i + 1];
                    glyph.Text = new string(encoding.GetChars(glyph.Code));
                    glyphs.Add(glyph);
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.Code = data[i];
                    glyph.Text = ((char)data[i]).ToString();
                    glyphs.Add(glyph);
                }
            }
            return glyphs;
        }

        /// <summary>
        /// Chooses the encoding from the Encoding entry, defaulting to WinAnsi when the entry is
        /// absent, and lets a ToUnicode stream override the choice.
        /// </summary>
        private PdfEncoding LoadEncoding(PdfCosDictionary fontDictionary, PdfEncodingCollection encodings)
        {
            encoding = null;
            if (fontDictionary[PdfNames.Encoding] != null)
            {
                PdfCosName encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;
                if (encodingName != null)
                {
                    SetBaseEncoding(encodingName, false);
                    // A name not handled by SetBaseEncoding is looked up by name among the
                    // encodings passed in; if none matches, encoding stays null.
                    if (encoding == null && encodings != null)
                    {
                        for (int i = 0; i < encodings.Count; i++)
                        {
                            if (encodingName.Value == encodings[i].Name)
                            {
                                encoding = encodings[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    PdfCosDictionary encodingDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
                    if (encodingDictionary != null)
                    {
                        LoadEncodingDictionary(encodingDictionary);
                    }
                }
            }
            else
            {
                SetBaseEncoding(PdfNames.WinAnsiEncoding, false);
            }

            // A ToUnicode map takes priority: it discards the encoding chosen above, so codes are
            // then split and mapped only by what LoadToUnicodeMap records.
            PdfCosStream toUnicode = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;
            if (toUnicode != null)
            {
                encoding = new PdfToUnicodeEncoding();
                LoadToUnicodeMap(toUnicode);
            }
            return encoding;
        }

        /// <summary>
        /// Maps a standard encoding name to an encoding object and writes the field directly; an
        /// unknown name leaves the field unchanged. When createNew is true, a private instance is
        /// created instead of the shared Instance. StandardEncoding and AdobeStandardEncoding are
        /// both served by the WinAnsi encoding.
        /// </summary>
        private void SetBaseEncoding(PdfCosName encodingName, bool createNew)
        {
            if (encodingName.Value == "/StandardEncoding" || encodingName.Value == "/AdobeStandardEncoding" || encodingName.Value == "/WinAnsiEncoding")
            {
                encoding = createNew ? new PdfWinAnsiEncoding() : PdfWinAnsiEncoding.Instance;
                return;
            }
            if (encodingName.Value == "/PdfDocEncoding")
            {
                encoding = createNew ? new PdfPdfDocEncoding() : PdfPdfDocEncoding.Instance;
                return;
            }
            if (encodingName.Value == "/MacRomanEncoding")
            {
                encoding = createNew ? new PdfMacRomanEncoding() : PdfMacRomanEncoding.Instance;
                return;
            }
            // All listed UCS2 and Identity CMap names use the shared Identity-H encoding, even
            // when createNew is true, so DecodeGlyphs reads their bytes in pairs.
            if (encodingName.Value == "/UniGB-UCS2-H" || encodingName.Value == "/UniGB-UCS2-V" ||
                encodingName.Value == "/UniCNS-UCS2-H" || encodingName.Value == "/UniCNS-UCS2-V" ||
                encodingName.Value == "/UniJIS-UCS2-H" || encodingName.Value == "/UniJIS-UCS2-V" ||
                encodingName.Value == "/UniKS-UCS2-H" || encodingName.Value == "/UniKS-UCS2-V" ||
                encodingName.Value == "/Identity-H" || encodingName.Value == "/Identity-V")
            {
                encoding = PdfIdentityHEncoding.Instance;
            }
        }

        /// <summary>
        /// Starts from BaseEncoding, or from WinAnsi when that entry is missing or not recognised,
        /// then applies the Differences array on top.
        /// </summary>
        private void LoadEncodingDictionary(PdfCosDictionary encodingDictionary)
        {
            PdfCosName baseEncoding = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
            if (baseEncoding == null)
            {
                baseEncoding = PdfNames.WinAnsiEncoding;
            }
            // A new instance is requested because SetDifference below changes the encoding, while
            // the shared Instance objects are handed to every font with a plain named encoding.
            SetBaseEncoding(baseEncoding, true);
            if (encoding == null)
            {
                SetBaseEncoding(PdfNames.WinAnsiEncoding, true);
            }

            PdfCosArray differences = encodingDictionary[PdfNames.Differences] as PdfCosArray;
            if (differences != null)
            {
                // A number in Differences sets the current code, and each following name takes
                // that code and advances it by one, so [39 /quotesingle /parenleft] maps codes 39
                // and 40.
                int code = 0;
                for (int i = 0; i < differences.Length; i++)
                {
                    PdfCosName glyphName = differences[i] as PdfCosName;
                    if (glyphName != null)
                    {
                        // Drops the leading slash kept in stored names before the glyph-list
                        // lookup.
                        string name = glyphName.Value.Substring(1);
                        char unicode;
                        if (PdfAdobeGlyphList.Glyphs.TryGetValue(name, out unicode))
                        {
                            encoding.SetDifference(code, unicode.ToString());
                        }
                        else if (name.StartsWith("uni"))
                        {
                            // Names outside the glyph list are accepted in the uniXXXX form with
                            // exactly four hex digits, so uni20AC sets U+20AC.
                            name = name.Substring(3);
                            if (name.Length == 4)
                            {
                                int value = 0;
                                if (int.TryParse(name, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                                {
                                    encoding.SetDifference(code, ((char)value).ToString());
                                }
                            }
                        }
                        // A name that matched nothing still advances the code.
                        code++;
                    }
                    else
                    {
                        PdfCosNumber number = differences[i] as PdfCosNumber;
                        if (number != null)
                        {
                            // The number is truncated to int and becomes the code for the next
                            // name.
                            code = (int)number.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the ToUnicode CMap stream token by token and rebuilds each bfchar or bfrange entry
        /// in a byte buffer, which ProcessBfChar and ProcessBfRange then parse. Each string token
        /// is written as hex digits between the marker bytes 60 and 62, high nibble first, and
        /// array tokens are copied verbatim, so entries of both forms reach the parsers in one
        /// shape. Reading stops at the end of the stream, on a tokenizer error, or when an entry
        /// would overflow the 16384-byte buffer; mappings already stored are kept.
        /// </summary>
        private void LoadToUnicodeMap(PdfCosStream toUnicodeStream)
        {
            byte[] token = new byte[16384];
            byte[] entry = new byte[16384];
            int entryLength = 0;
            byte[] hexDigits = new byte[] { 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70 };
            bool inBfRange = false;
            bool inBfChar = false;
            PdfBlockStream stream = toUnicodeStream.DecodedStream as PdfBlockStream;
            bool done = false;
            int tokenLength = 0;
            // Counts the string tokens gathered in the current entry; the count decides when an
            // entry is complete.
            int tokenCount = 0;
            PdfTokenType tokenType;
            PdfObjectParser parser = new PdfObjectParser(stream);

            while (!done)
            {
                tokenLength = parser.Tokenizer.NextToken(token, out tokenType);
                if (tokenLength < 0)
                {
                    return;
                }

                switch (tokenType)
                {
                    case PdfTokenType.EndStream:
                    case PdfTokenType.EndOfFile:
                        done = true;
                        break;

                    case PdfTokenType.ArrayStart:
                        // Inside an array, only string and array-start tokens are copied; other
                        // tokens are skipped.
                        while (tokenType != PdfTokenType.ArrayEnd &&
                            tokenType != PdfTokenType.EndStream &&
                            tokenType != PdfTokenType.EndOfFile)
                        {
                            if (tokenType == PdfTokenType.ArrayStart)
                            {
                                if (tokenLength > entry.Length - entryLength)
                                {
                                    return;
                                }
                                Array.Copy(token, 0, entry, entryLength, tokenLength);
                                entryLength += tokenLength;
                            }
                            else if (tokenType == PdfTokenType.String)
                            {
                                // Each string byte becomes two digits, plus one marker at each
                                // end, so 2*length+2 bytes must still fit.
                                if (2 * tokenLength + 2 > entry.Length - entryLength)
                                {
                                    return;
                                }
                                entry[entryLength++] = 60;
                                for (int i = 0; i < tokenLength; i++)
                                {
                                    entry[entryLength++] = hexDigits[token[i] / 16];
                                    entry[entryLength++] = hexDigits[token[i] % 16];
                                }
                                entry[entryLength++] = 62;
                            }
                            tokenLength = parser.Tokenizer.NextToken(token, out tokenType);
                        }

                        // An array closes a bfrange entry of the form low, high, [destinations];
                        // outside bfrange, the gathered entry is discarded.
                        if (tokenType == PdfTokenType.ArrayEnd)
                        {
                            if (tokenLength > entry.Length - entryLength)
                            {
                                return;
                            }
                            Array.Copy(token, 0, entry, entryLength, tokenLength);
                            entryLength += tokenLength;
                            if (inBfRange)
                            {
                                ProcessBfRange(entry, entryLength);
                            }
                            tokenCount = 0;
                            entryLength = 0;
                        }
                        else
                        {
                            // The stream ended inside the array, so reading stops.
                            done = true;
                        }
                        break;

                    case PdfTokenType.String:
                        if (2 * tokenLength + 2 > entry.Length - entryLength)
                        {
                            return;
                        }
                        entry[entryLength++] = 60;
                        for (int i = 0; i < tokenLength; i++)
                        {
                            entry[entryLength++] = hexDigits[token[i] / 16];
                            entry[entryLength++] = hexDigits[token[i] % 16];
                        }
                        entry[entryLength++] = 62;
                        tokenCount++;
                        // In bfchar, two strings (source and destination) make an entry. Outside
                        // both sections, pairs are discarded so stray strings do not build up.
                        if (tokenCount == 2)
                        {
                            if (inBfChar)
                            {
                                ProcessBfChar(entry, entryLength);
                                tokenCount = 0;
                                entryLength = 0;
                            }
                            else if (!inBfRange)
                            {
                                tokenCount = 0;
                                entryLength = 0;
                            }
                        }
                        // In bfrange, the third string completes low, high and destination, so
                        // <0020> <0022> <0041> is passed on as one entry.
                        if (tokenCount == 3)
                        {
                            if (inBfRange)
                            {
                                ProcessBfRange(entry, entryLength);
                            }
                            tokenCount = 0;
                            entryLength = 0;
                        }
                        break;

                    case PdfTokenType.Keyword:
                        // Keywords are decoded as WinAnsi text only to compare them with the
                        // section markers.
                        string keyword = PdfWinAnsiEncoding.Instance.Decode(token, 0, tokenLength);
                        // Entering a section clears any partial entry; leaving a section only
                        // clears its flag.
                        if (keyword == "beginbfchar")
                        {
                            inBfChar = true;
                            tokenCount = 0;
                            entryLength = 0;
                        }
                        if (keyword == "beginbfrange")
                        {
                            inBfRange = true;
                            tokenCount = 0;
                            entryLength = 0;
                        }
                        if (keyword == "endbfchar")
                        {
                            inBfChar = false;
                        }
                        if (keyword == "endbfrange")
                        {
                            inBfRange = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parses one rebuilt bfrange entry. The first two closed strings are the low and high
        /// source codes, each with a byte length of half its digit count. Later strings are
        /// destinations, split into UTF-16 units of four hex digits each; a remainder under four
        /// digits is dropped when the string closes. Bytes 91 and 93 open and close a destination
        /// list.
        /// </summary>
        private void ProcessBfRange(byte[] data, int length)
        {
            int[] codes = new int[2];
            int[] codeLengths = new int[2];
            int codeCount = 0;
            List<List<char>> destinations = new List<List<char>>();
            List<char> destination = new List<char>();
            int value = 0;
            int digitCount = 0;
            bool inHexString = false;
            bool inDestination = false;

            for (int i = 0; i < length; i++)
            {
                if (data[i] == 60)
                {
                    inHexString = true;
                }
                else if (data[i] == 62)
                {
                    inHexString = false;
                    if (inDestination)
                    {
                        destinations.Add(destination);
                        destination = new List<char>();
                    }
                    else
                    {
                        if (codeCount < 2)
                        {
                            // Source codes keep every digit in one value, since the four-digit
                            // split below runs only for destinations.
                            codeLengths[codeCount] = digitCount / 2;
                            codes[codeCount++] = value;
                        }
                        if (codeCount >= 2)
                        {
                            inDestination = true;
                        }
                    }
                    value = 0;
                    digitCount = 0;
                }
                else if (data[i] == 91)
                {
                    inDestination = true;
                }
                else if (data[i] == 93)
                {
                    inDestination = false;
                }
                else if (inHexString)
                {
                    value = (value << 4) + PdfTokenizer.HexDigitValue(data[i]);
                    digitCount++;
                    if (digitCount == 4 && inDestination)
                    {
                        destination.Add((char)value);
                        value = 0;
                        digitCount = 0;
                    }
                }
            }

            // Entries without both source codes, or with a negative low code, are ignored; the
            // high code is capped at 0xFFFF.
            if (codeCount < 2 || codes[0] < 0)
            {
                return;
            }
            int lastCode = Math.Min(codes[1], 0xFFFF);

            // With a single destination, each code gets that destination with its last unit raised
            // by one per step, so <0020> <0022> <0041> maps 0x20, 0x21 and 0x22 to U+0041, U+0042
            // and U+0043.
            if (destinations.Count == 1)
            {
                List<char> chars = destinations[0];
                if (chars.Count == 0)
                {
                    return;
                }
                // chars is the stored destination list itself, so it is changed in place as the
                // range advances.
                int lastChar = chars[chars.Count - 1];
                for (int code = codes[0]; code <= lastCode; code++)
                {
                    string text = new string(chars.ToArray());
                    // Every code in the range is recorded with the low code's byte length.
                    encoding.SetDifference(code, text);
                    (encoding as PdfToUnicodeEncoding).SetCodeLength(code, codeLengths[0]);
                    lastChar++;
                    chars[chars.Count - 1] = (char)lastChar;
                }
                return;
            }

            // With a destination list, the nth code takes the nth destination. Codes past the end
            // of the list, or every code when there are no destinations, map nothing.
            List<char> codeChars = null;
            for (int code = codes[0]; code <= lastCode; code++)
            {
                if (code - codes[0] >= destinations.Count)
                {
                    break;
                }
                codeChars = destinations[code - codes[0]];
                string text = new string(codeChars.ToArray());
                encoding.SetDifference(code, text);
                (encoding as PdfToUnicodeEncoding).SetCodeLength(code, codeLengths[0]);
            }
        }

        /// <summary>
        /// Parses one rebuilt bfchar entry: the first closed string gives the source code and its
        /// byte length, and every later string is a destination. The mapping is stored only when
        /// exactly one destination was found, so &lt;03&gt; &lt;0041&gt; maps one-byte code 3 to
        /// U+0041. A destination shorter than four digits yields empty text.
        /// </summary>
        private void ProcessBfChar(byte[] data, int length)
        {
            int[] codes = new int[1];
            int[] codeLengths = new int[1];
            int codeCount = 0;
            List<List<char>> destinations = new List<List<char>>();
            List<char> destination = new List<char>();
            int value = 0;
            int digitCount = 0;
            bool inHexString = false;
            bool inDestination = false;

            for (int i = 0; i < length; i++)
            {
                if (data[i] == 60)
                {
                    inHexString = true;
                }
                else if (data[i] == 62)
                {
                    inHexString = false;
                    if (inDestination)
                    {
                        destinations.Add(destination);
                        destination = new List<char>();
                    }
                    else
                    {
                        codeLengths[codeCount] = digitCount / 2;
                        codes[codeCount++] = value;
                        // This is always true after the first code, so no second source code is
                        // read and codes never grows past its single slot.
                        if (codeCount >= 1)
                        {
                            inDestination = true;
                        }
                    }
                    value = 0;
                    digitCount = 0;
                }
                else if (inHexString)
                {
                    value = (value << 4) + PdfTokenizer.HexDigitValue(data[i]);
                    digitCount++;
                    if (digitCount == 4 && inDestination)
                    {
                        destination.Add((char)value);
                        value = 0;
                        digitCount = 0;
                    }
                }
            }

            if (destinations.Count == 1)
            {
                string text = new string(destinations[0].ToArray());
                encoding.SetDifference(codes[0], text);
                (encoding as PdfToUnicodeEncoding).SetCodeLength(codes[0], codeLengths[0]);
            }
        }
    }
}
