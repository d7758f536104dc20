/*
 * Reads FDF form data from a stream into a flat list of FdfField records. LoadFromFile creates an
 * FdfFile, and Parse runs the PDF parser over the stream, takes the /FDF dictionary from the
 * catalog and hands its /Fields array to CollectFields. CollectFields walks the field tree depth
 * first and records only leaf fields, under dot-joined full names. Each record carries the field's
 * value and six flag entries, with long.MaxValue standing for a flag the data does not contain.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Form field information.
    /// </summary>
    internal class FdfField
    {
        private string fieldName;
        private string fieldValue = "";
        /// <summary>
        /// long.MaxValue is the value kept when CollectFields finds no matching entry, so it marks
        /// a flag that the FDF did not give. Compare against it before using a flag.
        /// </summary>
        private long fieldFlags = long.MaxValue;
        private long setFieldFlags = long.MaxValue;
        private long clearFieldFlags = long.MaxValue;
        private long annotationFlags = long.MaxValue;
        private long setAnnotationFlags = long.MaxValue;
        private long clearAnnotationFlags = long.MaxValue;
        /// <summary>
        /// CollectFields leaves this null.
        /// </summary>
        private PdfCosArray widgets;

        /// <summary>
        /// Constructor
        /// </summary>
        internal FdfField() { }

        /// <summary>
        /// Field name.
        /// </summary>
        public string Name
        {
            get { return fieldName; }
            internal set { fieldName = value; }
        }

        /// <summary>
        /// Field value.
        /// </summary>
        public string Value
        {
            get { return fieldValue; }
            internal set { fieldValue = value; }
        }

        /// <summary>
        /// Ff flags value
        /// </summary>
        internal long FieldFlags
        {
            get { return fieldFlags; }
            set { fieldFlags = value; }
        }

        /// <summary>
        /// SetFf flags value
        /// </summary>
        internal long SetFieldFlags
        {
            get { return setFieldFlags; }
            set { setFieldFlags = value; }
        }

        /// <summary>
        /// ClrFf flags value
        /// </summary>
        internal long ClearFieldFlags
        {
            get { return clearFieldFlags; }
            set { clearFieldFlags = value; }
        }

        /// <summary>
        /// F flags value
        /// </summary>
        internal long AnnotationFlags
        {
            get { return annotationFlags; }
            set { annotationFlags = value; }
        }

        /// <summary>
        /// SetF flags value
        /// </summary>
        internal long SetAnnotationFlags
        {
            get { return setAnnotationFlags; }
            set { setAnnotationFlags = value; }
        }

        /// <summary>
        /// ClrF flags value
        /// </summary>
        internal long ClearAnnotationFlags
        {
            get { return clearAnnotationFlags; }
            set { clearAnnotationFlags = value; }
        }

        /// <summary>
        /// Field widgets list.
        /// </summary>
        internal PdfCosArray Widgets
        {
            get { return widgets; }
            set { widgets = value; }
        }
    }

    internal class FdfFieldCollection : List<FdfField>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        internal FdfFieldCollection() { }
    }

    internal class FdfFile
    {
        private string documentFile;
        private FdfFieldCollection fields;
        private string fileSpec;

        /// <summary>
        /// Protected, so outside code gets instances through Load or LoadFromFile, which run the
        /// parse, or through a subclass.
        /// </summary>
        protected FdfFile()
        {
            documentFile = "";
            fields = new FdfFieldCollection();
        }

        internal string DocumentFile
        {
            get { return documentFile; }
            set { documentFile = value; }
        }

        public FdfFieldCollection Fields
        {
            get
            {
                return fields;
            }
        }
        internal string FileSpec { get { return fileSpec; } }

        internal static FdfFile Load(Stream handle)
        {
            // An empty document name means Parse leaves the stream open for the caller to close.
            return FdfFile.LoadFromFile("", handle);
        }

        internal static FdfFile LoadFromFile(string documentFile, Stream handle)
        {
            FdfFile result = new FdfFile();
            result.DocumentFile = documentFile;

            try
            {
                result.Parse(handle);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (documentFile != null)
                {
                    result.ListDirectory();
                }
            }

            return result;
        }

        internal void ListDirectory()
        {

        }

        /// <summary>
        /// Parses FDF data and fills the fields list with read values.
        /// </summary>
        /// <param name="handle">Stream holding the FDF data.</param>
        private void Parse(Stream handle)
        {
            long pos = handle.Position;

            // The parser steps run in this order: rebuild the cross-reference from the stream's
            // current position, load all objects, resolve references, then read the catalog from
            // the trailer. The lookups below use that catalog.
            PdfFileParser doc = new PdfFileParser(handle);
            doc.RebuildCrossReference(pos);

            doc.LoadAllObjects();
            doc.ResolveAllReferences();
            doc.LoadCatalogFromTrailer();

            // A catalog without an /FDF dictionary, or one whose dictionary lacks a /Fields array,
            // leaves the list empty without error.
            PdfCosDictionary rootDict = doc.Catalog[PdfNames.FDF] as PdfCosDictionary;
            if (rootDict != null)
            {
                PdfCosArray fieldsArray = rootDict[PdfNames.Fields] as PdfCosArray;
                if (fieldsArray != null)
                {
                    CollectFields(fieldsArray, "", fields);
                }
            }
            // FileSpec stays null when there is no /FDF dictionary, and is "" when the dictionary
            // has no /F.
            if (rootDict != null)
                fileSpec = rootDict.GetString("/F", "");

            // The stream is disposed whenever the document name is not "", including when it is
            // null. Load passes "", so it leaves the stream to its caller.
            if (documentFile != "")
                handle.Dispose();
        }

        /// <summary>
        /// Recursive helper method for reading all fields from FDF file.
        /// </summary>
        /// <param name="fieldsArray"></param>
        /// <param name="parentFieldName"></param>
        /// <param name="fieldsList"></param>
        internal void CollectFields(PdfCosArray fieldsArray, string parentFieldName, FdfFieldCollection fieldsList)
        {
            // Each array entry is read as a dictionary. The recursion goes depth first, so leaves
            // are listed in the tree's order.
            for (int i = 0; i < fieldsArray.Length; i++)
            {
                PdfCosDictionary fieldDict = fieldsArray[i] as PdfCosDictionary;
                var fieldName = fieldDict.GetString("/T", "");

                // Names are built from the /T values down the tree. A kid with /T "city" under a
                // parent named "address" becomes "address.city", while a top-level field keeps its
                // bare /T.
                if (parentFieldName != "")
                    fieldName = parentFieldName + "." + fieldName;

                PdfCosArray kidsArray = fieldDict[PdfNames.Kids] as PdfCosArray;

                // A node with a non-empty /Kids array is treated only as a parent, so its own /V
                // and flags are not recorded. An empty /Kids array counts as a leaf.
                bool isParent = (kidsArray != null) && (kidsArray.Length > 0);

                if (isParent)
                {
                    CollectFields(kidsArray, fieldName, fieldsList);
                }
                else
                {
                    FdfField set = new FdfField();
                    set.Name = fieldName;
                    // A missing /V gives an empty value, the same as the field's default.
                    set.Value = fieldDict.GetString("/V", "");

                    // process flags
                    set.FieldFlags = (long)fieldDict.GetNumber("/Ff", long.MaxValue);
                    // Each flag entry missing from the dictionary stays at long.MaxValue; numbers
                    // that are present are cast to long.
                    set.SetFieldFlags = (long)fieldDict.GetNumber("/SetFf", long.MaxValue);
                    set.ClearFieldFlags = (long)fieldDict.GetNumber("/ClrFf", long.MaxValue);
                    set.AnnotationFlags = (long)fieldDict.GetNumber("/F", long.MaxValue);
                    set.SetAnnotationFlags = (long)fieldDict.GetNumber("/SetF", long.MaxValue);
                    set.ClearAnnotationFlags = (long)fieldDict.GetNumber("/ClrF", long.MaxValue);

                    fieldsList.Add(set);
                }
            }
        }
    }
}
