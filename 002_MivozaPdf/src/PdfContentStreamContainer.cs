/*
 * Serves as the base for objects whose dictionary holds a content stream and a Resources
 * dictionary. The Register methods give drawing code a resource name for an object. Each one
 * creates Resources and the sub-dictionary for its kind on demand, reuses the name of an entry
 * that already holds the object, or else picks the first free name made from a per-kind prefix and
 * an index. The Get...Resource methods turn a name back into its object through one shared lookup,
 * which searches this dictionary's Resources and then those of each Parent in turn.
 * WriteCoordinateTransform and WriteBoundingBox do nothing here and are overridden by the form
 * XObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Provides common base for PDF objects that might contain content streams.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class PdfContentStreamContainer
	{
		/// <summary>
		/// This is the COS dictionary or stream that every method reads and writes, and replacing
		/// it through ContentStreamContainer redirects all later registrations and lookups.
		/// </summary>
		protected Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer contentStreamContainer;

		/// <summary>
		/// Creates an instance of PdfContentStreamContainer.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public PdfContentStreamContainer( Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer contentStreamContainer )
		{
			this.contentStreamContainer = contentStreamContainer;
		}

		/// <summary>
		/// Gets PDF content stream container.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer ContentStreamContainer
		{
			get { return contentStreamContainer; }
			set { contentStreamContainer = value; }
		}

		/// <summary>
		/// Does nothing here; PdfFormXObject overrides it to flip the y axis, and other containers
		/// keep their coordinates.
		/// </summary>
		internal virtual void WriteCoordinateTransform()
		{
		}

		/// <summary>
		/// Does nothing here; the form override emits its BBox rectangle.
		/// </summary>
		internal virtual void WriteBoundingBox()
		{
		}

		/// <summary>
		/// Returns the name under which xObject is listed in Resources/XObject and adds the object
		/// if it is absent, so registering the same object twice yields one entry and one name.
		/// </summary>
		internal string RegisterXObject( Mivoza.Pdf.Core.Cos.PdfCosDictionary xObject )
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			// Resources is created and attached on first use, so a container that had none gains
			// it here.
			if( resources == null )
			{
				resources = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] = resources;
			}

			Mivoza.Pdf.Core.Cos.PdfCosDictionary xObjects = resources[ Mivoza.Pdf.Core.PdfNames.XObject ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( xObjects == null )
			{
				xObjects = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				resources[ Mivoza.Pdf.Core.PdfNames.XObject ] = xObjects;
			}

			string resourceName = "";

			// Each existing entry's value is compared with the object using ==, and the first
			// match supplies the name, in which case nothing is added.
			foreach( KeyValuePair<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> item in xObjects.Items )
			{
				if( item.Value == xObject )
				{
					resourceName = item.Key.Value;
					break;
				}
			}

			// With no match, the names /XO0, /XO1 and so on are tried in order until one is
			// unused, so if /XO0 and /XO1 are taken the new entry becomes /XO2. Names filled by
			// other code are skipped as well, because only occupancy is checked.
			if( resourceName.Length == 0 )
			{
				int index = 0;
				resourceName = string.Format( "/XO{0}", index );

				// The loop stops at the first index whose lookup returns null, and the index grows
				// by one each time, so an existing entry is never overwritten.
				while( xObjects[ resourceName ] != null )
				{
					index++;
					resourceName = string.Format( "/XO{0}", index );
				}

				xObjects[ resourceName ] = xObject;
			}

			return resourceName;
		}

		/// <summary>
		/// Works like RegisterXObject but for Resources/ColorSpace, using the prefix /CS and
		/// storing colorSpace.CosColorSpace as the value.
		/// </summary>
		internal string RegisterColorSpace( Mivoza.Pdf.Graphics.PdfColorSpace colorSpace )
		{
			// RGB, CMYK and gray spaces return their own ResourceName and never add an entry to
			// Resources.
			if( colorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb || colorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk || colorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray )
				return colorSpace.ResourceName;

			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( resources == null )
			{
				resources = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] = resources;
			}

			Mivoza.Pdf.Core.Cos.PdfCosDictionary colorSpaces = resources[ Mivoza.Pdf.Core.PdfNames.ColorSpace ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( colorSpaces == null )
			{
				colorSpaces = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				resources[ Mivoza.Pdf.Core.PdfNames.ColorSpace ] = colorSpaces;
			}

			string resourceName = "";

			foreach( KeyValuePair<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> item in colorSpaces.Items )
			{
				if( item.Value == colorSpace.CosColorSpace )
				{
					resourceName = item.Key.Value;
					break;
				}
			}

			if( resourceName.Length == 0 )
			{
				int index = 0;
				resourceName = string.Format( "/CS{0}", index );

				while( colorSpaces[ resourceName ] != null )
				{
					index++;
					resourceName = string.Format( "/CS{0}", index );
				}

				colorSpaces[ resourceName ] = colorSpace.CosColorSpace;
			}

			return resourceName;
		}

		/// <summary>
		/// Registers font.FontDictionary under Resources/Font as /F0, /F1 and so on, and repeated
		/// calls for the same dictionary return the same name.
		/// </summary>
		internal string RegisterFont( Mivoza.Pdf.Graphics.PdfFont font )
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( resources == null )
			{
				resources = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] = resources;
			}

			Mivoza.Pdf.Core.Cos.PdfCosDictionary fonts = resources[ Mivoza.Pdf.Core.PdfNames.Font ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( fonts == null )
			{
				fonts = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				resources[ Mivoza.Pdf.Core.PdfNames.Font ] = fonts;
			}

			string resourceName = "";

			foreach( KeyValuePair<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> item in fonts.Items )
			{
				if( item.Value == font.FontDictionary )
				{
					resourceName = item.Key.Value;
					break;
				}
			}

			if( resourceName.Length == 0 )
			{
				int index = 0;
				resourceName = string.Format( "/F{0}", index );

				while( fonts[ resourceName ] != null )
				{
					index++;
					resourceName = string.Format( "/F{0}", index );
				}

				fonts[ resourceName ] = font.FontDictionary;
			}

			return resourceName;
		}

		/// <summary>
		/// Registers graphicState.DictionaryContainer under Resources/ExtGState as /GS0, /GS1 and
		/// so on, reusing the existing name when the same dictionary is already listed.
		/// </summary>
		internal string RegisterGraphicState( Mivoza.Pdf.Graphics.PdfExtendedGraphicState graphicState )
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( resources == null )
			{
				resources = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] = resources;
			}

			Mivoza.Pdf.Core.Cos.PdfCosDictionary extendedGraphicsStates = resources[ Mivoza.Pdf.Core.PdfNames.ExtGState ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( extendedGraphicsStates == null )
			{
				extendedGraphicsStates = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				resources[ Mivoza.Pdf.Core.PdfNames.ExtGState ] = extendedGraphicsStates;
			}

			string resourceName = "";

			foreach( KeyValuePair<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> item in extendedGraphicsStates.Items )
			{
				if( item.Value == graphicState.DictionaryContainer )
				{
					resourceName = item.Key.Value;
					break;
				}
			}

			if( resourceName.Length == 0 )
			{
				int index = 0;
				resourceName = string.Format( "/GS{0}", index );

				while( extendedGraphicsStates[ resourceName ] != null )
				{
					index++;
					resourceName = string.Format( "/GS{0}", index );
				}

				extendedGraphicsStates[ resourceName ] = graphicState.DictionaryContainer;
			}

			return resourceName;
		}

		/// <summary>
		/// Registers pattern.CosStreamContainer under Resources/Pattern as /PAT0, /PAT1 and so on,
		/// following the same find-or-add rule as the other Register methods.
		/// </summary>
		internal string RegisterPattern( Mivoza.Pdf.Graphics.PdfPattern pattern )
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( resources == null )
			{
				resources = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] = resources;
			}

			Mivoza.Pdf.Core.Cos.PdfCosDictionary patterns = resources[ Mivoza.Pdf.Core.PdfNames.Pattern ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( patterns == null )
			{
				patterns = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				resources[ Mivoza.Pdf.Core.PdfNames.Pattern ] = patterns;
			}

			string resourceName = "";

			foreach( KeyValuePair<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> item in patterns.Items )
			{
				if( item.Value == pattern.CosStreamContainer )
				{
					resourceName = item.Key.Value;
					break;
				}
			}

			if( resourceName.Length == 0 )
			{
				int index = 0;
				resourceName = string.Format( "/PAT{0}", index );

				while( patterns[ resourceName ] != null )
				{
					index++;
					resourceName = string.Format( "/PAT{0}", index );
				}

				patterns[ resourceName ] = pattern.CosStreamContainer;
			}

			return resourceName;
		}

		/// <summary>
		/// Registers shading.ShadingDictionary under Resources/Shading as /SH0, /SH1 and so on,
		/// following the same find-or-add rule.
		/// </summary>
		internal string RegisterShading( Mivoza.Pdf.Graphics.PdfShading shading )
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( resources == null )
			{
				resources = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] = resources;
			}

			Mivoza.Pdf.Core.Cos.PdfCosDictionary shadings = resources[ Mivoza.Pdf.Core.PdfNames.Shading ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( shadings == null )
			{
				shadings = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
				resources[ Mivoza.Pdf.Core.PdfNames.Shading ] = shadings;
			}

			string resourceName = "";

			foreach( KeyValuePair<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> item in shadings.Items )
			{
				if( item.Value == shading.ShadingDictionary )
				{
					resourceName = item.Key.Value;
					break;
				}
			}

			if( resourceName.Length == 0 )
			{
				int index = 0;
				resourceName = string.Format( "/SH{0}", index );

				while( shadings[ resourceName ] != null )
				{
					index++;
					resourceName = string.Format( "/SH{0}", index );
				}

				shadings[ resourceName ] = shading.ShadingDictionary;
			}

			return resourceName;
		}

		/// <summary>
		/// This shared lookup behind the Get...Resource methods finds resourceId under
		/// Resources/resourceType, starting at this dictionary and climbing the Parent chain. It
		/// returns null when no dictionary along the chain holds the name.
		/// </summary>
		Mivoza.Pdf.Core.Cos.PdfCosObject UnregisterQueue( Mivoza.Pdf.Core.Cos.PdfCosName resourceType, Mivoza.Pdf.Core.Cos.PdfCosName resourceId )
		{
			Mivoza.Pdf.Core.Cos.PdfCosObject reference = null;

			Mivoza.Pdf.Core.Cos.PdfCosDictionary resources = contentStreamContainer[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
			Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary = contentStreamContainer;

			while( reference == null )
			{
				// A level with no Resources, or without the sub-dictionary for this type, is not
				// an error, and the search simply moves up one level.
				if( resources != null )
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary subResources = resources[ resourceType ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

					if( subResources != null )
						reference = subResources[ resourceId ];
				}

				if( reference == null )
				{
					// Each step follows the Parent entry of the dictionary just searched, and a
					// missing or non-dictionary Parent ends the search with null. So a name found
					// on a parent is returned even when this container has no Resources of its
					// own.
					containerDictionary = containerDictionary[ Mivoza.Pdf.Core.PdfNames.Parent ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if( containerDictionary == null )
						break;

					resources = containerDictionary[ Mivoza.Pdf.Core.PdfNames.Resources ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				}
			}

			return reference;
		}

		/// <summary>
		/// Gets GraphicsState resource with specified ID.
		/// </summary>
		/// <param name="gsID">Resource ID.</param>
		/// <returns>Page GraphicsState resource if page resources contain GraphicsState with specified ID, else null.</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosDictionary GetGraphicsStateResource( Mivoza.Pdf.Core.Cos.PdfCosName gsID )
		{
			// Returns null both when the name is not found and when the object found is not a
			// dictionary.
			return UnregisterQueue( Mivoza.Pdf.Core.PdfNames.ExtGState, gsID ) as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
		}

		/// <summary>
		/// Gets XObject resource with specified ID.
		/// </summary>
		/// <param name="xObjectID">Resource ID.</param>
		/// <returns>Page XObject resource if page resources contain XObject with specified ID, else null.</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosStream GetXObjectResource( Mivoza.Pdf.Core.Cos.PdfCosName xObjectID )
		{
			// Form and image XObjects are streams, so the result is cast to PdfCosStream, and any
			// other object found reads as null.
			return UnregisterQueue( Mivoza.Pdf.Core.PdfNames.XObject, xObjectID ) as Mivoza.Pdf.Core.Cos.PdfCosStream;
		}

		/// <summary>
		/// Gets font resource with specified ID.
		/// </summary>
		/// <param name="fontID">Resource ID.</param>
		/// <returns>Page font resource if page resources contain font with specified ID, else null.</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosDictionary GetFontResource( Mivoza.Pdf.Core.Cos.PdfCosName fontID )
		{
			return UnregisterQueue( Mivoza.Pdf.Core.PdfNames.Font, fontID ) as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
		}

		/// <summary>
		/// Gets colorspace resource with specified ID.
		/// </summary>
		/// <param name="colorSpaceID">Resource ID.</param>
		/// <returns>Page colorspace resource if page resources contain colorspace with specified ID, else null.</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosObject GetColorSpaceResource( Mivoza.Pdf.Core.Cos.PdfCosName colorSpaceID )
		{
			// There is no cast here because a color space entry may be a name or an array rather
			// than a dictionary, so the raw object is returned.
			return UnregisterQueue( Mivoza.Pdf.Core.PdfNames.ColorSpace, colorSpaceID );
		}

		/// <summary>
		/// Gets pattern resource with specified ID.
		/// </summary>
		/// <param name="patternID">Resource ID.</param>
		/// <returns>Page pattern resource if page resources contain pattern with specified ID, else null.</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosDictionary GetPatternResource( Mivoza.Pdf.Core.Cos.PdfCosName patternID )
		{
			return UnregisterQueue( Mivoza.Pdf.Core.PdfNames.Pattern, patternID ) as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
		}

		/// <summary>
		/// Gets shading resource with specified ID.
		/// </summary>
		/// <param name="shadingID">Resource ID.</param>
		/// <returns>Page shading resource if page resources contain shading with specified ID, else null.</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Mivoza.Pdf.Core.Cos.PdfCosDictionary GetShadingResource( Mivoza.Pdf.Core.Cos.PdfCosName shadingID )
		{
			return UnregisterQueue( Mivoza.Pdf.Core.PdfNames.Shading, shadingID ) as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
		}
	}
}
