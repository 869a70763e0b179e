/*
 * A factor for converting prices out of one currency; a search carries a list of these.
 */
namespace HotelBookingEngine
{
    public class CurrencyConversion
    {
        public string FromCurrency { get; set; }
        public decimal CurrentConversionFactor { get; set; }
    }
}
