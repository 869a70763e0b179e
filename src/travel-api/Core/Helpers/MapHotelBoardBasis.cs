/*
 * Turns supplier board names into short master codes, matching names case-insensitively after
 * trimming, while unknown text passes through.
 */
using System;
using System.Collections.Generic;

namespace HotelBookingEngine
{
    /// <summary>
    /// Maps the suppliers' board names to the master codes that requests and filters carry.
    /// </summary>
    public class MapHotelBoardBasis
    {
        private static readonly Dictionary<string, string> masterCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Room Only", "RO" },
            { "Bed and Breakfast", "BB" },
            { "Half Board", "HB" },
            { "Full Board", "FB" },
            { "All Inclusive", "ALL_I" }
        };

        public static string GetMappedBoardBasis(string boardBasis)
        {
            string masterCode;
            if (masterCodes.TryGetValue(boardBasis.Trim(), out masterCode))
                return masterCode;
            // Text that already is a master code in any case, e.g. " bb ", comes back as "BB";
            // other text, e.g. "Breakfast", returns untouched and untrimmed. Null input throws in
            // Trim.
            return IsMasterBoardBasis(boardBasis) ? boardBasis.Trim().ToUpper() : boardBasis;
        }

        public static bool IsMasterBoardBasis(string boardBasis)
        {
            return masterCodes.ContainsValue(boardBasis.Trim().ToUpper());
        }
    }
}
