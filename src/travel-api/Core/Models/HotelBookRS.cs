/*
 * The booking answer; the tests expect Status "Success" and the supplier's reference.
 */
namespace HotelBookingEngine
{
    public class HotelBookRS
    {
        public string FileBookingId { get; set; }
        public string Status { get; set; }
        public string SupplierRef { get; set; }
    }
}
