using System;
using System.Globalization;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Class PdfBatesNumberProvider.
    /// </summary>
    public class PdfBatesNumberProvider
    {
        /// <summary>
        /// The _start
        /// </summary>
        private Int32 _start;
        /// <summary>
        /// The _total
        /// </summary>
        private Int32 _total;
        /// <summary>
        /// The _prefix
        /// </summary>
        private String _prefix;
        /// <summary>
        /// The _suffix
        /// </summary>
        private String _suffix;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBatesNumberProvider"/> class.
        /// </summary>
        public PdfBatesNumberProvider()
        {
            _start = 1;
            // Numbers are zero-padded to six digits unless NumberOfDigits is changed.
            _total = 6;
            _prefix = "";
            _suffix = "";
        }

        /// <summary>
        /// Gets or sets the start number.
        /// </summary>
        /// <value>The start number.</value>
        public Int32 StartNumber
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of digits.
        /// </summary>
        /// <value>The number of digits.</value>
        public Int32 NumberOfDigits
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        /// <summary>
        /// Gets or sets the prefix.
        /// </summary>
        /// <value>The prefix.</value>
        public String Prefix
        {
            get
            {
                return _prefix;
            }
            set
            {
                // A null prefix is stored as an empty string, so formatting never has to deal with
                // null.
                _prefix = value ?? "";
            }
        }

        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        /// <value>The suffix.</value>
        public String Suffix
        {
            get
            {
                return _suffix;
            }
            set
            {
                _suffix = value ?? "";
            }
        }

        /// <summary>
        /// Exports the state.
        /// </summary>
        /// <returns>System.String.</returns>
        internal String ExportState()
        {
            // Prefix and suffix are XML-escaped before being inserted into the attributes. The numbers use the
            // invariant culture.
            var xmlState = String.Format(CultureInfo.InvariantCulture,
                "<Bates start=\"{0}\" ndigits=\"{1}\" prefix=\"{2}\" suffix=\"{3}\"/>", _start, _total,
                System.Security.SecurityElement.Escape(_prefix), System.Security.SecurityElement.Escape(_suffix));

            return xmlState;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="increment">The increment.</param>
        /// <returns>System.String.</returns>
        internal String GetText(Int32 increment)
        {
            // Example: start 1, increment 41, six digits gives "000042". PadLeft never truncates,
            // so longer numbers keep every digit. A negative value is padded in front of its sign,
            // so -5 with four digits gives "00-5".
            var strNumber = String.Format(CultureInfo.InvariantCulture, "{0}", _start + increment).PadLeft(_total, '0');
            var strText = _prefix + strNumber + _suffix;

            return strText;
        }
    }
}
