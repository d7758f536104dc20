/*
 * Models a PDF stitching function (FunctionType 3), which splits one input's domain at Bounds into
 * subdomains, each handled by one function in Functions. Functions wraps the dictionary's
 * /Functions array, which is created empty when absent, so the collection and the dictionary share
 * one array object. Calculate picks the subdomain for the input, maps the input through that
 * function's Encode pair and returns the chosen function's result.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.PdfFunctions
{
    public class PdfStitchingFunction : PdfFunction
    {
        protected PdfFunctionCollection functions;

        internal PdfStitchingFunction(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            PdfCosArray functionsArray = CosDictionary[PdfNames.Functions] as PdfCosArray;
            if (functionsArray == null)
            {
                functionsArray = new PdfCosArray();
                CosDictionary[PdfNames.Functions] = functionsArray;
            }

            this.functions = new PdfFunctionCollection(functionsArray);
        }

        public PdfStitchingFunction()
            : base()
        {
            PdfCosArray functionsArray = new PdfCosArray();
            CosDictionary[PdfNames.Functions] = functionsArray;
            this.functions = new PdfFunctionCollection(functionsArray);

            CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(3);
        }

		public PdfFunctionCollection Functions
		{
			get
			{
				return this.functions;
			}
		}
		
		public double[] Bounds
		{
			get
			{
				double[] result = null;
				PdfCosArray boundsArray = CosDictionary[PdfNames.Bounds] as PdfCosArray;
				if(boundsArray != null)
				{
					result = boundsArray.ToDoubleArray();
				}

				return result;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Bounds");
				}

				CosDictionary[PdfNames.Bounds] = new PdfCosArray(value);
			}
		}

		public double[]  Encode
		{
			get
			{
				double[] result = null;
				PdfCosArray encodeArray = CosDictionary[PdfNames.Encode] as PdfCosArray;
				if(encodeArray != null)
				{
					result = encodeArray.ToDoubleArray();
				}

				return result;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Encode");
				}

				CosDictionary[PdfNames.Encode] = new PdfCosArray(value);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
			int i;

			double domain0;
			double domain1;

			int totalCount = functions.Count;

			double[] bounds = Bounds;
			double[] domain = Domain;
			double[] encode = Encode;

			// Without Encode each function gets [0, 1], so its subdomain is stretched onto 0..1.
			if(encode == null)
			{
				encode = new double[2 * totalCount];
				i = 0;
				while(i < totalCount)
				{
					encode[2 * i] = 0;
					encode[2 * i + 1] = 1;
					i++;
				}
			}

			// Clips the first input to the domain in place, changing the caller's array; only
			// input[0] decides which function runs.
			input[0] = (input[0] > domain[1] ? domain[1] : (input[0] < domain[0] ? domain[0] : input[0]));
		
			i = 0;
			// Picks the first function whose bound exceeds the input, or else the last one: with
			// Domain [0, 1] and Bounds [0.25, 0.5], input 0.4 picks function 1 and 0.5 picks
			// function 2, since a value equal to a bound goes right.
			while(i < totalCount - 1)
			{
				if(input[0] < bounds[i])
				{
					break;
				}
				i++;
			}

			// Subdomain ends come from Domain at the outer edges and from Bounds between them, so
			// function 1 above gets [0.25, 0.5].
			if(i == 0 && totalCount == 1)
			{
				domain0 = domain[0];
				domain1 = domain[1];
			}
			else if(i == 0)
			{
				domain0 = domain[0];
				domain1 = bounds[0];
			}
			else if(i == totalCount - 1)
			{
				domain0 = bounds[totalCount - 2];
				domain1 = domain[1];
			}
			else
			{
				domain0 = bounds[i - 1];
				domain1 = bounds[i];
			}

			input[0] = PdfMathUtility.Interpolate(input[0], domain0, domain1, encode[2 * i], encode[2 * i + 1]);

			return functions[i].Calculate(input);
        }
    }
}
