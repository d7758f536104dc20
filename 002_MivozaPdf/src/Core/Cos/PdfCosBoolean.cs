using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents PDF boolean object.
    /// </summary>
    /// <remarks>PdfCosBooleans are immutable. This means that PdfCosBoolean.True and PdfCosBoolean.False object should be used
    /// instead of creating new PdfCosBoolean objects.</remarks>
    public class PdfCosBoolean : PdfCosObject
    {
        #region Members

        /// <summary>
        /// A shared True or False instance can still be changed through the Value setter, which
        /// would affect every holder of that instance.
        /// </summary>
        private bool flag;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Instantiates a boolean object.
        /// </summary>
        public PdfCosBoolean()
        {
            objectType = PdfCosObjectType.Bool;
        }

        /// <summary>
        /// Instantiates a boolean object.
        /// </summary>
        /// <param name="value">Boolean value.</param>
        public PdfCosBoolean(bool value)
            : this()
        {
            this.flag = value;
        }

        #endregion Constructors

        #region Static Members

        private static PdfCosBoolean trueInstance = new PdfCosBoolean(true);
        /// <summary>
        /// Static instance of PdfCosBoolean object.
        /// </summary>
        public static PdfCosBoolean True
        {
            get
            {
                // The field initialiser has already created the instance, so this branch only runs
                // if the field has been set to null.
                if (trueInstance == null)
                {
                    trueInstance = new PdfCosBoolean(true);
                }

                return trueInstance;
            }
        }

        private static PdfCosBoolean falseInstance = new PdfCosBoolean(false);
        /// <summary>
        /// Static instance of PdfCosBoolean object.
        /// </summary>
        public static PdfCosBoolean False
        {
            get
            {
                if (falseInstance == null)
                {
                    falseInstance = new PdfCosBoolean(false);
                }

                return falseInstance;
            }
        }

        #endregion Static Members

        #region Public members

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        public bool Value
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }

        /// <summary>
        /// Returns string representation of the object.
        /// </summary>
        /// <returns>string representation of the object.</returns>
        public override string ToString()
        {
            if (this.flag == true)
            {
                return "true";
            }
            else
            {
                return "false";
            }
        }
        #endregion Public members

        #region PdfCosObject members

        internal override void WriteTo(PdfWriteContext writer, long objectNumber)
        {
            // The literal is written from the flag, so output always matches Value even after a
            // change.
            PdfTokenWriter.WriteText(writer.OutputStream, flag ? "true" : "false");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosBoolean other = objectToMatch as PdfCosBoolean;

            if (other == null)
            {
                return false;
            }

            // Matches any boolean with the same value, whether or not it is the shared instance.
            return other.Value == this.Value;
        }

        internal override PdfCosObject Clone()
        {
            // Returns a new instance rather than a shared one, so changing the copy never affects
            // True or False.
            return new PdfCosBoolean(flag);
        }
        #endregion PdfCosObject members

    }
}
