namespace Mivoza.Pdf.Pcl
{
    using System.Collections.Generic;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Security;

    internal class PdfObjectParser
    {
        private PdfStream syncObjectAvailable;
        private PdfTokenizer outputLength;
        private PdfSecurityHandler namesEnabled;

        internal PdfObjectParser(PdfStream syncObjectAvailable)
        {
            this.syncObjectAvailable = syncObjectAvailable;
            outputLength = new PdfTokenizer(syncObjectAvailable);
            namesEnabled = new PdfNullSecurityHandler();
        }

        internal PdfStream InsertMethod { get { return syncObjectAvailable; } }
        internal PdfTokenizer UncheckDirectory { get { return outputLength; } }
        internal PdfSecurityHandler CopyMemory { get { return namesEnabled; } set { namesEnabled = value; } }

        internal PdfCosArray ProcessAspect(byte[] syncObjectAvailable, long outputLength, int namesEnabled)
        {
            int x = 0;
            int t1 = 0;
            int xy = 0;
            PdfTokenType obj;
            int len;
            PdfCosArray array = new PdfCosArray();

            while (true)
            {
                if ((len = this.outputLength.NextToken(syncObjectAvailable, out obj)) < 0)
                {
                    return null;
                }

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
                        array.FindMenu = false; return array;

                    case PdfTokenType.Integer: // validated number, obj filled
                        if (xy == 0)
                        {
                            x = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, len);
                        }
                        if (xy == 1)
                        {
                            t1 = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, len);
                        }
                        xy++;
                        break;
                    case PdfTokenType.Reference: // validated object is reference

                        if (xy != 2)
                        {
                            return null;
                        }

                        array.Add(new PdfCosIndirectReference(x, t1));

                        xy = 0;
                        break;
                    case PdfTokenType.ArrayStart: // array
                        PdfCosArray inArray = ProcessAspect(syncObjectAvailable, outputLength, namesEnabled);
                        if (inArray == null)
                        {
                            return null;
                        }

