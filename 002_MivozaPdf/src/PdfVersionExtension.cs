/*
 * Wraps a PDF developer extension dictionary, exposing its extension level and base version as
 * typed properties. The level and base version are read from and written to the wrapped
 * dictionary. The developer ID is held in a separate name object that the dictionary does not
 * contain. The public constructors start from a new dictionary set to level 3 and version 1.7, and
 * the three-argument constructor then overwrites those values.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    public class PdfVersionExtension
    {
        /// <summary>
        /// Dictionary that holds the extension level and base version entries.
        /// </summary>
        private PdfCosDictionary dictionary;
        /// <summary>
        /// Name object behind ExtensionDeveloperID; it is kept apart from the dictionary.
        /// </summary>
        private PdfCosName developerID;

        public PdfVersionExtension()
            : this(new PdfCosDictionary())
        {
            this.Level = 3;
            this.PdfVersion = Mivoza.Pdf.PdfVersion.Version17;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the defaults are written and then
        /// replaced by the arguments.
        /// </summary>
        public PdfVersionExtension(string extensionDeveloperID, int level, Mivoza.Pdf.PdfVersion version)
            :this()
        {
            this.ExtensionDeveloperID = extensionDeveloperID;
            this.Level = level;
            this.PdfVersion = version;
        }

        internal PdfVersionExtension(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            // Every instance, including one that wraps an existing dictionary, starts with this
            // developer ID name rather than one read from the dictionary.
            this.developerID = new PdfCosName("/ADBE");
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

        public string ExtensionDeveloperID
        {
            get
            {
                return developerID.Value;
            }

            set
            {
                developerID.Value = value;
            }
        }

        public int Level
        {
            get
            {
                // A missing entry reads as 0.
                return dictionary.GetInt("/ExtensionLevel", 0);
            }

            set
            {
                // Negative levels are stored as 0, so setting -2 writes 0.
                if (value < 0)
                {
                    value = 0;
                }

                dictionary[PdfNames.ExtensionLevel] = new PdfCosNumber(value);
            }
        }

        public Mivoza.Pdf.PdfVersion PdfVersion
        {
            get
            {
                // An absent base version, or a name outside the listed ones, reads as Unknown.
                Mivoza.Pdf.PdfVersion pdfVersion = Mivoza.Pdf.PdfVersion.Unknown;

                string version = dictionary.GetString("/BaseVersion", String.Empty);
                switch (version)
                {
                    case "/1.0": pdfVersion = Mivoza.Pdf.PdfVersion.Version10;
                        break;
                    case "/1.1": pdfVersion = Mivoza.Pdf.PdfVersion.Version11;
                        break;
                    case "/1.2": pdfVersion = Mivoza.Pdf.PdfVersion.Version12;
                        break;
                    case "/1.3": pdfVersion = Mivoza.Pdf.PdfVersion.Version13;
                        break;
                    case "/1.4": pdfVersion = Mivoza.Pdf.PdfVersion.Version14;
                        break;
                    case "/1.5": pdfVersion = Mivoza.Pdf.PdfVersion.Version15;
                        break;
                    case "/1.6": pdfVersion = Mivoza.Pdf.PdfVersion.Version16;
                        break;
                    case "/1.7": pdfVersion = Mivoza.Pdf.PdfVersion.Version17;
                        break;
                    case "/2.0": pdfVersion = Mivoza.Pdf.PdfVersion.Version20;
                        break;
                }

                return pdfVersion;
            }

            set
            {
                if (value == Mivoza.Pdf.PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }

                // Fallback name for any enum value that the switch does not list.
                string ver = "/1.4";

                switch (value)
                {
                    case Mivoza.Pdf.PdfVersion.Version10: ver = "/1.0";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version11: ver = "/1.1";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version12: ver = "/1.2";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version13: ver = "/1.3";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version14: ver = "/1.4";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version15: ver = "/1.5";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version16: ver = "/1.6";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version17: ver = "/1.7";
                        break;
                    case Mivoza.Pdf.PdfVersion.Version20: ver = "/2.0";
                        break;
                }

                // Stored as a name such as /1.7, the same form the getter matches.
                dictionary[PdfNames.BaseVersion] = new PdfCosName(ver);
            }
        }
    }
}
