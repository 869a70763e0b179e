// Stand-in for the Travellanda hotel supplier's XML API (http://xml5.travellanda.com/xmlv1 and
// http://xml.travellanda.com/xmlv1), which can't be had here. Callers reach it through the HTTP proxy
// setting, so POST /xmlv1 is answered whichever of the two hosts was asked. Every answer is computed
// from its own Inventory.xml; it is not the supplier's server.
using System.Text;
using Travellanda;

WebApplication app = WebApplication.CreateBuilder(args).Build();
TravellandaApi api = new TravellandaApi(Path.Combine(AppContext.BaseDirectory, "Inventory.xml"));

app.MapPost("/xmlv1", async (HttpRequest request) =>
{
    string body = await new StreamReader(request.Body).ReadToEndAsync();
    return Results.Text(api.Answer(body.StartsWith("xml=") ? body.Substring(4) : body), "text/xml", Encoding.UTF8);
});

app.Run();
