/*
 * Turns the PDF object syntax read from a PdfStream into Cos objects such as arrays, dictionaries,
 * numbers, names, strings, booleans, nulls and indirect references. Every read pulls tokens from
 * one shared PdfTokenizer into a caller-supplied byte buffer, so nested arrays and dictionaries
 * reuse that buffer, and a token's bytes must be used before the next token is read.
 * ReadIndirectObject parses an "n g obj" header and its body, and when the body is followed by a
 * stream keyword it uses ReadStreamData to load the payload. Strings and stream data pass through
 * the current SecurityHandler keyed by object and generation number. ReadObject applies the
 * handler only to strings nested inside arrays and dictionaries.
 */
namespace Mivoza.Pdf.Pcl
{
    using System.Collections.Generic;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Security;

    internal class PdfObjectParser
    {
        /// <summary>
        /// The stream the tokenizer reads from; ReadIndirectObject also reads raw bytes from it
        /// directly when it skips the end-of-line after a stream keyword and loads stream data.
        /// </summary>
        private PdfStream stream;
        private PdfTokenizer tokenizer;
        /// <summary>
        /// Starts as a PdfNullSecurityHandler and can be replaced through SecurityHandler; each
        /// string or stream is decrypted with whichever handler is set when it is read.
        /// </summary>
        private PdfSecurityHandler securityHandler;

        internal PdfObjectParser(PdfStream stream)
        {
            this.stream = stream;
            tokenizer = new PdfTokenizer(stream);
            securityHandler = new PdfNullSecurityHandler();
        }

        internal PdfStream Stream { get { return stream; } }
        internal PdfTokenizer Tokenizer { get { return tokenizer; } }
        internal PdfSecurityHandler SecurityHandler { get { return securityHandler; } set { securityHandler = value; } }

