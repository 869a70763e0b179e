using System;
using System.Text;

namespace HotelBookingEngine
{
    /// <summary>
    /// Encodes a supplier's values so that they travel inside a RoomTypeCode: the text never holds '|' or '^'.
    /// </summary>
    public class EncryptDecryptData
    {
        public static string Encode(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string Decode(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
