/*
 * One hotel's rooms as a supplier answers them: the transaction's echo token, identifier and
 * timestamp, the hotel's code, name, rating and description, its city and country, and the offered
 * rooms in RoomTypes.
 */
using System;

namespace HotelBookingEngine
{
    public class HotelRoomRS
    {
        public string EchoToken { get; set; }
        public string TransactionIdentifier { get; set; }
        public DateTime TimeStamp { get; set; }
        public int SourceId { get; set; }
        public string HotelCode { get; set; }
        public string HotelName { get; set; }
        public string StarRating { get; set; }
        public string HotelDescription { get; set; }
        public string GTCityId { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public RoomsType[] RoomTypes { get; set; }
    }
}
