namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents PDF georeferencing preferred display units based on Unit Code List for Electronic Commerce and Healthcare (UN/CEFACT) Recommendation 20. This standard defines a comprehensive set of unit codes for use in industry standard Electronic Data Interchange (EDI) and Open-edi business process and information exchanges internationally, uniformly, and for all business sectors.
    /// </summary>
    public enum PdfPreferredDisplayUnit
    {
        /// <summary>
        /// The hundreds digit groups the units: 1–6 are lengths, 101–106 are areas and 201–202 are
        /// angles. For example, Acre is 105 and 105 / 100 = 1, which is the area group.
        /// </summary>
        Metre = 1,
        Kilometre = 2,
        Foot = 3,
        USFoot = 4,
        Mile = 5,
        NauticalMile = 6,

        SquareMetre = 101,
        Hectare = 102,
        SquareKilometre = 103,
        SquareUSFoot = 104,
        Acre = 105,
        SquareMile = 106,

        Degree = 201,
        Grad = 202,
    }
}
