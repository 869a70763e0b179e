/*
 * One hotel's HotelId inside a search request.
 */
namespace HotelBookingEngine
{
    public class HotelRef
    {
        public string HotelId { get; set; }
    }
}
