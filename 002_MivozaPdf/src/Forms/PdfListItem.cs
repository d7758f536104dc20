using System;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Defines an item to be displayed in <see cref="PdfComboBoxField"/> or <see cref="PdfListBoxField"/>.
    /// </summary>
    public class PdfListItem
    {
        string itemName;
        string itemValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfListItem"/> class with the specified name and value.
        /// </summary>
        /// <param name="name">The name of the <see cref="PdfListItem"/> to initialize. This item name is displayed in <see cref="PdfComboBoxField"/> or <see cref="PdfListBoxField"/>.</param>
        /// <param name="value">The value of the <see cref="PdfListItem"/> to initialize. This item value is returned to field as PDF string.</param>
        /// <exception cref="ArgumentNullException">Value cannot be null.</exception>
        public PdfListItem(string name, string value)
        {
            // Name may be null and becomes empty, but value must not be null. An empty value is
            // accepted here even though the Value setter rejects it.
            if (value == null)
            {
                throw new ArgumentNullException("Value cannot be null.");
            }

            this.itemName = (name == null) ? string.Empty : name;
            this.itemValue = value;
        }

        #region Internal Methods

        internal static PdfListItem RebuildBookmark(string name, string value)
        {
            return new PdfListItem(name, value);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the displayed text for this item.
        /// </summary>
        public string Name
        {
            get
            {
                return this.itemName;
            }

            set
            {
                // A null name is stored as empty, so Name never returns null.
                this.itemName = (value == null) ? string.Empty : value;
            }
        }

        /// <summary>
        /// Gets or sets the value for this item.
        /// </summary>
        public string Value
        {
            get
            {
                return this.itemValue;
            }

            set
            {
                // The setter is stricter than the constructor: empty is rejected as well as null.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Value", "Value cannot be null or empty.");
                }

                this.itemValue = value;
            }
        }

        #endregion
    }
}
