/*
 * Holds the widgets of one field and keeps the field's dictionary in step with the list. Inserting
 * checks that the widget is free and that its kind matches the field type. It then adds the widget
 * dictionary to the field's Kids array with a Parent link back, stores the widget, and sets its
 * Field to the owner. Removing undoes the link, drops the widget from its page's annotations and
 * clears Field, so the widget can join another field. SetItem and ClearItems are built from these
 * two steps.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a collection of form field widgets that belong to the same form field.
    /// </summary>
    public class PdfFieldWidgetCollection : Collection<PdfFieldWidget>
    {
        #region Fields

        /// <summary>
        /// The field whose dictionary receives the Kids and Parent entries for the widgets added
        /// here.
        /// </summary>
        private PdfField ownerField;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfFieldWidgetCollection class.
        /// </summary>
        /// <param name="field">Field</param>
        internal PdfFieldWidgetCollection(PdfField field)
        {
            this.ownerField = field;
        }

        #endregion

        #region Methods - Protected

        /// <summary>
        /// Inserts a form field widget into the collection at the specified index.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="newItem">Field widget</param>
        protected override void InsertItem(int index, PdfFieldWidget newItem)
        {
            // A widget may belong to only one field. Field is null only for a widget that was
            // never added or one released by RemoveItem.
            if (newItem.Field != null)
            {
                if (newItem.Field == ownerField)
                {
                    throw new System.ArgumentException("The field widget cannot be added twice to the same field");
                }

                throw new System.ArgumentException("The field widget already belongs to another field. First remove the widget from the first field and then add it to this field.");
            }

            // Each typed widget may join only a field of the matching type; a widget of none of
            // these classes passes all checks.
            if (ownerField.Type != PdfFieldType.Signature && newItem is PdfSignatureWidget)
            {
                throw new System.ArgumentException("A PdfSignatureWidget can be added only to a PdfSignatureField.");
            }

            if (ownerField.Type != PdfFieldType.TextBox && newItem is PdfTextBoxWidget)
            {
                throw new System.ArgumentException("A PdfTextBoxWidget can be added only to a PdfTextBoxField.");
            }

            if (ownerField.Type != PdfFieldType.PushButton && newItem is PdfPushButtonWidget)
            {
                throw new System.ArgumentException("A PdfPushButtonWidget can be added only to a PdfPushButtonField.");
            }

            if (ownerField.Type != PdfFieldType.ComboBox && newItem is PdfComboBoxWidget)
            {
                throw new System.ArgumentException("A PdfDropDownListWidget can be added only to a PdfDropDownListField.");
            }

            if (ownerField.Type != PdfFieldType.CheckBox && newItem is PdfCheckBoxWidget)
            {
                throw new System.ArgumentException("A PdfCheckBoxWidget can be added only to a PdfCheckBoxField.");
            }

            // For radio buttons the dictionary is linked here only when a Kids array already
            // exists; none is created at this step.
            if (newItem is PdfRadioButtonWidget)
            {
                if (ownerField.Type != PdfFieldType.RadioButton)
                {
                    throw new System.ArgumentException("A PdfRadioButtonItem can be added only to a PdfRadioButtonListField.");
                }

                var kids = ownerField.FieldDictionary[PdfNames.Kids] as PdfCosArray;

                if (kids != null)
                {
                    if (kids.IndexOf(newItem.ProcessActivity) == -1)
                    {
                        kids.Add(newItem.ProcessActivity);
                        newItem.ProcessActivity[PdfNames.Parent] = ownerField.FieldDictionary;
                    }
                }
            }

            // A widget already in the list is not stored twice.
            if (IndexOf(newItem) == -1)
            {
                // When the widget dictionary is the field dictionary itself, no Kids or Parent
                // entry is written. Otherwise Kids is read with no null check, so the field
                // dictionary must hold a Kids array once LoadFieldWidgets has run.
                if (newItem.ProcessActivity != ownerField.FieldDictionary)
                {
                    ownerField.LoadFieldWidgets();

                    var kids = ownerField.FieldDictionary[PdfNames.Kids] as PdfCosArray;

                    if (kids.IndexOf(newItem.ProcessActivity) == -1)
                    {
                        kids.Add(newItem.ProcessActivity);
                        newItem.ProcessActivity[PdfNames.Parent] = ownerField.FieldDictionary;
                    }
                }

                base.InsertItem(index, newItem);

                // Field is set only after the base insert, which marks the widget as taken for
                // later insert checks.
                newItem.Field = ownerField;

                // Reading NormalAppearance runs its getter now that the widget is linked to its
                // field.
                var dummy = newItem.NormalAppearance;
            }
        }

        /// <summary>
        /// Sets the item at the specifed index to a new value.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="newItem">Field widget</param>
        protected override void SetItem(int index, PdfFieldWidget newItem)
        {
            // Replacing a widget with itself leaves the list unchanged.
            var field = Items[index];
            if (field == newItem)
            {
                return;
            }

            // The new widget is checked and linked first, then the replaced widget is released so that it can join another field.
            InsertItem(index + 1, newItem);
            // After the insert at index + 1, the old widget is still at index, so this leaves the
            // new one in its place. For example, SetItem(0, C) on [A, B] gives [A, C, B] and then
            // [C, B].
            RemoveItem(index);
        }

        /// <summary>
        /// Removes the field widget from the collection.
        /// </summary>
        /// <param name="index">Index</param>
        protected override void RemoveItem(int index)
        {
            // LoadFieldWidgets runs on the widget's field before Field is cleared. The owner's
            // Kids array is then used without a null check, so it must exist.
            var widget = Items[index];

            widget.Field.LoadFieldWidgets();
            widget.Field = null;

            var kids = ownerField.FieldDictionary[PdfNames.Kids] as PdfCosArray;

            kids.Remove(widget.ProcessActivity);
            widget.ProcessActivity[PdfNames.Parent] = null;

            // A widget with no page has no page annotations to remove from.
            if (widget.Page != null)
            {
                widget.Page.Annotations.Remove(widget);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Clears field widget collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Removes from the end so that the remaining indexes stay valid. Each call does the
            // full unlinking that base.ClearItems alone would not do.
            for (int i = Count - 1; i >= 0; i--)
            {
                RemoveItem(i);
            }

            base.ClearItems();
        }

        #endregion
    }
}
