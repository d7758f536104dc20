using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Graphics
{
/// <summary>
/// Wraps a PDF shading dictionary. Every change is written straight into that dictionary, so it
/// stays the only stored state. The parameterless constructor sets an RGB colour space at once, so
/// a new shading always carries /ColorSpace. The dictionary constructor keeps colorSpace null when
/// /ColorSpace is absent. CreateShading reads /ShadingType, which counts as 0 when absent, and
/// builds 1 as function-based, 2 as axial and 3 as radial; any other value stays a plain
/// PdfShading.
/// </summary>
public class PdfShading {private PdfCosDictionaryContainer shadingDictionary;private PdfColorSpace colorSpace;internal PdfShading() {shadingDictionary=new PdfCosDictionaryContainer();ColorSpace=new PdfRgbColorSpace();}internal PdfShading(PdfCosDictionaryContainer shadingDictionary){this.shadingDictionary=shadingDictionary;PdfCosObject colorSpaceObject=shadingDictionary[PdfNames.ColorSpace];if(colorSpaceObject!=null){colorSpace=PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);}}internal PdfCosDictionaryContainer ShadingDictionary{get{return shadingDictionary;}}public PdfColorSpace ColorSpace{get{return colorSpace;}set{if(value==null){throw new ArgumentNullException("ColorSpace","ColorSpace cannot be null.");}colorSpace=value;shadingDictionary["/ColorSpace"]=colorSpace.CosColorSpace;}}public bool AntiAlias{get{return shadingDictionary.GetBool("/AntiAlias",false);}set{shadingDictionary[PdfNames.AntiAlias]=new PdfCosBoolean(value);}}internal static PdfShading CreateShading(PdfCosDictionaryContainer shadingDictionary){PdfShading shading=null;int shadingType=(int)(shadingDictionary.GetKeyValueAsNumber(PdfNames.ShadingType,0));switch(shadingType){ case 1:{shading=new PdfFunctionShading(shadingDictionary);}break;case 2:{shading=new PdfAxialShading(shadingDictionary);}break;case 3:{shading=new PdfRadialShading(shadingDictionary);}break;default:{shading=new PdfShading(shadingDictionary);}break;}return shading;}}
}
