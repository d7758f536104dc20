namespace Mivoza.Pdf.Forms
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Pcl;
    using Mivoza.Pdf.Core.Xml;
    using Mivoza.Pdf.Graphics;
    using XmlConvert = System.Xml.XmlConvert;
    using XmlWriter = System.Xml.XmlWriter;
    using XmlWriterSettings = System.Xml.XmlWriterSettings;

    /// <summary>
    /// Represents an AcroForm. An AcroForm allows the addition of form fields to a PDF document.
    /// </summary>
    /// <example>
    /// <code language="cs">
    /// <![CDATA[
    /// using System;
    /// using System.IO;
    /// using Mivoza.Pdf;
    /// using Mivoza.Pdf.Forms;
    /// using System.Reflection;
    /// 
    /// public class PdfFormExample
    /// {
    ///     public static void Main()
    ///     {
    ///         PdfFixedDocument document = new PdfFixedDocument();
    /// 
    ///         PdfPage page = document.Pages.Add(PdfPaperSize.A4);
    /// 
    ///         PdfTextField textFieldGraduatingYear = new PdfTextField("Graduating Year", new PdfRectangle(10, 10, 200, 30), 1);
    ///         textFieldGraduatingYear.MaxLength = 4; // graduating year should have 4 digits.
    ///         document.Form.Fields.Add(textFieldGraduatingYear);
    ///
    ///         PdfTextField textFieldFirstName = new PdfTextField("First Name", new PdfRectangle(10, 50, 200, 30), 1);
    ///         document.Form.Fields.Add(textFieldFirstName);
    /// 
    ///         PdfTextField textFieldLastName = new PdfTextField("Last Name", new PdfRectangle(10, 90, 200, 30), 1);
    ///         document.Form.Fields.Add(textFieldLastName);
    /// 
    ///         document.Save(@"xform.pdf");                   
    ///     }
    /// }
    /// ]]>
    /// </code>
    /// </example>
    public class PdfForm
    {
        private bool stateFlag;
        private Dictionary<string, object> valueCache;
        private PdfCosDictionary acroForm;
        private PdfFixedDocument document;
        private PdfFieldCollection formFields;
        private PdfCalculatedFieldCollection calculatedFields;

        /// <summary>
        /// Uses the catalog's /AcroForm when it is a dictionary. Otherwise a new one with an empty
        /// /Fields array is created and stored in the catalog, so the rest of the class can read
        /// /Fields without creating it.
        /// </summary>
        internal PdfForm(PdfFixedDocument document, PdfCosDictionary catalog)
        {
            this.document = document;

            this.acroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;

            if (this.acroForm == null)
            {
                this.acroForm = new PdfCosDictionaryContainer();
                this.acroForm[PdfNames.Fields] = new PdfCosArray();
                catalog[PdfNames.AcroForm] = this.acroForm;
            }

            this.formFields = new PdfFieldCollection(this);
            this.calculatedFields = new PdfCalculatedFieldCollection(this);
			this.valueCache = new Dictionary<string, object>();
        }

        #region Internal Properties
        internal bool ProcessAspect
		{
			get
			{
				return stateFlag;
			}
			set
			{
				stateFlag = value;
			}
		}

		internal Dictionary<string, object> ValueCache
		{
			get
			{
				return valueCache;
			}
			set
			{
				valueCache = value;
			}
		}

		internal PdfCosDictionary AcroForm
		{
			get
			{
				return this.acroForm;
			}
			set
			{
				this.acroForm = value;
			}
		}

		internal PdfFixedDocument Document
		{
			get
			{
				return document;
			}
		}
		
		#endregion Internal Properties

		#region Public Properties

		/// <summary>
        ///  Gets a PdfFieldCollection that contains the form fields currently associated with the document.
        /// </summary>
        /// <example>
        /// <code language="cs">
        /// <![CDATA[
        /// using System;
        /// using System.IO;
        /// using Mivoza.Pdf;
        /// using Mivoza.Pdf.Forms;
        /// 
        /// public class ExamplePdfForm
        /// {
        ///     public static void Main()
        ///     {
        ///         PdfFixedDocument document = new PdfFixedDocument();
        ///
        ///         PdfPage page = document.Pages.Add(PdfPaperSize.A4);
        /// 
        ///         PdfTextField textFieldGraduatingYear = new PdfTextField("Graduating Year", new PdfRectangle(10, 10, 200, 30), 1);
        ///         textFieldGraduatingYear.MaxLength = 4; // graduating year should have 4 digits.
        ///         document.Form.Fields.Add(textFieldGraduatingYear);
        ///
        ///         PdfTextField textFieldFirstName = new PdfTextField("First Name", new PdfRectangle(10, 50, 200, 30), 1);
        ///         document.Form.Fields.Add(textFieldFirstName);
        /// 
        ///         PdfTextField textFieldLastName = new PdfTextField("Last Name", new PdfRectangle(10, 90, 200, 30), 1);
        ///         document.Form.Fields.Add(textFieldLastName);
        /// 
        ///         document.Save(@"xform.pdf");                   
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example> 
        public PdfFieldCollection Fields
        {
            get
            {
                return this.formFields;
            }
        }

        /// <summary>
        /// A PdfCalculatedFieldCollection instance that contains the calculated form fields currently 
        /// associated with the document.
        /// </summary>
        public PdfCalculatedFieldCollection CalculatedFields
        {
            get
            {
                return this.calculatedFields;
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indication whether viewer application should regenerate form field appearances.
        /// </summary>
        public bool NeedAppearances
        {
            get
            {
                return this.acroForm.GetBool("/NeedAppearances", false);
            }
            set
            {
                this.acroForm[PdfNames.NeedAppearances] = new PdfCosBoolean(value);
            }
        }

        #endregion Public Properties 
        #region Internal methods

        /// <summary>
        /// Adds field to internal form tree structure.
        /// </summary>
        internal void AddFieldToTree(PdfField field, string fullFieldName)
        {
            // field with this name already exists
            if (this.formFields[fullFieldName] != null)
            {
                // A duplicate full name adds no dictionary to the tree. The new field's widgets
                // move to the existing field, and each one is detached from the new field first.
                PdfField existingField = this.formFields[fullFieldName];
                existingField.LoadFieldWidgets();
                field.LoadFieldWidgets();

                for (int i = 0; i < field.Widgets.Count; i++)
                {
                    field.Widgets[i].Field = null;
                    existingField.Widgets.Add(field.Widgets[i]);
                }

                return;
            }

            PdfCosDictionary fieldDictionary = null;
            PdfCosArray kids = this.acroForm[PdfNames.Fields] as PdfCosArray;
            // Reuses existing nodes with the same partial name level by level, descending into
            // their /Kids, and links the first unmatched level under the last match. For "a.b.c"
            // when only "a" exists, level 0 matches "a" and level 1 finds no "b" among a's kids.
            // So b's dictionary gets /Parent a, is appended to a's /Kids, and the loop stops.
            List<PdfCosDictionary> fieldDictionaries = field.FieldHierarchy;

            // When the first outline dictionary is already a top-level entry, the tree is left
            // untouched.
            if (kids.IndexOf(fieldDictionaries[0]) == -1)
            {
                for (int i = 0; i < fieldDictionaries.Count; i++)
                {
                    // look for existing field name, if there is - reuse existing field dictionary.
                    bool foundIntermediateFieldName = false;
                    string partialFieldName = fieldDictionaries[i].GetString("/T", "");
                    for (int j = 0; j < kids.Length; j++)
                    {
                        PdfCosDictionary kidFieldDictionary = kids[j] as PdfCosDictionary;
                        string kidPartialFieldName = kidFieldDictionary.GetString("/T", "");

                        if (kidPartialFieldName == partialFieldName)
                        {
                            foundIntermediateFieldName = true;
                            fieldDictionary = kidFieldDictionary;
                            kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;

                            break;
                        }
                    }

                    // if there is such field dictionary then we need to fix structure by adding
                    // current children to existing dictionary (you can't have two T with the same name).
                    if (foundIntermediateFieldName)
                    {
                        // since field with such name already exists, then we need to reuse this field.
                        if (i + 1 == fieldDictionaries.Count)
                        {
                            // Reached only when every level matched, including the last. The
                            // incoming dictionary itself is not linked; only its kids move, each
                            // re-parented to the existing node.
                            PdfFieldUtility.SplitWidget(fieldDictionary);
                            PdfFieldUtility.SplitWidget(fieldDictionaries[i]);

                            // copy already existing kids
                            PdfCosArray existingFieldKids = fieldDictionary[PdfNames.Kids] as PdfCosArray;
                            PdfCosArray currentFieldKids = fieldDictionaries[i][PdfNames.Kids] as PdfCosArray;

                            for (int j = 0; j < currentFieldKids.Length; j++)
                            {
                                PdfCosDictionary kidDictionary = currentFieldKids[j] as PdfCosDictionary;

                                existingFieldKids.Add(kidDictionary);
                                kidDictionary[PdfNames.Parent] = fieldDictionary;
                            }
                        }
                    }
                    else
                    {
                        // link it to the tree
                        if (fieldDictionary != null)
                        {
                            fieldDictionaries[i][PdfNames.Parent] = fieldDictionary;
                        }
                        else
                        {
                            // At top level /Parent is cleared; BuildFieldTree later points
                            // parentless top-level entries at the AcroForm dictionary.
                            fieldDictionaries[i][PdfNames.Parent] = null;
                        }

                        kids.Add(fieldDictionaries[i]);
                        // Only this one level is appended; any deeper dictionaries are not added
                        // to the tree by this loop.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes field from internal form tree structure.
        /// </summary>
        internal void RemoveFieldFromTree(PdfField field)
        {
            // start from the deepest possible kid.
            PdfCosDictionary kid = field.FieldDictionary;
            // Walks upward, removing the node from its parent's /Kids and then removing every
            // ancestor left with no kids. A parent without /Kids ends the walk with the current
            // node still pending removal from /Fields. The AcroForm dictionary, which BuildFieldTree
            // sets as parent of top-level entries, is such a parent. Example: removing "a.b" where
            // "a" has only "b" detaches b, finds a empty, then removes a from /Fields.
            PdfCosDictionary parentField = kid[PdfNames.Parent] as PdfCosDictionary;

            while (parentField != null)
            {
                // must be non-emtpy kids array.
                PdfCosArray parentKids = parentField[PdfNames.Kids] as PdfCosArray;
                if (parentKids == null)
                {
                    break;
                }

                // The parent link is cleared before removal so the detached node no longer points
                // into the tree.
                kid[PdfNames.Parent] = null;
                parentKids.Remove(kid);

                // if there is no more kids then we need to remove parent from kids array too.
                if (parentKids.Length > 0)
                {
                    // A parent that still has kids stays, so nothing is removed from /Fields.
                    kid = null;
                    break;
                }

                kid = parentField;
                parentField = kid[PdfNames.Parent] as PdfCosDictionary;
            }

            // if no parent field then we found what we are looking for, remove it from top.
            if (kid != null)
            {
                // Also reached directly when the field has no /Parent at all.
                PdfCosArray topKidsArray = this.AcroForm[PdfNames.Fields] as PdfCosArray;
                topKidsArray.Remove(kid);
            }
        }

        /// <summary>
        /// Builds tree structure of form fields.
        /// </summary>
        internal void BuildFieldTree()
        {
            if (this.acroForm == null)
            {
                return;
            }

            // Rebuilding starts from an empty collection, so repeated calls do not duplicate
            // fields.
            this.formFields.Clear();
            PdfCosArray fieldKids = this.acroForm[PdfNames.Fields] as PdfCosArray;

            for (int i = 0; fieldKids != null && i < fieldKids.Length; i++)
            {
                // mark top level kids.
                PdfCosDictionary kid = fieldKids[i] as PdfCosDictionary;

                if (kid != null && kid[PdfNames.Parent] == null)
                {
                    // add AcroForm dictionary as a parent, all top level kids must have parent.
                    kid[PdfNames.Parent] = this.acroForm;
                    kid.IsModified = false;
                }
            }

            // build field collection.
            if (fieldKids != null)
            {
                PdfFieldUtility.AddFields(fieldKids, this.formFields);
            }

            // The calculated fields are those of the loaded fields that /CO lists.
            this.calculatedFields.LoadFields(this.formFields);

            // populate widgets with correct annotation dictionaries.
            for (int i = 0; i < this.formFields.Count; i++)
            {
                PdfField field = this.formFields[i];
                field.Form = this;

                for (int j = 0; j < field.Widgets.Count; j++)
                {
                    int pageIndex = -1;
                    // Each widget is matched to a page by searching every page's /Annots for its
                    // annotation dictionary, so cost grows with fields × widgets × pages. A widget
                    // found on no page gets no page and is added to no page's field list.
                    for (int k = 0; k < this.document.Pages.Count; k++)
                    {
                        PdfCosDictionary pageObject = this.document.Pages[k].ContentStreamContainer;
                        PdfCosArray widgetObjects = pageObject[PdfNames.Annots] as PdfCosArray;

                        if (widgetObjects != null)
                        {
                            if (widgetObjects.IndexOf(field.Widgets[j].ProcessActivity) != -1)
                            {
                                pageIndex = k;
                                break;
                            }
                        }
                    }

                    // add widgets to field
                    if (pageIndex >= 0)
                    {
                        this.document.Pages[pageIndex].Fields.AddInternal(field);
                        field.Widgets[j].Page = this.document.Pages[pageIndex];
                    }
                }
            }

            // walk the whole AcroForm field tree
            fieldKids = this.acroForm[PdfNames.Fields] as PdfCosArray;
            // Tracks dictionaries already visited, so a dictionary reachable twice, or a reference
            // cycle, is processed once and the recursion ends.
            Dictionary<PdfCosDictionary, bool> visitedKids = new Dictionary<PdfCosDictionary, bool>();

            if (fieldKids != null)
            {
                this.MarkFieldTree(fieldKids, false, visitedKids);
            }
        }

        /// <summary>
        /// Clears form, removes all AcroForm fields.
        /// </summary>
        internal void ClearFields()
        {
            // remove all.
            this.formFields.Clear();
            // The old field dictionaries are not edited. The catalog simply points at a new
            // AcroForm holding an empty /Fields array, which the other methods of this class
            // expect to exist.
            this.acroForm = new PdfCosDictionaryContainer();
            this.acroForm[PdfNames.Fields] = new PdfCosArray();
            this.document.File.Catalog[PdfNames.AcroForm] = this.acroForm;
        }
	
        /// <summary>
        /// Walks the tree structure of a PdfCosArray that contains fields.
        /// </summary>
        internal void MarkFieldTree(PdfCosArray fields, bool hidden, Dictionary<PdfCosDictionary, bool> visitedKids)
        {
            // Depth-first over /Kids; recursion depth equals the depth of the field tree. Entries
            // that are not dictionaries are skipped.
            for (int i = 0; i < fields.Length; i++)
            {
                PdfCosDictionary field = fields[i] as PdfCosDictionary;
                if (field != null && !visitedKids.ContainsKey(field))
                {
                    field.IsModified = hidden;
                    // Marked before descending, so a kid that refers back to an ancestor is
                    // skipped.
                    visitedKids[field] = true;

                    PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;
                    if (kids != null)
                    {
                        this.MarkFieldTree(kids, hidden, visitedKids);
                    }

                    // visit appearances
                    PdfCosDictionary ap = field[PdfNames.AP] as PdfCosDictionary;
                    // Only the /AP dictionary and its /N entry are flagged; other appearance
                    // entries are not touched.
                    if (ap != null)
                    {
                        ap.SetModified(hidden);

                        PdfCosDictionary normal = ap[PdfNames.N] as PdfCosDictionary;
                        if (normal != null)
                        {
                            normal.IsModified = hidden;
                            normal.SetModified(hidden);
                        }
                    }
                }
            }
        }
        #endregion Internal methods

        #region Public methods

        /// <summary>
        /// Imports data from stream.
        /// </summary>
        /// <param name="stream">Stream that contains form data.</param>
        /// <param name="dataFormat">Data format of the stream.</param>  
        public void ImportData(Stream stream, PdfFormDataFormat dataFormat)
        {
            // The format checks are independent; a value other than these three reads nothing and
            // leaves the form unchanged.
            if (dataFormat == PdfFormDataFormat.FDF)
            {
                FdfFile fdfFile = FdfFile.Load(stream);
                this.ImportFdf(fdfFile);
            }

            if (dataFormat == PdfFormDataFormat.XFDF)
            {
                XfdfFile xfdfFile = XfdfFile.Load(stream);
                this.ImportXfdf(xfdfFile);
            }

            if (dataFormat == PdfFormDataFormat.XML)
            {
                this.ImportXmlData(stream);
            }
        }

        /// <summary>
        /// Imports data from FDF file.
        /// </summary>
        /// <param name="fdfFile">FDF file.</param>
        internal void ImportFdf(FdfFile fdfFile)
        {
            // Entries whose full name matches no field are skipped, and a value rejected by one
            // field does not stop the rest of the import.
            for (int i = 0; i < fdfFile.Fields.Count; i++)
            {
                FdfField fdfField = fdfFile.Fields[i];
                PdfField field = this.formFields[fdfField.Name];

                if (field != null)
                {
                    try
                    {
                        field.SetFlags(fdfField);
                    }
                    catch
                    {
                        // wrong value might appear, just ignore it
                    }     
                }
            }
        }

        /// <summary>
        /// Imports data from XFDF file.
        /// </summary>
        /// <param name="xfdfFile">XFDF file.</param>
        internal void ImportXfdf(XfdfFile xfdfFile)
        {
            // A file without field data imports nothing.
            XfdfFieldCollection fields = xfdfFile.Fields;
            if (fields != null)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    PdfField field = this.formFields[fields[i].Name];

                    if (field != null)
                    {
                        try
                        {
                            field.SetNonEmptyFlags(fields[i]);
                        }
                        catch
                        {
                            // wrong value might appear, just ignore it
                        }  
                    }
                }
            }
        }

        /// <summary>
        /// Imports data from XML stream.
        /// </summary>
        /// <param name="stream">XML stream.</param>
        private void ImportXmlData(Stream stream)
        {
            XmlDocument xmlForm = new XmlDocument();
            xmlForm.Load(stream);

            // Only a document whose root element is named "fields", as written by ExportXmlData,
            // is accepted.
            if (xmlForm.Root.Name.Value != "fields")
            {
                throw new ArgumentException("The XML form data stream is not valid");
            }

            this.ImportXmlNodes(xmlForm.Root.ChildNodes);
        }

        /// <summary>
        /// This method iterates through child XML nodes and tries to find matching field and set its value.
        /// </summary>
        /// <param name="nodes">XML node list.</param>
        private void ImportXmlNodes(List<XmlNode> nodes)
        {
            XmlName originalFieldName = new XmlName("xfdf:original");
            for (int i = 0; i < nodes.Count; i++)
            {
                string fieldValue = nodes[i].Content;

                // build full field name.
                XmlNode parentNode = nodes[i].ParentNode;

                // The full name comes from the node's ancestors below the root, not from the node
                // itself, joined with dots from the outside in. A node under <a><b> yields "a.b";
                // a direct child of the root yields "".
                string fieldName = "";
                while (parentNode.Name.Value != "fields")
                {
                    if (fieldName.Length > 0)
                    {
                        fieldName = "." + fieldName;
                    }

                    // An ancestor with a non-empty xfdf:original attribute contributes that value
                    // instead of its element name, which is otherwise decoded. This undoes the
                    // substitution and the encoding ExportXmlField makes.
                    if (parentNode.Attributes.ContainsKey(originalFieldName) && parentNode.Attributes[originalFieldName] != "")
                    {
                        fieldName = parentNode.Attributes[originalFieldName] + fieldName;
                    }
                    else
                    {
                        fieldName = XmlConvert.DecodeName(parentNode.Name.Value) + fieldName;
                    }

                    parentNode = parentNode.ParentNode;
                }

                PdfField field = this.formFields[fieldName];
                if (field != null)
                {
                    try
                    {
                        field.UpdateValue(fieldValue);
                    }
                    catch
                    {
                        // wrong value might appear, just ignore it
                    }
                }

                // Recursing visits every descendant, so values at any nesting depth are matched.
                if (nodes[i].ChildNodes != null)
                {
                    this.ImportXmlNodes(nodes[i].ChildNodes);
                }
            }
        }

        /// <summary>
        /// Exports form data to the stream.
        /// </summary>
        /// <param name="stream">Stream to that will contain form data.</param>
        /// <param name="format">Format of the form.</param>
        /// <param name="pdfFileName">Name of the PDF file that is associated with the form data.</param>
        public void ExportData(Stream stream, PdfFormDataFormat format, string pdfFileName)
        {
            // Same dispatch as ImportData: a format other than these three writes nothing.
            if (format == PdfFormDataFormat.FDF)
            {
                this.ExportFdfData(stream, pdfFileName);
            }

            if (format == PdfFormDataFormat.XFDF)
            {
                this.ExportXfdfData(stream, pdfFileName);
            }

            if (format == PdfFormDataFormat.XML)
            {
                this.ExportXmlData(stream);
            }
        }

        /// <summary>
        /// Exports form data to FDF.
        /// </summary>
        /// <param name="stream">Stream into which FDF file will be written.</param>
        /// <param name="pdfFileName">Name of the PDF file that is associated with the form data.</param>
        private void ExportFdfData(Stream stream, string pdfFileName)
        {
            // A context other than 0, which a new dictionary already holds, so that it takes its number and is written.
            PdfWriteContext filter = new PdfWriteContext(1, stream, new PdfNullSecurityHandler(), false);
            filter.ObjectOffsets = new long[2];

            // header
            PdfTokenWriter.WriteText(stream, "%FDF-1.2\n");

            // build document dictionary.
            PdfCosDictionaryContainer dictionary = new PdfCosDictionaryContainer();
            // Object number 1 must match the "/Root 1 0 R" reference written in the trailer.
            dictionary.AssignNumber(filter, 1);

            // build FDF dictionary
            PdfCosDictionary fdfDictionary = new PdfCosDictionary();
            dictionary[PdfNames.FDF] = fdfDictionary;
            fdfDictionary[PdfNames.F] = new PdfCosString(pdfFileName);

            PdfCosArray id = new PdfCosArray();
            // The same document ID is used as both the first and second /ID element.
            PdfCosRawValue documentId = new PdfCosRawValue(PdfValueConverter.ToHexString(this.document.ID));

            id.Add(documentId);
            id.Add(documentId);
            fdfDictionary[PdfNames.ID] = id;

            // build fields array.
            PdfCosArray fdfFields = new PdfCosArray();
            fdfDictionary[PdfNames.Fields] = fdfFields;

            PdfCosArray kids = this.acroForm[PdfNames.Fields] as PdfCosArray;

            // A form without a /Fields array exports an empty fields array.
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    this.ExportFdfField(fdfFields, kid);
                }
            }

            // write document dictionary.
            dictionary.WriteTo(filter, 1);

            // trailer
            PdfTokenWriter.WriteText(stream, "trailer\n<</Root 1 0 R>>\n");

            stream.Flush();
        }

        /// <summary>
        /// Recursively connect array of form fields to FDF field structure.
        /// </summary>
        private void ExportFdfField(PdfCosArray kids, PdfCosDictionary kid)
        {
            // A dictionary without /T is skipped together with everything below it, so nameless
            // kids do not appear in the FDF.
            PdfCosObject kidValue = kid[PdfNames.T];
            if (kidValue != null)
            {
                PdfCosDictionary fdfKid = new PdfCosDictionary();
                fdfKid[PdfNames.T] = kidValue;

                PdfCosArray kidKids = kid[PdfNames.Kids] as PdfCosArray;
                if (kidKids != null)
                {
                    PdfCosArray fdfKidKids = new PdfCosArray();
                    fdfKid[PdfNames.Kids] = fdfKidKids;

                    for (int i = 0; i < kidKids.Length; i++)
                    {
                        PdfCosDictionary kidsKid = kidKids[i] as PdfCosDictionary;
                        this.ExportFdfField(fdfKidKids, kidsKid);
                    }
                }

                // Only /T, /Kids and /V are carried into the FDF entry; the value is copied only
                // when present.
                if (kid[PdfNames.V] != null)
                {
                    fdfKid[PdfNames.V] = kid[PdfNames.V];
                }

                kids.Add(fdfKid);
            }
        }

        /// <summary>
        /// Exports form data to XFDF.
        /// </summary>
        /// <param name="stream">Stream where XFDF data will be exported.</param>
        /// <param name="pdfFileName">Name of the PDF file that is associated with the form data.</param>
        private void ExportXfdfData(Stream stream, string pdfFileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;

            XmlWriter writer = XmlWriter.Create(stream, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("xfdf", "http://ns.adobe.com/xfdf/");
            writer.WriteStartElement("f");
            writer.WriteAttributeString("href", pdfFileName);
            writer.WriteEndElement();

            writer.WriteStartElement("ids");
            string documentId = PdfValueConverter.ToHexString(this.document.ID);
            // Drops the first and last character of the returned id; a value shorter than two
            // characters makes Substring throw.
            documentId = documentId.Substring(1, documentId.Length - 2);
            writer.WriteAttributeString("original", documentId);
            writer.WriteAttributeString("modified", documentId);
            writer.WriteEndElement();

            // fields
            writer.WriteStartElement("fields");

            PdfCosArray kids = this.AcroForm[PdfNames.Fields] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    this.ExportXfdfField(writer, kid);
                }
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.Flush();
        }

        /// <summary>
        /// Recursively connect array of form fields to XFDF.
        /// </summary>
        private void ExportXfdfField(XmlWriter writer, PdfCosDictionary kid)
        {
            string fieldName = kid.GetString("/T", "");
            string fieldValue = kid.GetString("/V", "");

            PdfCosArray kidKids = kid[PdfNames.Kids] as PdfCosArray;
            // A nameless node is still written when it has kids, with an empty name attribute; a
            // nameless node without kids is dropped.
            if (fieldName != "" || kidKids != null)
            {
                writer.WriteStartElement("field");
                writer.WriteAttributeString("name", fieldName);

                if (kidKids != null)
                {
                    for (int i = 0; i < kidKids.Length; i++)
                    {
                        PdfCosDictionary kidsKid = kidKids[i] as PdfCosDictionary;
                        this.ExportXfdfField(writer, kidsKid);
                    }
                }

                // Child fields are written before the value element, and an empty value writes no
                // value element.
                if (fieldValue != "")
                {
                    writer.WriteStartElement("value");
                    if (fieldValue.StartsWith("/"))
                    {
                        fieldValue = fieldValue.Substring(1);
                        fieldValue = PdfByteUtility.UnescapeName(fieldValue);
                    }

                    writer.WriteString(fieldValue);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Exports form data to XML.
        /// </summary>
        /// <param name="stream">Stream where XML data will be exported.</param>
        private void ExportXmlData(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;

            XmlWriter writer = XmlWriter.Create(stream, settings);
            writer.WriteStartDocument();

            // fields
            writer.WriteStartElement("fields");

            PdfCosArray kids = this.AcroForm[PdfNames.Fields] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    this.ExportXmlField(writer, kid);
                }
            }

            writer.WriteEndElement();

            writer.Flush();
        }

        /// <summary>
        /// Recursively connect array of form fields to XML.
        /// </summary>
        private void ExportXmlField(XmlWriter writer, PdfCosDictionary kid)
        {
            string fieldName = kid.GetString("/T", "");
            string fieldValue = kid.GetString("/V", "");

            PdfCosArray kidKids = kid[PdfNames.Kids] as PdfCosArray;
            // Unlike the XFDF export, a node without a name is dropped with its whole subtree.
            if (fieldName != "")
            {
                // XML element names cannot begin with a digit. Such names therefore go into a
                // generic field element, with the real name in xfdf:original, which ImportXmlNodes
                // reads back. Other names are encoded as XML names (a space becomes _x0020_), which
                // ImportXmlNodes decodes.
                if (Char.IsDigit(fieldName[0]))
                {
                    writer.WriteStartElement("field");
                    writer.WriteAttributeString("xfdf", "original", "http://ns.adobe.com/xfdf-transition/", fieldName);
                }
                else
                {
                    writer.WriteStartElement(XmlConvert.EncodeLocalName(fieldName));
                }

                if (kidKids != null)
                {
                    for (int i = 0; i < kidKids.Length; i++)
                    {
                        PdfCosDictionary kidsKid = kidKids[i] as PdfCosDictionary;
                        this.ExportXmlField(writer, kidsKid);
                    }
                }

                if (fieldValue != "")
                {
                    if (fieldValue.StartsWith("/"))
                    {
                        fieldValue = fieldValue.Substring(1);
                        fieldValue = PdfByteUtility.UnescapeName(fieldValue);
                    }

                    // The value is written as text content after any child elements.
                    writer.WriteString(fieldValue);
                }

                writer.WriteEndElement();
            }
        }
        #endregion Public methods

        #region Public methods

        /// <summary>
        /// Flattens interactive for fields into static PDF content.
        /// </summary>
        public void FlattenFields()
        {
            for (int i = 0; i < this.document.Pages.Count; i++)
            {
                // Every page is processed before ClearFields replaces the AcroForm with an empty
                // one.
                this.document.Pages[i].FlattenFields();
            }

            this.ClearFields();
        }

        /// <summary>
        /// Flattens specific field into static PDF content.
        /// </summary>
        /// <param name="field">This field will be flatten into static PDF.</param>
        public void FlattenField(PdfField field)
        {
            // Iterates from the end so that indexes stay valid if Flatten removes the widget from
            // Widgets. Only the widgets are processed; the field itself stays in Fields.
            for (int i = field.Widgets.Count - 1; i >= 0; i--)
            {
                field.Widgets[i].Flatten();
            }
        }

        #endregion Public methods
    }
}
