/*
 * One hotel in a search answer; the tests read OriginalAmount as the price before discount.
 */
namespace HotelBookingEngine
{
    public class HotelStay
    {
        public int SourceId { get; set; }
        public BasicPropertyInfoType BasicPropertyInfo { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal OriginalAmount { get; set; }
    }
}
