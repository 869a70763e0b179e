/*
 * A search: ids, the stay and rooms wanted, client info, supplier credentials, hotel static data
 * as a DataSet, and currency factors. The tests post the same object to both Search and Price.
 */
using System.Collections.Generic;
using System.Data;

namespace HotelBookingEngine
{
    public class HotelSearchRQ
    {
        public string TraceId { get; set; }
        public string EchoToken { get; set; }
        public Request Request { get; set; }
        public GeneralInfo GeneralInfo { get; set; }
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        public DataSet dsHotelData { get; set; }
        public List<CurrencyConversion> CurrencyConversion { get; set; }
    }
}
