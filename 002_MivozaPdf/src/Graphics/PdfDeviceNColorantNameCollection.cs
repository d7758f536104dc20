/*
 * Keeps a list of colorant name strings in step with a PdfCosArray of name objects. The
 * constructor loads unescaped names from the array, and each insert, replace, remove or clear then
 * changes the list and the array at the same index.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents list of PdfDeviceN colorant names.
    /// </summary>
    public class PdfDeviceNColorantNameCollection : Collection<string>
    {
        private PdfCosArray array;

        internal PdfDeviceNColorantNameCollection(PdfCosArray array)
        {
            this.array = array;

            int a = 0;
            for (int i = 0; i < array.Length; i++)
            {
                PdfCosName name = array.GetElement(i) as PdfCosName;
                if (name != null)
                {
                    string s = PdfByteUtility.UnescapeName(name.Value.Substring(1));
                    // Calls the base method so loading does not insert a second copy into the
                    // array being read.
                    base.InsertItem(a, s);
                    a++;
                }
            }
        }

        protected override void InsertItem(int index, string item)
        {
            base.InsertItem(index, item);
            // Stored names get back the leading slash and escaping that the constructor strips.
            this.array.Insert(index, new PdfCosName("/" + PdfByteUtility.EscapeName(item)));
        }

        protected override void SetItem(int index, string item)
        {
            base.SetItem(index, item);
            this.array[index] = new PdfCosName("/" + PdfByteUtility.EscapeName(item));
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.array.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.array.Clear();
        }
    }
}
