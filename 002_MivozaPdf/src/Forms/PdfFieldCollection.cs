using System.Collections.ObjectModel;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a collection of form fields.
    /// </summary>
    public class PdfFieldCollection : Collection<PdfField>
    {
        #region Fields

        /// <summary>
        /// Represents a parent form.
        /// </summary>
        private PdfForm form;

        /// <summary>
        /// Indicates that a field is being loaded from a document (and Acrobat dictionaries a not available).
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Represents a parent page.
        /// </summary>
        private PdfPage page;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfFieldCollection class.
        /// </summary>
        /// <param name="form">Form</param>
        internal PdfFieldCollection(PdfForm form)
        {
            this.form = form;

            if (form != null)
            {
                // Makes sure the form dictionary has a /Fields array before any field is
                // registered.
                var fields = form.AcroForm[PdfNames.Fields] as PdfCosArray;

                if (fields == null)
                {
                    fields = new PdfCosArray();
                    form.AcroForm[PdfNames.Fields] = fields;
                }
            }
        }

        #endregion

        #region Properties - Internal

        /// <summary>
        /// Gets or sets a value indicating whether the field collection is generated from a document.
        /// </summary>
        internal bool IsLoading { get { return isLoading; } set { isLoading = value; } }

        /// <summary>
        /// Gets or sets a parent page of the annotation.
        /// </summary>
        internal PdfPage Page { get { return page; } set { page = value; } }

        #endregion

        #region Methods - Internal

        /// <summary>
        /// Copies a field into Document.Form.Fields collection.
        /// </summary>
        /// <param name="field">Field</param>
        internal void AddDocumentField(PdfField field)
        {
            // Only the document-level collection, which has no page, may take fields this way.
            if (page != null)
            {
                throw new System.InvalidOperationException("This method can be called only for document Fields.");
            }

            field.Form = form;
            form.AddFieldToTree(field, field.Name);

            // A name that is already present is not added twice, but the form still registers the
            // field.
            if (this[field.Name] == null)
            {
                // base.InsertItem bypasses the override, which accepts fields only in page
                // collections.
                base.InsertItem(Count, field);
            }
        }

        /// <summary>
        /// Inserts field widget.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="newItem">Field widget</param>
        protected override void InsertItem(int index, PdfField newItem)
        {
            if (page == null)
            {
                throw new System.ArgumentException("A form field can be added only to the Fields collection of a PdfPage.");
            }

            int i;

            //first we need to add annotation widgets to the annotation collection
            //otherwise, widgets might not initialize correctly
            for (i = 0; i < newItem.Widgets.Count; i++)
            {
                // A widget with rotation 0 takes on the page rotation.
                if (newItem.Widgets[i].Rotation == 0)
                {
                    newItem.Widgets[i].Rotation = page.Rotation;
                }

                // Widgets join the page annotations first; the later steps depend on widgets that
                // have already been set up.
                page.Annotations.Add(newItem.Widgets[i]);
            }

            //if field with the same name is already in the collection we need to refresh the widgets dictionary of the field already in the collection
            bool fieldIsAlreadyInCollection = false;

            // For a field with the same name, the new widgets move to the existing field. Each
            // widget's Field is cleared first, because the widget collection rejects widgets that
            // still belong to a field.
            if (this[newItem.Name] != null)
            {
                newItem.LoadFieldWidgets();
                this[newItem.Name].LoadFieldWidgets();

                for (int j = 0; j < newItem.Widgets.Count; j++)
                {
                    newItem.Widgets[j].Field = null;
                    this[newItem.Name].Widgets.Add(newItem.Widgets[j]);
                }

                fieldIsAlreadyInCollection = true;
            }

            // A document field with this name absorbs the widgets and is stored here instead.
            // Otherwise, the new field is registered with the document.
            if (page.Document != null && !fieldIsAlreadyInCollection)
            {
                PdfField field = page.Document.Form.Fields[newItem.Name];

                if (field != null)
                {
                    newItem.LoadFieldWidgets();
                    field.LoadFieldWidgets();

                    for (int j = 0; j < newItem.Widgets.Count; j++)
                    {
                        newItem.Widgets[j].Field = null;
                        field.Widgets.Add(newItem.Widgets[j]);
                    }

                    newItem = field;
                }
                else
                {
                    page.Document.Form.Fields.AddDocumentField(newItem);
                }
            }

            // Prevents the same field from appearing twice in this collection.
            if (!fieldIsAlreadyInCollection && IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
            }
        }

        /// <summary>
        /// Removes field widget from the collection.
        /// </summary>
        /// <param name="index">Index</param>
        protected override void RemoveItem(int index)
        {
            var field = this[index];

            if (page != null)
            {
                // The loop runs backwards because removing a widget shifts the indexes. Only
                // widgets on this page are removed.
                for (var i = field.Widgets.Count - 1; i >= 0; i--)
                {
                    if (field.Widgets[i].Page == page)
                    {
                        field.Widgets.Remove(field.Widgets[i]);
                    }
                }

                // A field leaves the document once its last widget is gone.
                if (field.Widgets.Count == 0 && page.Document != null)
                {
                    page.Document.Form.Fields.Remove(field);
                }
            }
            else
            {
                // Removing a field from the document removes all of its widgets from their pages.
                for (int j = field.Widgets.Count - 1; j >= 0; j--)
                {
                    field.Widgets[j].Page.Annotations.Remove(field.Widgets[j]);
                }

                form.RemoveFieldFromTree(field);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Clears field widget collection.
        /// </summary>
        protected override void ClearItems()
        {
            var count = Count;

            if (page != null)
            {
                // Fields are removed one at a time so that RemoveItem unlinks the widgets of each.
                for (int i = count - 1; i >= 0; i--)
                {
                    RemoveAt(i);
                }
            }
            else
            {
                // Clearing each page collection also removes those fields from the document
                // through RemoveItem.
                for (int i = 0; i < form.Document.Pages.Count; i++)
                {
                    if (form.Document.Pages[i].Fields != null)
                    {
                        form.Document.Pages[i].Fields.Clear();
                    }
                }
            }

            base.ClearItems();
        }

        /// <summary>
        /// Removes specified field from this collection. Used internally while processing annotations.
        /// </summary>
        /// <param name="field">Field</param>
        internal void RemoveInternal(PdfField field)
        {
            var index = IndexOf(field);

            if (index != -1)
            {
                // base.RemoveItem skips widget and page cleanup. A field that is not present is
                // ignored.
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Adds new field to this collection. Used internally while loading document.
        /// </summary>
        /// <param name="field">Field</param>
        internal void AddInternal(PdfField field)
        {
            var idx = IndexOf(field);

            if (idx == -1)
            {
                // Skips the page checks and widget handling while loading. A field that is already
                // present is not added again.
                base.InsertItem(Count, field);
            }
        }

        /// <summary>
        /// Adds new field to this collection in the specified location. Used internally while loading document.
        /// </summary>
        /// <param name="field">Field</param>
        internal void InsertInternal(int index, PdfField field)
        {
            var idx = IndexOf(field);

            if (idx == -1)
            {
                // Same as AddInternal, but inserts at the given position.
                base.InsertItem(index, field);
            }
        }

        /// <summary>
        /// Finds the widget whose dictionary is this exact object, or returns null if there is
        /// none.
        /// </summary>
        internal PdfFieldWidget FindWidget(PdfCosDictionary dictionary)
        {
            for (int i = 0; i < Count; i++)
            {
                PdfFieldWidgetCollection col = this[i].Widgets;

                for (int j = 0; j < col.Count; j++)
                {
                    if (col[j].ProcessActivity == dictionary)
                    {
                        return col[j];
                    }
                }
            }

            return null;
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Gets a field form by the field name.
        /// </summary>
        /// <param name="name">Field name.</param>
        public PdfField this[string name]
        {
            get
            {
                for (var i = 0; i < Count; i++)
                {
                    // Returns the first field with this name, using case-sensitive string
                    // equality.
                    if (this[i].Name == name)
                    {
                        return this[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Removes form field by the field name from this collection.
        /// </summary>
        /// <param name="name">Field name.</param>
        public void Remove(string name)
        {
            var field = this[name];

            if (field != null)
            {
                // Does nothing when no field has this name.
                this.Remove(field);
            }
        }

        #endregion
    }
}
