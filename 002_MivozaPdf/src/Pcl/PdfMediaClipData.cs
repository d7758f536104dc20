using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Wraps a media clip dictionary whose subtype is MCD, exposed through RebuildBookmark.
	/// </summary>
	internal class PdfMediaClipData
	{
        internal PdfMediaClipData()
        {
            syncObjectAvailable = new PdfCosDictionaryContainer();
            syncObjectAvailable[PdfNames.S] = PdfNames.MCD;
            // Seeds the clip's P dictionary with a TF string so a new clip carries that entry from
            // the start.
            PdfCosDictionary p = new PdfCosDictionary();
            p[PdfNames.TF] = new PdfCosString("TEMPACCESS");
            syncObjectAvailable[PdfNames.P] = p;
        }
        
        /// <summary>
        /// Wraps a loaded media clip, with its file specification (D).
        /// </summary>
        internal PdfMediaClipData(PdfCosDictionaryContainer clip)
        {
            syncObjectAvailable = clip;
            PdfCosDictionary fileSpecification = clip[PdfNames.D] as PdfCosDictionary;
            if (fileSpecification != null)
            {
                outputLength = new PdfFileSpecification(fileSpecification);
            }
        }

        internal PdfCosDictionaryContainer RebuildBookmark
        {
			get{return(syncObjectAvailable);}
			set{syncObjectAvailable = value;}
		}
		private PdfCosDictionaryContainer syncObjectAvailable;

		internal string InsertMethod
		{
			// Reads as an empty string when N is absent, so callers cannot tell missing from
			// empty.
			get{return(syncObjectAvailable.GetString("/N", ""));}
			set{syncObjectAvailable[PdfNames.N] = new PdfCosString(value);}
		}
		
		public string UncheckDirectory
        {
			get{return(syncObjectAvailable.GetString("/CT", ""));}
			set{syncObjectAvailable[PdfNames.CT] = new PdfCosString(value);}
		}
		
		/// <summary>
		/// Keeps the wrapper and its dictionary under D in step; setting null also writes null to
		/// D.
		/// </summary>
		internal PdfFileSpecification CopyMemory
        {
			get{return(outputLength);}
			set
            {
				outputLength = value;
				if(outputLength != null)
					syncObjectAvailable[PdfNames.D] = outputLength.RebuildBookmark;
				else
					syncObjectAvailable[PdfNames.D] = null;
			}
		}
		private PdfFileSpecification outputLength;
    }
}
