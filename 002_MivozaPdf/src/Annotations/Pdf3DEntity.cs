/*
 * Holds the COS dictionary behind a 3D entity; subclasses such as the activation dictionary read
 * and write their entries through CosEntityDictionary.
 */
namespace Mivoza.Pdf.Annotations
{
    using Core.Cos;

    /// <summary>
    /// Represents a 3D entity associated with PDF 3D interactive document feature.
    /// </summary>
    public abstract class Pdf3DEntity
    {
        #region Members

        private PdfCosDictionary cosEntityDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the Pdf3DEntity object.
        /// </summary>
        public Pdf3DEntity()
        {
            // Starts from an empty dictionary container, which subclass constructors then fill
            // with their default entries.
            this.cosEntityDictionary = new PdfCosDictionaryContainer();
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Stores the given dictionary reference as is, so edits through the entity change that
        /// dictionary.
        /// </summary>
        internal Pdf3DEntity(PdfCosDictionary cosEntityDictionary)
        {
            this.cosEntityDictionary = cosEntityDictionary;
        }

        #endregion

        #region Internal Protected Properties

        internal PdfCosDictionary CosEntityDictionary
        {
            get
            {
                return this.cosEntityDictionary;
            }

            set
            {
                this.cosEntityDictionary = value;
            }
        }

        #endregion
    }
}
