/*
 * Holds four values of different types as plain read-write properties. There is no validation, no
 * link between the values, and no defaults beyond each field's default (null for the two object
 * types, 0 for the two numbers).
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	internal class AssistantDesigner
	{
        internal AssistantDesigner()
        {
        }

        internal WindowManager UncheckDirectory
        {
            get{return syncObjectAvailable;}
            set{syncObjectAvailable = value;}
        }
        private WindowManager syncObjectAvailable;

        internal TiffFieldType CopyMemory
        {
            get{return outputLength;}
            set{outputLength = value;}
        }
        private TiffFieldType outputLength;

        internal uint ProcessAspect
        {
            get{return namesEnabled;}
            set{namesEnabled = value;}
        }
        private uint namesEnabled;

        internal int ListDirectory
        {
            get{return parentFilter;}
            set{parentFilter = value;}
        }
        private int parentFilter;
	}
}
