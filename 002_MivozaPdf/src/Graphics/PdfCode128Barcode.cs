/*
 * Encodes arbitrary text as Code 128, switching between character sets A, B and C as the data
 * requires. GetDataToEncode clears the symbol table, picks a start set from the first one or two
 * characters and walks the data. It emits set switches, single-character shifts and digit pairs,
 * copying each pattern from fresh set A, B and C helpers. Because sets reuse characters with
 * different patterns, LoadStub relocates keys so each stays unique; the returned string holds
 * keys, not data. GetCheckSumSymbols reruns the encoding and maps its mod-103 value to the
 * relocated key through addressMap.
 */
using System;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode128Barcode
        : Pdf1DBarcode
    {
        /// <summary>
        /// When true, the check value is turned into a table key by adding addressMap; otherwise
        /// the key is found by check value.
        /// </summary>
        protected bool isMixedBarcode;
        /// <summary>
        /// Difference between the key under which GetDataToEncode stored the check symbol and the
        /// check value itself; it is set on every non-empty encoding.
        /// </summary>
        private int addressMap;

        public PdfCode128Barcode()
            : base()
        {
            // Runs after the base constructor, so these 10-module quiet zones replace the base
            // default of 2.
            this.QuietZones.Left = this.QuietZones.Right = 10;
            this.isMixedBarcode = true;
        }

        public PdfCode128Barcode(string data)
            : this()
        {
            this.Data = data;
        }
        
        protected override void Initialize()
        {
            // Only the stop character and the allowed characters are fixed here; the start
            // character and every table entry are set per data by GetDataToEncode.
            this.stopSymbol = 'ÿ';
            // Accepts character codes 0 to 127 plus 'ð', 'ñ', 'ò', 'ó' and 'ô'.
            this.allowedSymbols = "" + (char)0 + (char)1 + (char)2 + (char)3 + (char)4 + (char)5 + (char)6 + (char)7 + (char)8 + (char)9
                + (char)10 + (char)11 + (char)12 + (char)13 + (char)14 + (char)15 + (char)16 + (char)17 + (char)18 + (char)19
                + (char)20 + (char)21 + (char)22 + (char)23 + (char)24 + (char)25 + (char)26 + (char)27 + (char)28 + (char)29
                + (char)30 + (char)31 + ' ' + '!' + (char)34 + '#' + '$' + '%' + '&' + (char)39 + '(' + ')' + '*' + '+' + ',' + '-' + '.'
                + '/' + '0' + '1' + '2' + '3' + '4' + '5' + '6' + '7' + '8' + '9' + ':' + ';' + '<' + '=' + '>' + '?' + '@' + 'A'
                + 'B' + 'C' + 'D' + 'E' + 'F' + 'G' + 'H' + 'I' + 'J' + 'K' + 'L' + 'M' + 'N' + 'O' + 'P' + 'Q' + 'R' + 'S' + 'T' + 'U'
                + 'V' + 'W' + 'X' + 'Y' + 'Z' + '[' + @"\" + ']' + '^' + '_' + '`' + 'a' + 'b' + 'c' + 'd' + 'e' + 'f' + 'g' + 'h' + 'i'
                + 'j' + 'k' + 'l' + 'm' + 'n' + 'o' + 'p' + 'q' + 'r' + 's' + 't' + 'u' + 'v' + 'w' + 'x' + 'y' + 'z' + '{' + '|' + '}'
                + '~' + (char)127 + 'ð' + 'ñ' + 'ò' + 'ó' + 'ô';
            // Patterns sit next to each other with no gap; the check character is encoded but kept
            // out of the text.
            this.intercharacterGapSize = 0;
            this.enableCheckSum = true;
            this.showCheckSum = false;
        }

        protected internal override char[] GetCheckSumSymbols()
        {
            if (this.enableCheckSum)
            {
                // Runs the encoding again, which rebuilds symbols, startSymbol and addressMap, so
                // the values read below match the string being drawn.
                string data = this.GetDataToEncode(this.data);

                BarcodeSymbol code128 = this.symbols[this.startSymbol];

                // The check value is the start value, then each encoded symbol's value times its
                // 1-based position, mod 103. If a start value of 104 is followed by symbols of
                // value 33 and 34, the sum is 104 + 33 + 68 = 205, and 205 % 103 = 102.
                int checkValue = code128.CheckSumValue;

                for (int i = 0; i < data.Length; i++)
                {
                    code128 = this.symbols[data[i]];
                    if (code128 != null)
                        checkValue += code128.CheckSumValue * (i + 1);
                }

                checkValue = checkValue % 103;

                char checkSymbol = '\0';

                // The mixed path gives checkValue + addressMap, the relocated key that
                // GetDataToEncode stored. The other path returns the first key whose check value
                // matches.
                if (this.isMixedBarcode)
                {
                    checkSymbol = (char)(checkValue + this.addressMap);
                }
                else
                {
                    checkSymbol = this.GetSymbolByValue(checkValue);
                }

                char[] symbols = new char[1];
                symbols[0] = checkSymbol;

                return symbols;
            }

            return null;
        }

        protected override string GetDataToEncode(string originalData)
        {
            int checksum = 0;
            BarcodeSymbol symbol = null;
            // Fresh helpers on each call supply the per-set tables and the start and stop
            // characters to copy from.
            PdfCode128ABarcode code128A = new PdfCode128ABarcode();
            PdfCode128BBarcode code128B = new PdfCode128BBarcode();
            PdfCode128CBarcode codeC = new PdfCode128CBarcode();

            // Clearing first means LoadStub relocates against an empty table, so repeated calls
            // with the same data produce the same keys.
            this.symbols.Clear();

            // case 1: lets return empty value
            if (string.IsNullOrEmpty(originalData))
            {
                // Empty data stores only set A's start and stop characters and a '\0' entry, and
                // encodes to an empty string.
                this.startSymbol = code128A.StartSymbol;
                this.symbols[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];

                this.stopSymbol = code128A.StopSymbol;
                this.symbols[code128A.StopSymbol] = code128A.Symbols[code128A.StopSymbol];

                this.symbols['\0'] = code128A.Symbols['\0'];
                return "";
            }

            // case 2: one symbol, code A if possible, otherwise code B
            if (originalData.Length == 1)
            {
                // A single character uses set A when A accepts it and set B otherwise, and is
                // stored under its own character as key.
                if (code128A.AllowedSymbols.IndexOf(originalData[0]) != -1)
                {
                    // Here the check value is the start value plus the one symbol's value at
                    // weight 1.
                    checksum = 103;

                    this.startSymbol = code128A.StartSymbol;
                    this.symbols[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];

                    this.stopSymbol = code128A.StopSymbol;
                    this.symbols[code128A.StopSymbol] = code128A.Symbols[code128A.StopSymbol];

                    this.symbols[originalData[0]] = code128A.Symbols[originalData[0]];
                    symbol = code128A.Symbols[originalData[0]];
                    // The check value is taken mod 103 straight away here; the check symbol is
                    // added under its own set's key rather than through LoadStub, and addressMap
                    // records how far that key lies from the value.
                    checksum = (checksum + symbol.CheckSumValue) % 103;
                    char checksumSymbol = code128A.GetSymbolByValue(checksum);
                    this.symbols[checksumSymbol] = code128A.Symbols[checksumSymbol];
                    this.addressMap = checksumSymbol - checksum;
                    return originalData;
                }
                else
                {
                    // Same as the set A branch, using set B's start value 104 and tables.
                    checksum = 104;
                    this.startSymbol = code128B.StartSymbol;
                    this.symbols[code128B.StartSymbol] = code128B.Symbols[code128B.StartSymbol];

                    this.stopSymbol = code128B.StopSymbol;
                    this.symbols[code128B.StopSymbol] = code128B.Symbols[code128B.StopSymbol];

                    this.symbols[originalData[0]] = code128B.Symbols[originalData[0]];
                    symbol = code128B.Symbols[originalData[0]];
                    checksum = (checksum + symbol.CheckSumValue) % 103;
                    char checksumSymbol = code128B.GetSymbolByValue(checksum);
                    this.symbols[checksumSymbol] = code128B.Symbols[checksumSymbol];
                    this.addressMap = checksumSymbol - checksum;
                    return originalData;
                }
            }

            // allowedMixedSets names the current set; weight is the 1-based position of the next
            // encoded symbol in the check sum.
            string allowedMixedSets = "";
            int positionInText = 0;
            StringBuilder dataToEncode = new StringBuilder();
            int weight = 1;

            // special case two digits to start with
            if (char.IsDigit(originalData[0]) && char.IsDigit(originalData[1]))
            {
                // Two leading digits start in set C: the pair becomes one value, so "42" gives
                // 4·10 + 2 = 42, and that value, relocated by LoadStub, keys set C's pattern.
                allowedMixedSets = "C";
                checksum = 105; // C
                this.startSymbol = codeC.StartSymbol;
                this.symbols[codeC.StartSymbol] = codeC.Symbols[codeC.StartSymbol];

                char digitCode = (char)((originalData[0] - '0') * 10 + (originalData[1] - '0'));
                char encodedSymbol = this.LoadStub(digitCode);
                this.symbols[encodedSymbol] = codeC.Symbols[digitCode];
                dataToEncode.Append(encodedSymbol);
                positionInText += 2;
                symbol = codeC.Symbols[digitCode];
                checksum += symbol.CheckSumValue * weight;
                weight++;
            }
            else
                // special case two chars to start with
                if (code128B.AllowedSymbols.IndexOf(originalData[0]) != -1 && code128B.AllowedSymbols.IndexOf(originalData[1]) != -1)
                {
                    // Failing two digits, the start set is B if B takes both first characters,
                    // then A if A takes both, then B if B takes the first, and A otherwise.
                    allowedMixedSets = "B";
                    checksum = 104; // B
                    this.startSymbol = code128B.StartSymbol;
                    this.symbols[code128B.StartSymbol] = code128B.Symbols[code128B.StartSymbol];

                    char encodedSymbol = this.LoadStub(originalData[0]);
                    this.symbols[encodedSymbol] = code128B.Symbols[originalData[0]];
                    dataToEncode.Append(encodedSymbol);

                    encodedSymbol = this.LoadStub(originalData[1]);
                    this.symbols[encodedSymbol] = code128B.Symbols[originalData[1]];
                    dataToEncode.Append(encodedSymbol);

                    positionInText += 2;
                    symbol = code128B.Symbols[originalData[0]];
                    checksum += symbol.CheckSumValue * weight;
                    weight++;
                    symbol = code128B.Symbols[originalData[1]];
                    checksum += symbol.CheckSumValue * weight;
                    weight++;
                }
                else
                    // special case two chars to start with
                    if (code128A.AllowedSymbols.IndexOf(originalData[0]) != -1 && code128A.AllowedSymbols.IndexOf(originalData[1]) != -1)
                    {
                        allowedMixedSets = "A";
                        checksum = 103; // A
                        this.startSymbol = code128A.StartSymbol;
                        this.symbols[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];

                        char encodedSymbol = this.LoadStub(originalData[0]);
                        this.symbols[encodedSymbol] = code128A.Symbols[originalData[0]];
                        dataToEncode.Append(encodedSymbol);

                        encodedSymbol = this.LoadStub(originalData[1]);
                        this.symbols[encodedSymbol] = code128A.Symbols[originalData[1]];
                        dataToEncode.Append(encodedSymbol);

                        positionInText += 2;
                        symbol = code128A.Symbols[originalData[0]];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                        symbol = code128A.Symbols[originalData[1]];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                    }
                    else
                        // special case one char to start with
                        if (code128B.AllowedSymbols.IndexOf(originalData[0]) != -1)
                        {
                            allowedMixedSets = "B";
                            checksum = 104; // B
                            this.startSymbol = code128B.StartSymbol;
                            this.symbols[code128B.StartSymbol] = code128B.Symbols[code128B.StartSymbol];

                            char encodedSymbol = this.LoadStub(originalData[0]);
                            this.symbols[encodedSymbol] = code128B.Symbols[originalData[0]];
                            dataToEncode.Append(encodedSymbol);

                            positionInText++;
                            symbol = code128B.Symbols[originalData[0]];
                            checksum += symbol.CheckSumValue * weight;
                            weight++;
                        }
                        else
                        {
                            allowedMixedSets = "A";
                            checksum = 103; // A
                            this.startSymbol = code128A.StartSymbol;
                            this.symbols[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];

                            char encodedSymbol = this.LoadStub(originalData[0]);
                            this.symbols[encodedSymbol] = code128A.Symbols[originalData[0]];
                            dataToEncode.Append(encodedSymbol);

                            positionInText++;
                            symbol = code128A.Symbols[originalData[0]];
                            checksum += symbol.CheckSumValue * weight;
                            weight++;
                        }

            // Each pass acts on the current set. The three blocks are separate ifs, so a switch
            // from A to B, or from A or B to C, is handled by the later block in the same pass.
            // Switches out of B to A or out of C wait for the next pass.
            while (positionInText < originalData.Length)
            {
                int count = 0;

                if (allowedMixedSets == "A")
                {
                    // Counts the run of digits starting here; four or more trigger a switch to set
                    // C.
                    for (count = 0; positionInText + count < originalData.Length; count++)
                    {
                        if (!char.IsDigit(originalData[positionInText + count]))
                            break;
                    }

                    if (count >= 4)
                    {
                        allowedMixedSets = "C";
                        // 'ü' switches to set C. It is stored under its fixed key, taken from the
                        // current set's table, and counts in the check sum like any other symbol.
                        dataToEncode.Append('ü');
                        this.symbols['ü'] = code128A.Symbols['ü'];
                        symbol = code128A.Symbols['ü'];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                    }
                    else if (code128A.AllowedSymbols.IndexOf(originalData[positionInText]) != -1)
                    {
                        char encodedSymbol = this.LoadStub(originalData[positionInText]);
                        dataToEncode.Append(encodedSymbol);
                        this.symbols[encodedSymbol] = code128A.Symbols[originalData[positionInText]];
                        symbol = code128A.Symbols[originalData[positionInText]];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                        positionInText++;
                    }
                    else
                        if (code128B.AllowedSymbols.IndexOf(originalData[positionInText]) != -1)
                        {
                            // For a character only set B takes: if the next one is also in B,
                            // switch with 'û'. Otherwise emit 'ô' followed by the single character
                            // from set B and stay in set A.
                            if (positionInText + 1 < originalData.Length && code128B.AllowedSymbols.IndexOf(originalData[positionInText + 1]) != -1)
                            {
                                allowedMixedSets = "B";
                                dataToEncode.Append('û');
                                this.symbols['û'] = code128A.Symbols['û'];
                                symbol = code128A.Symbols['û'];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                            }
                            else
                            {
                                // Both 'ô' and the shifted character count in the check sum, each
                                // at its own weight.
                                dataToEncode.Append('ô');
                                this.symbols['ô'] = code128A.Symbols['ô'];
                                char encodedSymbol = this.LoadStub(originalData[positionInText]);
                                dataToEncode.Append(encodedSymbol);
                                this.symbols[encodedSymbol] = code128B.Symbols[originalData[positionInText]];
                                symbol = code128A.Symbols['ô'];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                                symbol = code128B.Symbols[originalData[positionInText]];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                                positionInText++;
                            }
                        }
                }

                if (allowedMixedSets == "B")
                {
                    for (count = 0; positionInText + count < originalData.Length; count++)
                    {
                        if (!char.IsDigit(originalData[positionInText + count]))
                            break;
                    }

                    // Same rule as in set A: a run of four or more digits switches to C.
                    if (count >= 4)
                    {
                        allowedMixedSets = "C";
                        dataToEncode.Append('ü');
                        this.symbols['ü'] = code128B.Symbols['ü'];
                        symbol = code128B.Symbols['ü'];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                    }
                    else if (code128B.AllowedSymbols.IndexOf(originalData[positionInText]) != -1)
                    {
                        char encodedSymbol = this.LoadStub(originalData[positionInText]);
                        dataToEncode.Append(encodedSymbol);
                        this.symbols[encodedSymbol] = code128B.Symbols[originalData[positionInText]];
                        symbol = code128B.Symbols[originalData[positionInText]];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                        positionInText++;
                    }
                    else
                        if (code128A.AllowedSymbols.IndexOf(originalData[positionInText]) != -1)
                        {
                            // Mirror of the set A case: two set-A characters switch with 'ú', and
                            // a single one is shifted in with 'ô'.
                            if (positionInText + 1 < originalData.Length && code128A.AllowedSymbols.IndexOf(originalData[positionInText + 1]) != -1)
                            {
                                allowedMixedSets = "A";
                                dataToEncode.Append('ú');
                                this.symbols['ú'] = code128B.Symbols['ú'];
                                symbol = code128B.Symbols['ú'];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                            }
                            else
                            {
                                dataToEncode.Append('ô');
                                this.symbols['ô'] = code128B.Symbols['ô'];
                                char encodedSymbol = this.LoadStub(originalData[positionInText]);
                                dataToEncode.Append(encodedSymbol);
                                this.symbols[encodedSymbol] = code128A.Symbols[originalData[positionInText]];
                                symbol = code128B.Symbols['ô'];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                                symbol = code128A.Symbols[originalData[positionInText]];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                                positionInText++;
                            }
                        }
                }

                if (allowedMixedSets == "C")
                {
                    // In set C, two digits become one value from 0 to 99; for example, "07" gives
                    // 7.
                    if (positionInText + 1 < originalData.Length && char.IsDigit(originalData[positionInText]) && char.IsDigit(originalData[positionInText + 1]))
                    {
                        char digitCode = (char)((originalData[positionInText] - '0') * 10 + (originalData[positionInText + 1] - '0'));
                        char digitCodeSymbol = this.LoadStub(digitCode);
                        this.symbols[digitCodeSymbol] = codeC.Symbols[digitCode];
                        dataToEncode.Append(digitCodeSymbol);
                        positionInText += 2;
                        symbol = codeC.Symbols[digitCode];
                        checksum += symbol.CheckSumValue * weight;
                        weight++;
                    }
                    else
                        if (positionInText + 1 < originalData.Length && code128B.AllowedSymbols.IndexOf(originalData[positionInText]) != -1 &&
                            code128B.AllowedSymbols.IndexOf(originalData[positionInText + 1]) != -1)
                        {
                            // Otherwise leave set C: to B when B takes the next two characters, to
                            // A when A may take them, then to B or A for a final single character.
                            // The character itself is encoded by the new set's block on the next
                            // pass. A lone trailing digit, as in "12345", fails the pair test and
                            // leaves through one of the last two branches.
                            allowedMixedSets = "B";
                            dataToEncode.Append('û');
                            this.symbols['û'] = codeC.Symbols['û'];
                            symbol = codeC.Symbols['û'];
                            checksum += symbol.CheckSumValue * weight;
                            weight++;
                        }
                        else
                            if (positionInText + 1 < originalData.Length && code128A.AllowedSymbols.IndexOf(originalData[positionInText]) != -1 &&
                                code128A.AllowedSymbols.IndexOf(originalData[positionInText]) != -1)
                            {
                                allowedMixedSets = "A";
                                dataToEncode.Append('ú');
                                this.symbols['ú'] = codeC.Symbols['ú'];
                                symbol = codeC.Symbols['ú'];
                                checksum += symbol.CheckSumValue * weight;
                                weight++;
                            }
                            else
                                if (code128B.AllowedSymbols.IndexOf(originalData[positionInText]) != -1)
                                {
                                    allowedMixedSets = "B";
                                    dataToEncode.Append('û');
                                    this.symbols['û'] = codeC.Symbols['û'];
                                    symbol = codeC.Symbols['û'];
                                    checksum += symbol.CheckSumValue * weight;
                                    weight++;
                                }
                                else
                                {
                                    allowedMixedSets = "A";
                                    dataToEncode.Append('ú');
                                    this.symbols['ú'] = codeC.Symbols['ú'];
                                    symbol = codeC.Symbols['ú'];
                                    checksum += symbol.CheckSumValue * weight;
                                    weight++;
                                }
                }
            }
            // Final check value: the start value plus the weighted symbol values, mod 103, the
            // same sum GetCheckSumSymbols recomputes from the table.
            checksum = checksum % 103;
            char checksumChar = code128A.GetSymbolByValue(checksum); // checksum symbol in code A
            char checksumCharWithOffset = this.LoadStub((char)checksum); // mixed barcode checksum symbol for data
            // addressMap records how far the relocated key lies from the value, and
            // GetCheckSumSymbols adds it back to reach this entry. For example, if key 50 is
            // taken, LoadStub gives 306 and addressMap is 256.
            this.addressMap = checksumCharWithOffset - checksum;
            this.symbols[checksumCharWithOffset] = code128A.Symbols[checksumChar];

            // In this path, the stop character comes from set A whatever set the data ended in.
            this.stopSymbol = code128A.StopSymbol;
            this.symbols[code128A.StopSymbol] = code128A.Symbols[code128A.StopSymbol];

            return dataToEncode.ToString();
        }

        /// <summary>
        /// Returns the first of codeSymbol, codeSymbol + 256, + 512, … that has no non-null entry,
        /// so patterns from different sets for the same character do not overwrite each other. If
        /// 'A' (65) is already present, 321 is tried, then 577.
        /// </summary>
        private char LoadStub(char codeSymbol)
        {
            while (this.symbols.ContainsKey(codeSymbol) && this.symbols[codeSymbol] != null)
                codeSymbol += (char)256;

            return codeSymbol;
        }
    }
}
