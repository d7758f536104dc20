/*
 * Wraps a /Launch action and maps its file name and launch parameters onto the /F file
 * specification and the /Win dictionary. The file-name setter writes the same name to both places.
 * The getter prefers /Win and falls back to /F. Parameters live only in /Win.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents Launch action.
	/// </summary>
	public class PdfLaunchAction : PdfAction
	{
        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfLaunchAction class.
        /// </summary>
        public PdfLaunchAction()
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.Launch;
        }

        internal PdfLaunchAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        /// <summary>
        /// Gets or sets filename;
        /// </summary>
        public string FileName
        {
            // Reads /Win /F first. When that is missing or empty, it falls back to /F.
            get
            {
                string filename = "";

                PdfCosDictionary winDictionary = this.CosAction[PdfNames.Win] as PdfCosDictionary;
                if (winDictionary != null)
                {
                    filename = winDictionary.GetString("/F", "");
                }

                // For example, if /Win has no /F and /F is a filespec dictionary holding "a.exe",
                // the result is "a.exe".
                if (filename == "")
                {
                    PdfCosDictionary fileDictionary = this.CosAction[PdfNames.F] as PdfCosDictionary;
                    if (fileDictionary != null)
                    {
                        filename = fileDictionary.GetString("/F", "");
                    }
                    else
                    {
                        // /F may also be a plain string rather than a filespec dictionary. It is
                        // read as text here.
                        filename = this.CosAction.GetString("/F", "");
                    }
                }

                return filename;
            }
            set
            {
                // When /F is a plain string rather than a dictionary, it is replaced by a new
                // filespec dictionary.
                PdfCosDictionary filespecDictioanry = this.CosAction[PdfNames.F] as PdfCosDictionary;
                if (filespecDictioanry == null)
                {
                    filespecDictioanry = new PdfCosDictionary();
                    filespecDictioanry[PdfNames.Type] = PdfNames.Filespec;
                    this.CosAction[PdfNames.F] = filespecDictioanry;
                }

                filespecDictioanry[PdfNames.F] = new PdfCosString(value);

                PdfCosDictionary winDictionary = this.CosAction[PdfNames.Win] as PdfCosDictionary;
                if (winDictionary == null)
                {
                    winDictionary = new PdfCosDictionary();
                    this.CosAction[PdfNames.Win] = winDictionary;
                }

                // The same name is also written to /Win, so the getter returns it from the first
                // place it looks.
                winDictionary[PdfNames.F] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets parameters for launch action.
        /// </summary>
        public string Parameters
        {
            // Only /Win /P is read. An action without /Win returns an empty string.
            get
            {
                string p = "";
                PdfCosDictionary winDictionary = this.CosAction[PdfNames.Win] as PdfCosDictionary;
                if (winDictionary != null)
                {
                    p = winDictionary.GetString("/P", "");
                }

                return p;
            }
            set
            {
                PdfCosDictionary winDictionary = this.CosAction[PdfNames.Win] as PdfCosDictionary;
                if (winDictionary == null)
                {
                    // Creates /Win when it is missing, so setting Parameters on its own adds a
                    // /Win dictionary without /F.
                    winDictionary = new PdfCosDictionary();
                    this.CosAction[PdfNames.Win] = winDictionary;
                }

                winDictionary[PdfNames.P] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets possibility to open new window.
        /// </summary>
        public bool NewWindow
        {
            // Returns false when /NewWindow is absent.
            get { return this.CosAction.GetBool("/NewWindow", false); }
            set
            {
                this.CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value);
            }
        }
	}
}
