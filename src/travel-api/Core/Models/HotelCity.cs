/*
 * A city under TravellandaCode, TravellandaHC and GTCityId, with names; GetCityInfo copies
 * CityName and CountryName.
 */
namespace HotelBookingEngine
{
    public class HotelCity
    {
        public string TravellandaCode { get; set; }
        public string TravellandaHC { get; set; }
        public string GTCityId { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
    }
}
