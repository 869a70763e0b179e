namespace HotelBookingEngine
{
    public class Image
    {
    }
}
