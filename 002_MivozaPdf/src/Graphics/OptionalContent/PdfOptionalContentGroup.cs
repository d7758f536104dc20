/*
 * Models PDF optional content (layers) as wrappers over COS dictionaries and arrays, so that every
 * edit made through the objects is written into the document structure. A group wraps one group
 * dictionary, and its visibility, print and export states are read from and written to the Usage
 * subdictionary on each access. Default state and lock are plain fields, filled in from outside. A
 * group list mirrors one COS array and keeps it in step on insert, replace, remove and clear. The
 * properties object builds or loads the OCGs array and the ON, OFF and Locked arrays of the
 * default configuration, each behind its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// One optional content group. The Usage-backed states are read live from the dictionary, so
    /// two wrappers over one dictionary see each other's changes, while DefaultState and Locked are
    /// held only in this object.
    /// </summary>
    public class PdfOptionalContentGroup
    {
        /// <summary>
        /// The group dictionary, which group lists also use as the identity of this group when
        /// searching their COS arrays.
        /// </summary>
        PdfCosDictionary cosOCGDictionary;
        String _resourceKey;
        /// <summary>
        /// Not written to the dictionary by this class; a loaded group starts at None and is set to
        /// On or Off by PdfOptionalContentProperties from the ON and OFF arrays.
        /// </summary>
        PdfOptionalContentGroupDefaultState _optionalContentGroupDefaultState;
        Boolean _locked;
        public PdfOptionalContentGroup()
        {
            // A new group gets a unique key such as "/OCG_" followed by 32 hex digits; the "N"
            // format drops the hyphens.
            _resourceKey = "/OCG_" + Guid.NewGuid().ToString("N");
            // Only the Type entry is written here; Name and Usage are added later by the property
            // setters.
            cosOCGDictionary = new PdfCosDictionaryContainer();
            cosOCGDictionary[PdfNames.Type] = PdfNames.OCG;
            _optionalContentGroupDefaultState = PdfOptionalContentGroupDefaultState.On;
            _locked = false;
        }
        /// <summary>
        /// The loading constructor leaves the resource key unset and Locked false, and sets
        /// DefaultState to None until the properties object reads the ON and OFF arrays.
        /// </summary>
        internal PdfOptionalContentGroup(PdfCosDictionary cosOCGDictionary)
        {
            this.cosOCGDictionary = cosOCGDictionary;
            this._optionalContentGroupDefaultState = PdfOptionalContentGroupDefaultState.None;
        }
        internal PdfCosDictionary CosDictionary
        {
            get { return cosOCGDictionary; }
            set { cosOCGDictionary = value; }
        }
        internal String ResourceKey
        {
            get { return _resourceKey; }
            set { _resourceKey = value; }
        }
        public String Name
        {
            get 
            {
                // Returns null when the dictionary has no Name entry.
                return cosOCGDictionary.GetString("/Name", null);
            }
            set
            {
                // Both null and the empty string are rejected, so a group cannot be given a blank
                // name through this setter.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name");
                }
                cosOCGDictionary[PdfNames.Name] = new PdfCosString(value);
            }
        }
        /// <summary>
        /// Changing this value does not edit any ON or OFF array; those arrays are filled only
        /// through the properties object's lists.
        /// </summary>
        public PdfOptionalContentGroupDefaultState DefaultState
        {
            get { return _optionalContentGroupDefaultState; }
            set
            {
                _optionalContentGroupDefaultState = value;
            }
        }
        /// <summary>
        /// Like DefaultState, this is held in memory only, and a loaded group gets true only when
        /// its dictionary is in the Locked array.
        /// </summary>
        public Boolean Locked
        {
            get { return _locked; }
            set { _locked = value; }
        }

        /// <summary>
        /// Usage /View /ViewState decides the result: /ON gives AlwaysVisible, /OFF gives
        /// NeverVisible, and a missing Usage, View or ViewState entry, or any other value, gives
        /// VisibleWhenOn.
        /// </summary>
        public PdfOptionalContentGroupVisibilityState VisibilityState
        {
            get 
            {
                PdfOptionalContentGroupVisibilityState visibilityState = PdfOptionalContentGroupVisibilityState.VisibleWhenOn;
                PdfCosDictionary cosUsageDictionary = cosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
                if (cosUsageDictionary != null)
                {
                    PdfCosDictionary cosViewDictionary = cosUsageDictionary[PdfNames.View] as PdfCosDictionary;
                    if (cosViewDictionary != null)
                    {
                        // Names are read back in their slash form, so the comparisons below are
                        // against "/ON" and "/OFF".
                        String viewState = cosViewDictionary.GetString("/ViewState", "");
                        if (viewState == "/ON")
                        {
                            visibilityState = PdfOptionalContentGroupVisibilityState.AlwaysVisible;
                        }
                        else if (viewState == "/OFF")
                        {
                            visibilityState = PdfOptionalContentGroupVisibilityState.NeverVisible;
                        }
                    }
                }
                return visibilityState;
            }
            set
            {
                // Setting the current value is a no-op, so no empty Usage or View dictionary is
                // created just by assigning the default.
                if (value != this.VisibilityState)
                {
                    PdfCosDictionary cosUsageDictionary = cosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
                    if (cosUsageDictionary == null)
                    {
                        // When Usage is missing the getter reports VisibleWhenOn, so the equality
                        // check above has already returned for that value; a new Usage dictionary
                        // is added only for the two explicit states.
                        if (value == PdfOptionalContentGroupVisibilityState.AlwaysVisible || value == PdfOptionalContentGroupVisibilityState.NeverVisible)
                        {
                            cosUsageDictionary = new PdfCosDictionary();
                            cosOCGDictionary[PdfNames.Usage] = cosUsageDictionary;
                        }
                    }
                    // Going back to VisibleWhenOn clears the View entry but keeps the Usage
                    // dictionary, which may still hold Print or Export settings.
                    if (value == PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
                    {
                        cosUsageDictionary[PdfNames.View] = null;
                        return;
                    }
                    PdfCosDictionary cosViewDictionary = cosUsageDictionary[PdfNames.View] as PdfCosDictionary;
                    if (cosViewDictionary == null)
                    {
                        cosViewDictionary = new PdfCosDictionary();
                        cosUsageDictionary[PdfNames.View] = cosViewDictionary;
                    }
                    // The existing View dictionary is reused, so other keys in it are kept; for
                    // example NeverVisible writes /ViewState /OFF.
                    cosViewDictionary[PdfNames.ViewState] = value == PdfOptionalContentGroupVisibilityState.AlwaysVisible ? PdfNames.ON : PdfNames.OFF;
                }
            }
        }

        /// <summary>
        /// Same pattern as VisibilityState, using Usage /Print /PrintState and defaulting to
        /// PrintWhenVisible.
        /// </summary>
        public PdfOptionalContentGroupPrintState PrintState
        {
            get
            {
                PdfOptionalContentGroupPrintState printState = PdfOptionalContentGroupPrintState.PrintWhenVisible;
                PdfCosDictionary cosUsageDictionary = cosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
                if (cosUsageDictionary != null)
                {
                    PdfCosDictionary cosPrintDictionary = cosUsageDictionary[PdfNames.Print] as PdfCosDictionary;
                    if (cosPrintDictionary != null)
                    {
                        String printStateValue = cosPrintDictionary.GetString("/PrintState", "");
                        if (printStateValue == "/ON")
                        {
                            printState = PdfOptionalContentGroupPrintState.AlwaysPrint;
                        }
                        else if (printStateValue == "/OFF")
                        {
                            printState = PdfOptionalContentGroupPrintState.NeverPrint;
                        }
                    }
                }
                return printState;
            }
            set
            {
                // The early return on an unchanged value also means Usage is never missing when
                // PrintWhenVisible reaches the clearing step below.
                if (value != this.PrintState)
                {
                    PdfCosDictionary cosUsageDictionary = cosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
                    if (cosUsageDictionary == null)
                    {
                        if (value == PdfOptionalContentGroupPrintState.AlwaysPrint || value == PdfOptionalContentGroupPrintState.NeverPrint)
                        {
                            cosUsageDictionary = new PdfCosDictionary();
                            cosOCGDictionary[PdfNames.Usage] = cosUsageDictionary;
                        }
                    }
                    if (value == PdfOptionalContentGroupPrintState.PrintWhenVisible)
                    {
                        cosUsageDictionary[PdfNames.Print] = null;
                        return;
                    }
                    PdfCosDictionary cosPrintDictionary = cosUsageDictionary[PdfNames.Print] as PdfCosDictionary;
                    if (cosPrintDictionary == null)
                    {
                        cosPrintDictionary = new PdfCosDictionary();
                        cosUsageDictionary[PdfNames.Print] = cosPrintDictionary;
                    }
                    cosPrintDictionary[PdfNames.PrintState] = value == PdfOptionalContentGroupPrintState.AlwaysPrint ? PdfNames.ON : PdfNames.OFF;
                }
            }
        }

        /// <summary>
        /// Same pattern again, using Usage /Export /ExportState and defaulting to
        /// ExportWhenVisible.
        /// </summary>
        public PdfOptionalContentGroupExportState ExportState
        {
            get
            {
                PdfOptionalContentGroupExportState exportState = PdfOptionalContentGroupExportState.ExportWhenVisible;
                PdfCosDictionary cosUsageDictionary = cosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
                if (cosUsageDictionary != null)
                {
                    PdfCosDictionary cosExportDictionary = cosUsageDictionary[PdfNames.Export] as PdfCosDictionary;
                    if (cosExportDictionary != null)
                    {
                        String exportStateValue = cosExportDictionary.GetString("/ExportState", "");
                        if (exportStateValue == "/ON")
                        {
                            exportState = PdfOptionalContentGroupExportState.AlwaysExport;
                        }
                        else if (exportStateValue == "/OFF")
                        {
                            exportState = PdfOptionalContentGroupExportState.NeverExport;
                        }
                    }
                }
                return exportState;
            }
            set
            {
                if (value != this.ExportState)
                {
                    PdfCosDictionary cosUsageDictionary = cosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
                    if (cosUsageDictionary == null)
                    {
                        if (value == PdfOptionalContentGroupExportState.AlwaysExport || value == PdfOptionalContentGroupExportState.NeverExport)
                        {
                            cosUsageDictionary = new PdfCosDictionary();
                            cosOCGDictionary[PdfNames.Usage] = cosUsageDictionary;
                        }
                    }
                    if (value == PdfOptionalContentGroupExportState.ExportWhenVisible)
                    {
                        cosUsageDictionary[PdfNames.Export] = null;
                        return;
                    }

                    PdfCosDictionary cosExportDictionary = cosUsageDictionary[PdfNames.Export] as PdfCosDictionary;
                    if (cosExportDictionary == null)
                    {
                        cosExportDictionary = new PdfCosDictionary();
                        cosUsageDictionary[PdfNames.Export] = cosExportDictionary;
                    }
                    cosExportDictionary[PdfNames.ExportState] = value == PdfOptionalContentGroupExportState.AlwaysExport ? PdfNames.ON : PdfNames.OFF;
                }
            }
        }
    }
    /// <summary>
    /// A public list of groups that callers cannot shrink. Inserting and replacing work only while
    /// the internal AllowAddRemoveItem flag is on.
    /// </summary>
    public class PdfOptionalContentGroupCollection : System.Collections.ObjectModel.Collection<PdfOptionalContentGroup>
    {
        Boolean _allowAddRemoveItem;
        internal PdfOptionalContentGroupCollection()
        {
            _allowAddRemoveItem = false;
        }
        internal Boolean AllowAddRemoveItem
        {
            get { return _allowAddRemoveItem; }
            set { _allowAddRemoveItem = value; }
        }

        /// <summary>
        /// Add and Insert both come through here, so once code inside the library turns the flag
        /// off, callers cannot add groups.
        /// </summary>
        protected override void InsertItem(int index, PdfOptionalContentGroup item)
        {
            if (!_allowAddRemoveItem)
            {
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            }
            base.InsertItem(index, item);
        }
        protected override void SetItem(int index, PdfOptionalContentGroup item)
        {
            if (!_allowAddRemoveItem)
            {
                throw new NotSupportedException("Optional content groups cannot be inserted in the collection.");
            }
            base.SetItem(index, item);
        }

        /// <summary>
        /// Remove, RemoveAt and Clear throw whatever the flag says; the flag controls only
        /// inserting and replacing.
        /// </summary>
        protected override void ClearItems()
        {
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }
        protected override void RemoveItem(int index)
        {
            throw new NotSupportedException("Optional content groups cannot be removed.");
        }
    }
    /// <summary>
    /// A collection mirrored by a COS array of group dictionaries. Every change to the list is also
    /// made to the array; a replaced or removed group is found in the array by its dictionary, since
    /// a loaded ON, OFF or Locked array may order the groups differently from the list.
    /// </summary>
    class PdfOptionalContentGroupList : System.Collections.ObjectModel.Collection<PdfOptionalContentGroup>
    {
        PdfCosArray cosOCGArray;
        /// <summary>
        /// The empty constructor starts with a new array that is not linked to any dictionary; the
        /// properties object links it, or swaps in a loaded array through CosOCGArray.
        /// </summary>
        internal PdfOptionalContentGroupList()
        {
            this.cosOCGArray = new PdfCosArray();
        }
        /// <summary>
        /// Reads the OCGs array of an OCProperties dictionary, and creates and stores an empty one
        /// if it is missing, so the list always has a live array.
        /// </summary>
        internal PdfOptionalContentGroupList(PdfCosDictionary cosOCPropertiesDictionary)
        {
            cosOCGArray = cosOCPropertiesDictionary[PdfNames.OCGs] as PdfCosArray;
            if (cosOCGArray == null)
            {
                cosOCGArray = new PdfCosArray();
                cosOCPropertiesDictionary[PdfNames.OCGs] = cosOCGArray;
            }
            // Entries that are not dictionaries are skipped, so the list may be shorter than the
            // array, and list indexes can differ from array indexes.
            for (Int32 i = 0; i < cosOCGArray.Length; i++)
            {
                PdfCosDictionary cosOCGDictionary = cosOCGArray[i] as PdfCosDictionary;
                if (cosOCGDictionary != null)
                {
                    PdfOptionalContentGroup ocg = new PdfOptionalContentGroup(cosOCGDictionary);
                    // The base method is called directly so that loading does not write each
                    // dictionary back into the array it came from.
                    base.InsertItem(base.Count, ocg);
                }
            }
        }

        internal PdfCosArray CosOCGArray
        {
            get { return cosOCGArray; }
            set { cosOCGArray = value; }
        }
        /// <summary>
        /// A group already in the list is not added twice, and a dictionary already in the array is
        /// not written twice; this lets a loaded array be wrapped and its groups added without
        /// duplicating entries.
        /// </summary>
        protected override void InsertItem(int index, PdfOptionalContentGroup newItem)
        {
            if (base.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
            if (cosOCGArray.IndexOf(newItem.CosDictionary) == -1)
            {
                // The list index is used as the array position when it fits; for example inserting
                // at 3 into an array of length 2 appends instead.
                if (index > cosOCGArray.Length)
                {
                    cosOCGArray.Add(newItem.CosDictionary);
                }
                else
                {
                    cosOCGArray.Insert(index, newItem.CosDictionary);
                }
            }
        }
        protected override void SetItem(int index, PdfOptionalContentGroup newItem)
        {
            // The array slot is looked up by the old group's dictionary before it is replaced in
            // the list, because the two may be ordered differently.
            Int32 cosIndex = cosOCGArray.IndexOf(this[index].CosDictionary);
            base.SetItem(index, newItem);
            cosOCGArray[cosIndex] = newItem.CosDictionary;
        }
        protected override void RemoveItem(int index)
        {
            // The dictionary is captured first, because after the base removal this index points
            // at a different group.
            PdfCosDictionary cosOCGDictionary = this[index].CosDictionary;
            base.RemoveItem(index);
            cosOCGArray.Remove(cosOCGDictionary);
        }
        protected override void ClearItems()
        {
            base.ClearItems();
            cosOCGArray.Clear();
        }
        /// <summary>
        /// The group is found in the list by its dictionary, since the array may order the groups
        /// differently or hold entries that are not groups.
        /// </summary>
        internal PdfOptionalContentGroup GetOptionalContentGroupForCosObject(PdfCosObject cosOCG)
        {
            PdfOptionalContentGroup ocg = null;
            // A COS object not present in this list's array gives null, even if a group wrapping
            // it exists elsewhere.
            Int32 index = cosOCGArray.IndexOf(cosOCG);
            if (index != -1)
            {
                ocg = this.FirstOrDefault(group => group.CosDictionary == cosOCG);
            }
            return ocg;
        }
    }
    /// <summary>
    /// The OCProperties dictionary with one group list for OCGs and one each for the default
    /// configuration's ON, OFF and Locked arrays. The group lists share those arrays, so adding a
    /// group to one of them writes its dictionary into the matching array.
    /// </summary>
    public class PdfOptionalContentProperties
    {
        PdfCosDictionary cosOCPropertiesDictionary;
        PdfOptionalContentGroupList optionalContentGroupList;
        PdfOptionalContentGroupList enabledOptionalContentGroupList;
        PdfOptionalContentGroupList disabledOptionalContentGroupList;
        PdfOptionalContentGroupList lockedOptionalContentGroupList;
        PdfOptionalContentDisplayTree _optionalContentDisplayTree;
        /// <summary>
        /// Builds a new OCProperties dictionary: an empty OCGs array, and a D dictionary holding a
        /// Name and empty ON, OFF and Locked arrays, each owned by its own list.
        /// </summary>
        public PdfOptionalContentProperties()
        {
            this.cosOCPropertiesDictionary = new PdfCosDictionaryContainer();
            this.optionalContentGroupList = new PdfOptionalContentGroupList();
            this.cosOCPropertiesDictionary[PdfNames.OCGs] = this.optionalContentGroupList.CosOCGArray;
            PdfCosDictionary cosdDictionary = new PdfCosDictionary();
            cosdDictionary[PdfNames.Name] = new PdfCosString("MIVOZA.PDF:OptionalContent");
            this.enabledOptionalContentGroupList = new PdfOptionalContentGroupList();
            cosdDictionary[PdfNames.ON] = this.enabledOptionalContentGroupList.CosOCGArray;
            this.disabledOptionalContentGroupList = new PdfOptionalContentGroupList();
            cosdDictionary[PdfNames.OFF] = this.disabledOptionalContentGroupList.CosOCGArray;
            this.lockedOptionalContentGroupList = new PdfOptionalContentGroupList();
            cosdDictionary[PdfNames.Locked] = this.lockedOptionalContentGroupList.CosOCGArray;
            // D is stored only after its arrays are in place, and all four arrays are the same
            // objects the lists write into.
            this.cosOCPropertiesDictionary[PdfNames.D] = cosdDictionary;
            _optionalContentDisplayTree = new PdfOptionalContentDisplayTree();
        }
        /// <summary>
        /// Wraps a loaded OCProperties dictionary and adds any missing D, ON, OFF, Locked or Order
        /// entries as empty containers, so later edits always have an array to write into.
        /// </summary>
        internal PdfOptionalContentProperties(PdfCosDictionary cosOCPropertyDictionary)
        {
            this.cosOCPropertiesDictionary = cosOCPropertyDictionary;
            this.optionalContentGroupList = new PdfOptionalContentGroupList(cosOCPropertyDictionary);
            PdfCosDictionary cosDDictionary = cosOCPropertyDictionary[PdfNames.D] as PdfCosDictionary;
            if (cosDDictionary == null)
            {
                cosDDictionary = new PdfCosDictionary();
                cosOCPropertyDictionary[PdfNames.D] = cosDDictionary;
            }
            // Records whether ON was missing, because in that case every group is treated as on
            // below.
            Boolean arrayNotFound = false;
            PdfCosArray cosONGroupArray = cosDDictionary[PdfNames.ON] as PdfCosArray;

            if (cosONGroupArray == null)
            {
                cosONGroupArray = new PdfCosArray();
                cosDDictionary[PdfNames.ON] = cosONGroupArray;
                arrayNotFound = true;
            }
            // The list is created empty and then pointed at the loaded array, so it starts with no
            // groups while the array keeps its entries; the loop below fills the list without
            // writing duplicates into the array.
            this.enabledOptionalContentGroupList = new PdfOptionalContentGroupList();
            this.enabledOptionalContentGroupList.CosOCGArray = cosONGroupArray;


            PdfCosArray cosOFFGroupArray = cosDDictionary[PdfNames.OFF] as PdfCosArray;
            if (cosOFFGroupArray == null)
            {
                cosOFFGroupArray = new PdfCosArray();
                cosDDictionary[PdfNames.OFF] = cosOFFGroupArray;
            }
            this.disabledOptionalContentGroupList = new PdfOptionalContentGroupList();
            this.disabledOptionalContentGroupList.CosOCGArray = cosOFFGroupArray;

            PdfCosArray cosLockedGroupArray = cosDDictionary[PdfNames.Locked] as PdfCosArray;
            if (cosLockedGroupArray == null)
            {
                cosLockedGroupArray = new PdfCosArray();
                cosDDictionary[PdfNames.Locked] = cosLockedGroupArray;
            }
            this.lockedOptionalContentGroupList = new PdfOptionalContentGroupList();
            this.lockedOptionalContentGroupList.CosOCGArray = cosLockedGroupArray;

            // Each group in OCGs is matched against the three arrays by dictionary. For example,
            // with ON missing and two groups, both become On and both dictionaries are written
            // into the new ON array.
            for (Int32 i = 0; i < optionalContentGroupList.Count; i++)
            {
                if (cosONGroupArray.IndexOf(optionalContentGroupList[i].CosDictionary) != -1 || arrayNotFound)
                {
                    optionalContentGroupList[i].DefaultState = PdfOptionalContentGroupDefaultState.On;
                    this.enabledOptionalContentGroupList.Add(optionalContentGroupList[i]);
                }
                // OFF is checked after ON, so a group listed in both ends with DefaultState Off
                // while still being in the enabled list.
                if (cosOFFGroupArray.IndexOf(optionalContentGroupList[i].CosDictionary) != -1)
                {
                    optionalContentGroupList[i].DefaultState = PdfOptionalContentGroupDefaultState.Off;
                    this.disabledOptionalContentGroupList.Add(optionalContentGroupList[i]);
                }
                // Locked is checked separately from ON and OFF, so a locked group can also be on
                // or off.
                if (cosLockedGroupArray.IndexOf(optionalContentGroupList[i].CosDictionary) != -1)
                {
                    optionalContentGroupList[i].Locked = true;
                    this.lockedOptionalContentGroupList.Add(optionalContentGroupList[i]);
                }
            }
            // A missing Order array is created and stored, so the display tree always has an array
            // to read from and write to.
            PdfCosArray cosOrderGroupArray = cosDDictionary[PdfNames.Order] as PdfCosArray;
            if (cosOrderGroupArray == null)
            {
                cosOrderGroupArray = new PdfCosArray();
                cosDDictionary[PdfNames.Order] = cosOrderGroupArray;
            }

            // The display tree gets the full group list, so it can resolve the Order entries to
            // the same group objects used here.
            _optionalContentDisplayTree = new PdfOptionalContentDisplayTree(cosOrderGroupArray, optionalContentGroupList);
        }
        internal PdfCosDictionary CosDictionary
        {
            get { return cosOCPropertiesDictionary; }
            set { cosOCPropertiesDictionary = value; }
        }
        internal PdfOptionalContentGroupList GroupList
        {
            get { return this.optionalContentGroupList; }
        }
        internal PdfOptionalContentGroupList EnabledGroupList
        {
            get { return this.enabledOptionalContentGroupList; }
        }
        internal PdfOptionalContentGroupList DisabledGroupList
        {
            get { return this.disabledOptionalContentGroupList; }
        }
        internal PdfOptionalContentGroupList LockedGroupList
        {
            get { return this.lockedOptionalContentGroupList; }
        }
        public PdfOptionalContentDisplayTree DisplayTree
        {
            get { return _optionalContentDisplayTree; }
        }
    }
}
