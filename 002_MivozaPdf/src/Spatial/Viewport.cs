using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents a viewport dictionary.
    /// </summary>
    public class PdfViewport
    {
        private PdfCosDictionary cosViewport;
        private PdfStandardRectangle bounds;
        private PdfMeasure measure;
        private PdfPointData pointData;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfViewport"/> class.
        /// </summary>
        public PdfViewport()
        {
            // A new viewport always carries the Viewport type and a zero-sized BBox, so Bounds is
            // never null for instances built here.
            cosViewport = new PdfCosDictionaryContainer();
            cosViewport[PdfNames.Type] = PdfNames.Viewport;
            // Goes through the setter so the BBox entry is written as well as the field.
            Bounds = new PdfStandardRectangle(0, 0, 0, 0);
        }

        internal PdfViewport(PdfCosDictionary cosViewport)
        {
            this.cosViewport = cosViewport;
            // Entries of the wrong type are ignored, leaving the matching field null.
            PdfCosArray cosArray = cosViewport[PdfNames.BBox] as PdfCosArray;
            if (cosArray != null)
            {
                bounds = new PdfStandardRectangle();
                bounds.CosArray = cosArray;
            }

            PdfCosDictionary cosMeasure = cosViewport[PdfNames.Measure] as PdfCosDictionary;
            if (cosMeasure != null)
            {
                // The measure subtype is resolved by PdfMeasure.Create, not by this class.
                measure = PdfMeasure.ShowFunction(cosMeasure);
            }

            PdfCosDictionary cosPointData = cosViewport[PdfNames.PtData] as PdfCosDictionary;
            if (cosPointData != null)
            {
                pointData = new PdfPointData(cosPointData);
            }
        }

        internal PdfCosDictionary CosViewport
        {
            get
            {
                return cosViewport;
            }
        }

        /// <summary>
        /// Gets or sets the bounds.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">value can not be null.</exception>
        public PdfStandardRectangle Bounds
        {
            get
            {
                return bounds;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Bounds");
                }

                bounds = value;
                // The rectangle's CosArray is shared with the dictionary, so later changes to the
                // rectangle reach the BBox entry.
                cosViewport[PdfNames.BBox] = bounds.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return cosViewport.GetKeyValueAsString(PdfNames.Name, null);
            }

            set
            {
                // Null removes the Name entry instead of storing an empty string.
                if (value != null)
                {
                    cosViewport[PdfNames.Name] = new PdfCosString(value);
                }
                else
                {
                    cosViewport[PdfNames.Name] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the measure.
        /// </summary>
        public PdfMeasure Measure
        {
            get
            {
                return measure;
            }

            set
            {
                measure = value;
                if (measure != null)
                {
                    // Stores the measure's own dictionary, so edits through the measure object are
                    // seen here.
                    cosViewport[PdfNames.Measure] = measure.CosDictionary;
                }
                else
                {
                    cosViewport[PdfNames.Measure] = null;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the point data.
        /// </summary>
        public PdfPointData PointData
        {
            get
            {
                return pointData;
            }
            
            set
            {
                pointData = value;
                if (pointData != null)
                {
                    // Stores the point data's own dictionary; null removes PtData.
                    cosViewport[PdfNames.PtData] = pointData.CosDictionary;
                }
                else
                {
                    cosViewport[PdfNames.PtData] = null;
                }
            }
        }
    }

    /// <summary>
    /// Represents a collection of the <see cref="Mivoza.Pdf.Spatial.PdfViewport"/> instances.
    /// </summary>
    public class PdfViewportCollection : Collection<PdfViewport>
    {
        private PdfCosArray cosViewportCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfViewportCollection"/> class.
        /// </summary>
        public PdfViewportCollection()
        {
            cosViewportCollection = new PdfCosArray();
        }

        internal PdfViewportCollection(PdfCosArray cosViewportCollection)
        {
            this.cosViewportCollection = cosViewportCollection;
            // Non-dictionary entries are skipped, so collection indexes can fall behind array
            // indexes when the array mixes types.
            for (int i = 0; i < cosViewportCollection.Length; i++)
            {
                PdfCosDictionary cosViewport = cosViewportCollection[i] as PdfCosDictionary;
                if (cosViewport != null)
                {
                    var viewport = new PdfViewport(cosViewport);
                    // The base insert is called directly so the existing array entry is not
                    // inserted a second time.
                    base.InsertItem(this.Count, viewport);
                }
            }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return cosViewportCollection;
            }
        }

        /// <summary>
        /// Surrogate insert method.
        /// </summary>
        /// <param name="index">Index to insert viewport at.</param>
        /// <param name="newViewport">Viewport to insert in collection.</param>
        protected override void InsertItem(int index, PdfViewport newViewport)
        {
            base.InsertItem(index, newViewport);
            // Prevents a duplicate when a viewport whose dictionary is already in the array is
            // added again; the wrapper is still added to the list.
            if (cosViewportCollection.IndexOf(newViewport.CosViewport) == -1) // check if not already inserted
            {
                // Uses the list index for the array, which matches only while both hold the same
                // items in the same order.
                cosViewportCollection.Insert(index, newViewport.CosViewport);
            }
        }

        /// <summary>
        /// Surrogate set method.
        /// </summary>
        /// <param name="index">Index to set viewport at.</param>
        /// <param name="viewport">Viewport to set.</param>
        protected override void SetItem(int index, PdfViewport viewport)
        {
            // The replaced viewport's dictionary is swapped for the new one at its array position.
            PdfViewport oldViewport = Items[index];
            base.SetItem(index, viewport);
            int cosIndex = cosViewportCollection.IndexOf(oldViewport.CosViewport);
            if (cosIndex != -1)
            {
                cosViewportCollection.Remove(oldViewport.CosViewport);
                cosViewportCollection.Insert(cosIndex, viewport.CosViewport);
            }
        }

        /// <summary>
        /// Surrogate remove method.
        /// </summary>
        /// <param name="index">Index of viewport to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The viewport is captured before removal so its dictionary can be found and removed
            // from the array.
            PdfViewport removedViewport = Items[index];
            base.RemoveItem(index);
            // Removes by dictionary, not by index, since the two indexes can differ.
            cosViewportCollection.Remove(removedViewport.CosViewport);
        }
        
        /// <summary>
        /// Surrogate clear method.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            cosViewportCollection.Clear();
        }
    }
}
