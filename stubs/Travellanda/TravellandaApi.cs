// Stand-in for the Travellanda hotel supplier's XML API: answers HotelSearch, HotelPolicies, HotelBooking and
// HotelBookingCancel from the inventory file, and remembers the options it offered and the bookings it made.
using System.Globalization;
using System.Xml;

namespace Travellanda
{
    public class TravellandaApi
    {
        #region membervariables

        private readonly XmlDocument inventory = new XmlDocument();
        private readonly object sync = new object();
        private readonly Dictionary<string, (XmlElement Hotel, DateTime CheckIn, decimal Rate, string TotalPrice, string RoomIds)> options = new();
        private readonly Dictionary<string, string> bookings = new Dictionary<string, string>();
        private int lastOptionId = 700000;
        private int lastBookingReference = 800000;

        #endregion membervariables

        public TravellandaApi(string inventoryFile)
        {
            inventory.Load(inventoryFile);
        }

        public string Answer(string requestXml)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(requestXml);
            string requestType = request.SelectSingleNode("Request/Head/RequestType")?.InnerText;
            XmlNode requestBody = request.SelectSingleNode("Request/Body");

            XmlDocument response = new XmlDocument();
            XmlElement root = response.CreateElement("Response");
            response.AppendChild(root);
            XmlElement head = Add(root, "Head");
            Add(head, "ServerTime", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            Add(head, "ResponseType", requestType);
            XmlElement body = Add(root, "Body");

            string error;
            string account = "Inventory/Account[@Username='" + request.SelectSingleNode("Request/Head/Username")?.InnerText + "']";
            XmlElement user = inventory.SelectSingleNode(account) as XmlElement;
            bool authenticated = user != null && user.GetAttribute("Password") == request.SelectSingleNode("Request/Head/Password")?.InnerText;
            lock (sync)
            {
                if (!authenticated)
                    error = "Invalid Username or Password.";
                else if (requestType == "HotelSearch")
                    error = Search(requestBody, body);
                else if (requestType == "HotelPolicies")
                    error = Policies(requestBody, body);
                else if (requestType == "HotelBooking")
                    error = Book(requestBody, body);
                else if (requestType == "HotelBookingCancel")
                    error = Cancel(requestBody, body);
                else
                    error = "Unknown RequestType: " + requestType;
            }
            if (error != null)
            {
                body.RemoveAll();
                XmlElement errorNode = Add(body, "Error");
                Add(errorNode, "ErrorId", authenticated ? "102" : "101");
                Add(errorNode, "ErrorText", error);
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + response.OuterXml;
        }

        #region HotelSearch

        private string Search(XmlNode request, XmlElement body)
        {
            DateTime checkIn = DateTime.ParseExact(request.SelectSingleNode("CheckInDate").InnerText, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            int nights = (DateTime.ParseExact(request.SelectSingleNode("CheckOutDate").InnerText, "yyyy-MM-dd", CultureInfo.InvariantCulture) - checkIn).Days;
            if (nights < 1)
                return "CheckOutDate must be after CheckInDate.";
            string currency = request.SelectSingleNode("Currency")?.InnerText;
            XmlElement currencyNode = inventory.SelectSingleNode("Inventory/Currency[@Code='" + currency + "']") as XmlElement;
            if (currencyNode == null)
                return "Currency not supported: " + currency;
            decimal rate = Number(currencyNode.GetAttribute("Rate"));
            List<string> cityIds = request.SelectNodes("CityIds/CityId").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            List<string> hotelIds = request.SelectNodes("HotelIds/HotelId").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            List<XmlNode> rooms = request.SelectNodes("Rooms/Room").Cast<XmlNode>().ToList();
            if (rooms.Count == 0)
                return "No room requested.";

            XmlElement hotels = body.OwnerDocument.CreateElement("Hotels");
            foreach (XmlElement hotel in inventory.SelectNodes("Inventory/Hotel"))
            {
                if (!cityIds.Contains(hotel.GetAttribute("CityId")) && !hotelIds.Contains(hotel.GetAttribute("Id")))
                    continue;
                XmlElement hotelNode = body.OwnerDocument.CreateElement("Hotel");
                Add(hotelNode, "HotelId", hotel.GetAttribute("Id"));
                Add(hotelNode, "HotelName", hotel.GetAttribute("Name"));
                Add(hotelNode, "StarRating", hotel.GetAttribute("StarRating"));
                XmlElement optionsNode = Add(hotelNode, "Options");
                foreach (string boardType in hotel.SelectNodes("Room/Board/@Type").Cast<XmlNode>().Select(n => n.Value).Distinct())
                    AddOption(optionsNode, hotel, boardType, rooms, checkIn, nights, rate);
                if (optionsNode.HasChildNodes)
                    hotels.AppendChild(hotelNode);
            }
            Add(body, "HotelsReturned", hotels.ChildNodes.Count.ToString());
            Add(body, "Currency", currency);
            body.AppendChild(hotels);
            return null;
        }

        /// <summary>
        /// One option of the board type when every requested room fits a room of the hotel with that board, the cheapest such room each.
        /// </summary>
        private void AddOption(XmlElement optionsNode, XmlElement hotel, string boardType, List<XmlNode> rooms, DateTime checkIn, int nights, decimal rate)
        {
            List<(XmlElement Room, int Adults, int Children, decimal Nightly)> chosen = new();
            foreach (XmlNode requested in rooms)
            {
                int adults = Convert.ToInt32(requested.SelectSingleNode("NumAdults").InnerText);
                int children = requested.SelectNodes("Children/ChildAge").Count;
                XmlElement board = hotel.SelectNodes("Room/Board[@Type='" + boardType + "']").Cast<XmlElement>()
                    .Where(b => Number(((XmlElement)b.ParentNode).GetAttribute("MaxAdults")) >= adults && Number(((XmlElement)b.ParentNode).GetAttribute("MaxChildren")) >= children)
                    .OrderBy(b => Number(b.GetAttribute("Rate"))).FirstOrDefault();
                if (board == null)
                    return;
                chosen.Add(((XmlElement)board.ParentNode, adults, children, Number(board.GetAttribute("Rate"))));
            }

            decimal fullPrice = Math.Round(chosen.Sum(c => c.Nightly) * nights * rate, 2);
            decimal discount = hotel.HasAttribute("Discount") ? Math.Round(fullPrice * Number(hotel.GetAttribute("Discount")) / 100, 2) : 0;
            string optionId = (++lastOptionId).ToString();
            string totalPrice = (fullPrice - discount).ToString("0.00", CultureInfo.InvariantCulture);
            options[optionId] = (hotel, checkIn, rate, totalPrice, string.Join(",", chosen.Select(c => c.Room.GetAttribute("Id"))));

            XmlElement option = Add(optionsNode, "Option");
            Add(option, "OptionId", optionId);
            Add(option, "BoardType", boardType);
            Add(option, "TotalPrice", totalPrice);
            if (discount > 0)
            {
                Add(option, "DiscountApplied", discount.ToString("0.00", CultureInfo.InvariantCulture));
                Add(option, "DealName", hotel.GetAttribute("DealName"));
            }
            XmlElement roomsNode = Add(option, "Rooms");
            foreach ((XmlElement Room, int Adults, int Children, decimal Nightly) room in chosen)
            {
                XmlElement roomNode = Add(roomsNode, "Room");
                Add(roomNode, "RoomId", room.Room.GetAttribute("Id"));
                Add(roomNode, "RoomName", room.Room.GetAttribute("Name"));
                Add(roomNode, "NumAdults", room.Adults.ToString());
                Add(roomNode, "NumChildren", room.Children.ToString());
            }
        }

        #endregion HotelSearch

        #region HotelPolicies

        private string Policies(XmlNode request, XmlElement body)
        {
            string optionId = request.SelectSingleNode("OptionId")?.InnerText ?? string.Empty;
            if (!options.TryGetValue(optionId, out var option))
                return "Option not found: " + optionId;
            List<XmlElement> rules = option.Hotel.SelectNodes("Cancellation").Cast<XmlElement>().OrderByDescending(r => Number(r.GetAttribute("DaysBefore"))).ToList();

            Add(body, "OptionId", optionId);
            Add(body, "TotalPrice", option.TotalPrice);
            Add(body, "CancellationDeadline", (rules.Count > 0 ? option.CheckIn.AddDays(-(double)Number(rules[0].GetAttribute("DaysBefore")) - 1) : option.CheckIn).ToString("yyyy-MM-dd"));
            XmlElement policies = Add(body, "Policies");
            foreach (XmlElement rule in rules)
            {
                XmlElement policy = Add(policies, "Policy");
                Add(policy, "From", option.CheckIn.AddDays(-(double)Number(rule.GetAttribute("DaysBefore"))).ToString("yyyy-MM-dd"));
                Add(policy, "Type", rule.GetAttribute("Type"));
                Add(policy, "Value", rule.GetAttribute("Type") == "Amount" ? Math.Round(Number(rule.GetAttribute("Value")) * option.Rate, 2).ToString("0.00", CultureInfo.InvariantCulture) : rule.GetAttribute("Value"));
            }
            XmlElement restrictions = Add(body, "Restrictions");
            foreach (XmlNode restriction in option.Hotel.SelectNodes("Restriction"))
                Add(restrictions, "Restriction", restriction.InnerText);
            XmlElement alerts = Add(body, "Alerts");
            foreach (XmlNode alert in option.Hotel.SelectNodes("Alert"))
                Add(alerts, "Alert", alert.InnerText);
            return null;
        }

        #endregion HotelPolicies

        #region HotelBooking

        private string Book(XmlNode request, XmlElement body)
        {
            string optionId = request.SelectSingleNode("OptionId")?.InnerText ?? string.Empty;
            if (!options.TryGetValue(optionId, out var option))
                return "Option not found: " + optionId;
            string roomIds = string.Join(",", request.SelectNodes("Rooms/Room/RoomId").Cast<XmlNode>().Select(n => n.InnerText));
            if (roomIds != option.RoomIds)
                return "The rooms do not match the option: " + roomIds;

            string bookingReference = (++lastBookingReference).ToString();
            bookings[bookingReference] = "Confirmed";
            XmlElement booking = Add(body, "HotelBooking");
            Add(booking, "BookingReference", bookingReference);
            Add(booking, "YourReference", request.SelectSingleNode("YourReference")?.InnerText);
            Add(booking, "BookingStatus", "Confirmed");
            Add(booking, "TotalPrice", option.TotalPrice);
            return null;
        }

        private string Cancel(XmlNode request, XmlElement body)
        {
            string bookingReference = request.SelectSingleNode("BookingReference")?.InnerText ?? string.Empty;
            if (!bookings.TryGetValue(bookingReference, out string status))
                return "Booking not found: " + bookingReference;
            if (status != "Confirmed")
                return "Booking " + bookingReference + " is already " + status + ".";

            bookings[bookingReference] = "Cancelled";
            XmlElement booking = Add(body, "HotelBooking");
            Add(booking, "BookingReference", bookingReference);
            Add(booking, "BookingStatus", "Cancelled");
            return null;
        }

        #endregion HotelBooking

        private static XmlElement Add(XmlElement parent, string name, string text = null)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            if (text != null)
                element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }

        private static decimal Number(string value)
        {
            return decimal.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
