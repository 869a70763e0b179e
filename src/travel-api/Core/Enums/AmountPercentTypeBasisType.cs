/*
 * How a cancellation penalty is charged: flat sum, per night, or percent.
 */
namespace HotelBookingEngine
{
    public enum AmountPercentTypeBasisType
    {
        FlatRate,
        NightsBasis,
        Percent
    }
}
