namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents PDF portfolio attribute definition type.
    /// </summary>
    public enum PdfPortfolioAttributeDefinitionType
    {
        /// <summary>
        /// Represents unknown definition type.
        /// </summary>
        NoType = -2,
        /// <summary>
        /// Represents unspecified type, not defined in specification.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Represents String type.
        /// </summary>
        String = 0,
        /// <summary>
        /// Represents Date type.
        /// </summary>
        Date = 1,
        /// <summary>
        /// Represents Number type.
        /// </summary>
        Number = 2,
        /// <summary>
        /// Represents File Name type.
        /// </summary>
        FileName = 3,
        /// <summary>
        /// Represents Description type.
        /// </summary>
        Description = 4,
        /// <summary>
        /// Represents Modified Date type.
        /// </summary>
        ModDate = 5,
        /// <summary>
        /// Represents Creation Date type.
        /// </summary>
        CreationDate = 6,
        /// <summary>
        /// Represents Size type.
        /// </summary>
        Size = 7,
    }
}
