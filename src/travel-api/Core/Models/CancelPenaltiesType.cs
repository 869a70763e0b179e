/*
 * The penalties of a cancellation policy; getDefaultCancelPolicy sets exactly one entry.
 */
namespace HotelBookingEngine
{
    public class CancelPenaltiesType
    {
        public CancelPenaltyType[] CancelPenalties { get; set; }
    }
}
