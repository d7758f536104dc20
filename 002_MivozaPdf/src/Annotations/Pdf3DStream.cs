/*
 * Models a 3D stream object: a COS stream holding compressed model bytes, a view array, an
 * optional default view, an optional animation and an on-instantiate script. The view array is
 * created once and handed to Pdf3DViewCollection, so editing Views edits the array stored under
 * VA. Setters for object-valued properties cache the wrapper in a field and also write its
 * dictionary, or remove the entry on null. The internal constructor rebuilds only the views and
 * the animation from an existing dictionary; OnInstantiate and DefaultView stay null until
 * assigned.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Internal;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DStream
    {
        private PdfCosDictionary dictionary;
        private PdfJavaScriptBlock onInstantiate;
        private Pdf3DViewCollection views;
        private Pdf3DView defaultView;
        private Pdf3DAnimation animation;

        public Pdf3DStream()
        {
            dictionary = new PdfCosStream();
			dictionary[Mivoza.Pdf.Core.PdfNames.Type] = Mivoza.Pdf.Core.PdfNames._3D;
			dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = Mivoza.Pdf.Core.PdfNames.U3D;
			PdfCosArray pdfCosArray = new PdfCosArray();
			dictionary[Mivoza.Pdf.Core.PdfNames.VA] = pdfCosArray;
            views = new Pdf3DViewCollection(pdfCosArray);
        }

        internal Pdf3DStream(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            // Makes sure a VA array exists, adding an empty one to the dictionary if it is
            // missing, because the view collection needs an array to mirror.
            PdfCosArray pdfCosArray = dictionary[Mivoza.Pdf.Core.PdfNames.VA] as PdfCosArray;
            if (pdfCosArray == null)
            {
                pdfCosArray = new PdfCosArray();
                dictionary[Mivoza.Pdf.Core.PdfNames.VA] = pdfCosArray;
            }
            views = new Pdf3DViewCollection(pdfCosArray);
            PdfCosDictionary pdfCosDictionary = dictionary[Mivoza.Pdf.Core.PdfNames.AN] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                animation = new Pdf3DAnimation(pdfCosDictionary);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
            set
            {
                dictionary = value;
            }
        }

        public byte[] Content
        {
            get
            {
                // Assumes the dictionary is a stream and returns its decoded bytes.
                return (((dictionary as PdfCosStream).DecodedStream as PdfBlockStream).ToArray());
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Content", (string)"Content canot be null.");
                }
                (dictionary as PdfCosStream).InternalStream = Mivoza.Pdf.Pcl.StreamFilters.FlateEncode(new MemoryStream(value));
                // Marks the stream as Flate-compressed to match the bytes FlateEncode just
                // produced, so readers inflate them.
                dictionary[PdfNames.Filter] = PdfNames.FlateDecode;
            }
        }

        public PdfJavaScriptBlock OnInstantiate
        {
            get
            {
                return onInstantiate;
            }
            set
            {
                onInstantiate = value;
                if (onInstantiate != null)
                {
                    // Stores the JS entry taken from the script block's own dictionary, not the
                    // block dictionary itself.
                    PdfCosDictionary tempDictionary = onInstantiate.CosDictionary[PdfNames.JS] as PdfCosDictionary;
                    dictionary[PdfNames.OnInstantiate] = tempDictionary;
                }
                else
                {
                    dictionary[PdfNames.OnInstantiate] = null;
                }
            }
        }

        public Pdf3DViewCollection Views
        {
            get
            {
                return views;
            }
        }

        public Pdf3DView DefaultView
        {
            get
            {
                return defaultView;
            }
            set
            {
                defaultView = value;
                if (defaultView != null)
                {
                    // DefaultView, DefaultViewIndex and DefaultViewName all share the DV entry, so
                    // whichever setter is called last wins. Setting an index or a name leaves this
                    // cached view field unchanged.
                    dictionary[PdfNames.DV] = defaultView.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.DV] = null;
                }
            }
        }

        public int DefaultViewIndex
        {
            get
            {
                // -1 is the fallback passed to GetInt.
                return dictionary.GetInt("/DV", -1);
            }
            set
            {
                dictionary[PdfNames.DV] = new PdfCosNumber((double)value);
            }
        }

        public string DefaultViewName
        {
            get
            {
                return dictionary.GetString("/DV", (string)null);
            }
            set
            {
                if (value != null)
                {
                    dictionary[PdfNames.DV] = new PdfCosString(value);
                }
                else
                {
                    dictionary[PdfNames.DV] = null;
                }
            }
        }

        public Pdf3DAnimation Animation
        {
            get
            {
                return animation;
            }
            set
            {
                animation = value;
                if (animation != null)
                {
                    dictionary[PdfNames.AN] = animation.CosAnimationDictionary;
                }
                else
                {
                    dictionary[PdfNames.AN] = null;
                }
            }
        }
    }
}
