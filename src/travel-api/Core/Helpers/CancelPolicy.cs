using System;
using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class CancelPolicy
    {
        /// <summary>
        /// A single penalty from today to the end of the stay, for a supplier that gave no policy.
        /// </summary>
        public static void getDefaultCancelPolicy(ref CancelPenaltiesType cancelPolicies, DateTime stayEnd)
        {
            CancelPenaltyType penalty = new CancelPenaltyType();
            penalty.AmountPercent = new AmountPercentType();
            penalty.AmountPercent.BasisType = AmountPercentTypeBasisType.FlatRate;
            penalty.Start = DateTime.Now.Date;
            penalty.End = stayEnd;
            cancelPolicies.CancelPenalties = new CancelPenaltyType[] { penalty };
        }

        /// <summary>
        /// Moves the penalty window back by the agent's PrePaymentDeadline days, never before today, and adds it to the list.
        /// </summary>
        public static void getCancelPolicyDeadLine(ref CancelPenaltyType penalty, Agent agent, DateTime from, DateTime to, string traceId, string supplier, ref List<CancelPenaltyType> penalties)
        {
            penalty.Start = NotBeforeToday(from.Date.AddDays(-agent.PrePaymentDeadline));
            penalty.End = NotBeforeToday(to.Date.AddDays(-agent.PrePaymentDeadline));
            penalties.Add(penalty);
        }

        private static DateTime NotBeforeToday(DateTime date)
        {
            return date < DateTime.Now.Date ? DateTime.Now.Date : date;
        }
    }
}
