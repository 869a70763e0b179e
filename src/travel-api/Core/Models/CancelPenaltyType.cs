/*
 * One penalty with its date window; getCancelPolicyDeadLine keeps both dates from falling before
 * today.
 */
using System;

namespace HotelBookingEngine
{
    public class CancelPenaltyType
    {
        public AmountPercentType AmountPercent { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
