/*
 * Kinds of low-level COS objects, including references and containers; IndirectReference is 0, so
 * it is the default value.
 */
using System;

namespace Mivoza.Pdf.Core.Cos
{
    public enum PdfCosObjectType
    {
        IndirectReference,
        CosContainer,
        Cos,
        Dictionary,
        Array,
        Number,
        String,
        Name,
        Bool,
        Stream,
        Null
    }
}
