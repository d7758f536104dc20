/*
 * Wraps a viewer preferences dictionary with typed properties. Each getter reads one entry and
 * falls back to a default when the entry is absent. Boolean flags are written every time they are
 * set. The enum-valued setters first compare against the current value, so assigning the value
 * already in effect, including the default for an absent entry, leaves the dictionary unchanged.
 * Enum values are written as names built from "/" plus the enum member's name, the same form the
 * getters compare against.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    public class PdfViewerPreferences
    {
        /// <summary>
        /// Every property reads and writes this dictionary directly, so changes show up in
        /// CosDictionary at once.
        /// </summary>
        private PdfCosDictionary dictionary;

        public PdfViewerPreferences()
            : this(new PdfCosDictionary())
        {
        }

        internal PdfViewerPreferences(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }
        public PdfCosDictionary CosDictionary
        {
            get 
            {
                return dictionary;
            }
        }

        public bool HideToolbar
        {
            get 
            {
                // A missing flag reads as false; the same default holds for each boolean property
                // here.
                return dictionary.GetKeyValueAsBool(PdfNames.HideToolbar, false);
            }

            set 
            {
                dictionary[PdfNames.HideToolbar] = new PdfCosBoolean(value);
            }
        }

        public bool HideMenubar
        {
            get
            {
                return dictionary.GetKeyValueAsBool(PdfNames.HideMenubar, false);
            }

            set
            {
                dictionary[PdfNames.HideMenubar] = new PdfCosBoolean(value);
            }
        }

        public bool HideWindowUI
        {
            get
            {
                return dictionary.GetKeyValueAsBool(PdfNames.HideWindowUI, false);
            }

            set
            {
                dictionary[PdfNames.HideWindowUI] = new PdfCosBoolean(value);
            }
        }

        public bool FitWindow
        {
            get
            {
                return dictionary.GetKeyValueAsBool(PdfNames.FitWindow, false);
            }

            set
            {
                dictionary[PdfNames.FitWindow] = new PdfCosBoolean(value);
            }
        }

        public bool CenterWindow
        {
            get
            {
                return dictionary.GetKeyValueAsBool(PdfNames.CenterWindow, false);
            }

            set
            {
                dictionary[PdfNames.CenterWindow] = new PdfCosBoolean(value);
            }
        }
        public bool DisplayDocumentTitle
        {
            get
            {
                return dictionary.GetKeyValueAsBool(PdfNames.DisplayDocTitle, false);
            }

            set
            {
                dictionary[PdfNames.DisplayDocTitle] = new PdfCosBoolean(value);
            }
        }

        public PdfDisplayMode NonFullScreenPageMode
        {
            get
            {
                PdfDisplayMode displayMode = PdfDisplayMode.UseNone;

                // A missing entry yields /UseNone; a name that matches none of the branches below
                // also leaves UseNone.
                string pageMode = dictionary.GetKeyValueAsString(PdfNames.NonFullScreenPageMode, "/UseNone");
                if (pageMode == "/UseNone")
                {
                    displayMode = PdfDisplayMode.UseNone;
                }
                else if (pageMode == "/UseOutlines")
                {
                    displayMode = PdfDisplayMode.UseOutlines;
                }
                else if (pageMode == "/UseThumbs")
                {
                    displayMode = PdfDisplayMode.UseThumbs;
                }
                else if (pageMode == "/FullScreen")
                {
                    displayMode = PdfDisplayMode.FullScreen;
                }
                else if (pageMode == "/UseOC")
                {
                    displayMode = PdfDisplayMode.UseOC;
                }
                else if (pageMode == "/UseAttachments")
                {
                    displayMode = PdfDisplayMode.UseAttachments;
                }

                return  displayMode;
            }

            set
            {
                // Reading the getter first means that setting UseNone on a dictionary without the
                // entry writes nothing.
                if (NonFullScreenPageMode != value)
                {
                    // Relies on the enum member's name, so UseOutlines becomes the name
                    // /UseOutlines.
                    dictionary[PdfNames.NonFullScreenPageMode] = new PdfCosName("/" + value);
                }
            }
        }

        public Mivoza.Pdf.PdfPrintScaling PrintScaling
        {
            get
            {
                Mivoza.Pdf.PdfPrintScaling displayMode = Mivoza.Pdf.PdfPrintScaling.AppDefault;

                // Missing entries and names other than /None both read as AppDefault.
                string printScaling = dictionary.GetKeyValueAsString(PdfNames.PrintScaling, "/AppDefault");
                if (printScaling == "/AppDefault")
                {
                    displayMode = Mivoza.Pdf.PdfPrintScaling.AppDefault;
                }
                else if (printScaling == "/None")
                {
                    displayMode = Mivoza.Pdf.PdfPrintScaling.None;
                }

                return  displayMode;
            }

            set
            {
                if (PrintScaling != value)
                {
                    // The name comes from the enum member's name, for example None becomes /None.
                    dictionary[PdfNames.PrintScaling] = new PdfCosName("/" + value);
                }
            }
        }

        public Mivoza.Pdf.PdfDuplexPrinting DuplexPrinting
        {
            get
            {
                Mivoza.Pdf.PdfDuplexPrinting duplexPrinting = Mivoza.Pdf.PdfDuplexPrinting.None;

                string printScaling = dictionary.GetKeyValueAsString(PdfNames.Duplex, "/None");
                if (printScaling == "/None")
                {
                    duplexPrinting = Mivoza.Pdf.PdfDuplexPrinting.None;
                }
                else if (printScaling == "/Simplex")
                {
                    duplexPrinting = Mivoza.Pdf.PdfDuplexPrinting.Simplex;
                }
                else if (printScaling == "/DuplexFlipLongEdge")
                {
                    duplexPrinting = Mivoza.Pdf.PdfDuplexPrinting.DuplexFlipLongEdge;
                }
                else if (printScaling == "/DuplexFlipShortEdge")
                {
                    duplexPrinting = Mivoza.Pdf.PdfDuplexPrinting.DuplexFlipShortEdge;
                }

                return duplexPrinting;
            }

            set
            {
                if (DuplexPrinting != value)
                {
                    // None is not written as a name; the entry is assigned null, and the getter
                    // reads an absent entry as None.
                    if (value == Mivoza.Pdf.PdfDuplexPrinting.None)
                    {
                        dictionary[PdfNames.Duplex] = null;
                    }
                    else
                    {
                        dictionary[PdfNames.Duplex] = new PdfCosName("/" + value);
                    }
                }
            }
        }

        public bool PickTrayByPdfSize
        {
            get
            {
                return dictionary.GetKeyValueAsBool(PdfNames.PickTrayByPDFSize, false);
            }

            set
            {
                dictionary[PdfNames.PickTrayByPDFSize] = new PdfCosBoolean(value);
            }
        }

        public int[] PrintPageRange
        {
            get
            {
                int[] pageRange = null;

                // Returns null when the entry is missing or is not an array.
                PdfCosArray range = dictionary[PdfNames.PrintPageRange] as PdfCosArray;
                if (range != null)
                {
                    pageRange = range.ToIntArray();
                }

                return pageRange;
            }

            set
            {
                // Null assigns null to the entry rather than storing an empty array.
                if (value == null)
                {
                    dictionary[PdfNames.PrintPageRange] = null;
                    return;
                }

                // Values are taken as start and end pairs, so [1, 3, 5] throws while [1, 3, 5, 5]
                // is stored.
                if (value.Length % 2 == 1)
                {
                    throw new System.ArgumentException("PrintPageRange array must have an even number of elements.");
                }

                dictionary[PdfNames.PrintPageRange] = new PdfCosArray(value);
            }
        }

        public int NumberOfCopies
        {
            get
            {
                // A missing entry reads as 1 copy.
                return dictionary.GetInt("/NumCopies", 1);
            }

            set
            {
                // Any integer is stored as given, with no range check.
                dictionary[PdfNames.NumCopies] = new PdfCosNumber(value);
            }
        }
    }
}