        /// <summary>
        /// Reads array elements after an ArrayStart token up to the matching ArrayEnd, and returns
        /// null on any tokenizer failure or token that is not allowed in an array. Integers are
        /// held back because "a b R" is only known to be a reference once R arrives: x and t1 hold
        /// up to two pending integers and xy counts them.
        /// </summary>
        internal PdfCosArray ReadArray(byte[] buffer, long objectNumber, int generation)
        {
            int x = 0;
            int t1 = 0;
            int xy = 0;
            PdfTokenType obj;
            int len;
            PdfCosArray array = new PdfCosArray();

            while (true)
            {
                // NextToken writes the token bytes to the start of buffer and returns their
                // length; a negative value ends the whole array read with null.
                if ((len = this.tokenizer.NextToken(buffer, out obj)) < 0)
                {
                    return null;
                }

                // Any token that cannot extend a reference releases the pending integers as plain
                // numbers in their original order before the token itself is handled, so trailing
                // integers before ArrayEnd are kept.
                switch (obj)
                {
                    case PdfTokenType.Integer:
                    case PdfTokenType.Reference:
                        break;
                    default:
                        if (xy > 0)
                        {
                            array.Add(new PdfCosNumber(x));
                        }
                        if (xy > 1)
                        {
                            array.Add(new PdfCosNumber(t1));
                        }
                        xy = 0;
                        break;

                }

                // A third integer in a row shifts the window: the oldest is emitted as a number
                // and the newer one moves into x. For "[1 2 3]", 1 and 2 are pending when 3
                // arrives, so 1 is added, x becomes 2 and t1 becomes 3. ArrayEnd then flushes 2
                // and 3, giving three numbers.
                if (obj == PdfTokenType.Integer && xy == 2)
                {
                    array.Add(new PdfCosNumber(x));
                    x = t1;
                    xy--;
                }

                switch (obj)
                {
                    case PdfTokenType.Trailer:
                    case PdfTokenType.Obj:
                    case PdfTokenType.EndObj:
                    case PdfTokenType.DictionaryEnd:
                    case PdfTokenType.ProcedureStart:
                    case PdfTokenType.ProcedureEnd:
                        return null;

                    case PdfTokenType.ArrayEnd: // unknown item reached,ignore
                        // The array is marked unmodified, since it was just loaded and not edited.
                        array.IsModified = false; return array;

                    case PdfTokenType.Integer: // validated number, obj filled
                        if (xy == 0)
                        {
                            // The parsed value is truncated to int, so pending integers are stored
                            // as whole numbers.
                            x = (int)PdfValueConverter.ParseNumber(buffer, 0, len);
                        }
                        if (xy == 1)
                        {
                            t1 = (int)PdfValueConverter.ParseNumber(buffer, 0, len);
                        }
                        xy++;
                        break;
                    case PdfTokenType.Reference: // validated object is reference

                        // R is only valid right after exactly two integers; "5 R" or a bare R
                        // makes the whole array unreadable.
                        if (xy != 2)
                        {
                            return null;
                        }

                        array.Add(new PdfCosIndirectReference(x, t1));

                        xy = 0;
                        break;
                    case PdfTokenType.ArrayStart: // array
                        // A nested array recurses with the same buffer and the same object and
                        // generation numbers, so its strings are decrypted with the enclosing
                        // object's key; a failure inside propagates as null.
                        PdfCosArray inArray = ReadArray(buffer, objectNumber, generation);
                        if (inArray == null)
                        {
                            return null;
                        }

                        array.Add(inArray);
                        break;
                    case PdfTokenType.DictionaryStart: // dictionary        
                        PdfCosDictionary dic = ReadDictionary(buffer, objectNumber, generation);
                        if (dic == null)
                        {
                            return null;
                        }
                        array.Add(dic);
                        break;
                    case PdfTokenType.Name: // name
                        // Names are decoded as WinAnsi text, prefixed with "/" and resolved
                        // through PdfNames.
                        array.Add(PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.Instance.Decode(buffer, 0, len)));
                        break;
                    case PdfTokenType.Real: // number
                        array.Add(new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, len)));
                        break;
                    case PdfTokenType.String: // string
                        // The string bytes are copied out of buffer first, because buffer is
                        // overwritten by the next token.
                        byte[] val = new byte[len];
                        System.Array.Copy(buffer, val, len);
                        // The cast to int limits object numbers used for decryption to the int
                        // range.
                        val = this.securityHandler.Decrypt(val, (int)objectNumber, generation);
                        if (val == null)
                        {
                            // A null result from the handler becomes an empty string, not a
                            // failure.
                            val = new byte[0];
                        }
                        PdfCosString strobj = new PdfCosString(PdfValueConverter.DecodeTextString(val, 0, val.Length));
                        // The decrypted bytes are kept next to the decoded text so binary strings
                        // can be read back unchanged.
                        strobj.BinaryValue = val;
                        array.Add(strobj);
                        break;
                    case PdfTokenType.True:
                        array.Add(new PdfCosBoolean(true));
                        break;
                    case PdfTokenType.False:
                        array.Add(new PdfCosBoolean(false));
                        break;
                    case PdfTokenType.Null:
                        array.Add(PdfCosNull.Instance);
                        break;
                    default: // badly formedobj, exit
                        return null;
                }
            }
        }

        /// <summary>
        /// Wraps ReadDictionaryEntries in a PdfCosDictionary; on a parse failure the map passed in
        /// is null.
        /// </summary>
        internal PdfCosDictionary ReadDictionary(byte[] buffer, long objectNumber, int generation)
        {
            Dictionary<PdfCosName, PdfCosObject> map = ReadDictionaryEntries(buffer, objectNumber, generation);

            return new PdfCosDictionary(map);
        }

        /// <summary>
        /// Reads key/value pairs after a DictionaryStart token until DictionaryEnd or an ID
        /// keyword, returning null on a non-name key, a bad value or a tokenizer failure. A
        /// repeated key overwrites the earlier value.
        /// </summary>
        internal Dictionary<PdfCosName, PdfCosObject> ReadDictionaryEntries(byte[] buffer, long objectNumber, int generation)
        {
            PdfTokenType obj;
            string ckey = null;
            PdfCosObject cobj;
            int len;
            double objn;
            double f;

            // When swt is set, the token already held in obj and len is processed again without
            // reading a new one; this is how the look-ahead token after an integer value is
            // handled.
            bool swt = true;

            Dictionary<PdfCosName, PdfCosObject> dic = new Dictionary<PdfCosName, PdfCosObject>();

            while (true)
            {
                if ((len = this.tokenizer.NextToken(buffer, out obj)) < 0)
                {
                    return null;
                }

                swt = true;
                while (swt)
                {
                    swt = false;
                    if (obj == PdfTokenType.DictionaryEnd)
                    {
                        return dic;
                    }
                    else if (obj == PdfTokenType.Keyword && len == 2 && (buffer[0] == 'I' && buffer[1] == 'D'))
                    {
                        return dic;
                    }
                    else if (obj != PdfTokenType.Name)
                    {
                        return null;
                    }

                    // The key is taken before the value token is read, since reading the value
                    // overwrites buffer.
                    ckey = PdfWinAnsiEncoding.Instance.Decode(buffer, 0, len);
                    len = this.tokenizer.NextToken(buffer, out obj);
                    if (len < 0)
                    {
                        return null;
                    }

                    switch (obj)
                    {
                        case PdfTokenType.ArrayStart: // array
                            cobj = ReadArray(buffer, objectNumber, generation);
                            if (cobj == null)
                            {
                                return null;
                            }

                            break;
                        case PdfTokenType.DictionaryStart: // dictionary
                            cobj = ReadDictionary(buffer, objectNumber, generation);
                            if (cobj == null)
                            {
                                return null;
                            }

                            break;
                        case PdfTokenType.Name: // name
                            // A name value is resolved with the same "/" prefix rule as keys.
                            cobj = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.Instance.Decode(buffer, 0, len));
                            break;
                        case PdfTokenType.Real: // number
                            cobj = new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, len));
                            break;
                        case PdfTokenType.String: // string
                            byte[] val = new byte[len];
                            System.Array.Copy(buffer, val, len);
                            val = this.securityHandler.Decrypt(val, (int)objectNumber, generation);
                            // Unlike ReadArray, a null decryption result here gives a PdfCosString
                            // built without arguments and no BinaryValue.
                            if (val != null)
                            {
                                cobj = new PdfCosString(PdfValueConverter.DecodeTextString(val, 0, val.Length));
                                (cobj as PdfCosString).BinaryValue = val;
                            }
                            else
                            {
                                cobj = new PdfCosString();
                            }

                            break;
                        case PdfTokenType.True:
                            cobj = new PdfCosBoolean(true);
                            break;
                        case PdfTokenType.False:
                            cobj = new PdfCosBoolean(false);
                            break;
                        case PdfTokenType.Null:
                            cobj = PdfCosNull.Instance;
                            break;
                        // An integer value may be a number or the start of "n g R", so up to two
                        // more tokens are read ahead.
                        case PdfTokenType.Integer: // number or reference
                           objn = PdfValueConverter.ParseNumber(buffer, 0, len);
                            len = this.tokenizer.NextToken(buffer, out obj);
                            if (len < 0)
                            {
                                return null;
                            }
                            // If the next token is DictionaryEnd, a name or ID, the integer was a
                            // plain number. It is stored under the current key, and the loop
                            // reruns with that look-ahead token as the next key or terminator. For
                            // "/Count 3 /Kids", Count gets 3 and /Kids is then handled as the next
                            // key.
                            if ((obj == PdfTokenType.DictionaryEnd || obj == PdfTokenType.Name) || (obj == PdfTokenType.Keyword && len == 2 && (buffer[0] == 'I' && buffer[1] == 'D')))
                            {
                                PdfCosName key;
                                key = PdfNames.GetMatchingName("/" + ckey);
                                dic[key] = new PdfCosNumber(objn);
                                swt = true;
                                continue;
                            }
                            else if (obj == PdfTokenType.Integer)
                            {    
                                // The second integer is the generation number, and it only counts
                                // if R follows it. Any other third token, or a non-integer second
                                // token, makes the dictionary unreadable.
                                f = PdfValueConverter.ParseNumber(buffer, 0, len);
                                len = this.tokenizer.NextToken(buffer, out obj);
                                if (len < 0)
                                {
                                    return null;
                                }
                                if (obj == PdfTokenType.Reference)
                                {
                                    cobj = new PdfCosIndirectReference((int)objn, (int)f);
                                    break;
                                }
                            }
                            return null;
                        default:
                            return null;
                    }

                    // Entries with an empty key are dropped.
                    if (ckey != null && ckey.Length > 0)
                    {
                        PdfCosName key;

                        key = PdfNames.GetMatchingName("/" + ckey);
                        dic[key] = cobj;
                    }

                    ckey = null;
                    cobj = null;
                }
            }
        }

        /// <summary>
        /// Reads one direct object with no "n g obj" header. A top-level string is decoded straight
        /// from buffer without decryption, while nested arrays and dictionaries are parsed with
        /// object and generation 0. A top-level Integer becomes a plain number here, because no
        /// look-ahead for a reference is done.
        /// </summary>
        internal PdfCosObject ReadObject(byte[] buffer, int objectNumber)
        {
            PdfTokenType obj;
            PdfCosObject resultToken = null;
            int num = this.tokenizer.NextToken(buffer, out obj);
            if (num < 0)
            {
                return null;
            }

            switch (obj)
            {
                case PdfTokenType.ArrayStart:
                    resultToken = ReadArray(buffer, 0, 0);
                    if (resultToken == null)
                    {
                        return null;
                    }

                    break;
                case PdfTokenType.DictionaryStart:
                    var valueDictionary = ReadDictionaryEntries(buffer, 0, 0);
                    if (valueDictionary == null)
                    {
                        return null;
                    }

                    // A dictionary is returned as a container stamped with the given objectNumber
                    // as both its loaded and original number.
                    resultToken = new PdfCosDictionaryContainer(valueDictionary);
                    (resultToken as PdfCosDictionaryContainer).LoadedObjectNumber = objectNumber;
                    (resultToken as PdfCosDictionaryContainer).OriginalObjectNumber = objectNumber;
                    break;
                case PdfTokenType.Name:
                    resultToken = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.Instance.Decode(buffer, 0, num));
                    break;
                case PdfTokenType.Integer:
                case PdfTokenType.Real:
                    resultToken = new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, num));
                    break;
                case PdfTokenType.String:
                    resultToken = new PdfCosString(PdfValueConverter.DecodeTextString(buffer, 0, num));
                    break;
                case PdfTokenType.True:
                    resultToken = new PdfCosBoolean(true);
                    break;
                case PdfTokenType.False:
                    resultToken = new PdfCosBoolean(false);
                    break;
                case PdfTokenType.Null:
                    // A fresh PdfCosNull is created here instead of the shared PdfCosNull.Instance
                    // used elsewhere.
                    resultToken = new PdfCosNull();
                    break;
                default:
                    return null;

            }

            return resultToken;
        }

        /// <summary>
        /// Parses "n g obj" followed by one object and the token after it. If that token is stream,
        /// the payload is also loaded and the dictionary becomes a stream object. Returns null on
        /// any token mismatch or tokenizer failure.
        /// </summary>
        internal PdfCosObject ReadIndirectObject(byte[] buffer)
        {
            PdfCosObject cobj = null;
            long framenum = 0;
            int genNum = 0;
            long fpos = 0;
            PdfBlockStream h = null;

            PdfTokenType obj;
            int num = tokenizer.NextToken(buffer, out obj);
            if (num < 0)
            {
                return null;
            }
            if (obj != PdfTokenType.Integer)
            {
                return null;
            }
            // The object number is truncated to int before being widened back into a long.
            framenum = (int)PdfValueConverter.ParseNumber(buffer, 0, num);

            num = tokenizer.NextToken(buffer, out obj);
            if (num < 0)
            {
                return null;
            }
            if (obj != PdfTokenType.Integer)
            {
                return null;
            }
            genNum = (int)PdfValueConverter.ParseNumber(buffer, 0, num);

            num = tokenizer.NextToken(buffer, out obj);
            if (num < 0)
            {
                return null;
            }
          
            if (obj != PdfTokenType.Obj )
            {
                return null;
            }

            num = tokenizer.NextToken(buffer, out obj);
            if (num < 0)
            {
                return null;
            }

            // Set when the token after the object body has already been consumed as look-ahead, so
            // the step after the switch must not read another one.
            bool invalidToken = false;
            switch (obj)
            {
                case PdfTokenType.ArrayStart:
                    cobj = ReadArray(buffer, framenum, genNum);
                    if (cobj == null)
                    {
                        return null;
                    }

                    break;
                case PdfTokenType.DictionaryStart:
                    cobj = ReadDictionary(buffer, framenum, genNum);
                    if (cobj == null)
                    {
                        return null;
                    }

                    break;
                case PdfTokenType.Name:
                    cobj = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.Instance.Decode(buffer, 0, num));
                    break;
                case PdfTokenType.Real:
                    cobj = new PdfCosNumber(PdfValueConverter.ParseNumber(buffer, 0, num));
                    break;
                case PdfTokenType.String:
                    byte[] val = new byte[num];
                    System.Array.Copy(buffer, val, num);
                    // The header's object and generation numbers form the decryption key for a
                    // top-level string.
                    val = securityHandler.Decrypt(val, (int)framenum, genNum);
                    if (val != null)
                    {
                        cobj = new PdfCosString(PdfValueConverter.DecodeTextString(val, 0, val.Length));
                    }
                    else
                    {
                        // A failed decryption yields a null object here, not an empty string as in
                        // arrays.
                        cobj = PdfCosNull.Instance;
                    }

                    break;
                case PdfTokenType.True:
                    cobj = new PdfCosBoolean(true);
                    break;
                case PdfTokenType.False:
                    cobj = new PdfCosBoolean(false); 
                    break;
                case PdfTokenType.Null:
                    cobj = PdfCosNull.Instance;
                    break;
                case PdfTokenType.Integer: // number or reference
                     int len1 = (int)PdfValueConverter.ParseNumber(buffer, 0, num);
                    num = tokenizer.NextToken(buffer, out obj);
                    if (num < 0)
                    {
                        return null;
                    }
                    // A bare integer body such as "5 0 obj 42 endobj" becomes the number 42. The
                    // endobj or stream token just read serves as the trailing token.
                    if (obj == PdfTokenType.Stream || obj == PdfTokenType.EndObj)
                    {
                        cobj = new PdfCosNumber(len1);
                        invalidToken = true;
                        break;
                    }
                    else if (obj == PdfTokenType.Integer)
                    {
                        int len2 = (int)PdfValueConverter.ParseNumber(buffer, 0, num);
                        num = tokenizer.NextToken(buffer, out obj);
                        if (num < 0)
                        {
                            return null;
                        }
                        if (obj == PdfTokenType.Reference)
                        {
                            cobj = new PdfCosIndirectReference(len1, len2);
                            break;
                        }
                        
                    }
                    return null;
                case PdfTokenType.EndObj:
                    // An empty body ("obj endobj") yields null, and endobj counts as the trailing
                    // token already read.
                    cobj = PdfCosNull.Instance;
                    invalidToken = true;
                    break;
                default:
                    return null;

            }

            if (!invalidToken)
            {
                num = tokenizer.NextToken(buffer, out obj);
                if (num < 0)
                {
                    return null;
                }
            }

            // Only a body followed by stream gets payload data; anything else leaves fpos at 0,
            // which later selects a plain container instead of a stream.
            if (obj == PdfTokenType.Stream)
            {
                int ch; // skip EOL since this marks stream begin
                ch = this.stream.ReadByte();
                // Spaces after the keyword are skipped. The first other byte is consumed as the
                // end-of-line, and if it is CR an immediately following LF is consumed too, so
                // CRLF, LF and CR all leave the position at the first data byte.
                while (ch == 32)
                {
                    ch = this.stream.ReadByte();
                }
                if (ch == 13)
                {
                    ch = this.stream.Peek();
                    if (ch == 10)
                    {
                        ch = this.stream.ReadByte(); // read EOL
                    }
                }

                // The data start is recorded before reading, so the stream object can locate its
                // bytes again later.
                fpos = this.stream.Position; // remember stream position for future reference
                int len;
                // The body is treated as a dictionary here. With no usable /Length the default -1
                // is returned and no data is loaded, so h stays null while DataPosition is still
                // set.
                len = ((cobj as PdfCosDictionary)).GetInt("/Length", -1);
                if (len >= 0)
                {
                    // The shared buffer doubles as the read scratch area for the payload.
                    h = ReadStreamData(len, (int)framenum, genNum, securityHandler, buffer);
                }
            }
            else if (obj == PdfTokenType.EndObj)
            {
                fpos = 0;
            }
            else
            {
                fpos = 0;
            }

            if (cobj.Type == PdfCosObjectType.Dictionary)
            {
                PdfCosDictionaryContainer dc = null;
                // fpos is positive only when a stream keyword was read, so that case alone
                // converts the dictionary into a stream carrying the loaded data and its start
                // offset.
                if (fpos > 0)
                {
                    dc = (cobj as PdfCosDictionary).ToStream();
                    (dc as PdfCosStream).InternalStream = h;
                    (dc as PdfCosStream).DataPosition = fpos;
                }
                else
                {
                    dc = (cobj as PdfCosDictionary).ToContainer();
                }

                // add object number
                dc.LoadedObjectNumber = framenum;

                // Loaded and original object numbers start out equal, both taken from the header.
                dc.OriginalObjectNumber = framenum;

                dc.GenerationNumber = genNum;

                cobj = dc;
            }

            return cobj;
        }

        /// <summary>
        /// Copies length bytes from the stream into a new PdfBlockStream in buffer-sized chunks,
        /// then passes the result through the security handler's stream decryption.
        /// </summary>
        internal PdfBlockStream ReadStreamData(int length, int objectNumber, int generation, PdfSecurityHandler securityHandler, byte[] buffer)
        {
            int rdlen = 0;
            int len = 0;
            PdfBlockStream sbmp = new PdfBlockStream();
            do
            {
                // Each read asks for at most buffer.Length bytes. With length 10000 and a
                // 4096-byte buffer, the reads are 4096, 4096 and 1808.
                rdlen = buffer.Length < length ? buffer.Length : length;
                len = (int)this.stream.Read(buffer, 0, rdlen);
                sbmp.Write(buffer, 0, len);
                length -= len;
            }
            while (length > 0 && rdlen == len);

            // Rewinding to 0 lets the handler read the collected data from its beginning.
            sbmp.Position = 0;
            // The handler's result is cast with as, so anything it returns that is not a
            // PdfBlockStream arrives as null.
            sbmp = securityHandler.DecryptStream(sbmp, objectNumber, generation) as PdfBlockStream;

            return sbmp;
        }

    }


}
