/*
 * Client nationality and requested currency, sent with each search.
 */
namespace HotelBookingEngine
{
    public class GeneralInfo
    {
        public string ClientNationality { get; set; }
        public string RequestedCurrency { get; set; }
    }
}
