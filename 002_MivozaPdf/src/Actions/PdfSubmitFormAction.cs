namespace Mivoza.Pdf.Actions
{
    using Core;
    using Core.Cos;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a submit form action with an embedded Uniform Resource Locator (URL) and an interactive form.
    /// </summary>
    public class PdfSubmitFormAction : PdfAction
    {
        #region Members

        protected List<string> fields;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new Submit Form Action. 
        /// </summary>
        public PdfSubmitFormAction()
        {
            // Marks the dictionary as a submit-form action; the base class creates CosAction
            // before this line runs.
            CosAction[PdfNames.S] = PdfNames.SubmitForm;

            this.fields = new List<string>();

            // Clearing SubmitFields sets the low bit of /Flags, so a new action starts with bit 0
            // set (flags value 1).
            this.SubmitFields = false;
            // FDF clears bits 2, 5 and 8, leaving only bit 0 from the previous line.
            this.DataFormat = PdfSubmitDataFormat.FDF;
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Used when reading an existing action: the field list is filled from /Fields and does not
        /// take part in the flag defaults set by the public constructor.
        /// </summary>
        internal PdfSubmitFormAction(PdfCosDictionary cosActionDictionary)
            : base(cosActionDictionary)
        {
            this.fields = new List<string>();

            var fieldsCosArray = cosActionDictionary.GetArray("/Fields", null);

            if (fieldsCosArray != null)
            {
                for (int i = 0; i < fieldsCosArray.Length; i++)
                {
                    // Non-string entries in /Fields are skipped, so the list can be shorter than
                    // the array.
                    var fieldNameCosString = fieldsCosArray.GetElement(i) as PdfCosString;

                    if (fieldNameCosString != null)
                    {
                        this.fields.Add(fieldNameCosString.Value);
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Uniform Resource Locator (URL) for the submit form action.
        /// </summary>
        public string Url
        {
            get
            {
                string url = "";

                // /F may hold either a file specification dictionary or a plain string; both forms
                // are read, and "" is returned when neither is present.
                var urlFlagsCosDictionary = this.CosAction[PdfNames.F] as PdfCosDictionary;

                if (urlFlagsCosDictionary != null)
                {
                    url = urlFlagsCosDictionary.GetString("/F", "");
                }
                else
                {
                    url = this.CosAction.GetString("/F", "");
                }

                return url;
            }
            set
            {
                // The setter always writes the dictionary form, replacing a plain-string /F with a
                // new dictionary whose /FS is /URL.
                var urlFlagsCosDictionary = this.CosAction[PdfNames.F] as PdfCosDictionary;

                if (urlFlagsCosDictionary == null)
                {
                    urlFlagsCosDictionary = new PdfCosDictionary();
                    urlFlagsCosDictionary[PdfNames.FS] = PdfNames.URL;
                    this.CosAction[PdfNames.F] = urlFlagsCosDictionary;
                }

                urlFlagsCosDictionary[PdfNames.F] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the format of the data to be submitted.
        /// </summary>
        public PdfSubmitDataFormat DataFormat
        {
            get
            {
                // Bits are tested in priority order Pdf (8), XFDF (5), HTML (2); if several are
                // set, the higher one wins, and none set means FDF.
                PdfSubmitDataFormat dataFormat = PdfSubmitDataFormat.FDF;

                int flags = this.CosAction.GetInt("/Flags", 0);

                if ((flags & (1 << 8)) == (1 << 8))
                {
                    dataFormat = PdfSubmitDataFormat.Pdf;
                }
                else if ((flags & (1 << 5)) == (1 << 5))
                {
                    dataFormat = PdfSubmitDataFormat.XFDF;
                }
                else if ((flags & (1 << 2)) == (1 << 2))
                {
                    dataFormat = PdfSubmitDataFormat.HTML;
                }
                else
                {
                    dataFormat = PdfSubmitDataFormat.FDF;
                }

                return dataFormat;
            }
            set
            {
                // Each format clears the other two format bits so that only one of bits 2, 5 and 8
                // is ever set by this setter; all other bits are kept.
                int flags = this.CosAction.GetInt("/Flags", 0);

                switch (value)
                {
                    case PdfSubmitDataFormat.FDF:
                        flags &= ~(1 << 2);
                        flags &= ~(1 << 5);
                        flags &= ~(1 << 8);
                        break;

                    case PdfSubmitDataFormat.HTML:
                        flags |= (1 << 2);
                        flags &= ~(1 << 5);
                        flags &= ~(1 << 8);
                        break;

                    case PdfSubmitDataFormat.Pdf:
                        flags &= ~(1 << 2);
                        flags &= ~(1 << 5);
                        flags |= (1 << 8);
                        break;

                    case PdfSubmitDataFormat.XFDF:
                        flags &= ~(1 << 2);
                        flags |= (1 << 5);
                        flags &= ~(1 << 8);
                        break;
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a list of fields that may be included in the data to be submitted. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// A value of null indicates that the SubmitForm action is not conditional. 
        /// In this situation, all fields in the document's interactive form are submitted. 
        /// The SubmitFields flag is also ignored.
        /// </para>
        /// </remarks>
        public List<string> Fields
        {
            get
            {
                return this.fields;
            }
            set
            {
                if (value == null)
                {
                    // Only the /Fields entry is removed; the cached list keeps its previous
                    // contents, so the getter still returns them.
                    this.CosAction[PdfNames.Fields] = null;
                }
                else
                {
                    this.fields = value;

                    var fieldsCosArray = this.CosAction[PdfNames.Fields] as PdfCosArray;

                    // When /Fields does not already hold an array, a new one is created and stored
                    // in the dictionary before it is filled from the list.
                    if (fieldsCosArray == null)
                    {
                        fieldsCosArray = new PdfCosArray();
                        this.CosAction[PdfNames.Fields] = fieldsCosArray;
                    }

                    if (fieldsCosArray != null)
                    {
                        // Cleared first so the array mirrors the list exactly instead of appending
                        // duplicates.
                        fieldsCosArray.Clear();

                        for (int i = 0; i < this.fields.Count; i++)
                        {
                            var cosField = new PdfCosString(this.fields[i]);

                            fieldsCosArray.Add(cosField);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a field and all its descendants in the hierarchy are submited.
        /// The default is false.
        /// </summary>
        public bool SubmitFields
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                // Bit 0 is the exclude bit, so the property is its inverse: flags 0 gives true,
                // flags 1 gives false.
                return !((flags & 1) == 1);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    // Masking with 0xFFFE also drops every bit above 15; for example, flags 0x2001
                    // (EmbedForm, bit 13) stays, but bits 16 and up are lost.
                    flags &= 0xFFFE;
                }
                else
                {
                    flags |= 1;
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether fields with no value that would normally be submited
        /// should be included in the data set.
        /// </summary>
        public bool IncludeNoValueFields
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                return (flags & (1 << 1)) == (1 << 1);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 1);
                }
                else
                {
                    flags &= ~(1 << 1);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the submitted data will be submitted by the HTTP GET method. 
        /// If this property is set to <c>false</c>, the Submit Form action will use the HTTP POST method to transmit the data. 
        /// This property is ignored when the <c>DataFormat</c> property is set to PDF.
        /// </summary>
        public bool UseHttpGet
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                // Bit 3 of /Flags; a missing /Flags reads as 0, so every flag property defaults to
                // false except SubmitFields.
                return (flags & (1 << 3)) == (1 << 3);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 3);
                }
                else
                {
                    flags &= ~(1 << 3);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether coordinates where a mouse button was clicked are submitted.
        /// </summary>
        public bool SubmitCoordinates
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                return (flags & (1 << 4)) == (1 << 4);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 4);
                }
                else
                {
                    flags &= ~(1 << 4);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether document updates since the last save and not just the final state will be returned. 
        /// </summary>
        public bool IncludeAppendSaves
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                return (flags & (1 << 6)) == (1 << 6);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 6);
                }
                else
                {
                    flags &= ~(1 << 6);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether markup and attached annotations are returned.
        /// </summary>
        public bool IncludeAnnotations
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                return (flags & (1 << 7)) == (1 << 7);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 7);
                }
                else
                {
                    flags &= ~(1 << 7);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating that field values represent dates are submitted in a standard format. 
        /// </summary>
        public bool UseCanonicalDateTimeFormat
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                return (flags & (1 << 9)) == (1 << 9);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 9);
                }
                else
                {
                    flags &= ~(1 << 9);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether only the markup annotations made by the current user are included.
        /// </summary>
        public bool ExcludeNonUserAnnotations
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                return (flags & (1 << 10)) == (1 << 10);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 10);
                }
                else
                {
                    flags &= ~(1 << 10);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to embed the entire PDF file identified by the <c>Url</c> property when <c>DataFormat</c> is set to PDF.   
        /// </summary>
        public bool EmbedForm
        {
            get
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                // Bit 13 of /Flags; it is stored independently of DataFormat, so it can be set
                // while the format is not Pdf.
                return (flags & (1 << 13)) == (1 << 13);
            }
            set
            {
                int flags = this.CosAction.GetInt("/Flags", 0);

                if (value)
                {
                    flags |= (1 << 13);
                }
                else
                {
                    flags &= ~(1 << 13);
                }

                this.CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        #endregion
    }
}
