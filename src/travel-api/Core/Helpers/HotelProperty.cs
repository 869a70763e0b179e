/*
 * Fill hotel details from static data. GetCommonHotelInfo_V1 turns a supplier hotel id into the
 * joint hotel code and gathers ratings into the search filter. GetHotelData and GetCityInfo fill a
 * room answer. GetStarRating writes ratings in one form for both paths.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace HotelBookingEngine
{
    public class HotelProperty
    {
        /// <summary>
        /// Makes the stay's HotelCode "GTHotelId|SupplierHotelId" with the static name and rating of the hotel;
        /// a hotel missing from the lookup keeps an empty first part.
        /// </summary>
        public static void GetCommonHotelInfo_V1(Dictionary<string, DataRow> supplierLookup, ref HotelSearchRS response, ref HotelStay hotelStay, string supplierColumn)
        {
            string supplierHotelId = hotelStay.BasicPropertyInfo.HotelCode;
            DataRow row;
            // The lookup is keyed by the supplier's own hotel id; on a miss the name and rating
            // are left as they came.
            if (!supplierLookup.TryGetValue(supplierHotelId, out row))
            {
                hotelStay.BasicPropertyInfo.HotelCode = "|" + supplierHotelId;
                return;
            }
            hotelStay.BasicPropertyInfo.HotelCode = row["GTHotelId"] + "|" + supplierHotelId;
            hotelStay.BasicPropertyInfo.HotelName = row["HotelName"].ToString();
            hotelStay.BasicPropertyInfo.StarRating = GetStarRating(row["StarRating"].ToString());
            // Contains compares whole items, so "3" is not found in "3.5"; from null, ratings
            // "3.50", "3.0", "3.50" leave "3.5,3", and an empty rating is never added.
            if (!string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.StarRating) && (response.Filter.HotelRating == null || !response.Filter.HotelRating.Split(',').Contains(hotelStay.BasicPropertyInfo.StarRating)))
                response.Filter.HotelRating += (!string.IsNullOrEmpty(response.Filter.HotelRating) ? "," : "") + hotelStay.BasicPropertyInfo.StarRating;
        }

        /// <summary>
        /// The rating as the filters carry it: "4" for "4.0", "3.5" for "3.50"; string.Empty when it is no number.
        /// </summary>
        public static string GetStarRating(string rating)
        {
            decimal stars;
            // Invariant culture makes '.' the decimal point on any machine; "4.26" gives "4.3" and
            // "4.0" gives "4".
            if (!decimal.TryParse(rating, NumberStyles.Number, CultureInfo.InvariantCulture, out stars))
                return string.Empty;
            return stars.ToString("0.#", CultureInfo.InvariantCulture);
        }

        public static void GetHotelData(ref HotelRoomRS hotel, DataSet hotelData, ref BasicAmenity amenity, ref string otherFacilities)
        {
            // With no table or no row, the room answer and otherFacilities keep their values;
            // otherwise only the first row is read.
            if (hotelData.Tables.Count == 0 || hotelData.Tables[0].Rows.Count == 0)
                return;
            DataRow row = hotelData.Tables[0].Rows[0];
            hotel.HotelName = row["HotelName"].ToString();
            hotel.StarRating = GetStarRating(row["StarRating"].ToString());
            otherFacilities = row["Facilities"].ToString();
        }

        public static void GetCityInfo(ref HotelRoomRS hotel, HotelCity city)
        {
            hotel.CityName = city.CityName;
            hotel.CountryName = city.CountryName;
        }
    }
}
