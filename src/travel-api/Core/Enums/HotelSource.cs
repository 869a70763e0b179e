/*
 * Hotel suppliers by number; TL is set to 1, not the default 0.
 */
namespace HotelBookingEngine
{
    public enum HotelSource
    {
        TL = 1
    }
}
