/*
 * The CheckRates request, read from the /CheckRates body with Common.Deserialize and passed to
 * IHotel.CheckRates.
 */
using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class CheckRatesRQ
    {
        public string TraceId { get; set; }
        /// <summary>
        /// Searched by supplier code for the supplier's login; a missing list or entry yields no
        /// credentials.
        /// </summary>
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        public Accommodation Accommodation { get; set; }
        public GeneralInfo GeneralInfo { get; set; }
        public List<CurrencyConversion> CurrencyConversion { get; set; }
        public StayDateRange StayDateRange { get; set; }
        public Agent Agent { get; set; }
    }
}
