/*
 * Wraps a RichMedia annotation and keeps the settings, content and placeholder wrappers in step
 * with the RichMediaSettings, RichMediaContent and MK/I entries of ProcessActivity. The public
 * constructor creates new settings and content. The loading constructor wraps the entries that
 * exist, creates settings if they are missing and leaves content null when absent. FlashPayload
 * and FlashFile work on the first asset's embedded file, and the activation properties go through
 * settings. BuildAppearance either draws the placeholder into a new normal appearance sized to the
 * rectangle or, for a loaded appearance, only refreshes its Matrix.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	public partial class PdfRichMediaAnnotation : PdfAnnotation
	{
		private PdfRichMediaSettings settings;
		private PdfRichMediaContent content;
		private PdfFormXObject placeholder;
		/// <summary>
		/// Writes the new content and settings CoreObjects into the dictionary so a fresh
		/// annotation has both entries.
		/// </summary>
		public PdfRichMediaAnnotation()
		{
			this.ProcessActivity[PdfNames.Subtype] = PdfNames.RichMedia;
			this.annotationType = PdfAnnotationType.RichMedia;

			content = new PdfRichMediaContent();
			this.ProcessActivity[PdfNames.RichMediaContent] = content.CoreObject;

			settings = new PdfRichMediaSettings();
			this.ProcessActivity[PdfNames.RichMediaSettings] = settings.CoreObject;

		}

		internal PdfRichMediaAnnotation(PdfCosDictionary p)
			: base(p)
		{
			annotationType = PdfAnnotationType.RichMedia;
			PdfCosDictionary rmSettings = this.ProcessActivity[PdfNames.RichMediaSettings] as PdfCosDictionary;

			if (rmSettings != null)
			{
				settings = new PdfRichMediaSettings(rmSettings);
			}
			else
			{
				// Settings are always present after loading, which the activation getters and
				// setters rely on.
				settings = new PdfRichMediaSettings();
				this.ProcessActivity[PdfNames.RichMediaSettings] = settings.CoreObject;
			}

			PdfCosDictionary rmContent = this.ProcessActivity[PdfNames.RichMediaContent] as PdfCosDictionary;

			// Content stays null when the entry is missing, and the FlashPayload setter creates
			// it.
			if (rmContent != null)
			{
				content = new PdfRichMediaContent(rmContent);
			}

			PdfCosDictionary MK = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

			if (MK != null)
			{
				// A stream under MK/I becomes the placeholder that BuildAppearance draws.
				PdfCosStream iconStream = MK[PdfNames.I] as PdfCosStream;

				if (iconStream != null)
				{
					this.placeholder = new PdfFormXObject(iconStream);
				}

			}

			// An appearance loaded with the dictionary is kept as is, and only its matrix is
			// refreshed by BuildAppearance.
			if (this.appearance != null)
			{
				this.isStandardAppearance = false;
			}

		}

		public PdfRichMediaSettings Settings
		{
			get
			{
				return settings;
			}
			internal set
			{
				settings = value;
				// Assigning null also sets the RichMediaSettings entry to null.
				this.ProcessActivity[PdfNames.RichMediaSettings] = settings != null ? settings.CoreObject : null;
			}
		}

		public PdfRichMediaContent RichMediaContent
		{
			get
			{
				return content;
			}
			internal set
			{
				// Only the field changes here; the RichMediaContent entry is not written.
				content = value;
			}
		}

		public byte[] FlashPayload
		{
			get
			{
				byte[] flash = null;

				// Returns the data of the first asset's embedded file, or null when there is no
				// content, no asset or no embedded file.
				if (content != null && content.Assets != null && content.Assets.Count > 0 && content.Assets[0].CoreObject.EmbeddedFile != null)
				{
					flash = content.Assets[0].CoreObject.EmbeddedFile.FileStream.Data;
				}

				return flash;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("FlashPayload", "FlashPayload data cannot be null.");
				}

				if (content == null)
				{
					content = new PdfRichMediaContent();
					this.ProcessActivity[PdfNames.RichMediaContent] = content.CoreObject;
				}

				// The asset is always named FlashData and goes into slot 0, either in a new
				// collection or replacing the existing first asset.
				PdfRichMediaAsset asset = new PdfRichMediaAsset("FlashData", value);

				if (content.Assets == null || content.Assets.Count == 0)
				{
					content.Assets = new PdfRichMediaAssetCollection();
					content.Assets.Add(asset);
				}
				else
				{
					content.Assets[0] = new PdfRichMediaAsset("FlashData", value);
				}

				// The first instance of the first configuration is then pointed at the first
				// asset.
				content.Configurations.Add(new PdfRichMediaConfiguration());
				content.Configurations[0].Instances.Add(new PdfRichMediaInstance());
				content.Configurations[0].Instances[0].Asset = content.Assets[0];
			}
		}

		public PdfRichMediaActivationCondition ActivationCondition
		{
			get
			{
				// ExplicitActivation is returned when there are no settings or no MediaActivation.
				PdfRichMediaActivationCondition condition = PdfRichMediaActivationCondition.ExplicitActivation;
				if (settings != null && settings.MediaActivation != null)
				{
					condition = settings.MediaActivation.ActivationCondition;
				}

				return condition;
			}
			set
			{
				if (settings == null)
				{
					settings = new PdfRichMediaSettings();
					this.ProcessActivity[PdfNames.RichMediaSettings] = settings.CoreObject;
				}

				// MediaActivation is created on demand, so the condition always has somewhere to
				// be stored.
				if (settings.MediaActivation == null)
				{
					settings.MediaActivation = new PdfRichMediaActivation();
				}

				settings.MediaActivation.ActivationCondition = value;
			}
		}

		public PdfRichMediaDeactivationCondition DeactivationCondition
		{
			get
			{
				PdfRichMediaDeactivationCondition condition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;

				if (settings != null)
				{
					condition = settings.MediaDeactivation.DeactivationCondition;
				}

				return condition;
			}
			set
			{
				if (settings == null)
				{
					settings = new PdfRichMediaSettings();
					this.ProcessActivity[PdfNames.RichMediaSettings] = settings.CoreObject;
				}

				settings.MediaDeactivation.DeactivationCondition = value;
			}
		}

		public PdfFormXObject Placeholder
		{
			get
			{
				return this.placeholder;
			}
			set
			{
				// Assigning the current object does nothing, not even a rebuild.
				if (this.placeholder != value)
				{
					this.placeholder = value;

					if (this.placeholder != null)
					{
						PdfCosDictionary MK = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

						if (MK == null)
						{
							MK = new PdfCosDictionary();
							this.ProcessActivity[PdfNames.MK] = MK;
						}

						MK[PdfNames.I] = this.placeholder.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary MK = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

						if (MK != null)
						{
							MK[PdfNames.I] = null;

							if (MK.Count == 0)
							{
								this.ProcessActivity[PdfNames.MK] = null;
							}
						}
					}

					// Any placeholder change switches to the generated appearance, so a loaded
					// appearance is no longer kept.
					this.isStandardAppearance = true;
					BuildAppearance();
				}
			}
		}

		internal override void BuildAppearance()
		{
			if (this.isStandardAppearance)
			{
				if (this.placeholder != null)
				{
					double width = 0.0, height = 0.0;

					// Size comes from Rectangle, then VisualRectangle, and is 0 x 0 when both are
					// null.
					if (this.Rectangle != null)
					{
						width = this.Rectangle.Width;
						height = this.Rectangle.Height;
					}
					else if (this.VisualRectangle != null)
					{
						width = this.VisualRectangle.Width;
						height = this.VisualRectangle.Height;
					}

					PdfAnnotationAppearance ap = new PdfAnnotationAppearance(width, height);

					ap.Graphics.DrawFormXObject(this.placeholder, 0, 0, ap.Width, ap.Height);
					this.NormalAppearance = ap;
				}
				else
				{
					// With no placeholder, the normal appearance is cleared.
					this.NormalAppearance = null;
				}
			}
			else
			{
				// A loaded appearance keeps its content, and only its Matrix is replaced with the
				// array from HideReference.
				PdfCosArray matrix = this.HideReference();

				this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			}
		}


		public string FlashFile
		{
			get
			{
				// An empty string, not null, is returned when there is no embedded first asset.
				string file = "";

				if (content != null && content.Assets != null && content.Assets.Count > 0 && content.Assets[0].CoreObject != null 
					&& content.Assets[0].CoreObject.EmbeddedFile != null)
				{
					file = content.Assets[0].CoreObject.FileName;
				}

				return file;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					// An empty string is rejected the same way as null.
					throw new ArgumentNullException("FlashFile", "FlashFile cannot be null or empty.");
				}

				// Writes the file name, the asset name of the first asset and its key in the Names
				// array, so a payload must be set first.
				content.Assets[0].CoreObject.FileName = value;
				content.Assets[0].AssetName = value;
				((PdfCosArray)content.Assets.CoreObject[PdfNames.Names])[0] = new PdfCosString(value);
			}
		}
	}
}
