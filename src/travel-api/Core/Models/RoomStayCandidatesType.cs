/*
 * The travellers of one requested room, as counts by pax code.
 */
using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class RoomStayCandidatesType
    {
        public List<GuestCount> GuestCounts { get; set; }
    }
}
