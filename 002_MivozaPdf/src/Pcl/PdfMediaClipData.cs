/*
 * Wraps a PDF media clip data dictionary and reads and writes its entries in place. A new clip
 * starts with subtype MCD and a permissions dictionary. A loaded clip adopts the given dictionary
 * and wraps any dictionary-valued D entry. Name and ContentType read "" when their entry is
 * missing. Setting FileSpecification keeps the wrapper field and the D entry in step.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Wraps a media clip dictionary whose subtype is MCD, exposed through CosDictionary.
	/// </summary>
	internal class PdfMediaClipData
	{
        internal PdfMediaClipData()
        {
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.S] = PdfNames.MCD;
            PdfCosDictionary p = new PdfCosDictionary();
            // TF is the media permissions temp-file policy, set here to the TEMPACCESS value.
            p[PdfNames.TF] = new PdfCosString("TEMPACCESS");
            dictionary[PdfNames.P] = p;
        }
        
        /// <summary>
        /// Wraps a loaded media clip, with its file specification (D).
        /// </summary>
        internal PdfMediaClipData(PdfCosDictionaryContainer clip)
        {
            dictionary = clip;
            // If D is absent or not a dictionary, such as a plain string file specification,
            // fileSpecification stays null.
            PdfCosDictionary fileSpecification = clip[PdfNames.D] as PdfCosDictionary;
            if (fileSpecification != null)
            {
                this.fileSpecification = new PdfFileSpecification(fileSpecification);
            }
        }

        internal PdfCosDictionaryContainer CosDictionary
        {
			get{return(dictionary);}
			set{dictionary = value;}
		}
		private PdfCosDictionaryContainer dictionary;

		internal string Name
		{
			get{return(dictionary.GetString("/N", ""));}
			set{dictionary[PdfNames.N] = new PdfCosString(value);}
		}
		
		public string ContentType
        {
			get{return(dictionary.GetString("/CT", ""));}
			set{dictionary[PdfNames.CT] = new PdfCosString(value);}
		}
		
		internal PdfFileSpecification FileSpecification
        {
			get{return(fileSpecification);}
			set
            {
				// The wrapper is stored first, and then its own dictionary is written under D, so
				// later edits through the wrapper land in this clip. When the wrapper is null,
				// null is written to D instead.
				fileSpecification = value;
				if(fileSpecification != null)
					dictionary[PdfNames.D] = fileSpecification.CosDictionary;
				else
					dictionary[PdfNames.D] = null;
			}
		}
		private PdfFileSpecification fileSpecification;
    }
}
