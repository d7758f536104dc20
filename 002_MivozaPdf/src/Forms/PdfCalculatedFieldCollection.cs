/*
 * Keeps a list of form fields in step with the AcroForm /CO array, the order in which calculated
 * fields are evaluated. Every insert, replace and remove on the collection is repeated at the same
 * index in that array. The constructor makes sure the array exists and LoadFields fills the list
 * from an existing array. Clearing drops the array, and the next insert creates it again.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    public class PdfCalculatedFieldCollection : Collection<PdfField>
    {
        private PdfForm m_form;

        internal PdfCalculatedFieldCollection(PdfForm form)
        {
            m_form = form;
            if (form != null)
            {
                // An existing /CO array is kept as it is. A new empty one is stored only when the
                // entry is missing or is not an array.
                PdfCosArray calcOrderArray = form.AcroForm[Core.PdfNames.CO] as PdfCosArray;
                if (calcOrderArray == null)
                {
                    calcOrderArray = new PdfCosArray();
                    form.AcroForm[Core.PdfNames.CO] = calcOrderArray;
                }
            }
        }

        /// <summary>
        /// Fills the collection with the loaded field of each /CO entry, in the array's order, so
        /// that the indices of the two lists match. The array itself is left as it is.
        /// </summary>
        internal void LoadFields(PdfFieldCollection fields)
        {
            PdfCosArray calcOrderArray = m_form.AcroForm[Core.PdfNames.CO] as PdfCosArray;
            for (int i = 0; i < calcOrderArray.Length; i++)
            {
                for (int j = 0; j < fields.Count; j++)
                {
                    if (fields[j].FieldDictionary == calcOrderArray[i])
                    {
                        // base.InsertItem adds to the list only; calling the override would put
                        // the dictionary into /CO a second time. The break takes the first field
                        // whose dictionary matches, and /CO entries that match no field add
                        // nothing.
                        base.InsertItem(Count, fields[j]);
                        break;
                    }
                }
            }
        }

        protected override void InsertItem(int index, PdfField newItem)
        {
            // Insert and Add ignore a field that is already in the list, and nothing is added to
            // either the list or /CO.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray calcOrderArray = m_form.AcroForm[Core.PdfNames.CO] as PdfCosArray;
                // The array can be missing after ClearItems, so it is created again here.
                if (calcOrderArray == null)
                {
                    calcOrderArray = new PdfCosArray();
                    m_form.AcroForm[Core.PdfNames.CO] = calcOrderArray;
                }
                base.InsertItem(index, newItem);
                calcOrderArray.Insert(index, newItem.FieldDictionary);
            }
        }

        protected override void SetItem(int index, PdfField newItem)
        {
            base.SetItem(index, newItem);
            PdfCosArray calcOrderArray = m_form.AcroForm[Core.PdfNames.CO] as PdfCosArray;
            if (calcOrderArray == null)
            {
                calcOrderArray = new PdfCosArray();
                m_form.AcroForm[Core.PdfNames.CO] = calcOrderArray;
            }
            // Replacing writes the new dictionary at the same index in /CO. Unlike InsertItem, no
            // duplicate check is made.
            calcOrderArray[index] = newItem.FieldDictionary;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            PdfCosArray calcOrderArray = m_form.AcroForm[Core.PdfNames.CO] as PdfCosArray;
            calcOrderArray.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            // Storing null replaces the /CO array; InsertItem and SetItem create a new one on next
            // use.
            m_form.AcroForm[Core.PdfNames.CO] = null;
            base.ClearItems();
        }
    }
}
