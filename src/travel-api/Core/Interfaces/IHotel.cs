namespace HotelBookingEngine
{
    /// <summary>
    /// The calls the booking engine makes on every hotel supplier's connector.
    /// </summary>
    public interface IHotel
    {
        void Search(HotelSearchRQ pSearchRequest, ref HotelSearchRS response);

        string Price(HotelSearchRQ pSearchRequest, string HotelId);

        string CheckRates(CheckRatesRQ CheckRatesRequest);

        string Book(HotelBookRQ BookRequest);

        string CancelBookingRQRS(HotelCancelRQRS CancelRequest);
    }
}
