/*
 * Builds a check box form field on top of PdfField and maps its checked state onto that field's
 * widgets. The public constructor fills a fresh dictionary with widget annotation entries, the Off
 * state, a border style and a normal appearance dictionary, then LoadField creates one widget from
 * it. The internal constructor wraps an existing dictionary instead. Checked and the value methods
 * work across every widget: the field reads as checked when any widget is checked. The value is
 * the export value of the first checked widget. The flag-import methods clear ReadOnly around
 * their value write and then restore it.
 */
using System;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Class that represents PDF check box field.
	/// </summary>
	public class PdfCheckBoxField : PdfField
	{
		/// <summary>
		/// Creates new instance of PdfCheckBoxField with the specified name.
		/// </summary>
		/// <param name="name">String name</param>
		public PdfCheckBoxField(string name) : base(name)
		{
			// Throws for a null or empty name, or an empty segment between dots such as "a..b".
			ValidateFieldNameFlat(name);

			Type = PdfFieldType.CheckBox;

			FieldDictionary[PdfNames.FT] = PdfNames.Btn;
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.H] = PdfNames.I;
			FieldDictionary[PdfNames.AS] = PdfNames.Off;
			FieldDictionary[PdfNames.V] = PdfNames.Off;
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			// In PDF annotation flags, 4 is the print bit.
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			FieldDictionary[PdfNames.T] = new PdfCosString(this.name);

			PdfCosDictionary bs;

			bs = new PdfCosDictionary();

			bs[PdfNames.S] = PdfNames.S;
			bs[PdfNames.W] = new PdfCosNumber(1);

			FieldDictionary[PdfNames.BS] = bs;

			PdfCosDictionary yesDict;

			yesDict = new PdfCosDictionary();

			// The Yes key names the checked appearance state; its value is null here.
			yesDict[PdfNames.Yes] = PdfCosNull.Instance;

			PdfCosDictionary apDict;

			apDict = new PdfCosDictionary();

			apDict[PdfNames.N] = yesDict;

			FieldDictionary[PdfNames.AP] = apDict;

			// Must follow the /T entry, because this reads the name from the dictionary.
			ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);

			// Subtype is /Widget, so LoadField adds exactly one widget bound to this dictionary,
			// which is why Widgets[0] is used next.
			LoadField();

			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0x00, 0x00, 0x00);

			(Widgets[0] as PdfCheckBoxWidget).CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
			(Widgets[0] as PdfCheckBoxWidget).UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
		}

		/// <summary>
		/// When update is false, the name comes from the FieldDictionary setter, which joins /T
		/// values up the parent chain. When it is true, the passed name replaces it.
		/// </summary>
		internal PdfCheckBoxField(string name, PdfCosDictionary fieldDictionary, bool update) : base(name)
		{
			Type = PdfFieldType.CheckBox;

			FieldDictionary = fieldDictionary;

			if (update)
			{
				this.name = name;

				ParentFieldDictionary = PdfFieldUtility.SplitFullName(FieldDictionary);
			}

			LoadField();
		}

		/// <summary>
		/// Gets or sets check box check state.
		/// </summary>
		public bool Checked
		{
			get
			{
				// The widget states are ORed together, so a field with no widgets reads as
				// unchecked.
				bool result = false;

				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;

					result = result || widget.Checked;
				}

				return result;
			}

			set
			{
				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;

					widget.Checked = value;
				}
			}
		}

		/// <summary>
		/// Returns field value. String export value.
		/// </summary>
		/// <returns>Object.</returns>
		protected override object GetFieldValue()
		{
			// The first checked widget wins; an empty string is returned when none is checked.
			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;

				if (widget.Checked)
				{
					return widget.ExportValue;
				}
			}

			return "";
		}

		/// <summary>
		/// Sets field value. String or bool value.
		/// </summary>
		/// <param name="value">Field value to set.</param>
		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				Checked = false;

				return;
			}

			if (value.GetType() == typeof(bool))
			{
				Checked = (bool)value;

				return;
			}

			string valueName = value.ToString();

			// Every widget is unchecked first, so at most one widget ends up checked; an unmatched
			// value leaves the field unchecked.
			Checked = false;

			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfCheckBoxWidget widget = Widgets[i] as PdfCheckBoxWidget;

				if (widget.ExportValue == valueName)
				{
					widget.Checked = true;

					return;
				}
			}
		}

		/// <summary>
		/// Sets default value of current field.
		/// </summary>
		protected override void SetFieldDefaultValue(object value)
		{
			if (value != Value)
			{
				string valueString = (value != null) ? value.ToString() : "";

				// Stored as a name object, unlike the base class, which stores a string.
				FieldDictionary[PdfNames.DV] = new PdfCosName(valueString);
			}
		}

		internal override void SetFlags(FdfField flags)
		{
			bool updateInProgress = ReadOnly;

			ReadOnly = false;

			// set field value.
			if (flags.Value.Length > 0)
			{
				// An FDF name such as "/Yes" becomes "Yes" before matching export values.
				int offset = (flags.Value.StartsWith("/")) ? 1 : 0;

				Value = flags.Value.Substring(offset); // name object is value here.
			}

			ReadOnly = updateInProgress;

			base.SetFlags(flags);
		}

		internal override void SetNonEmptyFlags(XfdfField flattenSettings)
		{
			bool tempReadOnly = ReadOnly;

			ReadOnly = false;

			Value = flattenSettings.Value;

			ReadOnly = tempReadOnly;
		}
	}
}
