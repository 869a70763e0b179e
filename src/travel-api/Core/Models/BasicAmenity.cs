/*
 * Has no members; GetHotelData and RoomsType only pass it along.
 */
namespace HotelBookingEngine
{
    public class BasicAmenity
    {
    }
}
