/*
 * Keeps an ink annotation's PDF dictionary, reached through the ProcessActivity indexer, in step
 * with a hand-drawn set of strokes and a generated appearance. The public constructor fills a
 * fresh dictionary with defaults, while the internal one wraps an existing dictionary as it
 * stands. Points, InkColor and InkWidth read and write the InkList, C and BS entries, and their
 * setters rebuild the appearance. The Points setter also needs a Page, converts points with it and
 * recomputes Rect from them. BuildAppearance turns InkList into a compressed form XObject with
 * coordinates relative to Rect's lower-left corner and stores it as the normal appearance.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents an ink annotation on PDF page.
	/// </summary>
	public class PdfInkAnnotation : PdfMarkupAnnotation
	{
		#region Constructors

        // initialize new instance
		public PdfInkAnnotation()
		{
            ProcessActivity[PdfNames.Subtype] = PdfNames.Ink;
            // An empty ink list makes the Points getter return null, because it only builds arrays
            // when InkList has elements.
            ProcessActivity[PdfNames.InkList] = new PdfCosArray();

            // Placeholder rectangle; the Points setter replaces it with the bounds of the strokes
            // once points are given.
            ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // The InkColor getter reads three components back as RGB, so 1, 0, 0 becomes bytes
            // 255, 0, 0 (255 * 1 + .5 truncated).
            ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 }); // red ink by default

			annotationType = PdfAnnotationType.Ink;
		}

		/// <summary>
		/// No defaults are written here, so missing entries fall back in the getters: Points and
		/// InkColor give null and InkWidth gives 1.
		/// </summary>
		internal PdfInkAnnotation(PdfCosDictionary syncObjectAvailable) : base(syncObjectAvailable)
		{
			annotationType = PdfAnnotationType.Ink;
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets ink points. Can be null.
		/// </summary>
		public PdfPoint[][] Points
		{
			get
			{
                // Stays null when InkList is missing, is not an array or is empty.
                PdfPoint[][] retval = null;

                PdfCosArray inkList = ProcessActivity[PdfNames.InkList] as PdfCosArray;
                if(inkList != null && inkList.Length > 0)
                {
                    retval = new PdfPoint[inkList.Length][];
                    for (int i = 0; i < retval.Length; i++)
                    {
                        // An entry that is not an array leaves retval[i] null, so callers must
                        // allow null inner arrays.
                        PdfCosArray points = inkList[i] as PdfCosArray;
                        if(points != null)
                        {
                            // Numbers are read as x, y pairs and an odd trailing number is
                            // dropped, so 5 numbers give 2 points.
                            retval[i] = new PdfPoint[points.Length / 2];
                            for (int p = 0; p < retval[i].Length; p++)
                            {
                                double x = points.GetElementAsNumber(2 * p);
                                double y = points.GetElementAsNumber(2 * p + 1);

                                // Without a page the stored coordinates are returned unconverted.
                                if (Page != null)
                                {
                                    retval[i][p] = PdfPageUtility.ToVisualPoint(new PdfPoint(x, y), Page);
                                }
                                else
                                {
                                    retval[i][p] = new PdfPoint(x, y);
                                }
                            }
                        }
                    }
                }

                return retval;
			}
			set
			{
				// The page is required because every point is converted with it before being
				// stored.
				if (Page == null)
				{
					throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
				}

				if (value == null)
				{
					// Rect keeps its previous value in this case; the rebuilt appearance has no
					// ink list to draw.
					ProcessActivity[PdfNames.InkList] = null;
					BuildAppearance();
					return;
				}

                // Starting extremes that the first converted point replaces; min and max are only
                // used when at least one point was stored.
                double minX = 999999d;
				double minY = 999999d;
				double maxX = -999999d;
				double maxY = -999999d;
                // Stays false when every stroke is null, empty or made only of null points, and
                // then Rect is left as it was.
                bool valueSet = false;

                // rebuild rectangle
                PdfCosArray inkList = new PdfCosArray();
                // The old list is replaced before the loop, so strokes from an earlier value never
                // survive.
                ProcessActivity[PdfNames.InkList] = inkList;
                for (int i = 0; i < value.Length; i++)
				{
					// Null or empty strokes are skipped, so a stroke's index read back through the
					// getter can be lower than in the value set.
					if (value[i] != null && value[i].Length > 0)
					{
                        PdfCosArray points = new PdfCosArray();
						for (int p = 0; p < value[i].Length; p++)
						{
							if (value[i][p] != null)
							{
								// Each point is converted with the page before storing, and
								// min/max are taken from the converted values, so Rect is in the
								// same space as InkList. The getter reverses this with
								// ToVisualPoint.
								PdfPoint point = PdfPageUtility.ToStandardPoint(value[i][p], Page);

                                points.Add(new PdfCosNumber(point.X));
								points.Add(new PdfCosNumber(point.Y));

                                // rebuild rect
                                if (point.X < minX)
                                {
                                    minX = point.X;
                                }

                                if (point.X > maxX)
								{
                                    maxX = point.X;
								}

								if (point.Y < minY)
								{
									minY = point.Y;
								}

								if (point.Y > maxY)
								{
									maxY = point.Y;
								}

								valueSet = true;
							}
						}

                        // A stroke whose points were all null is still added, as an empty array.
                        inkList.Add(points);
					}
				}

				if (valueSet)
				{
                    // A 25-unit margin pads every side, so points (100,200) and (150,260) give
                    // Rect [75, 175, 175, 285].
                    ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { minX - 25, minY - 25, maxX + 25, maxY + 25 });
                }

                BuildAppearance();
			}
		}

		/// <summary>
		/// Provides the color for the ink stroke.
        /// If null then ink won't be rendered.
		/// </summary>
		public PdfColor InkColor
		{
			get
			{
				PdfColor retval = null;

				PdfCosArray c = ProcessActivity[PdfNames.C] as PdfCosArray;
				if (c != null)
				{
					double[] q = c.ToDoubleArray();

					// Lengths other than 1, 3 or 4 give null, which also stops BuildAppearance
					// from drawing.
					switch (q.Length)
					{
						case 1:
							retval = new PdfGrayColor(q[0]);
							break;
						case 3:
							// Components in 0..1 are scaled and rounded to bytes, so 0.5 gives
							// 127.5 + .5 = 128.
							retval = new PdfRgbColor((byte)(255 * q[0] + .5), (byte)(255 * q[1] + .5), (byte)(255 * q[2] + .5));
							break;
						case 4:
							retval = new PdfCmykColor(q[0], q[1], q[2], q[3]);
							break;
					}
				}

				return retval;
			}
			set
			{
				if (value != null)
				{
					// Only these three spaces have a matching reading in the getter, which picks
					// the color type from the component count.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("InkColor", "InkColor must be Gray, RGB or CMYK.");
					}

					double[] rawvalues = value.Components;
					ProcessActivity[PdfNames.C] = new PdfCosArray(rawvalues);
				}
				else
				{
					// A null color makes BuildAppearance skip all stroking.
					ProcessActivity[PdfNames.C] = null;
				}

                BuildAppearance();
            }
		}

		/// <summary>
		/// Provides ink stroke width.
		/// </summary>
		public double InkWidth
		{
			get
			{
				// Used when there is no BS dictionary, and also as the default when BS has no W
				// entry.
				double retval = 1;

				PdfCosDictionary bs = ProcessActivity[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					retval = bs.GetNumber("/W", 1);
				}

				return retval;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				// Setting the current width again does nothing, which avoids rebuilding the
				// appearance. A width of 0 is allowed, but it suppresses drawing in BuildAppearance.
				if (value != InkWidth)
				{
					PdfCosDictionary bs = ProcessActivity[PdfNames.BS] as PdfCosDictionary;
					if (bs == null)
					{
						bs = new PdfCosDictionary();
						ProcessActivity[PdfNames.BS] = bs;
						// The style entry S holds the name S, which the PDF standard defines as a
						// solid line.
						bs[PdfNames.S] = PdfNames.S;
					}

					bs[PdfNames.W] = new PdfCosNumber(value);

                    BuildAppearance();
                }
			}
		}

        /// <summary>
		/// Gets the visual rectangle. Setting it throws InvalidOperationException.
		/// </summary>
		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}
			set
			{
				// Rect is derived from the points by the Points setter, so it cannot be set
				// directly here.
				throw new InvalidOperationException("VisualRectangle property cannot be set for ink annotations, use the Points property instead.");
			}
		}
        #endregion

        /// <summary>
        /// Builds a new stream each call rather than editing the old one, so every property change
        /// is reflected in full.
        /// </summary>
        internal override void BuildAppearance()
        {
            #region appearance
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

			string stream = "";
			// Values outside 0 up to 1 leave the appearance fully opaque; the gs operator is only
			// written when the named graphics state exists.
			if (Opacity < 1 && Opacity >= 0)
			{
                PdfCosDictionaryContainer opacityExtGState = new PdfCosDictionaryContainer();
                opacityExtGState[PdfNames.Type] = PdfNames.ExtGState;
                // CA sets the stroking alpha and ca the non-stroking alpha, so both kinds of
                // painting follow Opacity.
                opacityExtGState[PdfNames.CA] = new PdfCosNumber(Opacity);
                opacityExtGState[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary dictionaryExtGState = new PdfCosDictionary();
                dictionaryExtGState["/Opacity"] = opacityExtGState;

                resources[PdfNames.ExtGState] = dictionaryExtGState;
				stream = "/Opacity gs\n";
			}

            appearanceStream[PdfNames.Resources] = resources;
            appearanceStream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, stream);

            PdfStandardRectangle rect = Rectangle;
            double appWidth = rect.Width;
            double appHeight = rect.Height;
            int rotation = Rotation;
            // Quarter-turn rotations swap width and height so the form's bounding box matches the
            // rotated shape.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                appWidth = rect.Height;
                appHeight = rect.Width;

                // For a 200-wide, 100-high rect, appWidth is 100 and appHeight 200, so scaleX is 2
                // and scaleY 0.5, written as "0.5 0 0 2 0 0 cm".
                double scaleX = rect.Width / appWidth;
                double scaleY = rect.Height / appHeight;
                PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, scaleY, 0, 0, scaleX);
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "0 0 cm\n");
            }
            double[] bbox = new double[] { 0, 0, appWidth, appHeight };
            appearanceStream[PdfNames.BBox] = new PdfCosArray(bbox);

            // The matrix from the utility maps the bounding box for Rotation and is stored as the
            // form's Matrix.
            double[] matrix = PdfContentStreamUtility.GetRotationMatrix(bbox, rotation);
            appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            // draw annot
            double lineWidth = InkWidth;
            // A width of 0 or a missing color leaves the stream with no drawing operators, only
            // the optional opacity setup.
            if (InkColor != null && lineWidth > 0)
            {
                // The color's components go into the shared buffer, and finish is how many were
                // written for the color operator.
                int finish = InkColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, finish, true);
                PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, lineWidth);
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");

                PdfCosArray inkList = ProcessActivity[PdfNames.InkList] as PdfCosArray;
                if (inkList != null)
                {
                    for (int i = 0; i < inkList.Length; i++)
                    {
                        PdfCosArray inkArray = inkList[i] as PdfCosArray;
                        if (inkArray != null && inkArray.Length > 0)
                        {
                            double[] ink = inkArray.ToDoubleArray();
                            if (ink.Length > 1)
                            {
                                // Stored points are page coordinates, so subtracting Rect's
                                // lower-left corner places them in the box that starts at 0,0;
                                // with Rect [75, 175, ...] the point (100,200) becomes (25,25).
                                double x0 = ink[0] - rect.LLX;
                                double y0 = ink[1] - rect.LLY;
                                PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, x0, y0);
                                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "m\n");
                            }

                            // Steps by pairs starting after the first point. An odd final number
                            // has no partner and is skipped.
                            for (int j = 2; j + 1 < ink.Length; j += 2)
                            {
                                double x0 = ink[j] - rect.LLX;
                                double y0 = ink[j + 1] - rect.LLY;
                                PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, x0, y0);
                                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "l\n");
                            }

                            if (ink.Length > 3) // paint only if we have more points than the first or single point
                            {
                                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "S\n");
                            }
                        }
                    }
                }
            }

            // The content is compressed after all operators are written, and the Filter entry
            // tells readers to decode it.
            appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = appearanceStream;
            // The whole AP entry is replaced, dropping any earlier rollover or down appearances it
            // held.
            this.ProcessActivity[PdfNames.AP] = ap;
            #endregion
            // Keeps the inherited appearance field in step with the stream just stored in AP.
            appearance = new PdfAnnotationAppearance(appearanceStream);
        }
    }
}
