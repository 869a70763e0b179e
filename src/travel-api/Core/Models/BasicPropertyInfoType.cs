/*
 * A hotel's code, name and display details, each held as text, star rating included, with no
 * parsing here.
 */
namespace HotelBookingEngine
{
    public class BasicPropertyInfoType
    {
        public string HotelCode { get; set; }
        public string HotelName { get; set; }
        public string StarRating { get; set; }
        public string Meals { get; set; }
        public string Offer { get; set; }
        public string BedType { get; set; }
    }
}
