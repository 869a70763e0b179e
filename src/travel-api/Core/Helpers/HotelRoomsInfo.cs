using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class HotelRoomsInfo
    {
        /// <summary>
        /// One text for a room's values, one value per requested room.
        /// </summary>
        public static string GetHotelRoomInfo(List<string> roomValues)
        {
            return string.Join(", ", roomValues);
        }
    }
}
