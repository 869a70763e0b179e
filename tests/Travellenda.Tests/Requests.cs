/*
 * Builds the engine's request objects for the sample world and makes each call through a fresh
 * connector. SearchRQ sets a two-night stay for two guests with the default LAN credentials.
 * CheckRatesRQ and BookRQ copy the search's TraceId and credentials, so every later step shares
 * one trace id and the audit keys built from it. RoomOnlyCode chains Search and Price to pick a
 * room code for those steps.
 */
using Core;
using HotelBookingEngine;
using HotelSources;

namespace Travellenda.Tests
{
    /// <summary>
    /// The engine's requests for the sample world, and its calls through IHotel on a new Travellenda as the API makes them.
    /// </summary>
    public static class Requests
    {
        /// <summary>
        /// Computed once, when the class is first used, so tests that compare penalty dates with
        /// CheckIn match the default stay of SearchRQ.
        /// </summary>
        public static readonly DateTime CheckIn = DateTime.Today.AddDays(30);

        /// <summary>
        /// Tests pass another supplier code to leave the connector with no LAN credentials, or
        /// another password to have the supplier reject the call.
        /// </summary>
        public static List<AgentSupplierMapping> Mapping(string supplierCode = "LAN", string password = "backend-pass")
        {
            return new List<AgentSupplierMapping> { new AgentSupplierMapping { SupplierCode = supplierCode, UserName = "backend", Password = password } };
        }

        public static HotelSearchRQ SearchRQ(string travellandaCode, string currency = "GBP", DateTime? checkIn = null)
        {
            // The stay always lasts two nights: a check-in 30 days out gives an End 32 days out.
            DateTime start = checkIn ?? CheckIn;
            return new HotelSearchRQ
            {
                TraceId = Guid.NewGuid().ToString("N"),
                EchoToken = "Search",
                Request = new Request
                {
                    HotelCity = new HotelCity { TravellandaCode = travellandaCode, GTCityId = "LON" },
                    StayDateRange = new StayDateRange { Start = start, End = start.AddDays(2) },
                    Rooms = new[] { new RoomStayCandidatesType { GuestCounts = new List<GuestCount> { new GuestCount { PaxCode = "10", Count = 2 } } } }
                },
                GeneralInfo = new GeneralInfo { ClientNationality = "GB", RequestedCurrency = currency },
                AgentSupplierMapping = Mapping()
            };
        }

        /// <summary>
        /// A new Travellenda for each call, as the API makes it.
        /// </summary>
        public static IHotel Hotel()
        {
            return new HotelSources.Travellenda();
        }

        public static HotelSearchRS Search(HotelSearchRQ request)
        {
            // The connector fills this response through ref; its lists start empty, and the error
            // tests expect them to stay empty.
            HotelSearchRS response = new HotelSearchRS { HotelStays = new List<HotelStay>(), Filter = new Filter() };
            Hotel().Search(request, ref response);
            return response;
        }

        public static HotelRoomRS Price(HotelSearchRQ request, string hotelId)
        {
            return Common.Deserialize<HotelRoomRS>(Hotel().Price(request, hotelId));
        }

        /// <summary>
        /// Searches, then prices the hotel, and gives the RoomTypeCode of its Room Only rooms.
        /// </summary>
        public static string RoomOnlyCode(HotelSearchRQ search, string hotelId = "900001|50001")
        {
            Search(search);
            // First throws if the priced hotel has no RO board, so a missing Room Only rate fails
            // the calling test here.
            return Price(search, hotelId).RoomTypes.First(r => r.BoardBasis == "RO").RoomTypeCode;
        }

        public static CheckRatesRQ CheckRatesRQ(HotelSearchRQ search, string roomTypeCode)
        {
            return new CheckRatesRQ
            {
                TraceId = search.TraceId,
                AgentSupplierMapping = search.AgentSupplierMapping,
                Accommodation = new Accommodation { RoomTypeCode = roomTypeCode },
                GeneralInfo = search.GeneralInfo,
                CurrencyConversion = search.CurrencyConversion,
                StayDateRange = search.Request.StayDateRange,
                Agent = new Agent { UserName = "agent1" }
            };
        }

        public static HotelBookRQ BookRQ(HotelSearchRQ search, string roomTypeCode, params Guest[] childs)
        {
            // FileBookingId reuses the trace id: FB- followed by the 32 hex digits of the N-format
            // guid.
            return new HotelBookRQ
            {
                TraceId = search.TraceId,
                FileBookingId = "FB-" + search.TraceId,
                AgentSupplierMapping = search.AgentSupplierMapping,
                Agent = new Agent { UserName = "agent1" },
                Accommodation = new Accommodation { RoomTypeCode = roomTypeCode },
                Rooms = new[]
                {
                    new BookingRoom
                    {
                        // One title lacks its dot and one has it; the booking test expects them
                        // sent as Mr. and Mrs.
                        Adults = new[] { new Guest { Title = "Mr", FirstName = "John", LastName = "Smith" }, new Guest { Title = "Mrs.", FirstName = "Jane", LastName = "Smith" } },
                        Childs = childs
                    }
                }
            };
        }
    }
}
