using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;

using Mivoza.Pdf;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Describes a field in interactive form.
	/// </summary>
	public class PdfField
	{
		protected bool updateInProgress = false;

		private PdfForm form;

		private PdfFieldWidgetCollection widgets;

		private PdfFieldType type;
		protected string name;

		protected object value;
		protected object defaultValue;

		private PdfJavaScriptAction keyPressAction;
		private PdfJavaScriptAction formatAction;
		private PdfJavaScriptAction validateAction;
		private PdfJavaScriptAction calculateAction;

		private PdfCosDictionary fieldDictionary;

		private PdfCosDictionary parentFieldDictionary;

		internal PdfField(string name)
		{
			this.name = name;

			this.widgets = new PdfFieldWidgetCollection(this);

			this.type = PdfFieldType.Unknown;

			fieldDictionary = new PdfCosDictionaryContainer();
		}

		internal PdfCosDictionary FieldDictionary
		{
			get
			{
				return fieldDictionary;
			}

			set
			{
				this.fieldDictionary = value;

				string fullyQualifiedName = "";

				PdfCosDictionary dict = fieldDictionary;

				bool isEmpty = true;

				// Walks up the /Parent chain, prefixing each ancestor's /T with a dot, so a field
				// "b" under parent "a" gets the name "a.b". The first dictionary is always taken
				// even when its /T is empty; the walk stops at the first ancestor with no /T or
				// with no /Parent.
				while (true)
				{
					string fieldName = dict.GetString("/T", "");

					if (fieldName == "" && !isEmpty)
					{
						break;
					}

					if (fullyQualifiedName != "")
					{
						fullyQualifiedName = fieldName + "." + fullyQualifiedName;
					}
					else
					{
						fullyQualifiedName = fieldName;
					}

					PdfCosDictionary parent = dict[PdfNames.Parent] as PdfCosDictionary;

					isEmpty = false;

					if (parent == null)
					{
						break;
					}

					dict = parent;
				}

				// The fully qualified name replaces any name passed to the constructor, so callers
				// that need a different name must set it after assigning this property.
				this.name = fullyQualifiedName;

				// Actions are reloaded from the new dictionary's /AA entry; cached actions whose
				// key is absent there keep their previous values.
				LoadActionsFromFieldDictionary();
			}
		}

		internal PdfCosDictionary ParentFieldDictionary
		{
			get
			{
				return this.parentFieldDictionary;
			}

			set
			{
				this.parentFieldDictionary = value;
			}
		}

		/// <summary>
		/// Returns the chain from the topmost ancestor down to this field's dictionary, in that
		/// order. The ancestor that holds a /Fields array is left out, and so is anything above it.
		/// </summary>
		internal List<PdfCosDictionary> FieldHierarchy
		{
			get
			{
				List<PdfCosDictionary> fieldHierarhy = new List<PdfCosDictionary>();

				fieldHierarhy.Add(fieldDictionary);

				PdfCosDictionary dict = fieldDictionary;

				while (true)
				{
					PdfCosDictionary parent = dict[PdfNames.Parent] as PdfCosDictionary;

					if (parent == null)
					{
						break;
					}

					dict = parent;

					PdfCosArray fields = dict[PdfNames.Fields] as PdfCosArray;

					// dictionary holding the fields array, stop.
					if (fields != null)
					{
						break;
					}

					// Inserting at the front keeps the outermost ancestor first, e.g.
					// [grandparent, parent, field].
					fieldHierarhy.Insert(0, dict);
				}

				return fieldHierarhy;
			}
		}

		internal int FieldFlags
		{
			get
			{
				return fieldDictionary.GetInt("/Ff", 0);
			}

			set
			{
				fieldDictionary[PdfNames.Ff] = new PdfCosNumber(value);
			}
		}

		internal bool IsReading
		{
			get
			{
				return this.updateInProgress;
			}
			set
			{
				this.updateInProgress = value;
			}
		}

		/// <summary>
		/// Gets instance of PdfForm.
		/// </summary>
		public PdfForm Form
		{
			get
			{
				return this.form;
			}

			internal set
			{
				this.form = value;
			}
		}

		/// <summary>
		/// Get field widgets collection.
		/// </summary>
		public PdfFieldWidgetCollection Widgets
		{
			get
			{
				return this.widgets;
			}
		}

		/// <summary>
		/// Gets field type.
		/// </summary>
		public PdfFieldType Type
		{
			get
			{
				return this.type;
			}

			internal set
			{
				this.type = value;
			}
		}

		/// <summary>
		/// Gets or sets field full name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				// Validation runs before anything else, so a rejected name leaves the form, the
				// page annotations and /T untouched.
				this.ValidateFieldNameFlat(value);

				if (Form != null)
				{
					// check if this is field being renamed in form's Fields collection.
					if (Form.Fields[value] != null)
					{
						// The form collection and every page's field collection are updated before
						// /T changes, which keeps all of them in step with the new name.
						Form.Fields.RemoveInternal(this);

						// rename field in page annotations as well.
						for (int i = 0; i < Form.Document.Pages.Count; i++)
						{
							Form.Document.Pages[i].Fields.RemoveInternal(this);
						}
					}

					Form.RemoveFieldFromTree(this);
				}

				// /T holds only the given string, but the public name is set to the full value,
				// which may contain dots.
				fieldDictionary[PdfNames.T] = new PdfCosString(value);

				parentFieldDictionary = PdfFieldUtility.SplitFullName(fieldDictionary);

				if (Form != null)
				{
					Form.AddFieldToTree(this, value);
				}

				// The cached name is assigned last, so the code above still sees the old name
				// through this.name.
				this.name = value;
			}
		}

		/// <summary>
		/// Gets or sets field value.
		/// </summary>
		public object Value
		{
			get
			{
				return GetFieldValue();
			}

			set
			{
				SetFieldValue(value);
			}
		}

		/// <summary>
		/// Gets or sets default field value.
		/// </summary>
		public object DefaultValue
		{
			get
			{
				return GetFieldDefaultValue();
			}

			set
			{
				SetFieldDefaultValue(value);
			}
		}

		/// <summary>
		/// Gets or sets field name that is used to help assistive technology describe the field instead of using a field widget default name.
		/// </summary>
		public virtual string AlternateName
		{
			get
			{
				return fieldDictionary.GetString("/TU", null);
			}

			set
			{
				// Assigning the current value writes nothing; null removes /TU instead of storing
				// an empty string.
				if (value != AlternateName)
				{
					if (value != null)
					{
						fieldDictionary[PdfNames.TU] = new PdfCosString(value);
					}
					else
					{
						fieldDictionary[PdfNames.TU] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets field name that is used in a mapping table when export data from a PDF document as structure data.
		/// </summary>
		public string MappingName
		{
			get
			{
				return fieldDictionary.GetString("/TM", null);
			}

			set
			{
				// Assigning the current value writes nothing; null removes /TM.
				if (value != MappingName)
				{
					if (value != null)
					{
						fieldDictionary[PdfNames.TM] = new PdfCosString(value);
					}
					else
					{
						fieldDictionary[PdfNames.TM] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets field read-only flag.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				int fieldFlags = FieldFlags;

				// Bit 1 (0x1) of /Ff is read-only; a missing /Ff counts as 0, so all flags read as
				// cleared.
				return ((fieldFlags & 0x00000001) == 0x00000001);
			}

			set
			{
				int fieldFlags = FieldFlags;

				if (value)
				{
					fieldFlags |= 0x00000001;
				}
				else
				{
					fieldFlags &= ~0x00000001;
				}

				FieldFlags = fieldFlags;
			}
		}

		/// <summary>
		/// Gets or sets field required flag. 
		/// </summary>
		public bool Required
		{
			get
			{
				int fieldFlags = FieldFlags;

				// Bit 2 (0x2) of /Ff is required.
				return ((fieldFlags & 0x00000002) == 0x00000002);
			}

			set
			{
				int fieldFlags = FieldFlags;

				if (value)
				{
					fieldFlags |= 0x00000002;
				}
				else
				{
					fieldFlags &= ~0x00000002;
				}

				FieldFlags = fieldFlags;
			}
		}

		/// <summary>
		/// Gets or sets field export flag. When false, field wont be saved when saving data.
		/// </summary>
		public bool Export
		{
			get
			{
				int fieldFlags = FieldFlags;

				// Bit 3 (0x4) of /Ff is stored inverted: a set bit means the field is not
				// exported, so Export is true when the bit is clear.
				return !((fieldFlags & 0x00000004) == 0x00000004);
			}

			set
			{
				int fieldFlags = FieldFlags;

				if (value)
				{
					fieldFlags &= ~0x00000004;
				}
				else
				{
					fieldFlags |= 0x00000004;
				}

				FieldFlags = fieldFlags;
			}
		}

		/// <summary>
		/// Gets or sets JavaScript action to perform when field value is changed.
		/// </summary>
		public PdfJavaScriptAction KeyPressAction
		{
			get
			{
				return this.keyPressAction;
			}

			set
			{
				this.keyPressAction = value;

				// Setting null removes the /K entry and drops /AA once it is empty.
				SetAction("/K", this.keyPressAction);
			}
		}

		/// <summary>
		/// Gets or sets JavaScript action to perform before field value is changed for display purposes.
		/// </summary>
		public PdfJavaScriptAction FormatAction
		{
			get
			{
				return this.formatAction;
			}

			set
			{
				this.formatAction = value;

				SetAction("/F", this.formatAction);
			}
		}

		/// <summary>
		/// Gets or sets JavaScript action to perform when field value changes.
		/// </summary>
		public PdfJavaScriptAction ValidateAction
		{
			get
			{
				return this.validateAction;
			}

			set
			{
				this.validateAction = value;

				SetAction("/V", this.validateAction);
			}
		}

		/// <summary>
		/// Gets or sets JavaScript action to perform when another field value changes to recalculate the value of this field.
		/// </summary>
		public PdfJavaScriptAction CalculateAction
		{
			get
			{
				return this.calculateAction;
			}

			set
			{
				this.calculateAction = value;

				SetAction("/C", this.calculateAction);
			}
		}

		/// <summary>
		/// Gets value of the current field.
		/// </summary>
		/// <returns></returns>
		protected virtual object GetFieldValue()
		{
			// A missing /V reads as an empty string, never null.
			return fieldDictionary.GetString("/V", "");
		}

		/// <summary>
		/// Sets value of the current field.
		/// </summary>
		protected virtual void SetFieldValue(object value)
		{
			// The comparison uses object reference equality, so an equal string in a different
			// instance is still written. Null is stored as an empty string.
			if (value != Value)
			{
				string valueString = (value != null) ? value.ToString() : "";

				fieldDictionary[PdfNames.V] = new PdfCosString(valueString);
			}
		}

		/// <summary>
		/// Gets default value of current field.
		/// </summary>
		/// <returns></returns>
		protected virtual object GetFieldDefaultValue()
		{
			return fieldDictionary.GetString("/DV", "");
		}

		/// <summary>
		/// Sets default value of current field.
		/// </summary>
		protected virtual void SetFieldDefaultValue(object value)
		{
			// Compares against Value rather than DefaultValue, so a default equal by reference to
			// the current value is not written.
			if (value != Value)
			{
				string valueString = (value != null) ? value.ToString() : "";

				fieldDictionary[PdfNames.DV] = new PdfCosString(valueString);
			}
		}

		/// <summary>
		/// Creates appearance. Can be overriden in deriving class.
		/// </summary>
		protected internal virtual void CreateAppearance()
		{
		}

		internal void LoadFieldWidgets()
		{
			// map widgets if any.
			if (fieldDictionary.GetString("/Subtype", "") == "/Widget")
			{
				int i = -1;

				if (widgets[0].Page != null && widgets[0].Page.Annotations != null)
				{
					i = widgets[0].Page.Annotations.IndexOf(widgets[0]);
				}

				PdfCosDictionary widgetDictionary = PdfFieldUtility.SplitWidget(fieldDictionary);

				if (widgetDictionary != null)
				{
					widgets[0].ProcessActivity = widgetDictionary;

					// -1 means the widget has no page or no annotation list, so only the widget is
					// rebound.
					if (i != -1)
					{
						PdfCosArray annots = widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
						annots[i] = widgetDictionary;
					}
				}
			}
		}

		internal void ValidateFieldNameFlat(string name)
		{
			// Rejects null or empty names, and any name with a blank segment between dots, such as
			// "a..b", ".a" or "a. .b".
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name", "Name cannot be null or empty.");
			}

			string[] names = name.Split('.');

			foreach (string fn in names)
			{
				if (fn.Trim() == "")
				{
					throw new ArgumentException("Invalid field name \"" + name + "\". Empty string is not allowed between dots (.)", "name");
				}
			}
		}

		internal void LoadField()
		{
			string subType;

			subType = fieldDictionary.GetString("/Subtype", "");

			PdfFieldWidget widget;

			// nothing to do here, just add widget bound to this field.
			if (subType == "/Widget")
			{
				widget = CreateWidget(fieldDictionary);

				widgets.Add(widget);

				return;
			}

			// this is kind of container field, there may be several widgets and fields.
			PdfCosArray fields = fieldDictionary[PdfNames.Kids] as PdfCosArray;

			if (fields != null)
			{
				for (int i = 0; i < fields.Length; i++)
				{
					// Each kid becomes a widget even if it is not a dictionary, in which case a
					// null dictionary is passed. Without /Kids the collection stays empty.
					PdfCosDictionary childField = fields[i] as PdfCosDictionary;

					widget = CreateWidget(childField);

					widgets.Add(widget);
				}
			}
		}

		private PdfFieldWidget CreateWidget(PdfCosDictionary fieldDictionary)
		{
			PdfFieldWidget widget = null;

			// The widget class follows the field's current Type, so Type must be set before
			// LoadField.
			switch (type)
			{
				case PdfFieldType.TextBox:
				{
					widget = new PdfTextBoxWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.PushButton:
				{
					widget = new PdfPushButtonWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.CheckBox:
				{
					widget = new PdfCheckBoxWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.RadioButton:
				{
					widget = new PdfRadioButtonWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.ComboBox:
				{
					widget = new PdfComboBoxWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.ListBox:
				{
					widget = new PdfListBoxWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.Signature:
				{
					widget = new PdfSignatureWidget(fieldDictionary);

					break;
				}
				case PdfFieldType.Unknown:
				{
					widget = new PdfFieldWidget(fieldDictionary);

					break;
				}
			}

			return widget;
		}

		/// <summary>
		/// initialize action variables.
		/// </summary>
		private void LoadActionsFromFieldDictionary()
		{
			PdfCosDictionary actions = fieldDictionary[PdfNames.AA] as PdfCosDictionary;

			if (actions != null)
			{
				// calculate.
				PdfCosDictionary action = actions[PdfNames.C] as PdfCosDictionary;

				if (action != null)
				{
					this.calculateAction = new PdfJavaScriptAction(action);
				}

				// format.
				action = actions[PdfNames.F] as PdfCosDictionary;

				if (action != null)
				{
					this.formatAction = new PdfJavaScriptAction(action);
				}

				// validate.
				action = actions[PdfNames.V] as PdfCosDictionary;

				if (action != null)
				{
					this.validateAction = new PdfJavaScriptAction(action);
				}

				// key press.
				action = actions[PdfNames.K] as PdfCosDictionary;

				if (action != null)
				{
					this.keyPressAction = new PdfJavaScriptAction(action);
				}
			}
		}

		/// <summary>
		/// Update actions in field dictionary based on passed parameter.
		/// </summary>
		/// <param name="actionName"></param>
		/// <param name="action"></param>
		private void SetAction(string actionName, PdfAction action)
		{
			if (action != null)
			{
				PdfCosDictionary actions = fieldDictionary[PdfNames.AA] as PdfCosDictionary;

				if (actions == null)
				{
					actions = new PdfCosDictionary();

					fieldDictionary[PdfNames.AA] = actions;
				}

				actions[actionName] = action.CosAction;
			}
			else
			{
				PdfCosDictionary actions = fieldDictionary[PdfNames.AA] as PdfCosDictionary;

				if (actions != null)
				{
					actions[actionName] = null;

					// /AA is removed once its last action is cleared, so no empty dictionary is
					// left behind.
					if (actions.Count == 0)
					{
						fieldDictionary[PdfNames.AA] = null;
					}
				}
			}
		}

		/// <summary>
		/// long.MaxValue marks a member as unset. FieldFlags takes precedence and ends the
		/// method. Otherwise SetFieldFlags turns its bits on, and then ClearFieldFlags turns its bits
		/// off, so ClearFieldFlags wins when both are set.
		/// </summary>
		internal virtual void SetFlags(FdfField flags)
		{
			if (flags.FieldFlags != long.MaxValue)
			{
				ReadOnly = ((flags.FieldFlags & 0x01) == 0x01);
				Required = ((flags.FieldFlags & 0x02) == 0x02);
				// The 0x04 bit is stored inverted, as in the Export property: a set bit means the
				// field is not exported.
				Export = ((flags.FieldFlags & 0x04) != 0x04);

				return;
			}

			if (flags.SetFieldFlags != long.MaxValue)
			{
				ReadOnly = ReadOnly || ((flags.SetFieldFlags & 0x01) == 0x01);
				Required = Required || ((flags.SetFieldFlags & 0x02) == 0x02);
				Export = Export && ((flags.SetFieldFlags & 0x04) != 0x04);
			}

			if (flags.ClearFieldFlags != long.MaxValue)
			{
				ReadOnly = ReadOnly && !((flags.ClearFieldFlags & 0x01) == 0x01);
				Required = Required && !((flags.ClearFieldFlags & 0x02) == 0x02);
				Export = Export || ((flags.ClearFieldFlags & 0x04) == 0x04);
			}
		}

		internal virtual void SetNonEmptyFlags(XfdfField flattenSettings)
		{
			Value = flattenSettings.Value;
		}

		internal virtual void UpdateValue(string value)
		{
			Value = value;
		}
	}
}
