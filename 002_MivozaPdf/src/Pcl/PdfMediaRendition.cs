/*
 * Wraps a PDF media rendition (subtype MR) and edits its dictionary in place. The clip wrapper is
 * linked through the C entry. ShowControls and Duration walk the nested P and BE dictionaries, and
 * create the missing levels only when a value actually changes. Duration uses -1 to mean no D
 * entry, 0 to mean an S of F, and a positive number to mean a timespan T whose V holds the value.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfMediaRendition
	{
        /// <summary>
        /// Chaining to the dictionary constructor with an empty container finds no C entry, so clip
        /// stays null until the Clip setter below links a fresh clip.
        /// </summary>
        internal PdfMediaRendition():this(new PdfCosDictionaryContainer())
        {
            dictionary[PdfNames.Type] = PdfNames.Rendition;
            dictionary[PdfNames.S] = PdfNames.MR;
            
            Clip = new PdfMediaClipData();
            // The getter already reads false when P is missing, so this assignment takes the
            // unchanged branch and writes nothing.
            ShowControls = false;
        }

        internal PdfMediaRendition(PdfCosDictionaryContainer dictionary)
        {
			this.dictionary = dictionary;

			// A loaded rendition wraps its media clip (C), as a new one does through the setter.
			PdfCosDictionaryContainer clip = dictionary[PdfNames.C] as PdfCosDictionaryContainer;
			if (clip != null)
			{
				this.clip = new PdfMediaClipData(clip);
			}
        }

        internal PdfCosDictionaryContainer CosDictionary
        {
			get{return(dictionary);}
		}


        internal string Name
        {
			get{return(dictionary.GetString("/N", ""));}
			set
            {
				if(value != null)
					dictionary[PdfNames.N] = new PdfCosString(value);
				else
					dictionary[PdfNames.N] = null;
			}
		}
		
		internal PdfMediaClipData Clip
        {
			get{return(clip);}
			set
            {
				clip = value;
				if(clip != null)
					dictionary[PdfNames.C] = clip.CosDictionary;
				else
					dictionary[PdfNames.C] = null;
			}
		}
		private PdfMediaClipData clip;
		private PdfCosDictionaryContainer dictionary;

		internal bool ShowControls
        {
			get
            {
				// Reads false unless both P and BE exist and BE holds C.
				bool ret = false;
				PdfCosDictionary p = dictionary[PdfNames.P] as PdfCosDictionary;
				if(p != null)
                {
					PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;
					if(be != null)
						ret = be.GetBool("/C", false);
				}
				return ret;
			}
			
			set
            {
				// Skipping unchanged values avoids creating empty P or BE dictionaries.
				if(value != ShowControls)
                {
					PdfCosDictionary p = dictionary[PdfNames.P] as PdfCosDictionary;
					if(p == null)
                    {
						p = new PdfCosDictionary();
						dictionary[PdfNames.P] = p;
					}
					
					PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;
					if(be == null)
                    {
						be = new PdfCosDictionary();
						p[PdfNames.BE] = be;
					}
					
					be[PdfNames.C] = new PdfCosBoolean(value);
				}
			}
		}

        internal double Duration
        {
			get
            {
				// Reads -1 when P, BE or D is missing, or when S is neither /T nor /F.
				double ret = -1;
				PdfCosDictionary p = dictionary[PdfNames.P] as PdfCosDictionary;
				if(p != null)
                {
					PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;
					if(be != null)
                    {
						PdfCosDictionary d = be[PdfNames.D] as PdfCosDictionary;
						if(d != null)
                        {
							string s = d.GetString("/S", "");
							if(s == "/T")
                            {
								PdfCosDictionary t = d[PdfNames.T] as PdfCosDictionary;
								if(t != null)
									ret = t.GetNumber("/V", -1);
							}
                            else if(s == "/F")
								ret = 0;
						}
					}
				}				
				return ret;
			}
			
			set
            {
				// Only -1 or values of 0 and above are accepted. For example, -0.5 throws and -1
				// clears the duration.
				if(value < 0 && value != -1)
					throw new ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
				
				if(value != Duration)
                {
					PdfCosDictionary p = dictionary[PdfNames.P] as PdfCosDictionary;
					if(p == null)
                    {
						p = new PdfCosDictionary();
						dictionary[PdfNames.P] = p;
					}
					
					PdfCosDictionary be = p[PdfNames.BE] as PdfCosDictionary;
					if(be == null)
                    {
						be = new PdfCosDictionary();
						p[PdfNames.BE] = be;
					}
					
					PdfCosDictionary d = be[PdfNames.D] as PdfCosDictionary;
					// A missing D is created only for a real duration. Setting -1 with no D leaves
					// nothing to remove.
					if(d == null)
                    {
						if(value != -1)
                        {
							d = new PdfCosDictionary();
							be[PdfNames.D] = d;
						}	
					}
                    else 
                        if(value == -1)
                        {
							d = null;
							be.RemoveKey("/D");	
						}
					
					if(d != null)
                        if(value == 0)
                        {
							// Zero is stored as S /F with no timespan, and the getter maps /F back
							// to 0.
							d[PdfNames.S] = PdfNames.F;
							d[PdfNames.T] = null;	
						}
                        else
                        {
							d[PdfNames.S] = PdfNames.T;
							PdfCosDictionary t = d[PdfNames.T] as PdfCosDictionary;
							// A new timespan gets S /S, which the PDF format defines as seconds.
							// For example, setting 5 gives D {S /T, T {S /S, V 5}}, and reading it
							// back returns 5.
							if(t == null)
                            {
								t = new PdfCosDictionary();
								t[PdfNames.S] = PdfNames.S;
								d[PdfNames.T] = t;
							}
							
							t[PdfNames.V] = new PdfCosNumber(value);
						}
				}
			}
		}
    }
}
