using System;

namespace HotelBookingEngine
{
    /// <summary>
    /// Check-in and check-out dates of the stay searched for.
    /// </summary>
    public class StayDateRange
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
