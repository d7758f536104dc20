/*
 * Function-based shading (ShadingType 1) whose settings live in the inherited shading dictionary.
 * A new instance gets type 1 after the base constructor sets an RGB colour space, while a loaded
 * one parses /Function. The Domain and Matrix getters decode their arrays on each read and return
 * null when the entry is absent or is not an array.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;
namespace Mivoza.Pdf.Graphics
{
/// <summary>
/// Function stays null if /Function is missing or is not a dictionary. The Domain setter needs 4
/// values and clamps each into 0..1 inside the caller's own array, so {-0.5, 0.3, 1.2, 1} is stored
/// as {0, 0.3, 1, 1}. Matrix needs 6 values and does no clamping.
/// </summary>
public class PdfFunctionShading:PdfShading
{private PdfFunction function;public PdfFunctionShading():base(){ShadingDictionary[PdfNames.ShadingType]=new PdfCosNumber(1d);}internal PdfFunctionShading(PdfCosDictionaryContainer shadingDictionary):base(shadingDictionary){PdfCosDictionary functionDictionary = shadingDictionary[PdfNames.Function] as PdfCosDictionary;if(functionDictionary!=null){function=PdfFunction.CreateFromCosFunction(functionDictionary);}}public PdfFunction Function{get{return function;}set{if(value==null){throw new ArgumentNullException("Function","Function cannot be null.");}function=value;ShadingDictionary[PdfNames.Function]=function.CosDictionary;}}public double[]Domain{get{double[] values = null;PdfCosArray domainArray = ShadingDictionary[PdfNames.Domain] as PdfCosArray;if(domainArray!=null){values=domainArray.ToDoubleArray();}return values;}set{if(value!=null){if(value.Length!=4){throw new ArgumentOutOfRangeException("Domain","Domain array must have 4 elements.");}if(value[0]<0){value[0]=0;}if(value[0]>1){value[0]=1;}if(value[1]<0){value[1]=0;}if(value[1]>1){value[1]=1;}if(value[2]<0){value[2]=0;}if(value[2]>1){value[2]=1;}if(value[3]<0){value[3]=0;}if(value[3]>1){value[3]=1;}ShadingDictionary[PdfNames.Domain]=new PdfCosArray(value);}else {ShadingDictionary[PdfNames.Domain]=null;}}}public double[]Matrix{get{double[] values = null;PdfCosArray matrixArray = ShadingDictionary[PdfNames.Matrix] as PdfCosArray;if(matrixArray!=null){values=matrixArray.ToDoubleArray();}return values;}set{if(value!=null){if(value.Length!=6){throw new ArgumentOutOfRangeException("Matrix","Matrix array must have 6 elements.");}ShadingDictionary[PdfNames.Matrix]=new PdfCosArray(value);}else {ShadingDictionary[PdfNames.Matrix]=null;}}}}
}
