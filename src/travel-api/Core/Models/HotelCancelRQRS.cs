/*
 * Both request and answer of a cancellation: the caller fills in the booking ids and credentials,
 * and the answer adds CancelId and CancelStatus.
 */
using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class HotelCancelRQRS
    {
        public string TraceId { get; set; }
        public string FileBookingId { get; set; }
        public string SupplierRef { get; set; }
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        public string CancelId { get; set; }
        public string CancelStatus { get; set; }
    }
}
