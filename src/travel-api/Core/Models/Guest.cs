/*
 * Title and names of one traveller in a booked room.
 */
namespace HotelBookingEngine
{
    public class Guest
    {
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
