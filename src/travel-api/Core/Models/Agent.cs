/*
 * An agent; CancelPolicy moves penalty dates back PrePaymentDeadline days.
 */
namespace HotelBookingEngine
{
    public class Agent
    {
        public string UserName { get; set; }
        public int PrePaymentDeadline { get; set; }
    }
}
