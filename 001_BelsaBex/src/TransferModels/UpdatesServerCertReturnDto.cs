/*
 * Reply to a certificate sync, with a success flag, a message, photos and logos.
 */
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class UpdatesServerCertReturnDto
    {
        public bool Success { get; set; }
        public List<ObservationImageDto>? Photos { get; set; }
        public List<LogoDto>? Logos { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Photos starts as an empty list that callers can add to, while Logos stays null until
        /// assigned.
        /// </summary>
        public UpdatesServerCertReturnDto() 
        { 
            Photos = new List<ObservationImageDto>();
        }
    }
}
