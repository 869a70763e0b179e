/*
 * Each test drives the connector through Requests against the local Travellanda server that
 * StandInFixture starts. It checks the replies and what the connector leaves behind: lines in the
 * audit log read by StandInFixture.Log, and XML kept by Audit under keys made from a prefix and
 * the trace id. All tests share one collection, and so one server and one log. Their log checks
 * therefore look for lines that carry their own trace id, or read only the text appended after a
 * saved length.
 */
using System.Xml;
using Core;
using HotelBookingEngine;
using Xunit;

namespace Travellenda.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    [Collection("Travellanda")]
    public class RuleTests
    {
        [Fact]
        public void WithoutCredentialsForLanNoCallReachesTheSupplier()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");
            // GTA replaces the LAN entry, so the connector finds no credentials for this supplier.
            search.AgentSupplierMapping = Requests.Mapping("GTA");
            // Only log text added after this length is checked, because other tests write to the
            // same log.
            int logLength = StandInFixture.Log().Length;

            Assert.Empty(Requests.Search(search).HotelStays);
            Assert.Equal(string.Empty, Requests.Hotel().Price(search, "900001|50001"));
            Assert.Equal(string.Empty, Requests.Hotel().CheckRates(Requests.CheckRatesRQ(search, "5000101|700001|2|0|1|x")));
            Assert.Equal(string.Empty, Requests.Hotel().Book(Requests.BookRQ(search, "5000101|700001|2|0|1|x")));
            Assert.Equal(string.Empty, Requests.Hotel().CancelBookingRQRS(new HotelCancelRQRS { TraceId = search.TraceId, SupplierRef = "800001", AgentSupplierMapping = search.AgentSupplierMapping }));

            string log = StandInFixture.Log().Substring(logLength);
            Assert.DoesNotContain("\tSuccess\t", log);
            // Every value of EventType must appear in a Credentials Not Found line, one for each
            // kind of call made above.
            foreach (EventType eventType in Enum.GetValues<EventType>())
                Assert.Contains("\t" + eventType + "\tTravellanda\tFail\tCredentials Not Found", log);
        }

        [Fact]
        public void SupplierErrorsGiveNoHotelsAndAreKept()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");
            // The server rejects the wrong password, so each search gets an error reply instead of
            // hotels.
            search.AgentSupplierMapping = Requests.Mapping(password: "wrong");
            HotelSearchRQ severalCities = Requests.SearchRQ("1001,1002");
            severalCities.AgentSupplierMapping = search.AgentSupplierMapping;

            Assert.Empty(Requests.Search(search).HotelStays);
            Assert.Empty(Requests.Search(severalCities).HotelStays);

            Assert.Contains("<ErrorText>Invalid Username or Password.</ErrorText>", Audit.FetchHotelXml("TL/Search/RS_" + search.TraceId, ""));
            // The multi-city search is audited per city, with the city code placed before the
            // trace id in the key, so the reply for 1002 is found here.
            Assert.Contains("<ErrorText>Invalid Username or Password.</ErrorText>", Audit.FetchHotelXml("TL/Search/RS_1002" + severalCities.TraceId, ""));
            Assert.Contains(search.TraceId + "\tSearchHotel\tTravellanda\tFail\tsupplier interation failed", StandInFixture.Log());
        }

        [Fact]
        public void CurrenciesTheSupplierLacksAreConvertedFromGbp()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001", "AED");
            // AED prices come from GBP times 4.5: 160 GBP becomes 720.00, and the second hotel's
            // 108 and 120 GBP become 486.00 and 540.00.
            search.CurrencyConversion = new List<CurrencyConversion> { new CurrencyConversion { FromCurrency = "GBP", CurrentConversionFactor = 4.5m } };

            List<HotelStay> stays = Requests.Search(search).HotelStays;
            Assert.Equal(720.00m, stays[0].TotalAmount);
            Assert.Equal((486.00m, 540.00m), (stays[1].TotalAmount, stays[1].OriginalAmount));
            // The supplier request itself asks for GBP, not AED.
            Assert.Contains("<Currency>GBP</Currency>", Audit.FetchHotelXml("TL/Search/RQ_" + search.TraceId, ""));
            Assert.Equal(720.00m, Requests.Price(search, "900001|50001").RoomTypes[0].TotalPrice);
            Assert.Equal("720.00", Common.Deserialize<CheckRatesRS>(Requests.Hotel().CheckRates(Requests.CheckRatesRQ(search, Requests.RoomOnlyCode(search)))).TotalAmount);

            HotelSearchRQ hongKongDollars = Requests.SearchRQ("1001", "HKD");
            Assert.Equal("1584.00", Common.Deserialize<CheckRatesRS>(Requests.Hotel().CheckRates(Requests.CheckRatesRQ(hongKongDollars, Requests.RoomOnlyCode(hongKongDollars)))).TotalAmount);
        }

        [Fact]
        public void CheckRatesTurnsThePoliciesIntoPenaltyWindows()
        {
            DateTime checkIn = Requests.CheckIn;
            HotelSearchRQ search = Requests.SearchRQ("1001");
            CheckRatesRQ request = Requests.CheckRatesRQ(search, Requests.RoomOnlyCode(search));

            // Percentage 50 from 14 days before, Amount from 7, Percentage 100 from 3 merged with Nights 1 from 1; the free days before dropped.
            CancelPenaltyType[] penalties = Common.Deserialize<CheckRatesRS>(Requests.Hotel().CheckRates(request)).CancelPolicies.CancelPenalties;
            // The windows run back to back: each ends one day before the next starts, and the last
            // ends on check-in day.
            Assert.Equal(new[] { (checkIn.AddDays(-14), checkIn.AddDays(-8)), (checkIn.AddDays(-7), checkIn.AddDays(-4)), (checkIn.AddDays(-3), checkIn) }, penalties.Select(p => (p.Start, p.End)));
            // Every window charges 160.00, the stay's GBP price.
            Assert.All(penalties, p => Assert.Equal(160.00m, p.AmountPercent.Amount));
            HotelRoomRS cachedRooms = Common.Deserialize<HotelRoomRS>(Audit.FetchHotelXml("Rooms/ParseRS_" + search.TraceId + "_TL", ""));
            // The room code's last segment decodes to the price, the currency and the day before
            // the first window, 15 days before check-in.
            Assert.Equal("160.00|GBP|" + checkIn.AddDays(-15).ToString("yyyy-MM-dd"), EncryptDecryptData.Decode(cachedRooms.RoomTypes[0].RoomTypeCode.Split('|').Last()));

            // A prepayment deadline of 2 moves every window two days earlier: -14 to -8 becomes
            // -16 to -10, and the last window ends two days before check-in.
            request.Agent.PrePaymentDeadline = 2;
            penalties = Common.Deserialize<CheckRatesRS>(Requests.Hotel().CheckRates(request)).CancelPolicies.CancelPenalties;
            Assert.Equal(new[] { (checkIn.AddDays(-16), checkIn.AddDays(-10)), (checkIn.AddDays(-9), checkIn.AddDays(-6)), (checkIn.AddDays(-5), checkIn.AddDays(-2)) }, penalties.Select(p => (p.Start, p.End)));

            // Park Lane Inn charges from 3 days before: checking in 4 days from now, its deadline is today.
            HotelSearchRQ lastMinute = Requests.SearchRQ("1001", checkIn: DateTime.Today.AddDays(4));
            CancelPenaltyType penalty = Assert.Single(Common.Deserialize<CheckRatesRS>(Requests.Hotel().CheckRates(Requests.CheckRatesRQ(lastMinute, Requests.RoomOnlyCode(lastMinute, "900002|50002")))).CancelPolicies.CancelPenalties);
            // The window shrinks to a single day, today, and charges 108.00, the Park Lane Inn's
            // GBP price.
            Assert.Equal((DateTime.Today, DateTime.Today, 108.00m), (penalty.Start, penalty.End, penalty.AmountPercent.Amount));
        }

        [Fact]
        public void BookingNamesChildrenPastTheRoomsNumChildrenAsAdults()
        {
            Guest[] childs = { new Guest { Title = "Miss", FirstName = "Amy", LastName = "Smith" }, new Guest { Title = "mr.", FirstName = "Tom", LastName = "Smith" } };
            XmlDocument booking = new XmlDocument();
            Requests.Search(Requests.SearchRQ("1001"));

            // With two children given and this room code, Amy stays a child and Tom is sent as a
            // third adult, his title mr. written as Mr.
            booking.LoadXml(new HotelSources.Travellenda().GetBookingRQ(Requests.BookRQ(Requests.SearchRQ("1001"), "5000102|700001|2|1|1|x", childs)));

            Assert.Equal(new[] { "Mr.", "Mrs.", "Mr." }, booking.SelectNodes("//AdultName/Title").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal(new[] { "John", "Jane", "Tom" }, booking.SelectNodes("//AdultName/FirstName").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("Amy", booking.SelectSingleNode("//ChildName/FirstName").InnerText);
            Assert.Equal("5000102", booking.SelectSingleNode("//Room/RoomId").InnerText);
            // A new connector carries no account that another connector's call fetched.
            Assert.Equal(string.Empty, booking.SelectSingleNode("//Username").InnerText);
        }
    }
}
