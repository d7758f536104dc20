/*
 * Holds an id, a postal address split into lines, town, county and postcode, contact details, an
 * external reference and a deleted flag. Nothing here checks or defaults the fields, so an unset
 * string stays null.
 */
namespace BelsaBex.TransferModels
{
    public class BaseDto
    {
        public int Id { get; set; }
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Town { get; set; }

        public string County { get; set; }

        public string PostCode { get; set; }

        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        public string ContactEmail { get; set; }
        public string ExternalReference { get; set; }
        public bool IsDeleted { get; set; }
    }
}
