/*
 * The five hotel jobs, from search through booking to cancellation.
 */
namespace Core
{
    public enum EventType
    {
        SearchHotel,
        GetRoom,
        CheckRates,
        BookHotel,
        CancelHotel
    }
}
