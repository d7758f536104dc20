using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents PDF Array object.
    /// </summary>
    public class PdfCosArray : PdfCosObject
    {
        #region Members

        /// <summary>
        /// Set by every mutator below and cleared only through the IsModified setter or SetModified, so
        /// a fresh array always reports itself as modified.
        /// </summary>
        private bool modified;

        private List<PdfCosObject> elements;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Instantiates PdfCosArray object.
        /// </summary>
        public PdfCosArray() : this(new List<PdfCosObject>())
        {
        }

        /// <summary>
        /// Instantiates PdfCosArray object.
        /// </summary>
        /// <param name="items">Items to initialize PdfCosArray object.</param>
        /// <exception cref="System.ArgumentNullException">item cannot be null.</exception>
        internal PdfCosArray(List<PdfCosObject> items)
        {
            // The list is adopted as is rather than copied, so the caller must not keep changing
            // it after handing it over.
            if (items == null)
            {
                throw new ArgumentNullException("Items cannot be null");
            }

            elements = items;
            // A newly built array starts out modified, so it counts as changed until
            // SetModified(false) clears the flag.
            modified = true;
            base.objectType = PdfCosObjectType.Array;
        }

        /// <summary>
        /// Instantiates PdfCosArray object.
        /// </summary>
        /// <param name="items">Items to initialize PdfCosArray object.</param>
        /// <exception cref="System.ArgumentNullException">item cannot be null.</exception>
        internal PdfCosArray(double[] items): this()
        {
            if (items == null)
            {
                throw new ArgumentNullException("Items cannot be null");
            }
            // Each value becomes its own PdfCosNumber in input order; an empty input leaves an
            // empty array.
            for (int i = 0; i < items.Length; i++)
            {
                elements.Add(new PdfCosNumber(items[i]));
            }
        }
        
        /// <summary>
        /// Instantiates PdfCosArray object.
        /// </summary>
        /// <param name="items">Items to initialize PdfCosArray object.</param>
        /// <exception cref="System.ArgumentNullException">item cannot be null.</exception>
        internal PdfCosArray(int[] items): this()
        {
            if (items == null)
            {
                throw new ArgumentNullException("Items cannot be null");
            }
            for (int i = 0; i < items.Length; i++)
            {
                elements.Add(new PdfCosNumber(items[i]));
            }
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// True when this array or any nested dictionary or array is modified. The search stops at
        /// the first modified element, and other element types are never checked.
        /// </summary>
        internal bool IsModified
        {
            get
            {
                // A modified array answers at once without walking its children.
                if (modified)
                {
                    return modified;
                }
                for (int i = 0; i < elements.Count; i++)
                {
                    PdfCosDictionary dictionary = elements[i] as PdfCosDictionary;
                    // The element is tested both by cast and by its reported Type, so an object
                    // that casts to PdfCosDictionary but reports another type is skipped,
                    // including the array check below.
                    if (dictionary != null && dictionary.Type == PdfCosObjectType.Dictionary)
                    {
                        if (dictionary.IsModified)
                        {
                            return dictionary.IsModified;
                        }
                    }
                    else
                    {
                        PdfCosArray array = elements[i] as PdfCosArray;
                        if (array != null)
                        {
                            if (array.IsModified)
                            {
                                return array.IsModified;
                            }
                        }
                    }
                }
               
                return false;
            }
            // Setting the value touches only this array's own flag. SetModified applies the flag to
            // nested dictionaries and arrays as well.
            set
            {
                modified = value;
            }
        }

        /// <summary>
        /// Applies the flag to this array and, recursively, to every nested dictionary and array.
        /// Other element types are left alone.
        /// </summary>
        internal void SetModified(bool isModified)
        {
            this.modified = isModified;
            for (int i = 0; i < elements.Count; i++)
            {
                PdfCosDictionary dictionary = elements[i] as PdfCosDictionary;
                if (dictionary != null)
                {
                    dictionary.SetModified(isModified);
                }
                else
                {
                    PdfCosArray array = elements[i] as PdfCosArray;
                    if (array != null)
                    {
                        array.SetModified(isModified);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the number of elements in array.
        /// </summary>
        public int Length
        {
            get
            {
                return this.elements.Count;
            }
        }

        /// <summary>
        /// Reading does not change the modified flag. Writing an element sets it, and null is not
        /// rejected here.
        /// </summary>
        public PdfCosObject this[int index]
        {
            get
            {
                if (index < 0 || index >= elements.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return elements[index];
            }
            set
            {
                if (index < 0 || index >= elements.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                // The slot is replaced directly, with no null check, unlike Add and Insert.
                elements[index] = value;

                modified = true;
            }
        }
        
        /// <summary>
        /// Add object to the end of list.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <exception cref="System.ArgumentNullException">item cannot be null.</exception>
        public void Add(PdfCosObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }

            elements.Add(item);

            modified = true;
        }

        /// <summary>
        /// Inserts an object to the array at the specified index.
        /// </summary>
        public void Insert(int index, PdfCosObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }

            // The index is passed to List.Insert unchecked, so an index outside 0..Length throws
            // ArgumentOutOfRangeException from the list itself.
            elements.Insert(index, item);

            modified = true;
        }

        /// <summary>
        /// Removes all objects from the array.
        /// </summary>
        public void Clear()
        {
            // Like the other mutators, this sets the modified flag, so clearing alone
            // makes IsModified report true.
            elements.Clear();

            modified = true;
        }

        /// <summary>
        /// Removes the one element at the specified index of the array.
        /// </summary>
        /// <param name="index">index of the element to remove.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">index is less than 0 or grater than or equal to array length.</exception>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= elements.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            elements.RemoveAt(index);

            modified = true;
        }

        /// <summary>
        /// Removes specified object from the array.
        /// </summary>
        /// <param name="obj">Object to remove.</param>
        public void Remove(PdfCosObject obj)
        {
            // Removal goes through the list's equality rules, so only the first matching element
            // is removed. The modified flag is set even when nothing was found.
            this.elements.Remove(obj);

            modified = true;
        }

        /// <summary>
        /// Returns index of specified object in the array.
        /// </summary>
        /// <param name="obj">Object to search.</param>
        /// <returns>Index of specified object in the array. -1 if not found.</returns>
        public int IndexOf(PdfCosObject obj)
        {
            return this.elements.IndexOf(obj);
        }

        /// <summary>
        /// Bounds-checked element access that leaves the modified flag alone.
        /// </summary>
        internal PdfCosObject GetElement(int index)
        {
            if (index < 0 || index >= elements.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return elements[index];
        }

        public double GetElementAsNumber(int index)
        {
            PdfCosNumber number = this.GetElement(index) as PdfCosNumber;
            if (number == null)
            {
                // An element that is not a number reads as 0 rather than throwing. An index out of
                // range still throws.
                return 0;
            }

            return number.Value;
        }

        internal int GetElementAsInt(int index)
        {
            PdfCosNumber number = this.GetElement(index) as PdfCosNumber;
            if (number == null)
            {
                return 0;
            }

            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (int)number.Value;
        }

        public string GetElementAsString(int index)
        {
            PdfCosObject element = this.GetElement(index);

            // Containers render through their own ToString, so they do not get the "n 0 R" form
            // that this array's ToString uses.
            return element == null ? null : element.ToString();
        }

        public bool GetElementAsBool(int index)
        {
            PdfCosBoolean boolean = this.GetElement(index) as PdfCosBoolean;
            if (boolean == null)
            {
                // An element that is not a boolean reads as false.
                return false;
            }

            return boolean.Value;
        }

        /// <summary>
        /// Every element must be a PdfCosNumber. Any other element makes number null, and reading
        /// Value then throws NullReferenceException. Each value is truncated, so 3.7 becomes 3.
        /// </summary>
        internal int[] ToIntArray()
        {
            int[] result = new int[this.elements.Count];
            for (int i = 0; i < result.Length; i++)
            {
                PdfCosNumber number = this.elements[i] as PdfCosNumber;
                result[i] = (int)number.Value;
            }
            return result;
        }

        /// <summary>
        /// Elements that are not numbers leave 0 at their position, so the result always has Length
        /// entries.
        /// </summary>
        internal double[] ToDoubleArray()
        {
            double[] result = new double[this.elements.Count];
            for (int i = 0; i < result.Length; i++)
            {
                PdfCosNumber number = this.elements[i] as PdfCosNumber;
                if (number != null)
                {
                    result[i] = number.Value;
                }
            }
            return result;
        }

        #endregion Public methods

        #region PdfCosObject members
        /// <summary>
        /// Containers are written as indirect references. Each reference is followed by a trailing
        /// space, and so is every other element, for example "[1 0 R 5 ]".
        /// </summary>
        internal override void WriteTo(PdfWriteContext writer, long objectNumber)
        {
            PdfTokenWriter.WriteText(writer.OutputStream, "[");

            for (int i = 0; i < elements.Count; i++)
            {
                PdfCosDictionaryContainer container = elements[i] as PdfCosDictionaryContainer;
                if (container != null)
                {
                    // Only the object number is written here. The generation is always 0, and the
                    // "0 R " string supplies it along with the separator.
                    PdfTokenWriter.WriteInteger(writer.OutputStream, container.ObjectNumber);
                    PdfTokenWriter.WriteText(writer.OutputStream, "0 R ");
                }
                else
                {
                    elements[i].WriteTo(writer, objectNumber);
                    PdfTokenWriter.WriteText(writer.OutputStream, " ");
                }
            }

            PdfTokenWriter.WriteText(writer.OutputStream, "]");
        }

        /// <summary>
        /// Releases each child first and then empties the list, so the array is left with no
        /// elements.
        /// </summary>
        internal override void ClearContents()
        {
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].ClearContents();
            }

            elements.Clear();
        }

        /// <summary>
        /// Copies deeply: each element's own Clone result is added, so nested objects
        /// are copied and not shared.
        /// </summary>
        internal override PdfCosObject Clone()
        {
            PdfCosArray copy = new PdfCosArray();

            for (int i = 0; i < elements.Count; i++)
            {
                copy.Add(elements[i].Clone());
            }

            return copy;
        }

        /// <summary>
        /// Matches only arrays of the same length whose elements match pairwise in order. Two empty
        /// arrays match.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosArray other = objectToMatch as PdfCosArray;

            if (other == null)
            {
                return false;
            }

            if (other.Length != this.Length)
            {
                return false;
            }

            for (int i = 0; i < this.Length; i++)
            {
                PdfCosObject otherItem = other.GetElement(i);
                PdfCosObject item = this.GetElement(i);

                if (!item.IsLogicalMatch(otherItem))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns string representation of the object.
        /// </summary>
        /// <returns>string representation of the object.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("[");
            for (int i = 0; i < elements.Count; i++)
            {
                PdfCosDictionaryContainer container = elements[i] as PdfCosDictionaryContainer;
                if (container != null)
                {
                    // A container with no object number yet falls back to LoadedObjectNumber as its
                    // reference number.
                    builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} 0 R ", container.ObjectNumber != 0 ? container.ObjectNumber : container.LoadedObjectNumber);
                }
                else
                {
                    builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} ", elements[i].ToString());
                }
            }

            builder.Append("]");

            return builder.ToString();
        }

        #endregion PdfCosObject members
    }
}
