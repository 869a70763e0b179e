/*
 * The number of travellers of one pax code, with an age.
 */
namespace HotelBookingEngine
{
    public class GuestCount
    {
        public string PaxCode { get; set; }
        public int Count { get; set; }
        public string Age { get; set; }
    }
}
