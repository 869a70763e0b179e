/*
 * Titles and names of the adults and children in one booked room.
 */
namespace HotelBookingEngine
{
    public class BookingRoom
    {
        public Guest[] Adults { get; set; }
        public Guest[] Childs { get; set; }
    }
}
