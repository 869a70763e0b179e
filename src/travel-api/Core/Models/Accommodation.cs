/*
 * Holds the RoomTypeCode of the room that HotelBookRQ books.
 */
namespace HotelBookingEngine
{
    public class Accommodation
    {
        public string RoomTypeCode { get; set; }
    }
}
