/*
 * Models a radial (type 3) PDF shading whose settings are stored in the shading dictionary. Circle
 * centers and radii live at fixed slots of the six-number Coords array, and the two Extend flags
 * live in a boolean array that is created on demand. Colors are kept in fields and also written
 * into an exponential function's C0 and C1, so the color setters work only while Function is a
 * PdfExponentialFunction, and each also replaces ColorSpace. The loading constructor rebuilds the
 * function from the dictionary and recovers the colors from C0 and C1 when a color space is
 * present.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;
using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
	public class PdfRadialShading : PdfShading
	{
		public PdfRadialShading()
		{
			ShadingDictionary[PdfNames.ShadingType] = new PdfCosNumber(3);
			// Function is assigned before the colors because the StartColor and EndColor setters
			// cast it to PdfExponentialFunction and throw otherwise; exponent 1 blends linearly
			// from C0 to C1 over 0 to 1.
			Function = new PdfExponentialFunction() { Domain = new double[] { 0, 1 }, Exponent = 1 };
			this.StartColor = new PdfRgbColor(0, 0, 0);
			this.EndColor = new PdfRgbColor(255, 255, 255);
			// Coords is laid out as x0 y0 r0 x1 y1 r1, so six zeros put both circles at the origin
			// with zero radius; the coordinate setters index into this array without a null check.
			ShadingDictionary[PdfNames.Coords] = new PdfCosArray(new double[6]);
		}

		/// <summary>
		/// Reads an existing shading; the color fields stay null unless a color space, a Function
		/// dictionary and an exponential function are all present.
		/// </summary>
		internal PdfRadialShading(PdfCosDictionaryContainer syncObjectAvailable) : base(syncObjectAvailable)
		{
			PdfCosDictionary function = syncObjectAvailable[PdfNames.Function] as PdfCosDictionary;

			if (function != null)
			{
				m_function = PdfFunction.CreateFromCosFunction(function);
			}

			if (ColorSpace != null && m_function != null)
			{
				PdfExponentialFunction exponentialFunction = m_function as PdfExponentialFunction;

				if (exponentialFunction != null)
				{
					m_startColor = ColorSpace.CreateColor(exponentialFunction.C0);
					m_endColor = ColorSpace.CreateColor(exponentialFunction.C1); ;
				}
			}
		}

		private PdfColor m_startColor;
		private PdfColor m_endColor;

		private PdfFunction m_function;

		public PdfFunction Function
		{
			get
			{
				return m_function;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Function", "Function cannot be null.");
				}

				m_function = value;
				// Storing the function's own dictionary keeps the shading dictionary in step with
				// later changes to C0 and C1 made through this object.
				ShadingDictionary[PdfNames.Function] = m_function.CosDictionary;
			}
		}

		public PdfPoint StartCircleCenter
		{
			get
			{
				PdfPoint result = null;
				// Returns null when Coords is absent or not an array; otherwise reads slots 0 and
				// 1.
				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (pointsArray != null)
				{
					double[] points = pointsArray.ToDoubleArray();
					result = new PdfPoint(points[0], points[1]);
				}
				return result;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartCircleCenter cannot be null.");
				}

				// Writes only slots 0 and 1, leaving the radius and end circle untouched.
				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray; ;
				pointsArray[0] = new PdfCosNumber(value.X);
				pointsArray[1] = new PdfCosNumber(value.Y);
			}
		}

		public double StartCircleRadius
		{
			get
			{
				double result = 0;
				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (pointsArray != null)
				{
					double[] points = pointsArray.ToDoubleArray();
					result = points[2];
				}
				return result;
			}

			set
			{
				// A negative radius is stored as zero, so -5 becomes 0.
				if (value < 0)
				{
					value = 0;
				}

				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				// Slot 2 holds the start radius.
				pointsArray[2] = new PdfCosNumber(value);
			}
		}

		public PdfPoint EndCircleCenter
		{
			get
			{
				PdfPoint result = null;
				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (pointsArray != null)
				{
					double[] points = pointsArray.ToDoubleArray();
					// Slots 3 and 4 hold the end circle's center.
					result = new PdfPoint(points[3], points[4]);
				}
				return result;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndCircleCenter cannot be null.");
				}

				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray; ;
				pointsArray[3] = new PdfCosNumber(value.X);
				pointsArray[4] = new PdfCosNumber(value.Y);
			}
		}

		public double EndCircleRadius
		{
			get
			{
				double result = 0;
				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				if (pointsArray != null)
				{
					double[] points = pointsArray.ToDoubleArray();
					result = points[5];
				}
				return result;
			}

			set
			{
				if (value < 0)
				{
					value = 0;
				}

				PdfCosArray pointsArray = ShadingDictionary[PdfNames.Coords] as PdfCosArray;
				// Slot 5 holds the end radius.
				pointsArray[5] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Null means the shading dictionary has no Domain entry.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] result = null;
				PdfCosArray domainArray = ShadingDictionary[PdfNames.Domain] as PdfCosArray;
				if (domainArray != null)
				{
					result = domainArray.ToDoubleArray();
				}
				return result;
			}

			set
			{
				if (value != null)
				{
					if (value.Length != 2)
					{
						throw new ArgumentOutOfRangeException("Domain", "Domain array must have 2 elements.");
					}
					else
					{
						// Each bound is clamped into 0..1 in the caller's own array, so {-0.5, 2}
						// is stored as {0, 1}.
						if (value[0] < 0)
						{
							value[0] = 0;
						}

						if (value[0] > 1)
						{
							value[0] = 1;
						}

						if (value[1] < 0)
						{
							value[1] = 0;
						}

						if (value[1] > 1)
						{
							value[1] = 1;
						}

						ShadingDictionary[PdfNames.Domain] = new PdfCosArray(value);
					}
				}
				else
				{
					ShadingDictionary[PdfNames.Domain] = null;
				}
			}
		}

		public PdfColor StartColor
		{
			get
			{
				return m_startColor;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
				}
				m_startColor = value;
				// ColorSpace and the field change before the function check, so a throw below
				// leaves them updated while C0 keeps its old value.
				this.ColorSpace = m_startColor.ColorSpace;
				PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;

				if (exponentialFunction == null)
				{
					throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
				}

				// C0 is the function's output at the start of its domain.
				exponentialFunction.C0 = m_startColor.Components;
			}
		}

		public PdfColor EndColor
		{
			get
			{
				return m_endColor;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
				}
				m_endColor = value;
				this.ColorSpace = m_endColor.ColorSpace;

				PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;

				if (exponentialFunction == null)
				{
					throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
				}

				// C1 is the function's output at the end of its domain.
				exponentialFunction.C1 = m_endColor.Components;
			}
		}

		public bool ExtendStart
		{
			get
			{
				bool result = false;
				PdfCosArray extendArray = ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				// Reads false when Extend is missing, has fewer than two entries, or holds a
				// non-boolean at slot 0.
				if (extendArray != null && extendArray.Length >= 2)
				{
					PdfCosBoolean cosBoolean = extendArray[0] as PdfCosBoolean;
					if (cosBoolean != null)
					{
						result = cosBoolean.Value;
					}
				}

				return result;
			}


			set
			{
				PdfCosArray extendArray = ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				// A missing array becomes [false false] and a one-element array is padded, so both
				// slots exist before slot 0 is written and ExtendEnd keeps its value.
				if (extendArray == null)
				{
					extendArray = new PdfCosArray();
					extendArray.Add(new PdfCosBoolean(false));
					extendArray.Add(new PdfCosBoolean(false));
					ShadingDictionary[PdfNames.Extend] = extendArray;
				}
				else if (extendArray.Length == 1)
				{
					extendArray.Add(new PdfCosBoolean(false));
				}

				if (extendArray != null)
				{
					extendArray[0] = new PdfCosBoolean(value);
				}
			}
		}

		public bool ExtendEnd
		{
			get
			{
				bool result = false;
				PdfCosArray extendArray = ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				if (extendArray != null && extendArray.Length >= 2)
				{
					PdfCosBoolean cosBoolean = extendArray[1] as PdfCosBoolean;
					if (cosBoolean != null)
					{
						result = cosBoolean.Value;
					}
				}

				return result;
			}


			set
			{
				PdfCosArray extendArray = ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				// Same setup as in ExtendStart, so slot 1 exists before it is written.
				if (extendArray == null)
				{
					extendArray = new PdfCosArray();
					extendArray.Add(new PdfCosBoolean(false));
					extendArray.Add(new PdfCosBoolean(false));
					ShadingDictionary[PdfNames.Extend] = extendArray;
				}
				else if (extendArray.Length == 1)
				{
					extendArray.Add(new PdfCosBoolean(false));
				}

				if (extendArray != null)
				{
					extendArray[1] = new PdfCosBoolean(value);
				}
			}
		}
	}
}
