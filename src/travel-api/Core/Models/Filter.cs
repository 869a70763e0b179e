/*
 * Comma lists of the meals and star ratings a search found.
 */
namespace HotelBookingEngine
{
    public class Filter
    {
        public string Meals { get; set; }
        public string HotelRating { get; set; }
    }
}
