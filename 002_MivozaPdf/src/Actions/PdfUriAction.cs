namespace Mivoza.Pdf.Actions
{
    using Core;
    using Core.Cos;
    using System;
    using System.Text;

    /// <summary>
    /// Represents an Action that resolves a uniform resource identifier (URI).
    /// </summary>
    public class PdfUriAction : PdfAction
    {
        #region Constructors

        /// <summary>
        /// Initializes a new URI Action. 
        /// </summary>
        public PdfUriAction()
        {
            CosAction[PdfNames.S] = PdfNames.URI;
        }

        /// <summary>
        /// Initializes a new URI Action.
        /// </summary>
        /// <param name="uri">The URI to resolve.</param>
        public PdfUriAction(string uri)
            : this()
        {
            this.URI = uri;
        }

        #endregion

        #region Internal Constructors

        internal PdfUriAction(PdfCosDictionary cosActionDictionary)
            : base(cosActionDictionary)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a uniform resource identifier (URI) to be resolved. This property can not be null.
        /// </summary>
        public string URI
        {
            get
            {
                // A missing or non-string /URI gives "" rather than null.
                string uri = "";

                var URICosString = this.CosAction[PdfNames.URI] as PdfCosString;

                if (URICosString != null)
                {
                    // When raw bytes are available they are decoded as UTF-8 instead of using the
                    // string's text value.
                    if (URICosString.BinaryValue != null)
                    {
                        uri = Encoding.UTF8.GetString(URICosString.BinaryValue, 0, URICosString.BinaryValue.Length);
                    }
                    else
                    {
                        uri = URICosString.Value;
                    }
                }

                return uri;
            }
            set
            {
                if (value == null)
                {
                    // Null is rejected so that /URI always holds a string once it has been set.
                    throw new ArgumentNullException("URI");
                }

                this.CosAction[PdfNames.URI] = new PdfCosString(value);
            }
        }

        #endregion
    }
}
