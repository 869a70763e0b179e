// The back end's start: each call is handed to a new Travellenda through IHotel. A request's body is the call's
// request object as Common.Serialize writes it; the answer is what the call gives, as text/xml.
using Core;
using HotelBookingEngine;
using HotelSources;

WebApplication app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/Search", async (HttpRequest request) =>
{
    HotelSearchRQ searchRequest = Common.Deserialize<HotelSearchRQ>(await ReadBody(request));
    HotelSearchRS response = new HotelSearchRS { HotelStays = new List<HotelStay>(), Filter = new Filter() };
    NewHotel().Search(searchRequest, ref response);
    return Xml(Common.Serialize(response));
});
app.MapPost("/Price", async (HttpRequest request, string hotelId) => Xml(NewHotel().Price(Common.Deserialize<HotelSearchRQ>(await ReadBody(request)), hotelId)));
app.MapPost("/CheckRates", async (HttpRequest request) => Xml(NewHotel().CheckRates(Common.Deserialize<CheckRatesRQ>(await ReadBody(request)))));
app.MapPost("/Book", async (HttpRequest request) => Xml(NewHotel().Book(Common.Deserialize<HotelBookRQ>(await ReadBody(request)))));
app.MapPost("/CancelBookingRQRS", async (HttpRequest request) => Xml(NewHotel().CancelBookingRQRS(Common.Deserialize<HotelCancelRQRS>(await ReadBody(request)))));

app.Run();

static IHotel NewHotel()
{
    return new Travellenda();
}

static async Task<string> ReadBody(HttpRequest request)
{
    return await new StreamReader(request.Body).ReadToEndAsync();
}

static IResult Xml(string text)
{
    return Results.Text(text, "text/xml");
}
