using System;
using System.Configuration;
using System.Data;
using System.IO;

namespace HotelBookingEngine
{
    /// <summary>
    /// The hotels' static data: a DataSet XML file shipped with Core, named by the setting "HotelStaticDataFile"
    /// (relative to the program's folder; "HotelStaticData.xml" when unset).
    /// </summary>
    public class HotelStaticData
    {
        public string GTCityId { get; set; }

        public string GTHotelId { get; set; }

        public DataSet GetHotelDetailCityWise()
        {
            return GetHotels("GTCityId", GTCityId);
        }

        public DataSet GetHotelDetailByGTHotelId()
        {
            return GetHotels("GTHotelId", GTHotelId);
        }

        private static DataSet GetHotels(string column, string value)
        {
            DataSet staticData = new DataSet();
            staticData.ReadXml(Path.Combine(AppContext.BaseDirectory, ConfigurationManager.AppSettings["HotelStaticDataFile"] ?? "HotelStaticData.xml"));
            DataTable hotels = staticData.Tables[0].Clone();
            foreach (DataRow row in staticData.Tables[0].Select(column + " = '" + value.Replace("'", "''") + "'"))
                hotels.ImportRow(row);
            DataSet result = new DataSet();
            result.Tables.Add(hotels);
            return result;
        }
    }
}
