/*
 * Builds and wraps a PDF form XObject: a stream dictionary with Type, Subtype Form, a BBox and a
 * Resources dictionary, whose content is written through a PdfGraphics bound to this object. There
 * are three ways to create one: a blank form of a given size, a wrapper around an existing stream
 * that keeps its content and rebuilds the transparency group, or a form that draws one image with
 * its orientation applied. Width and Height are read from BBox on every call. The Measure,
 * PointData, TransparencyGroup and Matrix setters write straight into the dictionary, so the
 * wrapper and the stream stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the special type of XObject that can be treated as a self-contained description of content stream.
	/// </summary>
	public class PdfFormXObject : PdfContentStreamContainer
	{
		/// <summary>
		/// Creates an instance of PdfFormXObject class with specified width and height.
		/// </summary>
		/// <param name="width">Form XObject width.</param>
		/// <param name="height">Form XObject height.</param>
		public PdfFormXObject( double width, double height ) : base( new PdfCosStream() )
		{
			// Type and Subtype mark the stream as a form XObject, and BBox and Resources are set
			// next, so the dictionary is complete before any drawing happens.
			contentStreamContainer[ PdfNames.Type ] = PdfNames.XObject;
			contentStreamContainer[ PdfNames.Subtype ] = PdfNames.Form;

			// The BBox starts at the origin, so width 200 and height 100 give [0 0 200 100], and
			// Width and Height later read back 200 and 100.
			PdfCosArray bbox = new Mivoza.Pdf.Core.Cos.PdfCosArray( new double[] { 0.0, 0.0, width, height } );

			contentStreamContainer[ PdfNames.BBox ] = bbox;

			// Each new form gets the same four ProcSet names in its own Resources dictionary; the
			// Register methods of the base class later add their sub-dictionaries beside this
			// entry.
			PdfCosArray procSet = new PdfCosArray();
			procSet.Add( new PdfCosName( "/PDF" ) );
			procSet.Add( new PdfCosName( "/Text" ) );
			procSet.Add( new PdfCosName( "/ImageB" ) );
			procSet.Add( new PdfCosName( "/ImageC" ) );

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[ PdfNames.ProcSet ] = procSet;

			contentStreamContainer[ PdfNames.Resources ] = resources;

			// The graphics object writes into this container's stream, and a fresh PdfBlockStream
			// replaces the stream body so drawing starts from empty content.
			drawFlow = new PdfGraphics( this );
			drawFlow.ContentStream = contentStreamContainer as Mivoza.Pdf.Core.Cos.PdfCosStream;
			drawFlow.ContentStream.InternalStream = new PdfBlockStream();
			// The new stream starts with the bounding box rectangle passed to WriteRotation.
			Mivoza.Pdf.Pcl.PdfContentStreamUtility.WriteRotation( drawFlow.ContentStream.InternalStream, 0.0, 0.0, width, height, 0 );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public PdfFormXObject( PdfCosStream cosFormXObject ) : base( cosFormXObject )
		{
			// Subtype is forced to Form whatever the loaded stream held, while Type and BBox are
			// left as found.
			contentStreamContainer[ PdfNames.Subtype ] = PdfNames.Form;

			drawFlow = new PdfGraphics( this );
			// No new InternalStream is assigned here, so the loaded content stays and later
			// drawing goes onto it.
			drawFlow.ContentStream = contentStreamContainer as Mivoza.Pdf.Core.Cos.PdfCosStream;

			// Only the Group entry is read back into a wrapper; the measure and gcsPtData fields
			// stay null for a loaded form until their setters are used.
			Mivoza.Pdf.Core.Cos.PdfCosDictionary groupDictionary = contentStreamContainer[ PdfNames.Group ] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

			if( groupDictionary != null )
			{
				transducer = Mivoza.Pdf.Graphics.PdfGroupXObject.CreateGroup( groupDictionary );
			}
		}

		internal PdfFormXObject( PdfImage image ) : base( new PdfCosStream() )
		{
			contentStreamContainer[ PdfNames.Type ] = PdfNames.XObject;
			contentStreamContainer[ PdfNames.Subtype ] = PdfNames.Form;

			// The image's OrientedWidth and OrientedHeight give the form's width and height.
			double width = image.OrientedWidth;
			double height = image.OrientedHeight;

			PdfCosArray bbox = new Mivoza.Pdf.Core.Cos.PdfCosArray( new double[] { 0.0, 0.0, width, height } );

			contentStreamContainer[ PdfNames.BBox ] = bbox;

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add( new PdfCosName( "/PDF" ) );
			procSet.Add( new PdfCosName( "/Text" ) );
			procSet.Add( new PdfCosName( "/ImageB" ) );
			procSet.Add( new PdfCosName( "/ImageC" ) );

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[ PdfNames.ProcSet ] = procSet;

			contentStreamContainer[ PdfNames.Resources ] = resources;

			drawFlow = new PdfGraphics( this );
			drawFlow.ContentStream = contentStreamContainer as Mivoza.Pdf.Core.Cos.PdfCosStream;
			drawFlow.ContentStream.InternalStream = new PdfBlockStream();
			Mivoza.Pdf.Pcl.PdfContentStreamUtility.WriteRotation( drawFlow.ContentStream.InternalStream, 0.0, 0.0, width, height, 0 );

			// The image's orientation is saved and set to syncObjectAvailable while drawing, then
			// restored, so the caller's image keeps its value; each case instead passes its own
			// anchor, size, angle and flip to DrawImage.
			ImageOrientation orientation = image.Orientation;
			image.Orientation = ImageOrientation.syncObjectAvailable;
			switch( orientation )
			{
				case ImageOrientation.syncObjectAvailable:
					drawFlow.DrawImage( image, 0.0, 0.0, width, height );
					break;
				case ImageOrientation.outputLength:
					drawFlow.DrawImage( image, 0.0, 0.0, width, height, 0.0, PdfFlipDirection.HorizontalFlip );
					break;
				case ImageOrientation.namesEnabled:
					// namesEnabled anchors at the opposite corner (width, height) and turns the
					// image by 180 degrees.
					drawFlow.DrawImage( image, width, height, width, height, 180.0 );
					break;
				case ImageOrientation.parentFilter:
					// parentFilter makes the same call as outputLength.
					drawFlow.DrawImage( image, 0.0, 0.0, width, height, 0.0, PdfFlipDirection.HorizontalFlip );
					break;
				case ImageOrientation.values:
					drawFlow.DrawImage( image, width, 0.0, width, height, -90.0, PdfFlipDirection.HorizontalFlip );
					break;
				case ImageOrientation.previousVariable:
					// previousVariable anchors at x = width, passes the size as height then width,
					// and turns by -90 degrees.
					drawFlow.DrawImage( image, width, 0.0, height, width, -90.0 );
					break;
				case ImageOrientation.outputMap:
					drawFlow.DrawImage( image, 0.0, height, width, height, 90.0, PdfFlipDirection.HorizontalFlip );
					break;
				case ImageOrientation.idHandle:
					drawFlow.DrawImage( image, 0.0, height, width, height, 90.0 );
					break;
				// Values with no case of their own draw the image upright at the origin, the same
				// as syncObjectAvailable.
				default:
					drawFlow.DrawImage( image, 0.0, 0.0, width, height );
					break;
			}
			image.Orientation = orientation;
		}
		
		/// <summary>
		/// Appends two cm operators, a translation by Height and then a y-scale of -1. Together
		/// they map (x, y) to (x, Height - y), so with Height 100 a point at y = 20 lands at y =
		/// 80, putting the origin at the top left with y growing downward.
		/// </summary>
		internal override void WriteCoordinateTransform()
		{
			Mivoza.Pdf.Pcl.PdfContentStreamUtility.ConcatMatrix( drawFlow.ContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, 0.0, Height );
			Mivoza.Pdf.Pcl.PdfContentStreamUtility.ConcatMatrix( drawFlow.ContentStream.InternalStream, 1.0, 0.0, 0.0, -1.0, 0.0, 0.0 );
		}

		/// <summary>
		/// Emits the rectangle from the current BBox numbers rather than the constructor's width
		/// and height, so a loaded or changed BBox is used.
		/// </summary>
		internal override void WriteBoundingBox()
		{
			PdfCosArray bbox = contentStreamContainer[ PdfNames.BBox ] as PdfCosArray;

			double left = bbox.GetElementAsNumber( 0 );
			double bottom = bbox.GetElementAsNumber( 1 );
			double right = bbox.GetElementAsNumber( 2 );
			double top = bbox.GetElementAsNumber( 3 );

			Mivoza.Pdf.Pcl.PdfContentStreamUtility.WriteRotation( drawFlow.ContentStream.InternalStream, left, bottom, right, top, 0 );
		}

		/// <summary>
		/// Gets PdfFormXObject Cos Dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return contentStreamContainer; }
		}

		/// <summary>
		/// Gets PdfFormXObject width.
		/// </summary>
		public virtual double Width
		{
			// Requires a BBox array to be present; for [10 0 210 100] this returns 210 - 10 = 200.
			get
			{
				PdfCosArray bbox = contentStreamContainer[ PdfNames.BBox ] as PdfCosArray;
				double left = bbox.GetElementAsNumber( 0 );
				double right = bbox.GetElementAsNumber( 2 );

				return right - left;
			}
		}

		/// <summary>
		/// Gets PdfFormXObject height.
		/// </summary>
		public virtual double Height
		{
			// Requires a BBox array to be present; for [0 20 300 120] this returns 120 - 20 = 100.
			get
			{
				PdfCosArray bbox = contentStreamContainer[ PdfNames.BBox ] as PdfCosArray;
				double bottom = bbox.GetElementAsNumber( 1 );
				double top = bbox.GetElementAsNumber( 3 );

				return top - bottom;
			}
		}

		/// <summary>
		/// Returns the same PdfGraphics for the object's lifetime, and drawing through it appends
		/// to this form's content stream.
		/// </summary>
		public PdfGraphics Graphics
		{
			get { return drawFlow; }
		}

		public Mivoza.Pdf.Spatial.PdfMeasure Measure
		{
			get { return measure; }
			// The field and the Measure entry are updated together, and a null value stores null
			// under the key.
			set
			{
				measure = value;

				if( measure != null )
				{
					contentStreamContainer[ PdfNames.Measure ] = measure.CosDictionary;
				}
				else
				{
					contentStreamContainer[ PdfNames.Measure ] = null;
				}
			}
		}

		public PdfPointData PointData
		{
			get { return gcsPtData; }
			set
			{
				gcsPtData = value;

				if( gcsPtData != null )
				{
					contentStreamContainer[ PdfNames.PtData ] = gcsPtData.CosDictionary;
				}
				else
				{
					contentStreamContainer[ PdfNames.PtData ] = null;
				}
			}
		}

		public PdfGroupXObject TransparencyGroup
		{
			get { return transducer; }
			// Keeps the wrapper and the Group entry in step; the constructor for a loaded form
			// fills this field from Group.
			set
			{
				transducer = value;

				if( transducer != null )
				{
					contentStreamContainer[ PdfNames.Group ] = transducer.CosDictionary;
				}
				else
				{
					contentStreamContainer[ PdfNames.Group ] = null;
				}
			}
		}

		public PdfMatrix Matrix
		{
			// Returns null unless Matrix is an array of exactly six numbers, so a missing or
			// malformed entry reads as no matrix.
			get
			{
				PdfMatrix matrix = null;

				PdfCosArray matrixCos = contentStreamContainer[ PdfNames.Matrix ] as PdfCosArray;

				if( matrixCos != null )
				{
					if( matrixCos.Length == 6 )
					{
						matrix = new PdfMatrix( matrixCos.ToDoubleArray() );
					}
				}

				return matrix;
			}
			set
			{
				if( value != null )
				{
					// The values are written in M11, M12, M21, M22, TX, TY order, which is the
					// six-number layout the getter reads back.
					contentStreamContainer[ PdfNames.Matrix ] = new PdfCosArray( new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY } );
				}
				else
				{
					contentStreamContainer[ PdfNames.Matrix ] = null;
				}
			}
		}

		/// <summary>
		/// The graphics writer bound to this form, set in every constructor.
		/// </summary>
		private PdfGraphics drawFlow;
		/// <summary>
		/// Cached wrappers that their setters mirror into the dictionary.
		/// </summary>
		private PdfMeasure measure;
		private PdfPointData gcsPtData;
		private PdfGroupXObject transducer;
	}
}
