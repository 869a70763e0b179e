/*
 * A booking: trace and file ids, the agent, supplier credentials looked up by supplier code, the
 * RoomTypeCode to book, and the guests of each room.
 */
using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class HotelBookRQ
    {
        public string TraceId { get; set; }
        public string FileBookingId { get; set; }
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        public Agent Agent { get; set; }
        public Accommodation Accommodation { get; set; }
        public BookingRoom[] Rooms { get; set; }
    }
}
