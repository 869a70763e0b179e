using Core;
using HotelBookingEngine;
using Xunit;

namespace Travellenda.Tests
{
    /// <summary>
    /// One test a job, through IHotel and a new Travellenda against the stand-in; the amounts follow its inventory
    /// (two nights, one room of two adults, in GBP).
    /// </summary>
    [Collection("Travellanda")]
    public class JobTests
    {
        [Fact]
        public void SearchOfOneCityGivesItsHotelsWithPricesAndMeals()
        {
            HotelSearchRS response = Requests.Search(Requests.SearchRQ("1001"));

            // Codes take the form GTHotelId|SupplierHotelId, as GetCommonHotelInfo_V1 builds them;
            // a hotel missing from the static data would show as "|5000x" and fail here.
            Assert.Equal(new[] { "900001|50001", "900002|50002" }, response.HotelStays.Select(h => h.BasicPropertyInfo.HotelCode));
            HotelStay riverside = response.HotelStays[0];
            Assert.Equal("Riverside Hotel London", riverside.BasicPropertyInfo.HotelName);
            // 160.00 is the lower of the hotel's two options, the RO price that
            // PriceGivesTheRoomsOfOneHotel also expects.
            Assert.Equal(160.00m, riverside.TotalAmount);
            Assert.Equal("RO,BB", riverside.BasicPropertyInfo.Meals);
            HotelStay parkLane = response.HotelStays[1];
            Assert.Equal(108.00m, parkLane.TotalAmount);
            Assert.Equal(120.00m, parkLane.OriginalAmount);
            Assert.Equal("Discount:GBP12.00", parkLane.BasicPropertyInfo.Offer);
            Assert.Equal("RO,BB,HB", response.Filter.Meals);
            // GetStarRating writes each rating with at most one decimal, and GetCommonHotelInfo_V1
            // adds each new one in the order the hotels come back.
            Assert.Equal("3.5,3", response.Filter.HotelRating);
        }

        [Fact]
        public void SearchOfSeveralTravellandaCitiesJoinsTheirHotels()
        {
            HotelSearchRS response = Requests.Search(Requests.SearchRQ("1001,1002"));

            // Sorted, so the check does not depend on the order in which the two cities' hotels
            // come back.
            Assert.Equal(new[] { "900001|50001", "900002|50002", "900003|50003" }, response.HotelStays.Select(h => h.BasicPropertyInfo.HotelCode).OrderBy(c => c));
            Assert.Equal(110.00m, response.HotelStays.Single(h => h.BasicPropertyInfo.HotelCode == "900003|50003").TotalAmount);
        }

        [Fact]
        public void MealTypeFilterAnswersFromTheCachedSearch()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");
            Requests.Search(search);
            search.Request.MealType = "BB";
            // The second search sends a password different from the first one's, yet it still
            // expects a BB result.
            search.AgentSupplierMapping = Requests.Mapping(password: "not-asked");

            HotelSearchRS response = Requests.Search(search);

            HotelStay riverside = Assert.Single(response.HotelStays);
            // With a meal type set, the hotel code gains the board as a third part, and only that
            // board's price, 190.00, is kept.
            Assert.Equal("900001|50001|BB", riverside.BasicPropertyInfo.HotelCode);
            Assert.Equal(190.00m, riverside.TotalAmount);
            Assert.Equal("BB", response.Filter.Meals);
        }

        [Fact]
        public void PriceGivesTheRoomsOfOneHotel()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");
            Requests.Search(search);

            HotelRoomRS rooms = Requests.Price(search, "900001|50001");

            Assert.Equal("Riverside Hotel London", rooms.HotelName);
            Assert.Equal("Restaurant, Bar, Free WiFi", rooms.RoomTypes[0].OtherFacilities);
            Assert.Equal(new[] { "RO", "BB" }, rooms.RoomTypes.Select(r => r.BoardBasis));
            Assert.Equal(new[] { 160.00m, 190.00m }, rooms.RoomTypes.Select(r => r.TotalPrice));
            string[] code = rooms.RoomTypes[0].RoomTypeCode.Split('|');
            // Parts 0 and 2 to 4 are compared; part 1 is not checked.
            Assert.Equal(new[] { "5000101", "2", "0", "1" }, new[] { code[0], code[2], code[3], code[4] });
            // The sixth part goes through EncryptDecryptData, whose Base64 keeps the inner '|'
            // from splitting the outer code.
            Assert.Equal("160.00|GBP|supplierdeadline", EncryptDecryptData.Decode(code[5]));
            // A hotel id with a board as its third part narrows Price down to that board.
            Assert.Equal("BB", Assert.Single(Requests.Price(search, "900001|50001|BB").RoomTypes).BoardBasis);
        }

        [Fact]
        public void CheckRatesGivesThePriceAndCancellationPolicies()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");

            CheckRatesRS rates = Common.Deserialize<CheckRatesRS>(Requests.Hotel().CheckRates(Requests.CheckRatesRQ(search, Requests.RoomOnlyCode(search))));

            Assert.Equal("Success", rates.Status);
            Assert.Equal("160.00", rates.TotalAmount);
            Assert.Equal(Requests.CheckIn.AddDays(-14), rates.CancelPolicies.CancelPenalties[0].Start);
            // Two notes from the supplier's policy answer, joined by "</br>".
            Assert.Equal("Check-in from 14:00.</br>City tax is paid at the hotel.", rates.ImportantInfo);
        }

        [Fact]
        public void BookConfirmsTheRoomsWithTheSupplier()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");

            HotelBookRS booking = Common.Deserialize<HotelBookRS>(Requests.Hotel().Book(Requests.BookRQ(search, Requests.RoomOnlyCode(search))));

            Assert.Equal("Success", booking.Status);
            Assert.Matches("^8[0-9]{5}$", booking.SupplierRef);
            // The supplier's booking response is written under the fixture's audit folder, on a
            // path built from the trace id.
            Assert.True(File.Exists(Path.Combine(StandInFixture.AuditFolder, "Bookings", "FB-" + search.TraceId, "TL", "Booking", "RS_" + search.TraceId + ".xml")));
        }

        [Fact]
        public void CancelBookingCancelsItOnce()
        {
            HotelSearchRQ search = Requests.SearchRQ("1001");
            HotelBookRS booking = Common.Deserialize<HotelBookRS>(Requests.Hotel().Book(Requests.BookRQ(search, Requests.RoomOnlyCode(search))));
            HotelCancelRQRS cancel = new HotelCancelRQRS { TraceId = search.TraceId, FileBookingId = booking.FileBookingId, SupplierRef = booking.SupplierRef, AgentSupplierMapping = Requests.Mapping() };

            HotelCancelRQRS cancelled = Common.Deserialize<HotelCancelRQRS>(Requests.Hotel().CancelBookingRQRS(cancel));

            // After a successful cancel, CancelStatus reads "Confirmed" and CancelId holds the
            // supplier reference.
            Assert.Equal("Confirmed", cancelled.CancelStatus);
            Assert.Equal(booking.SupplierRef, cancelled.CancelId);
            Assert.Equal(string.Empty, Requests.Hotel().CancelBookingRQRS(cancel));
        }
    }
}