                        array.Add(inArray);
                        break;
                    case PdfTokenType.DictionaryStart: // dictionary        
                        PdfCosDictionary dic = ListDirectory(syncObjectAvailable, outputLength, namesEnabled);
                        if (dic == null)
                        {
                            return null;
                        }
                        array.Add(dic);
                        break;
                    case PdfTokenType.Name: // name
                        array.Add(PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.ProcessToolbar.ShowFunction(syncObjectAvailable, 0, len)));
                        break;
                    case PdfTokenType.Real: // number
                        array.Add(new PdfCosNumber(PdfValueConverter.InsertMethod(syncObjectAvailable, 0, len)));
                        break;
                    case PdfTokenType.String: // string
                        byte[] val = new byte[len];
                        System.Array.Copy(syncObjectAvailable, val, len);
                        val = this.namesEnabled.TestSymbol(val, (int)outputLength, namesEnabled);
                        if (val == null)
                        {
                            val = new byte[0];
                        }
                        PdfCosString strobj = new PdfCosString(PdfValueConverter.DisconnectWindow(val, 0, val.Length));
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
                        array.Add(PdfCosNull.ExitAddin);
                        break;
                    default: // badly formedobj, exit
                        return null;
                }
            }
        }

        internal PdfCosDictionary ListDirectory(byte[] syncObjectAvailable, long outputLength, int namesEnabled)
        {
            Dictionary<PdfCosName, PdfCosObject> map = TestToolbox(syncObjectAvailable, outputLength, namesEnabled);

            return new PdfCosDictionary(map);
        }

        internal Dictionary<PdfCosName, PdfCosObject> TestToolbox(byte[] syncObjectAvailable, long outputLength, int namesEnabled)
        {
            PdfTokenType obj;
            string ckey = null;
            PdfCosObject cobj;
            int len;
            double objn;
            double f;

            bool swt = true;

            Dictionary<PdfCosName, PdfCosObject> dic = new Dictionary<PdfCosName, PdfCosObject>();

            while (true)
            {
                if ((len = this.outputLength.NextToken(syncObjectAvailable, out obj)) < 0)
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
                    else if (obj == PdfTokenType.Keyword && len == 2 && (syncObjectAvailable[0] == 'I' && syncObjectAvailable[1] == 'D'))
                    {
                        return dic;
                    }
                    else if (obj != PdfTokenType.Name)
                    {
                        return null;
                    }

                    ckey = PdfWinAnsiEncoding.ProcessToolbar.ShowFunction(syncObjectAvailable, 0, len);
                    len = this.outputLength.NextToken(syncObjectAvailable, out obj);
                    if (len < 0)
                    {
                        return null;
                    }

                    switch (obj)
                    {
                        case PdfTokenType.ArrayStart: // array
                            cobj = ProcessAspect(syncObjectAvailable, outputLength, namesEnabled);
                            if (cobj == null)
                            {
                                return null;
                            }

                            break;
                        case PdfTokenType.DictionaryStart: // dictionary
                            cobj = ListDirectory(syncObjectAvailable, outputLength, namesEnabled);
                            if (cobj == null)
                            {
                                return null;
                            }

                            break;
                        case PdfTokenType.Name: // name
                            cobj = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.ProcessToolbar.ShowFunction(syncObjectAvailable, 0, len));
                            break;
                        case PdfTokenType.Real: // number
                            cobj = new PdfCosNumber(PdfValueConverter.InsertMethod(syncObjectAvailable, 0, len));
                            break;
                        case PdfTokenType.String: // string
                            byte[] val = new byte[len];
                            System.Array.Copy(syncObjectAvailable, val, len);
                            val = this.namesEnabled.TestSymbol(val, (int)outputLength, namesEnabled);
                            if (val != null)
                            {
                                cobj = new PdfCosString(PdfValueConverter.DisconnectWindow(val, 0, val.Length));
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
                            cobj = PdfCosNull.ExitAddin;
                            break;
                        case PdfTokenType.Integer: // number or reference
                           objn = PdfValueConverter.InsertMethod(syncObjectAvailable, 0, len);
                            len = this.outputLength.NextToken(syncObjectAvailable, out obj);
                            if (len < 0)
                            {
                                return null;
                            }
                            if ((obj == PdfTokenType.DictionaryEnd || obj == PdfTokenType.Name) || (obj == PdfTokenType.Keyword && len == 2 && (syncObjectAvailable[0] == 'I' && syncObjectAvailable[1] == 'D')))
                            {
                                PdfCosName key;
                                key = PdfNames.GetMatchingName("/" + ckey);
                                dic[key] = new PdfCosNumber(objn);
                                swt = true;
                                continue;
                            }
                            else if (obj == PdfTokenType.Integer)
                            {    
                                f = PdfValueConverter.InsertMethod(syncObjectAvailable, 0, len);
                                len = this.outputLength.NextToken(syncObjectAvailable, out obj);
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

        internal PdfCosObject ShowFunction(byte[] syncObjectAvailable, int outputLength)
        {
            PdfTokenType obj;
            PdfCosObject resultToken = null;
            int num = this.outputLength.NextToken(syncObjectAvailable, out obj);
            if (num < 0)
            {
                return null;
            }

            switch (obj)
            {
                case PdfTokenType.ArrayStart:
                    resultToken = ProcessAspect(syncObjectAvailable, 0, 0);
                    if (resultToken == null)
                    {
                        return null;
                    }

                    break;
                case PdfTokenType.DictionaryStart:
                    var valueDictionary = TestToolbox(syncObjectAvailable, 0, 0);
                    if (valueDictionary == null)
                    {
                        return null;
                    }

                    resultToken = new PdfCosDictionaryContainer(valueDictionary);
                    (resultToken as PdfCosDictionaryContainer).OrderRegistry = outputLength;
                    (resultToken as PdfCosDictionaryContainer).OriginalObjectNumber = outputLength;
                    break;
                case PdfTokenType.Name:
                    resultToken = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.ProcessToolbar.ShowFunction(syncObjectAvailable, 0, num));
                    break;
                case PdfTokenType.Integer:
                case PdfTokenType.Real:
                    resultToken = new PdfCosNumber(PdfValueConverter.InsertMethod(syncObjectAvailable, 0, num));
                    break;
                case PdfTokenType.String:
                    resultToken = new PdfCosString(PdfValueConverter.DisconnectWindow(syncObjectAvailable, 0, num));
                    break;
                case PdfTokenType.True:
                    resultToken = new PdfCosBoolean(true);
                    break;
                case PdfTokenType.False:
                    resultToken = new PdfCosBoolean(false);
                    break;
                case PdfTokenType.Null:
                    resultToken = new PdfCosNull();
                    break;
                default:
                    return null;

            }

            return resultToken;
        }

        internal PdfCosObject ShowWindow(byte[] syncObjectAvailable)
        {
            PdfCosObject cobj = null;
            long framenum = 0;
            int genNum = 0;
            long fpos = 0;
            PdfBlockStream h = null;

            PdfTokenType obj;
            int num = outputLength.NextToken(syncObjectAvailable, out obj);
            if (num < 0)
            {
                return null;
            }
            if (obj != PdfTokenType.Integer)
            {
                return null;
            }
            framenum = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, num);

            num = outputLength.NextToken(syncObjectAvailable, out obj);
            if (num < 0)
            {
                return null;
            }
            if (obj != PdfTokenType.Integer)
            {
                return null;
            }
            genNum = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, num);

            num = outputLength.NextToken(syncObjectAvailable, out obj);
            if (num < 0)
            {
                return null;
            }
          
            if (obj != PdfTokenType.Obj )
            {
                return null;
            }

            num = outputLength.NextToken(syncObjectAvailable, out obj);
            if (num < 0)
            {
                return null;
            }

            bool invalidToken = false;
            switch (obj)
            {
                case PdfTokenType.ArrayStart:
                    cobj = ProcessAspect(syncObjectAvailable, framenum, genNum);
                    if (cobj == null)
                    {
                        return null;
                    }

                    break;
                case PdfTokenType.DictionaryStart:
                    cobj = ListDirectory(syncObjectAvailable, framenum, genNum);
                    if (cobj == null)
                    {
                        return null;
                    }

                    break;
                case PdfTokenType.Name:
                    cobj = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.ProcessToolbar.ShowFunction(syncObjectAvailable, 0, num));
                    break;
                case PdfTokenType.Real:
                    cobj = new PdfCosNumber(PdfValueConverter.InsertMethod(syncObjectAvailable, 0, num));
                    break;
                case PdfTokenType.String:
                    byte[] val = new byte[num];
                    System.Array.Copy(syncObjectAvailable, val, num);
                    val = namesEnabled.TestSymbol(val, (int)framenum, genNum);
                    if (val != null)
                    {
                        cobj = new PdfCosString(PdfValueConverter.DisconnectWindow(val, 0, val.Length));
                    }
                    else
                    {
                        cobj = PdfCosNull.ExitAddin;
                    }

                    break;
                case PdfTokenType.True:
                    cobj = new PdfCosBoolean(true);
                    break;
                case PdfTokenType.False:
                    cobj = new PdfCosBoolean(false); 
                    break;
                case PdfTokenType.Null:
                    cobj = PdfCosNull.ExitAddin;
                    break;
                case PdfTokenType.Integer: // number or reference
                     int len1 = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, num);
                    num = outputLength.NextToken(syncObjectAvailable, out obj);
                    if (num < 0)
                    {
                        return null;
                    }
                    if (obj == PdfTokenType.Stream || obj == PdfTokenType.EndObj)
                    {
                        cobj = new PdfCosNumber(len1);
                        invalidToken = true;
                        break;
                    }
                    else if (obj == PdfTokenType.Integer)
                    {
                        int len2 = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, num);
                        num = outputLength.NextToken(syncObjectAvailable, out obj);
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
                    cobj = PdfCosNull.ExitAddin;
                    invalidToken = true;
                    break;
                default:
                    return null;

            }

            if (!invalidToken)
            {
                num = outputLength.NextToken(syncObjectAvailable, out obj);
                if (num < 0)
                {
                    return null;
                }
            }

            if (obj == PdfTokenType.Stream)
            {
                int ch; // skip EOL since this marks stream begin
                ch = this.syncObjectAvailable.ReadByte();
                while (ch == 32)
                {
                    ch = this.syncObjectAvailable.ReadByte();
                }
                if (ch == 13)
                {
                    ch = this.syncObjectAvailable.Peek();
                    if (ch == 10)
                    {
                        ch = this.syncObjectAvailable.ReadByte(); // read EOL
                    }
                }

                fpos = this.syncObjectAvailable.Position; // remember stream position for future reference
                int len;
                len = ((cobj as PdfCosDictionary)).JoinAddin("/Length", -1);
                if (len >= 0)
                {
                    h = ReduceConfig(len, (int)framenum, genNum, namesEnabled, syncObjectAvailable);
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
                if (fpos > 0)
                {
                    dc = (cobj as PdfCosDictionary).EditAction();
                    (dc as PdfCosStream).InternalStream = h;
                    (dc as PdfCosStream).GenerateMenu = fpos;
                }
                else
                {
                    dc = (cobj as PdfCosDictionary).LoadTreeNode();
                }

                // add object number
                dc.OrderRegistry = framenum;

                dc.OriginalObjectNumber = framenum;

                dc.FormatDisk = genNum;

                cobj = dc;
            }

            return cobj;
        }

        internal PdfBlockStream ReduceConfig(int syncObjectAvailable, int outputLength, int namesEnabled, PdfSecurityHandler parentFilter, byte[] values)
        {
            int rdlen = 0;
            int len = 0;
            PdfBlockStream sbmp = new PdfBlockStream();
            do
            {
                rdlen = values.Length < syncObjectAvailable ? values.Length : syncObjectAvailable;
                len = (int)this.syncObjectAvailable.Read(values, 0, rdlen);
                sbmp.Write(values, 0, len);
                syncObjectAvailable -= len;
            }
            while (syncObjectAvailable > 0 && rdlen == len);

            sbmp.Position = 0;
            sbmp = parentFilter.TestSymbol(sbmp, outputLength, namesEnabled) as PdfBlockStream;

            return sbmp;
        }

    }


}
