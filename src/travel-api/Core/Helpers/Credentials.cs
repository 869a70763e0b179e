using System.Collections.Generic;
using System.Linq;

namespace HotelBookingEngine
{
    public class Credentials
    {
        /// <summary>
        /// Sets the user name, password and B2B account of the supplier's mapping; false when the agent has none.
        /// </summary>
        public static bool getCredentials(List<AgentSupplierMapping> mappings, ref string userName, ref string password, ref string b2bAccount, string traceId, string supplierCode, bool resetWhenMissing)
        {
            AgentSupplierMapping mapping = mappings?.FirstOrDefault(m => m.SupplierCode == supplierCode);
            if (mapping == null)
            {
                if (resetWhenMissing)
                {
                    userName = string.Empty;
                    password = string.Empty;
                    b2bAccount = string.Empty;
                }
                return false;
            }
            userName = mapping.UserName;
            password = mapping.Password;
            b2bAccount = mapping.B2BAccount;
            return true;
        }
    }
}
