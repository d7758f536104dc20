/*
 * Wraps one field dictionary of a portfolio schema. Every property reads or writes a key of that
 * dictionary directly, so changes reach the file without a separate step.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioAttributeDefinition
    {
        /// <summary>
        /// The integer value of a type is its index here: for example, the third entry, "/N",
        /// matches the enum value 2, so the enum order must follow this table.
        /// </summary>
        private static string[] subtypeNames = new string[] { "/S", "/D", "/N", "/F", "/Desc", "/ModDate", "/CreationDate", "/Size" };
        private PdfCosDictionary dictionary;

        /// <summary>
        /// A new definition gets /Type CollectionField; the internal constructor wraps an existing
        /// dictionary unchanged.
        /// </summary>
        public PdfPortfolioAttributeDefinition()
        {
            dictionary = new PdfCosDictionary();
            dictionary[PdfNames.Type] = PdfNames.CollectionField;
        }

        internal PdfPortfolioAttributeDefinition(PdfCosDictionary obj)
        {
            dictionary = obj;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        public PdfPortfolioAttributeDefinitionType Type
        {
            get
            {
                PdfPortfolioAttributeDefinitionType type = PdfPortfolioAttributeDefinitionType.NoType;
                string subtype = dictionary.GetString("/Subtype", null);
                if (subtype != null)
                {
                    // A subtype not in the table gives index -1, which is cast to the enum as it
                    // stands.
                    int index = Array.IndexOf(subtypeNames, subtype);
                    type = (PdfPortfolioAttributeDefinitionType)index;
                }

                return type;
            }
            set
            {
                // Negative values are rejected; any other value indexes subtypeNames directly.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Type", "Field type cannot be NoType or Unknown.");
                }

                string subtype = subtypeNames[(int)value];
                dictionary[PdfNames.Subtype] = PdfNames.GetMatchingName(subtype);
            }
        }

        public string Name
        {
            get
            {
                return dictionary.GetString("/N", null);
            }
            set
            {
                // An empty name is also rejected, and it raises ArgumentNullException too.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Name", "Name cannot be null or empty.");
                }

                dictionary[PdfNames.N] = new PdfCosString(value);
            }
        }

        public int Order
        {
            get
            {
                // An absent /O reads as 0.
                return dictionary.GetInt("/O", 0);
            }
            set
            {
                dictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        public bool Visible
        {
            get
            {
                // An absent /V reads as true, as does an absent /E for Editable below.
                return dictionary.GetBool("/V", true);
            }
            set
            {
                dictionary[PdfNames.V] = new PdfCosBoolean(value);
            }
        }

        public bool Editable
        {
            get
            {
                return dictionary.GetBool("/E", true);
            }
            set
            {
                dictionary[PdfNames.E] = new PdfCosBoolean(value);
            }
        }

    }
}
