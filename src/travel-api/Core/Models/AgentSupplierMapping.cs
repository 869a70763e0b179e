/*
 * One agent's login for one supplier, found by SupplierCode in Credentials.getCredentials.
 */
namespace HotelBookingEngine
{
    public class AgentSupplierMapping
    {
        public string SupplierCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string B2BAccount { get; set; }
    }
}
