/*
 * The CheckRates answer: status, total as text, penalties and notes; the tests expect "Success"
 * and "160.00".
 */
namespace HotelBookingEngine
{
    public class CheckRatesRS
    {
        public string TraceId { get; set; }
        public string Status { get; set; }
        public string TotalAmount { get; set; }
        public CancelPenaltiesType CancelPolicies { get; set; }
        public string ImportantInfo { get; set; }
    }
}
