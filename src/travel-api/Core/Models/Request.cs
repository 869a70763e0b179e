/*
 * What is searched for: an optional meal type, one hotel or a city, the stay dates, and the rooms.
 */
namespace HotelBookingEngine
{
    public class Request
    {
        public string MealType { get; set; }
        public HotelRef HotelRef { get; set; }
        public HotelCity HotelCity { get; set; }
        public StayDateRange StayDateRange { get; set; }
        public RoomStayCandidatesType[] Rooms { get; set; }
    }
}
