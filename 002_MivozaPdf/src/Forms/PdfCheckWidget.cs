/*
 * Models a check box or radio button widget over a PDF annotation dictionary. It reads and writes
 * the on-state name, the /AS and /V entries, the /MK caption that picks the mark style, and the
 * per-state streams under /AP. The dictionary constructor takes the export value from the first
 * non-/Off normal appearance key, swapping in the parent's /Opt entry when that key is an in-range
 * integer. RebuildNode turns the value or option index back into the on-state name that Checked
 * and the appearance setters use. BuildAppearance draws new on and off normal streams,
 * LoadAppearance fills the six appearance fields from existing ones, and Checked updates every
 * widget of the field together.
 */
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	///<summary>
	/// Represents a check widget of the checkbox or the radio button field.
	///</summary>
	public class PdfCheckWidget : PdfFieldWidget
	{
		
		/// <summary>
		/// Index into options whose decimal form is the on-state name when the export value came
		/// from the parent's /Opt array; -1 means the escaped export value is the state name
		/// instead.
		/// </summary>
		int optionIndex;
		/// <summary>
		/// The parent's /Opt array as found by the dictionary constructor; ExportValue writes into
		/// it at optionIndex. It can be set while optionIndex stays -1 if a later check in the
		/// constructor fails.
		/// </summary>
		PdfCosArray options;
		
		
		///<summary>
		/// Initializes a new instance of the <see cref="Mivoza.Pdf.Forms.PdfCheckWidget"/> class.
		///</summary>
		public PdfCheckWidget()
			: base()
		{
			
			// Default value for a new widget, so RebuildNode yields "/Yes" until ExportValue is
			// changed.
			exportValue = "Yes";
			
			optionIndex = -1;
		}
		
		
		/// <summary>
		/// Builds the widget from an existing annotation dictionary and recovers its export value
		/// from the keys of its normal appearance states.
		/// </summary>
		internal PdfCheckWidget( PdfCosDictionary dictionary )
			: base( dictionary )
		{
			
			exportValue = "Yes";
			
			optionIndex = -1;
			
			// The first normal-state key other than /Off names the on state. Example: keys /Off
			// and /1 with a parent /Opt of (Red) (Blue) give exportValue "Blue" and optionIndex 1.
			PdfCosDictionary appearanceDictionary = base.ProcessActivity[PdfNames.AP] as PdfCosDictionary;
			
			if ( appearanceDictionary != null )
			{
				
				PdfCosDictionary normalStates = appearanceDictionary[PdfNames.N] as PdfCosDictionary;
				
				if ( normalStates != null )
				{
					
					string[] keys = normalStates.Keys;
					
					foreach ( string key in keys )
					{
						
						if ( key != "/Off" )
						{
							
							// The leading slash is dropped and escapes are decoded before the key
							// is used as a value.
							exportValue = PdfByteUtility.UnescapeName( key.Substring( 1 ) );
							
							
							
							// Each break below ends the scan and keeps the decoded key as the
							// value: no parent, no /Opt array, a key that is not an integer, or an
							// index at or past the array length.
							PdfCosDictionary parent = base.ProcessActivity[PdfNames.Parent] as PdfCosDictionary;
							
							if ( parent == null )
								break;
							
							options = parent[PdfNames.Opt] as PdfCosArray;
							
							if ( options == null )
								break;
							
							int index = -1;
							
							if ( !int.TryParse( exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out index ) )
								break;
							
							if ( index >= options.Length )
								break;
							
							exportValue = options.GetElementAsString( index );
							
							// optionIndex is set only here, after the /Opt entry has replaced the
							// export value.
							optionIndex = index;
							
							
							break;
						}
						
					}
					
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Gives the on-state name: "/" plus the escaped export value, or "/" plus the option index
		/// when one was found. For example, "/Yes" or "/1".
		/// </summary>
		internal string RebuildNode
		{
			get
			{
				
				string stateName = "";
				
				if ( optionIndex == -1 )
					stateName = "/" + PdfByteUtility.EscapeName( ExportValue );
				else
					stateName = "/" + optionIndex;
				
				
				return stateName;
			}
		}
		
		
		/// <summary>
		/// The widget's /AS state name, read as "/Off" when the entry is absent.
		/// </summary>
		internal string EnableActivity
		{
			get
			{
				return base.ProcessActivity.GetString( "/AS", "/Off" );
			}
			set
			{
				// Writes only when the value changes. /V on the widget dictionary is rewritten
				// with the same name only if it already holds a non-empty value.
				if ( value != EnableActivity )
				{
					
					base.ProcessActivity[PdfNames.AS] = new PdfCosName( value );
					
					if ( base.ProcessActivity.GetString( "/V", "" ) != "" )
						base.ProcessActivity[PdfNames.V] = new PdfCosName( value );
					
				}
			}
		}
		
		
		///<summary>
		/// Gets or sets the style of a check mark used for marking a field.
		///</summary>
		public PdfCheckStyle CheckStyle
		{
			get
			{
				
				// Unknown is returned when /MK is missing or its /CA caption matches none of the
				// cases. The captions "8", "6" and "7" all read back as Cross.
				PdfCheckStyle style = PdfCheckStyle.Unknown;
				
				PdfCosDictionary characteristics = base.ProcessActivity[PdfNames.MK] as PdfCosDictionary;
				
				if ( characteristics != null )
				{
					
					string caption = characteristics.GetString( "/CA", "" );
					
					switch ( caption )
					{
						case "4":
							style = PdfCheckStyle.Check;
							break;
						case "l":
							style = PdfCheckStyle.Circle;
							break;
						case "8":
						case "6":
						case "7":
							style = PdfCheckStyle.Cross;
							break;
						case "u":
							style = PdfCheckStyle.Diamond;
							break;
						case "n":
							style = PdfCheckStyle.Square;
							break;
						case "H":
							style = PdfCheckStyle.Star;
							break;
					}
					
				}
				
				
				return style;
				
			}
			set
			{
				
				// A known style creates /MK if needed and writes its caption. Cross writes "8", so
				// it reads back as Cross.
				if ( value != PdfCheckStyle.Unknown )
				{
					
					PdfCosDictionary characteristics = base.ProcessActivity[PdfNames.MK] as PdfCosDictionary;
					
					if ( characteristics == null )
					{
						
						characteristics = new PdfCosDictionary();
						
						base.ProcessActivity[PdfNames.MK] = characteristics;
						
					}
					
					// "4" is kept for any style value the switch does not list.
					string caption = "4";
					
					switch ( value )
					{
						case PdfCheckStyle.Check:
							caption = "4";
							break;
						case PdfCheckStyle.Circle:
							caption = "l";
							break;
						case PdfCheckStyle.Cross:
							caption = "8";
							break;
						case PdfCheckStyle.Diamond:
							caption = "u";
							break;
						case PdfCheckStyle.Square:
							caption = "n";
							break;
						case PdfCheckStyle.Star:
							caption = "H";
							break;
					}
					
					
					characteristics[PdfNames.CA] = new PdfCosString( caption );
					
				}
				else
				{
					
					// Unknown removes /CA, and removes /MK too if nothing else is left in it.
					PdfCosDictionary characteristics = base.ProcessActivity[PdfNames.MK] as PdfCosDictionary;
					
					if ( characteristics != null )
					{
						
						characteristics[PdfNames.CA] = null;
						
						if ( characteristics.Count == 0 )
						{
							
							base.ProcessActivity[PdfNames.MK] = null;
							
						}
					}
					
				}
				
				// The appearance is rebuilt after either branch, so the normal streams follow the
				// new style.
				BuildAppearance();
				
			}
		}		
		
		
		protected string exportValue;
		///<summary>
		/// Gets or sets the value to which the field shall be set when its check box is checked.
		///</summary>
		public string ExportValue
		{
			get
			{
				return exportValue;
			}
			set
			{
				
				if ( exportValue == null || exportValue.Length == 0 )
					throw new System.ArgumentException( "ExportValue cannot be null or an empty string for a check widget." );
				
				if ( optionIndex == -1 )
				{
					
					// The old state name is built before exportValue changes, so the existing
					// normal stream can be moved from the old key to the new one. Only the /N
					// states are re-keyed here.
					string oldStateName = "/" + PdfByteUtility.EscapeName( exportValue );
					
					exportValue = value;
					
					PdfCosDictionary appearanceDictionary = base.ProcessActivity[PdfNames.AP] as PdfCosDictionary;
					
					if ( appearanceDictionary != null )
					{
						
						PdfCosDictionary normalStates = appearanceDictionary[PdfNames.N] as PdfCosDictionary;
						
						if ( normalStates != null )
						{
							
							PdfCosObject stream = normalStates[oldStateName];
							
							normalStates.RemoveKey( oldStateName );
							
							normalStates["/" + PdfByteUtility.EscapeName( exportValue )] = stream;
							
						}
					}
					
				}
				else
				{
					
					// With an option index, the state name stays "/" plus the index, so only the
					// /Opt entry changes and no appearance key moves.
					exportValue = value;
					
					options[optionIndex] = new PdfCosString( value );
				}
				
			}
		}
		
		
		///<summary>
		/// Gets or sets the value indicating whether the check box is checked.
		///</summary>
		public bool Checked
		{
			get
			{
				
				// Checked when /AS equals the on-state name, which is the export value or the
				// option index after a slash.
				if ( optionIndex == -1 )
					return EnableActivity == "/" + ExportValue;
				
				return EnableActivity == "/" + optionIndex;
			}
			set
			{
				
				// A dictionary without its own /T is replaced by its parent, so /V is written to
				// the named field rather than to the kid.
				PdfCosDictionary fieldDictionary = Field.FieldDictionary;
				
				if ( fieldDictionary.GetString( "/T", "" ) == "" )
					fieldDictionary = fieldDictionary[PdfNames.Parent] as PdfCosDictionary;
				
				
				if ( value )
				{
					
					// /V is reset to Off first, so it stays Off if no widget matches.
					fieldDictionary[PdfNames.V] = PdfNames.Off;
					
					for ( int i = 0; i < Field.Widgets.Count; i++ )
					{
						
						PdfCheckWidget widget = Field.Widgets[i] as PdfCheckWidget;
						
						// Every widget of the field that shares this export value turns on, and
						// all the others turn off; the last matching widget's state ends up in /V.
						if ( widget.ExportValue == ExportValue )
						{
							
							// The on-state name from RebuildNode is unescaped before it is stored
							// in /AS.
							widget.EnableActivity = PdfByteUtility.UnescapeName( widget.RebuildNode );
							fieldDictionary[PdfNames.V] = new PdfCosName( widget.EnableActivity );
							
						}
						else
						{
							
							widget.EnableActivity = "/Off";
							
						}
						
					}
					
				}
				else
				{
					
					for ( int i = 0; i < Field.Widgets.Count; i++ )
					{
						
						PdfCheckWidget widget = Field.Widgets[i] as PdfCheckWidget;
						
						if ( widget.ExportValue == ExportValue )
						{
							
							// /V is cleared only when it currently names this widget's state, so
							// unchecking leaves another widget's selection in place.
							if ( fieldDictionary.GetString( "/V", "" ) == widget.EnableActivity )
								fieldDictionary[PdfNames.V] = PdfNames.Off;
							
							widget.EnableActivity = "/Off";
							
						}
						
					}
					
				}
			}
		}
		
		
		/// <summary>
		/// Stream shown in the off state; it is stored under the /Off key of /N.
		/// </summary>
		PdfAnnotationAppearance uncheckedNormalAppearance;
		///<summary>
		/// Gets or sets the checked state of the normal appearance of the annotation.
		///</summary>
		public PdfAnnotationAppearance CheckedStateNormalAppearance
		{
			get
			{
				
				// The checked normal stream lives in the appearance field that this class shares
				// with its base.
				return appearance;
				
			}
			set
			{
				
				if ( appearance != value )
				{
					
					appearance = value;
					
					// Stored under /N with the current on-state name from RebuildNode; assigning
					// null removes that entry.
					SetStateAppearance( "/N", RebuildNode, appearance );
					
				}
			}
		}
		
		
		PdfAnnotationAppearance checkedRolloverAppearance;
		///<summary>
		/// Gets or sets the rollover appearance of the annotation in a checked state.
		///</summary>
		public PdfAnnotationAppearance CheckedStateRolloverAppearance
		{
			get
			{
				
				return checkedRolloverAppearance;
				
			}
			set
			{
				
				if ( checkedRolloverAppearance != value )
				{
					
					checkedRolloverAppearance = value;
					
					// Stored under /R with the current on-state name; null removes it.
					SetStateAppearance( "/R", RebuildNode, checkedRolloverAppearance );
					
				}
			}
		}
		
		
		PdfAnnotationAppearance checkedDownAppearance;
		///<summary>
		/// Gets or sets the mouse down appearance of the annotation in a checked state.
		///</summary>
		public PdfAnnotationAppearance CheckedStateDownAppearance
		{
			get
			{
				
				return checkedDownAppearance;
				
			}
			set
			{
				
				if ( checkedDownAppearance != value )
				{
					
					checkedDownAppearance = value;
					
					// Stored under /D with the current on-state name; null removes it.
					SetStateAppearance( "/D", RebuildNode, checkedDownAppearance );
					
				}
			}
		}
		
		
		///<summary>
		/// Gets or sets the unchecked state of normal appearance of the annotation.
		///</summary>
		public PdfAnnotationAppearance UncheckedStateNormalAppearance
		{
			get
			{
				
				return uncheckedNormalAppearance;
				
			}
			set
			{
				
				if ( uncheckedNormalAppearance != value )
				{
					
					uncheckedNormalAppearance = value;
					
					// All unchecked setters store their stream under the fixed /Off key of their
					// appearance type.
					SetStateAppearance( "/N", "/Off", uncheckedNormalAppearance );
					
				}
			}
		}
		
		
		PdfAnnotationAppearance uncheckedRolloverAppearance;
		///<summary>
		/// Gets or sets the rollover appearance of the annotation in an unchecked state.
		///</summary>
		public PdfAnnotationAppearance UncheckedStateRolloverAppearance
		{
			get
			{
				
				return uncheckedRolloverAppearance;
				
			}
			set
			{
				
				if ( uncheckedRolloverAppearance != value )
				{
					
					uncheckedRolloverAppearance = value;
					
					SetStateAppearance( "/R", "/Off", uncheckedRolloverAppearance );
					
				}
			}
		}
		
		
		PdfAnnotationAppearance uncheckedDownAppearance;
		///<summary>
		/// Gets or sets the mouse down appearance of the annotation in an unchecked state.
		///</summary>
		public PdfAnnotationAppearance UncheckedStateDownAppearance
		{
			get
			{
				
				return uncheckedDownAppearance;
				
			}
			set
			{
				
				if ( uncheckedDownAppearance != value )
				{
					
					uncheckedDownAppearance = value;
					
					SetStateAppearance( "/D", "/Off", uncheckedDownAppearance );
					
				}
			}
		}
		
		
		/// <summary>
		/// A non-null stream creates /AP and the type subdictionary as needed, then stores its
		/// container under the state name. A null stream removes the key and drops the type
		/// subdictionary once it is empty; /AP itself is kept.
		/// </summary>
		void SetStateAppearance( string appearanceType, string stateName, PdfAnnotationAppearance stateAppearance )
		{
			
			// The leading slash is removed, the rest is decoded and encoded once, and the slash is
			// added back, so every key is built the same way.
			stateName = stateName.Substring( 1 );
			
			stateName = PdfByteUtility.EscapeName( PdfByteUtility.UnescapeName( stateName ) );
			
			stateName = "/" + stateName;
			
			
			if ( stateAppearance != null )
			{
				
				PdfCosDictionary appearanceDictionary = base.ProcessActivity[PdfNames.AP] as PdfCosDictionary;
				
				if ( appearanceDictionary == null )
				{
					
					appearanceDictionary = new PdfCosDictionary();
					
					base.ProcessActivity[PdfNames.AP] = appearanceDictionary;
					
				}
				
				PdfCosDictionary states = appearanceDictionary[appearanceType] as PdfCosDictionary;
				
				if ( states == null )
				{
					
					states = new PdfCosDictionary();
					
					appearanceDictionary[appearanceType] = states;
					
				}
				
				
				states[stateName] = stateAppearance.ContentStreamContainer;
				
				return;
			}
			
			
			PdfCosDictionary existingAppearances = base.ProcessActivity[PdfNames.AP] as PdfCosDictionary;
			
			if ( existingAppearances != null )
			{
				
				PdfCosDictionary existingStates = existingAppearances[appearanceType] as PdfCosDictionary;
				
				if ( existingStates != null )
				{
					
					existingStates.RemoveKey( stateName );
					
					if ( existingStates.Count == 0 )
						existingAppearances.RemoveKey( appearanceType );
					
				}
			}
		}
		
		
		/// <summary>
		/// For each of /N, /R and /D, the /Off entry fills the unchecked field and every other key
		/// fills the checked field. With several non-Off keys, the last one in key order wins, and
		/// entries that are not streams leave the field unchanged.
		/// </summary>
		internal override void LoadAppearance()
		{
			
			PdfCosDictionary appearanceDictionary = base.ProcessActivity[PdfNames.AP] as PdfCosDictionary;
			
			if ( appearanceDictionary != null )
			{
				
				PdfCosDictionary normalStates = appearanceDictionary[PdfNames.N] as PdfCosDictionary;
				
				if ( normalStates != null )
				{
					
					string[] normalKeys = normalStates.Keys;
					
					foreach ( string normalKey in normalKeys )
					{
						
						if ( normalKey == "/Off" )
						{
							
							PdfCosStream normalStream = normalStates[normalKey] as PdfCosStream;
							
							if ( normalStream != null )
							{
								
								uncheckedNormalAppearance = new PdfAnnotationAppearance( normalStream );
								// Streams loaded from the file are marked with IsModified false.
								uncheckedNormalAppearance.ContentStreamContainer.IsModified = false;
								
							}
						}
						else
						{
							
							PdfCosStream normalStream = normalStates[normalKey] as PdfCosStream;
							
							if ( normalStream != null )
							{
								
								appearance = new PdfAnnotationAppearance( normalStream );
								// Cleared as for the unchecked stream, so untouched appearances
								// are not treated as changed.
								appearance.ContentStreamContainer.IsModified = false;
								
							}
						}
						
					}
					
				}
				
				
				{
					
					// Rollover states load the same way, into the rollover fields.
					PdfCosDictionary rolloverStates = appearanceDictionary[PdfNames.R] as PdfCosDictionary;
					
					if ( rolloverStates != null )
					{
						
						string[] rolloverKeys = rolloverStates.Keys;
						
						foreach ( string rolloverKey in rolloverKeys )
						{
							
							if ( rolloverKey == "/Off" )
							{
								
								PdfCosStream rolloverStream = rolloverStates[rolloverKey] as PdfCosStream;
								
								if ( rolloverStream != null )
								{
									
									uncheckedRolloverAppearance = new PdfAnnotationAppearance( rolloverStream );
									uncheckedRolloverAppearance.ContentStreamContainer.IsModified = false;
									
								}
							}
							else
							{
								
								PdfCosStream rolloverStream = rolloverStates[rolloverKey] as PdfCosStream;
								
								if ( rolloverStream != null )
								{
									
									checkedRolloverAppearance = new PdfAnnotationAppearance( rolloverStream );
									checkedRolloverAppearance.ContentStreamContainer.IsModified = false;
									
								}
							}
							
						}
						
					}
					
					{
						
						// Down states load the same way, into the down fields.
						PdfCosDictionary downStates = appearanceDictionary[PdfNames.D] as PdfCosDictionary;
						
						if ( downStates != null )
						{
							
							string[] downKeys = downStates.Keys;
							
							foreach ( string downKey in downKeys )
							{
								
								if ( downKey == "/Off" )
								{
									
									PdfCosStream downStream = downStates[downKey] as PdfCosStream;
									
									if ( downStream != null )
									{
										
										uncheckedDownAppearance = new PdfAnnotationAppearance( downStream );
										uncheckedDownAppearance.ContentStreamContainer.IsModified = false;
										
									}
								}
								else
								{
									
									PdfCosStream downStream = downStates[downKey] as PdfCosStream;
									
									if ( downStream != null )
									{
										
										checkedDownAppearance = new PdfAnnotationAppearance( downStream );
										checkedDownAppearance.ContentStreamContainer.IsModified = false;
										
									}
								}
								
							}
						}
					}
					
				}
				
			}
		}
		
		
		/// <summary>
		/// Regenerates only the normal on and off streams; rollover and down appearances are left
		/// as they are.
		/// </summary>
		internal override void BuildAppearance()
		{
			
			// When the rectangle is empty, no appearances are generated.
			if ( base.Rectangle.IsEmptyRectangle )
				return;
			
			
			PdfStandardRectangle rectangle = base.Rectangle;
			
			int rotation = Rotation;
			
			double width = rectangle.Width;
			
			double height = rectangle.Height;
			
			// For quarter turns, width and height swap so the stream fits the rotated widget; a 20
			// by 10 rectangle at rotation 90 gets a 10 by 20 stream.
			switch ( rotation )
			{
				case 90:
				case -90:
				case 270:
				case -270:
					
					double temp = width;
					
					width = height;
					
					height = temp;
					
					break;
			}
			
			
			// Assigning through the property stores the new stream under /N and the on-state name
			// before anything is drawn into it.
			CheckedStateNormalAppearance = new PdfAnnotationAppearance( width, height );
			CheckedStateNormalAppearance.Graphics.ResetContent();
			
			// The same matrix array from HideReference is set on both the on and off streams.
			PdfCosArray matrix = HideReference();
			
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			
			DrawAppearance( appearance, "/N", true );
			
			
			UncheckedStateNormalAppearance = new PdfAnnotationAppearance( width, height );
			UncheckedStateNormalAppearance.Graphics.ResetContent();
			
			uncheckedNormalAppearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			
			// The off state is drawn without a mark, so it holds only what LoadDirectory and
			// UpdateEventHandler write.
			DrawAppearance( uncheckedNormalAppearance, "/N", false );
			
		}
		
		
		/// <summary>
		/// Runs LoadDirectory, then UpdateEventHandler, which returns the margins, then the
		/// optional mark, and finally CompressAndClose once all content is written. The second
		/// argument is true only for "/D", so calls from BuildAppearance pass false.
		/// </summary>
		void DrawAppearance( PdfAnnotationAppearance stateAppearance, string appearanceType, bool drawCheckMark )
		{
			
			LoadDirectory( stateAppearance );
			
			
			double[] margins = UpdateEventHandler( stateAppearance, appearanceType == "/D" );
			
			if ( drawCheckMark )
			{
				
				DrawCheckMark( stateAppearance, margins );
				
			}
			
			
			stateAppearance.Graphics.CompressAndClose();
		}
		
		
		void DrawCheckMark( PdfAnnotationAppearance stateAppearance, double[] margins )
		{
			
			// The mark box insets each edge by its margin plus 2. With a 20 by 20 stream and all
			// margins 1, the box runs from (3,3) to (17,17).
			PdfStandardRectangle bounds = new PdfStandardRectangle( margins[0] + 2, margins[1] + 2, stateAppearance.Width - margins[2] - 2, stateAppearance.Height - margins[3] - 2 );
			
			
			PdfColor color = TextColor;
			
			// No mark is drawn when TextColor is null.
			if ( color != null )
			{
				
				// The colour's components go into doubleBuffer, and the count returned drives both
				// the fill and the stroke colour operators.
				int componentCount = color.GetComponents( doubleBuffer, 0 );
				
				PdfContentStreamUtility.SetFillColorSpace( stateAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace.ResourceName );
				PdfContentStreamUtility.SetFillColor( stateAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, componentCount );
				PdfContentStreamUtility.SetStrokeColorSpace( stateAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace.ResourceName );
				
				PdfContentStreamUtility.SetStrokeColor( stateAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, componentCount );
				
				
				// The style comes from the /MK caption, so Unknown writes only the colour
				// operators.
				switch ( CheckStyle )
				{
					case PdfCheckStyle.Check:
						
						// The matrices move the origin to the box's top-left corner, scale the
						// fixed-size path to the box, shift it, and flip y so the path, whose
						// coordinates grow downward, lands inside the box.
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, bounds.LLX, bounds.URY );
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, bounds.Width / 11.83, 0, 0, bounds.Height / 11.426, 0, 0 );
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, -1.3007813, 1.4000387 );
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0 );
						
						string checkPath = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";
						
						PdfTokenWriter.WriteText( stateAppearance.Graphics.ContentStream.InternalStream, checkPath );
						
						break;
					case PdfCheckStyle.Circle:
						
						PdfContentStreamUtility.DrawEllipse( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX, bounds.LLY, bounds.Width, bounds.Height, 0 );
						PdfContentStreamUtility.FillPath( stateAppearance.Graphics.ContentStream.InternalStream );
						
						break;
					case PdfCheckStyle.Cross:
						
						// Cross is two stroked diagonals, corner to corner, at line width 1.
						PdfContentStreamUtility.SetLineWidth( stateAppearance.Graphics.ContentStream.InternalStream, 1 );
						PdfContentStreamUtility.DrawLine( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX, bounds.LLY, bounds.URX, bounds.URY );
						PdfContentStreamUtility.DrawLine( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX, bounds.URY, bounds.URX, bounds.LLY );
						PdfContentStreamUtility.StrokePath( stateAppearance.Graphics.ContentStream.InternalStream );
						
						break;
					case PdfCheckStyle.Diamond:
						
						// Diamond joins the midpoints of the four box sides and fills the shape.
						PdfContentStreamUtility.MoveTo( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX, bounds.LLY + bounds.Height / 2 );
						PdfContentStreamUtility.LineTo( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX + bounds.Width / 2, bounds.URY );
						PdfContentStreamUtility.LineTo( stateAppearance.Graphics.ContentStream.InternalStream, bounds.URX, bounds.LLY + bounds.Height / 2 );
						PdfContentStreamUtility.LineTo( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX + bounds.Width / 2, bounds.LLY );
						PdfContentStreamUtility.FillPath( stateAppearance.Graphics.ContentStream.InternalStream );
						
						break;
					case PdfCheckStyle.Square:
						
						// Square fills the whole mark box.
						PdfContentStreamUtility.DrawRectangle( stateAppearance.Graphics.ContentStream.InternalStream, bounds.LLX, bounds.LLY, bounds.Width, bounds.Height, 0 );
						PdfContentStreamUtility.FillPath( stateAppearance.Graphics.ContentStream.InternalStream );
						
						break;
					case PdfCheckStyle.Star:
						
						// Star uses the same move, scale and flip scheme as Check, with its own
						// path.
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, bounds.LLX, bounds.URY );
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, bounds.Width / 11.9, 0, 0, bounds.Height / 11.324, 0, 0 );
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, -1.7688802, 3.052578 );
						PdfContentStreamUtility.ConcatMatrix( stateAppearance.Graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0 );
						
						string starPath = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";
						
						PdfTokenWriter.WriteText( stateAppearance.Graphics.ContentStream.InternalStream, starPath );
						
						break;
				}
			}
		}
		
		
		/// <summary>
		/// When no font is given, the base operators are preceded by a ZapfDingbats selection at
		/// size 0.
		/// </summary>
		internal override string RegisterVector( PdfFont font, PdfColor color )
		{
			string operators = base.RegisterVector( font, color );
			
			if ( font == null )
				operators = "/ZapfDingbats 0 Tf " + operators;
			
			return operators;
		}
		
		
		
	}
}
