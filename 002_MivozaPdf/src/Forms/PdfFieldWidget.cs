/*
 * Wraps the widget annotation dictionary held in ProcessActivity and exposes its border,
 * background, text colour, rotation, font, visibility and Focus/Blur actions as properties that
 * read and write entries of that dictionary. Most setters that change how the widget looks rewrite
 * their entry and then call BuildAppearance. The text colour and font setters first go through
 * BuildAdvance, which formats a string with RegisterVector, stores it under /DA and registers the
 * font under /DR. When an existing dictionary is loaded, LoadAppearance and LoadActions rebuild
 * the cached font and actions. LoadDirectory and UpdateEventHandler are overridable drawing steps:
 * the first fills the background and the second strokes the border and returns per-side insets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents form field wiget annotation.
	/// </summary>
	public class PdfFieldWidget : PdfAnnotation
	{
		/// <summary>
		/// Flatten reads this field's Widgets to decide whether to remove the whole field or only
		/// this widget.
		/// </summary>
		private PdfField field;
		/// <summary>
		/// Cached copies of the actions that the setters write to /Fo and /Bl and that LoadActions
		/// restores from /AA.
		/// </summary>
		private PdfAction focusAction;
		private PdfAction blurAction;
		/// <summary>
		/// Font that BuildAdvance writes into /DA; LoadAppearance fills it from /DA and the
		/// resources when a dictionary is loaded.
		/// </summary>
		private PdfFont font;
		protected PdfFont appearanceFont;
		internal PdfFieldWidget()
		{
			ProcessActivity[PdfNames.Subtype] = PdfNames.Widget;

			// Although the local is called mk, this dictionary is stored under /BS. Its W of 1
			// matches the 1.0 that BorderWidth returns when W is missing.
			PdfCosDictionary mk = new PdfCosDictionary();
			mk[PdfNames.S] = PdfNames.S;
			mk[PdfNames.W] = new PdfCosNumber(1);
			ProcessActivity[PdfNames.BS] = mk;

			annotationType = PdfAnnotationType.Widget;
		}

		/// <summary>
		/// LoadActions runs here so that Focus and Blur reflect any /AA entries the loaded
		/// dictionary already has.
		/// </summary>
		internal PdfFieldWidget(PdfCosDictionary config)
			: base(config)
		{
			annotationType = PdfAnnotationType.Widget;
			LoadActions();
		}

		/// <summary>
		/// The field of a widget.
		/// </summary>
		public PdfField Field
		{
			get
			{
				return this.field;
			}
			internal set
			{
				this.field = value;
			}
		}

		/// <summary>
		/// The Focus action.
		/// </summary>
		public PdfAction Focus
		{
			get
			{
				return focusAction;
			}
			// Caches the value and updates /Fo through SetAdditionalAction; no appearance rebuild
			// follows.
			set
			{
				focusAction = value;
				SetAdditionalAction("/Fo", focusAction);
			}
		}

		/// <summary>
		/// The Blur action.
		/// </summary>
		public PdfAction Blur
		{
			get
			{
				return blurAction;
			}
			set
			{
				blurAction = value;
				SetAdditionalAction("/Bl", blurAction);
			}
		}

		/// <summary>
		/// The border color.
		/// </summary>
		public PdfColor BorderColor
		{
			// Picks the colour type from the length of /MK /BC: 1 gives gray, 3 gives RGB and 4
			// gives CMYK. Any other length, or a missing /MK or /BC, gives null.
			get
			{
				PdfColor temp = null;
				PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
				if (mk != null)
				{
					PdfCosArray bc = mk.GetArray("/BC", null);
					if (bc != null)
					{
						double[] components = bc.ToDoubleArray();
						switch (components.Length)
						{
							case 1:
								temp = new PdfGrayColor(components[0]);
								break;
							case 3:
								// Scales 0..1 components to bytes with rounding, e.g. 0.5 gives
								// 255*0.5+0.5 = 128.0, cast to 128.
								temp = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
								break;
							case 4:
								temp = new PdfCmykColor(components[0], components[1], components[2], components[3]);
								break;
							default:
								break;
						}
					}
				}
				return temp;
			}
			set
			{
				if (value != null)
				{
					// Only gray, RGB and CMYK are accepted, the three kinds the getter can rebuild
					// from the array; any other space throws before anything is written.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}
					PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
					if (mk == null)
					{
						mk = new PdfCosDictionary();
						ProcessActivity[PdfNames.MK] = mk;
					}
					// Stores the raw components; on reading, the getter recovers the colour type
					// from how many there are.
					double[] components = value.Components;
					PdfCosArray bc = new PdfCosArray(components);
					mk[PdfNames.BC] = bc;
				}
				else
				{
					PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
					if (mk != null)
					{
						mk[PdfNames.BC] = null;
						// Drops the whole /MK entry once it has no keys left, so clearing the last
						// colour leaves no empty ProcessActivity behind.
						if (mk.Count == 0)
						{
							ProcessActivity[PdfNames.MK] = null;
						}
					}
				}
				// Runs whether the colour was set or cleared.
				BuildAppearance();
			}
		}

		/// <summary>
		/// The border width.
		/// </summary>
		public double BorderWidth
		{
			// Returns 1 both when /BS is absent and when it has no W.
			get
			{
				double temp = 1.0d;
				PdfCosDictionary bs = ProcessActivity[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					temp = bs.GetNumber("/W", 1);
				}
				return temp;
			}
			set
			{
				// Zero is allowed, and UpdateEventHandler then draws no border.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}
				// Unchanged widths return early, so no /BS entry is created and BuildAppearance is not
				// called.
				if (value != BorderWidth)
				{
					PdfCosDictionary bs = ProcessActivity[PdfNames.BS] as PdfCosDictionary;
					if (bs == null)
					{
						// A new /BS gets the same S entry that the parameterless constructor
						// writes.
						bs = new PdfCosDictionary();
						ProcessActivity[PdfNames.BS] = bs;
						bs[PdfNames.S] = PdfNames.S;
					}
					bs[PdfNames.W] = new PdfCosNumber(value);
					BuildAppearance();
				}
			}
		}

		/// <summary>
		/// The fill color.
		/// </summary>
		public PdfColor BackgroundColor
		{
			get
			{
				// Same length-to-colour mapping as BorderColor, read from /MK /BG.
				PdfColor temp = null;
				PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
				if (mk != null)
				{
					PdfCosArray bg = mk.GetArray("/BG", null);
					if (bg != null)
					{
						double[] components = bg.ToDoubleArray();
						switch (components.Length)
						{
							case 1:
								temp = new PdfGrayColor(components[0]);
								break;
							case 3:
								temp = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
								break;
							case 4:
								temp = new PdfCmykColor(components[0], components[1], components[2], components[3]);
								break;
							default:
								break;
						}
					}
				}
				return temp;
			}
			set
			{
				if (value != null)
				{
					// The same space check and /MK handling as BorderColor, applied to /BG.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BackgroundColor", "BackgroundColor must be Gray, RGB or CMYK.");
					}

					PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
					if (mk == null)
					{
						mk = new PdfCosDictionary();
						ProcessActivity[PdfNames.MK] = mk;
					}

					double[] components = value.Components;
					PdfCosArray bg = new PdfCosArray(components);
					mk[PdfNames.BG] = bg;
				}
				else
				{
					PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
					if (mk != null)
					{
						mk[PdfNames.BG] = null;
						if (mk.Count == 0)
						{
							ProcessActivity[PdfNames.MK] = null;
						}
					}
				}
				BuildAppearance();
			}
		}

		/// <summary>
		/// The text color.
		/// </summary>
		public PdfColor TextColor
		{
			get
			{
				// Splits the /DA string on spaces and line breaks and scans the tokens from the
				// end, so the last colour operator wins. Operands come before their operator, so
				// for "0 0 1 rg" blue is the token just before rg and red is three tokens back.
				PdfColor temp = null;
				string da = PdfFieldUtility.GetDefaultAppearance(ProcessActivity);
				if (da != "")
				{
					string[] operators = da.Split(new char[] { '\x0020', '\x000A', '\x000D' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = operators.Length - 1; i >= 0; i--)
					{
						switch (operators[i])
						{
							case "g":
								double gray = double.Parse(operators[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								temp = new PdfGrayColor(gray);
								break;
							case "rg":
								double blue = double.Parse(operators[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								double green = double.Parse(operators[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
								double red = double.Parse(operators[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
								temp = new PdfRgbColor(
									(byte)(red * 255 + 0.5),
									(byte)(green * 255 + 0.5),
									(byte)(blue * 255 + 0.5));
								break;
							case "k":
								double yellow = double.Parse(operators[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								double magenta = double.Parse(operators[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
								double cyan = double.Parse(operators[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
								double black = double.Parse(operators[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture);
								temp = new PdfCmykColor(black, cyan, magenta, yellow);
								break;
							case "sc":
								// Collects every numeric token directly before sc and stops at the
								// first non-number. For example, "/F 12 Tf 0.2 0.4 0.6 sc" stops
								// at Tf with three components, giving an RGB colour.
								List<double> components = new List<double>();
								for (int j = i - 1; j >= 0; j--)
								{
									double component = 0;
									if (!double.TryParse(operators[j], NumberStyles.Float, CultureInfo.InvariantCulture, out component))
									{
										break;
									}
									components.Insert(0, component);
								}
								switch (components.Count)
								{
									case 1:
										temp = new PdfGrayColor(components[0]);
										break;
									case 3:
										temp = new PdfRgbColor((byte)(components[0] * 255 + 0.5), (byte)(components[1] * 255 + 0.5), (byte)(components[2] * 255 + 0.5));
										break;
									case 4:
										temp = new PdfCmykColor(components[0], components[1], components[2], components[3]);
										break;
									default:
										break;
								}
								break;
							default:
								break;
						}
						// Ends the scan at the first operator that produced a colour; an sc with
						// an unsupported count leaves temp null, and scanning continues.
						if (temp != null)
						{
							break;
						}
					}
				}
				return temp;
			}
			// A null value passes the check and makes BuildAdvance write a /DA with no colour
			// operator.
			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
					}
				}
				// Rewrites /DA from the cached font and the new colour before the appearance is
				// rebuilt.
				BuildAdvance(font, value);
				BuildAppearance();
			}
		}

		/// <summary>
		/// The annotation widget rotation.
		/// </summary>
		public override int Rotation
		{
			get
			{
				// Reads /MK /R and falls back to 0 when either is missing.
				int temp = 0;
				PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
				if (mk != null)
				{
					temp = mk.GetInt("/R", 0);
				}
				return temp;
			}
			set
			{
				// Only the four right angles are accepted; a value equal to the current rotation
				// writes nothing and skips the rebuild.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						if (value != Rotation)
						{
							PdfCosDictionary mk = ProcessActivity[PdfNames.MK] as PdfCosDictionary;
							if (mk == null)
							{
								mk = new PdfCosDictionary();
								ProcessActivity[PdfNames.MK] = mk;
							}
							mk[PdfNames.R] = new PdfCosNumber(value);
							BuildAppearance();
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// The font.
		/// </summary>
		public PdfFont Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				// TrueType fonts assigned here stop subsetting, so the whole font is embedded for
				// text typed later, before the default appearance is rebuilt.
				PdfTrueTypeFont temp = font as PdfTrueTypeFont;
				if (temp != null)
				{
					temp.Subset = false;
				}
				BuildAdvance(font, TextColor);
				BuildAppearance();
			}
		}

		/// <summary>
		/// The font used for building the appearance.
		/// </summary>
		public PdfFont AppearanceFont
		{
			get
			{
				return appearanceFont;
			}
			set
			{
				appearanceFont = value;
			}
		}

		/// <summary>
		/// The widget visibility.
		/// </summary>
		public PdfFieldWidgetVisibility Visibility
		{
			get
			{
				// Checks Hidden, then NoView, then Print, maps them to codes 0 to 3 and then maps
				// the code to the enum. For example, a widget that is neither Hidden nor NoView,
				// with Print cleared, gets code 2, VisibleNonPrintable.
				PdfFieldWidgetVisibility result = PdfFieldWidgetVisibility.Visible;
				int nativeFlags = 3;
				if (Hidden)
				{
					nativeFlags = 0;
				}
				else if (NoView)
				{
					nativeFlags = 1;
				}
				else if (Print)
				{
					nativeFlags = 3;
				}
				else
				{
					nativeFlags = 2;
				}

				switch (nativeFlags)
				{
					case 3:
						result = PdfFieldWidgetVisibility.Visible;
						break;
					case 2:
						result = PdfFieldWidgetVisibility.VisibleNonPrintable;
						break;
					case 1:
						result = PdfFieldWidgetVisibility.HiddenPrintable;
						break;
					case 0:
						result = PdfFieldWidgetVisibility.Hidden;
						break;
				}

				return result;
			}
			set
			{
				// Writes the enum's numeric value as the whole /F number, replacing whatever flags
				// it held.
				ProcessActivity[PdfNames.F] = new PdfCosNumber((int)value);
			}
		}

		/// <summary>
		/// Gives this widget's zero-based position among the widget annotations on its page, or -1
		/// without a page.
		/// </summary>
		internal int FormatGroup
		{
			get
			{
				// Counts widgets up to and including this annotation, so the first widget on the
				// page gets 0.
				int widgetIndex = -1;
				if (page != null)
				{
					for (int i = 0; i < page.Annotations.Count; i++)
					{
						if (page.Annotations[i].Type == PdfAnnotationType.Widget)
						{
							widgetIndex++;
						}
						if (ReferenceEquals(page.Annotations[i], this))
						{
							break;
						}
					}
				}
				return widgetIndex;
			}
			set
			{
				// Negative targets are clamped to 0; this annotation is then moved so that the
				// requested number of widgets lie before it.
				if (value < 0)
				{
					value = 0;
				}

				int widgetIndex = FormatGroup;

				if (widgetIndex != value)
				{
					if (page != null)
					{
						// Walks toward the target, counting every annotation passed in indexToMove
						// but only widgets toward the difference. For example, moving from
						// position 1 to 3 past W, X, W stops at the second W with indexToMove 3.
						int indexToWidgetIndex = value - widgetIndex;
						int indexToMove = 0;

						int annotationIndex = page.Annotations.IndexOf(this);

						if (indexToWidgetIndex < 0)
						{
							for (int i = annotationIndex - 1; i >= 0; i--)
							{
								indexToMove--;
								if (page.Annotations[i].Type == PdfAnnotationType.Widget)
								{
									indexToWidgetIndex++;
								}
								if (indexToWidgetIndex == 0)
								{
									break;
								}
							}
						}
						else
						{
							for (int i = annotationIndex + 1; i < page.Annotations.Count; i++)
							{
								indexToMove++;
								if (page.Annotations[i].Type == PdfAnnotationType.Widget)
								{
									indexToWidgetIndex--;
								}
								if (indexToWidgetIndex == 0)
								{
									break;
								}
							}
						}

						// The offset counts all annotation kinds, not only widgets.
						page.Annotations.MoveAnnotation(this, indexToMove);
					}
				}
			}
		}

		/// <summary>
		/// Renders a widget to its parent page and removes it from the page annotations collection.
		/// </summary>
		public override void Flatten()
		{
			// Page is captured before base.Flatten, and this.page is set again only while the
			// field or widget is removed, then cleared so the widget ends detached. A field's last
			// widget removes the whole field from the page; otherwise only this widget leaves the
			// field's widget list.
			PdfPage page = Page;

			base.Flatten();

			this.page = page;

			if (Field.Widgets.Count == 1)
			{
				page.Fields.Remove(Field);
			}
			else
			{
				Field.Widgets.Remove(this);
			}

			this.page = null;
		}

		internal override void LoadAppearance()
		{
			base.LoadAppearance();
			string fontName = "";
			double fontSize = 0;
			string da = PdfFieldUtility.GetDefaultAppearance(ProcessActivity);
			if (da != "")
			{
				// Splits on spaces and line breaks, like the text colour parser, and keeps the last "Tf"
				// found in the scan, for example "/Helv 12 Tf" gives name "/Helv" and size 12.
				string[] operators = da.Split(new char[] { '\x0020', '\x000A', '\x000D' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = operators.Length - 1; i >= 0; i--)
				{
					if (operators[i] == "Tf")
					{
						if (i - 2 >= 0)
						{
							fontName = operators[i - 2];
						}
						double.TryParse(operators[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
					}
				}
			}
			// A name found in the resources yields a font that gets the parsed size, which stays 0
			// when the size token is missing or not a number.
			if (fontName != "")
			{
				PdfCosDictionary d = PdfFieldUtility.FindFont(ProcessActivity, fontName);
				if (d != null)
				{
					font = PdfFont.FromDictionary(d);
					if (font != null)
					{
						font.Size = fontSize;
					}
				}
			}
		}

		internal override void LoadActions()
		{
			base.LoadActions();
			// Focus and Blur stay as they were when there is no /AA dictionary.
			PdfCosDictionary aa = ProcessActivity[PdfNames.AA] as PdfCosDictionary;
			if (aa != null)
			{
				InitAdditionalAction(aa, "/Fo", ref focusAction);
				InitAdditionalAction(aa, "/Bl", ref blurAction);
			}
		}

		/// <summary>
		/// Builds the /DA text: a font operator, then a colour operator, each followed by a space,
		/// with numbers in invariant culture and up to six decimals. For example, a font with base
		/// name N at size 12 and RGB red give "N 12 Tf 1 0 0 rg ". It returns an empty string when
		/// both arguments are null.
		/// </summary>
		internal virtual string RegisterVector(PdfFont field, PdfColor computedColor)
		{
			string fontConfig = "";
			if (field != null)
			{
				fontConfig = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", field.UntaggedBaseFont, field.Size);
			}

			string colorConfig = "";
			if (computedColor != null)
			{
				// doubleBuffer is filled in place, and size says how many components were written;
				// colours with any other count add no colour text.
				int size = computedColor.GetComponents(doubleBuffer, 0);
				switch (size)
				{
					case 1:
						colorConfig = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", doubleBuffer[0]);
						break;
					case 3:
						colorConfig = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ",
							doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]);
						break;
					case 4:
						colorConfig = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ",
							doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]);
						break;
					default:
						break;
				}
			}

			return fontConfig + colorConfig;
		}

		/// <summary>
		/// Always overwrites /DA, even with an empty string. When a font is given, /DR /Font is
		/// also set so that the name used in /DA resolves to that font's dictionary.
		/// </summary>
		internal void BuildAdvance(PdfFont field, PdfColor computedColor)
		{
			string command = RegisterVector(field, computedColor);

			ProcessActivity[PdfNames.DA] = new PdfCosString(command);

			if (field != null)
			{
				PdfCosDictionary dr = ProcessActivity[PdfNames.DR] as PdfCosDictionary;
				if (dr == null)
				{
					dr = new PdfCosDictionary();
					ProcessActivity[PdfNames.DR] = dr;
				}
				PdfCosDictionary font = new PdfCosDictionary();
				// Replaces the whole /Font resource ProcessActivity so it holds only this font under
				// the same name used in /DA.
				font[field.UntaggedBaseFont] = field.FontDictionary;
				dr[PdfNames.Font] = font;
			}
		}

		/// <summary>
		/// Fills the whole appearance box, from (0,0) to (Width,Height), with the background colour
		/// after selecting its colour space; nothing is drawn when no background is set.
		/// </summary>
		internal virtual void LoadDirectory(PdfAnnotationAppearance appearance)
		{
			PdfColor backgroundColor = BackgroundColor;
			if (backgroundColor != null)
			{
				double width = appearance.Width;
				double height = appearance.Height;
				PdfContentStreamUtility.MoveTo(appearance.Graphics.ContentStream.InternalStream, 0, 0);
				PdfContentStreamUtility.LineTo(appearance.Graphics.ContentStream.InternalStream, width, 0);
				PdfContentStreamUtility.LineTo(appearance.Graphics.ContentStream.InternalStream, width, height);
				PdfContentStreamUtility.LineTo(appearance.Graphics.ContentStream.InternalStream, 0, height);
				PdfContentStreamUtility.ClosePath(appearance.Graphics.ContentStream.InternalStream);
				PdfContentStreamUtility.SetFillColorSpace(appearance.Graphics.ContentStream.InternalStream, backgroundColor.ColorSpace.ResourceName);
				int size = backgroundColor.GetComponents(doubleBuffer, 0);
				PdfContentStreamUtility.SetFillColor(appearance.Graphics.ContentStream.InternalStream, backgroundColor.ColorSpace, doubleBuffer, 0, size);
				PdfContentStreamUtility.FillPath(appearance.Graphics.ContentStream.InternalStream);
			}
		}

		/// <summary>
		/// Strokes the border along a path inset by half its width so the stroke stays inside the
		/// box. For example, width 2 on a 100x20 box traces (1,1), (99,1), (99,19), (1,19).
		/// </summary>
		internal virtual double[] UpdateEventHandler(PdfAnnotationAppearance appearance, bool shouldTrack)
		{
			PdfColor borderColor = BorderColor;
			double borderWidth = BorderWidth;
			double left = 0;
			double top = 0;
			double right = 0;
			double bottom = 0;

			if (borderColor != null && borderWidth > 0)
			{
				double width = appearance.Width;
				double height = appearance.Height;
				PdfContentStreamUtility.MoveTo(appearance.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
				PdfContentStreamUtility.LineTo(appearance.Graphics.ContentStream.InternalStream, width - borderWidth / 2, borderWidth / 2);
				PdfContentStreamUtility.LineTo(appearance.Graphics.ContentStream.InternalStream, width - borderWidth / 2, height - borderWidth / 2);
				PdfContentStreamUtility.LineTo(appearance.Graphics.ContentStream.InternalStream, borderWidth / 2, height - borderWidth / 2);
				PdfContentStreamUtility.ClosePath(appearance.Graphics.ContentStream.InternalStream);
				PdfContentStreamUtility.SetStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace.ResourceName);
				int size = borderColor.GetComponents(doubleBuffer, 0);
				PdfContentStreamUtility.SetStrokeColor(appearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace, doubleBuffer, 0, size);
				PdfContentStreamUtility.SetLineWidth(appearance.Graphics.ContentStream.InternalStream, borderWidth);
				PdfContentStreamUtility.StrokePath(appearance.Graphics.ContentStream.InternalStream);
				left = right = top = bottom = borderWidth;
			}

			// The insets are ordered left, top, right, bottom. Each equals the border width when a
			// border was drawn and is 0 when there is no colour or the width is 0.
			return new double[] { left, top, right, bottom };
		}
	}
}
