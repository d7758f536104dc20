using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents PDF Name Cos object.
    /// </summary>
    public class PdfCosName : PdfCosObject
    {
        #region Members

        private string name;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Instantiates a Name object.
        /// </summary>
        public PdfCosName()
        {
            objectType = PdfCosObjectType.Name;
        }

        /// <summary>
        /// Instantiates a Name object.
        /// </summary>
        /// <param name="value">Name value.</param>
        /// <exception cref="System.ArgumentNullException">Value cannot be null or empty.</exception>
        /// <exception cref="System.ArgumentException">Value must start with "/" character.</exception>
        public PdfCosName(string value)
            : this()
        {
            this.Value = value;
        }

        #endregion Constructors

        #region Public members


        /// <summary>
        /// Gets or sets name value.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Value cannot be null or empty.</exception>
        /// <exception cref="System.ArgumentException">Value must start with "/" character.</exception>
        public string Value
        {
            get
            {
                return name;
            }
            set
            {
                // Both null and empty strings are rejected with ArgumentNullException, so a name
                // always holds at least the leading "/".
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Value cannot be null or empty.");
                }

                // Uses the culture-sensitive StartsWith overload. The slash is kept as part of the
                // stored value.
                if (!value.StartsWith("/"))
                {
                    throw new ArgumentException("PDF names must start with /.");
                }

                this.name = value;
            }
        }

        /// <summary>
        /// Returns string representation of the object.
        /// </summary>
        /// <returns>string representation of the object.</returns>
        public override string ToString()
        {
            return name;
        }

        #endregion Public members

        #region PdfCosObject members

        internal override void WriteTo(PdfWriteContext writer, long objectNumber)
        {
            // The name is passed through an escaping helper before being written, while ToString
            // returns it raw.
            PdfTokenWriter.WriteText(writer.OutputStream, PdfByteUtility.EscapeName(name, true));
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosName other = objectToMatch as PdfCosName;

            if (other == null)
            {
                return false;
            }

            return other.Value == this.Value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosName(name);
        }

        #endregion PdfCosObject members

        #region Object members

        /// <summary>
        /// Determines whether the specified object is equal to the current PdfCosName. Two PdfCosNames are considered equal
        /// if they have same name value.
        /// </summary>
        /// <param name="obj">PdfCosName to check for equality with current object.</param>
        /// <returns>Returns true if specified PdfCosName object is equal to current one.</returns>
        public override bool Equals(object obj)
        {
            PdfCosName other = obj as PdfCosName;

            if (other == null)
            {
                return false;
            }

            // An ordinal-insensitive CompareTo is used, while GetHashCode uses the ordinal hash.
            // Both depend on the same name value, and a PdfCosName is used as a dictionary key.
            return name.CompareTo(other.Value) == 0;
        }

        /// <summary>
        /// Returns hash code for object.
        /// </summary>
        /// <returns>Hash code for object.</returns>
        public override int GetHashCode()
        {
            // Throws if name is null, which happens only when the parameterless constructor was
            // used and Value was never set.
            return name.GetHashCode();
        }

        #endregion Object members
    }
}
