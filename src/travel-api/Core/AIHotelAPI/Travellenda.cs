/*
 * Connects the booking engine to the Travellanda XML supplier. Requests are built as XML strings,
 * posted by GetSupplierRS, and the XmlDocument responses are parsed into engine types. A search
 * response is cached through Audit under "TL/Search/RS_" plus the trace id. Search_Filter reads
 * that cache back for meal-type searches, and Price reads it to build the room list for one hotel.
 * Price saves its serialized room list under "Rooms/ParseRS_", which CheckRatesRS reads back to
 * attach cancellation policies and the supplier deadline. Book decodes the RoomTypeCode that
 * GetRoomRS packed. Credentials, trace id, search request and conversion rate live in instance
 * fields that each public operation sets before use.
 */
using Core;
using HotelBookingEngine;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace HotelSources
{
    /// <summary>
    /// Implements IHotel for the Travellanda supplier. Each public method (Search, Price,
    /// CheckRates, Book, CancelBookingRQRS) sets the fields it needs at its start. Private helpers
    /// then read those fields instead of taking parameters, so a helper's output depends on which
    /// public call last ran on this instance.
    /// </summary>
    public class Travellenda : IHotel

    {
        #region membervariables

        /// <summary>
        /// Set by Search and Price and read by GetSearchRQ, GetSearchRS and GetRoomRS. GetSearchRS
        /// and GetRoomRS also replace its dsHotelData with static hotel data, so the request object
        /// is changed while it is parsed.
        /// </summary>
        private HotelSearchRQ _searchRequest;
        /// <summary>
        /// Filled by reference through getCredentials and written in clear text into every request
        /// Head. HideCredentials masks only the Password element before a request is logged.
        /// </summary>
        public string _userName = string.Empty;
        public string _password = string.Empty;
        /// <summary>
        /// Endpoint for search requests. GetSupplierRS sends GetHotelDetails, HotelPolicies,
        /// HotelBooking and HotelBookingCancel requests to a separate host instead.
        /// </summary>
        public static string HotelActionURL = "http://xml5.travellanda.com/xmlv1";

        /// <summary>
        /// Suffix of every Audit key (such as "TL/Search/RS_" + traceid). Calls that carry the same
        /// trace id therefore share cached search XML and the cached room list.
        /// </summary>
        private string traceid = string.Empty;

        /// <summary>
        /// Multiplier applied to every supplier price. It stays 1 when the requested currency is
        /// GBP, USD, EUR or HKD, because GetSearchRQ then asks the supplier for that currency. For
        /// any other currency the request asks for GBP, and this is set to the GBP conversion
        /// factor. Example: requested INR with factor 100, supplier TotalPrice 120.50 becomes
        /// 12050.00.
        /// </summary>
        private decimal ConversionRate = decimal.One;
        /// <summary>
        /// Starts as an empty DataSet. GetSearchRS only indexes it when it holds at least one
        /// table.
        /// </summary>
        private System.Data.DataSet TempHotelList = new System.Data.DataSet();

        #endregion membervariables

        public Travellenda()
        {
        }

        #region SearchHotel

        /// <summary>
        /// Either calls the supplier or re-parses the cached search XML, and appends the parsed
        /// HotelStay entries to response. A comma-separated city code is searched one city at a
        /// time in parallel. All failures are written to Audit instead of being thrown, so the
        /// caller sees only fewer stays in response.
        /// </summary>
        public void Search(HotelSearchRQ pSearchRequest, ref HotelSearchRS response)
        {
            try
            {
                // Credentials must be loaded first, because GetSearchRQ writes _userName and
                // _password into the request Head.
                if (getCredentials(pSearchRequest.AgentSupplierMapping))
                {
                    _searchRequest = pSearchRequest;
                    // traceid is assigned only after the credential lookup succeeds. The lookup
                    // itself, and the "Credentials Not Found" audit, see whatever value the field
                    // held before this call.
                    this.traceid = _searchRequest.TraceId;
                    // Both counters are passed by reference into GetSearchRS, possibly several
                    // times. SupplierCount grows by the number of Hotel elements returned and
                    // ParseCount by the number of stays added. With several cities, the totals
                    // cover all cities.
                    Int32 SupplierCount = 0;
                    Int32 ParseCount = 0;

                    // The supplier is called when no meal type is requested and no cached response
                    // exists for this trace, or whenever a specific HotelRef is given. Example:
                    // the first search with MealType empty finds no cache and calls the supplier.
                    // A follow-up search with MealType "ED" and no HotelRef skips the call, and
                    // Search_Filter re-parses the cached XML with the meal filter applied.
                    if ((string.IsNullOrEmpty(_searchRequest.Request.MealType) && !Audit.IsExist("TL/Search/RS_" + this.traceid, "")) || _searchRequest.Request.HotelRef != null)
                    {
                        string searchRQ = string.Empty;
                        string searchRS = string.Empty;

                        #region search Multiple
                        try
                        {
                            // GetSearchRQ puts a single CityId in each request, so a
                            // comma-separated TravellandaCode such as "101,202" becomes one
                            // request per city, sent in parallel.
                            if(pSearchRequest.Request.HotelCity.TravellandaCode.Contains(","))
                            {
                                string ResponseXml = string.Empty;
                                string RequestXml = string.Empty;
                                // Parsing and string concatenation for all city threads go through
                                // this lock. They append to one List, grow shared strings, and
                                // GetSearchRS writes the shared ConversionRate and dsHotelData
                                // fields.
                                object searchLock = new object();

                                // A separate accumulator for the cities. It reuses
                                // response.Filter, so meal and rating filters collected by
                                // GetSearchRS land directly in the caller's filter.
                                HotelSearchRS response_multi  = new HotelSearchRS();
                                response_multi.HotelStays = new List<HotelStay>();
                                response_multi.Filter = response.Filter;

                                System.Threading.Tasks.Parallel.ForEach(pSearchRequest.Request.HotelCity.TravellandaCode.Split(','), (CityCode) =>
                                {                                    
                                    // The request is built outside the lock. GetSearchRQ only
                                    // reads fields and uses CityCode because TravellandaCode
                                    // contains a comma.
                                    string request = GetSearchRQ(CityCode);
                                    string citySearchRS = string.Empty;
                                    if (GetSupplierRS(request, ref citySearchRS))
                                    {
                                        lock (searchLock)
                                        {
                                            // The XML declaration is removed so the per-city
                                            // requests can be wrapped together in a single
                                            // <HotelRequests> element for the audit log.
                                            RequestXml = RequestXml + request.Replace("<?xml version=\"1.0\"?>", "");
                                            ResponseXml = ResponseXml + citySearchRS;
                                            GetSearchRS(citySearchRS, ref response_multi, ref SupplierCount, ref ParseCount);
                                        }
                                    }
                                    else
                                    {                                     
                                            // A failed city is logged under its own keys, with
                                            // CityCode in front of the trace id. This never writes
                                            // the combined "TL/Search/RS_" cache key.
                                            Audit.SaveXml("TL/Search/RQ_"+ CityCode + traceid, HideCredentials(request), "");
                                            Audit.SaveXml("TL/Search/RS_"+ CityCode + traceid, citySearchRS, "");
                                            Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "supplier interation failed", string.Empty, "Travellanda", false, HideCredentials(request), citySearchRS, 0, 0);                                        
                                    }
                                });

                                // The combined cache is written only when at least one stay was
                                // parsed. If every city fails or matches nothing, no cache key
                                // exists, and a later search without a meal type calls the
                                // supplier again. The <HotelResults> wrapper around several
                                // <Response> documents is the shape GetRoomRS reads with
                                // "HotelResults/Response".
                                if (response_multi != null && response_multi.HotelStays != null && response_multi.HotelStays.Count > 0)
                                {                                    
                                    Audit.SaveXml("TL/Search/RQ_" + traceid, HideCredentials("<HotelRequests>"+ RequestXml + "</HotelRequests>"), "");
                                    Audit.SaveXml("TL/Search/RS_"+ traceid, "<HotelResults>" + ResponseXml + "</HotelResults>", "");                                    
                                    // Concatenation keeps any stays already present in response
                                    // instead of replacing them.
                                    response.HotelStays = response.HotelStays.Concat(response_multi.HotelStays.ToList()).ToList();
                                    Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "successfull supplier interation", string.Empty, "Travellanda", true, HideCredentials("<HotelRequests>" + RequestXml + "</HotelRequests>"), "<HotelResults>" + ResponseXml + "</HotelResults>", SupplierCount, ParseCount);
                                }
                            }
                            else
                            {
                                // Single-city path. The request is only built and logged here; it
                                // is sent by the condition below.
                                searchRQ = GetSearchRQ();
                                Audit.SaveXml("TL/Search/RQ_" + this.traceid, HideCredentials(searchRQ), "");
                            }
                        }
                        catch (Exception ex)
                        {
                            // If building the request throws, searchRQ stays empty. The branch
                            // below then logs the failed supplier interaction for a single city.
                            Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "error while generating search request: Exception- " + ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                        }
                        #endregion search Multiple

                        // The comma test is repeated because the multi-city case was fully handled
                        // above. Only a single city sends searchRQ here.
                        if (!pSearchRequest.Request.HotelCity.TravellandaCode.Contains(",") && GetSupplierRS(searchRQ, ref searchRS))
                        {
                            #region Save Response
                                try
                                {                                    
                                    // The response is cached inside <HotelResults> so it matches
                                    // the multi-city cache shape. Search_Filter and GetRoomRS
                                    // depend on that wrapper.
                                    Audit.SaveXml("TL/Search/RS_" + traceid, "<HotelResults>" + searchRS + "</HotelResults>", "");
                                    // GetSearchRS catches its own exceptions. This catch therefore
                                    // covers mainly the Audit calls around it.
                                    GetSearchRS(searchRS, ref response, ref SupplierCount, ref ParseCount);
                                    Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "successfull supplier interation", string.Empty, "Travellanda", true, HideCredentials(searchRQ), searchRS, SupplierCount, ParseCount);
                                }
                                catch (Exception ex)
                                {
                                    Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "exception while parsing response: Exception - " + ex.Message, ex.ToString(), "Travellanda", false, HideCredentials(searchRQ), "", 0, 0);
                                }
                            #endregion
                        }
                        else
                        {
                                // The else branch is also reached in the multi-city case, because
                                // the condition above is false there. This check stops a duplicate
                                // failure log, since per-city failures were already logged inside
                                // the loop.
                                if(!pSearchRequest.Request.HotelCity.TravellandaCode.Contains(","))
                                {
                                    Audit.SaveXml("TL/Search/RS_" + traceid, searchRS, "");
                                    Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "supplier interation failed", string.Empty, "Travellanda", false, HideCredentials(searchRQ), searchRS, 0, 0);
                                }
                        }
                    }
                    else
                    {
                        Search_Filter(ref response);
                    }

                }
                else
                {
                    Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "Credentials Not Found", string.Empty, "Travellanda", false, "", "", 0, 0);
                }
            }
            catch (Exception ex)
            {
                Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
            }
        }

        #region MealType Filter

        /// <summary>
        /// Re-parses the cached search response instead of calling the supplier. GetSearchRS
        /// applies _searchRequest.Request.MealType to each option, so only hotels with a matching
        /// board type are added. The counters are local and discarded. GetSearchRS handles its own
        /// parse errors, so the inner catch mostly covers a failing FetchHotelXml.
        /// </summary>
        public void Search_Filter(ref HotelSearchRS response)
        {
            try
            {
                string SearchResponse = string.Empty;

                try
                {
                    Int32 SupplierCount = 0;
                    Int32 ParseCount = 0;
                    SearchResponse = Audit.FetchHotelXml("TL/Search/RS_" + traceid, "");

                    GetSearchRS(SearchResponse, ref response, ref SupplierCount, ref ParseCount);
                }
                catch (Exception ex)
                {
                    Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), "exception while applying mealtype filter: Exception- " + ex.Message, ex.ToString(), "Travellanda", false, Common.Serialize(_searchRequest), "", 0, 0);
                }
            }
            catch (Exception ex)
            {
                Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
            }
        }

        #endregion MealType Filter

        #endregion SearchHotel

        #region Price

        /// <summary>
        /// Returns a serialized HotelRoomRS for one hotel, or an empty string on failure. HotelId
        /// is split on '|'. Part 0 is used as the GTHotelId for static data, part 1 is matched
        /// against the supplier HotelId, and an optional part 2 is a comma-separated meal filter
        /// (GetSearchRS appends it to HotelCode).
        /// </summary>
        public string Price(HotelSearchRQ pSearchRequest, string HotelId)
        {
            string response = string.Empty;
            if (getCredentials(pSearchRequest.AgentSupplierMapping))
            {
                string searchRQ = string.Empty;
                string searchRS = string.Empty;
                string priceRQ = string.Empty;

                _searchRequest = pSearchRequest;
                this.traceid = _searchRequest.TraceId;

                #region Generate Search RQ
                try
                {
                    // A cached search response is preferred. A fresh request is built only when
                    // the cache is empty, and it is a hotel-only search whenever HotelRef carries
                    // a HotelId.
                    searchRS = Audit.FetchHotelXml("TL/Search/RS_" + traceid, "");
                    if (searchRS == string.Empty)
                        searchRQ = GetSearchRQ();
                }
                catch (Exception ex)
                {
                    Audit.Add(this.traceid, Core.EventType.GetRoom.ToString(), "error while generating search request:-" + ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                }
                #endregion Generate Search RQ

                // Short-circuit: with a cached response no network call is made. Otherwise the
                // freshly built request is sent.
                if (searchRS != string.Empty || GetSupplierRS(searchRQ, ref searchRS))
                {
                    #region Generate Price RQ
                    try
                    {
                        // A non-empty searchRQ means the response was just fetched. It is wrapped
                        // and cached so it has the same <HotelResults> shape as a cached one, and
                        // so later Price or Search calls on this trace can reuse it.
                        if (!string.IsNullOrEmpty(searchRQ))
                        {
                            searchRS = "<HotelResults>" + searchRS + "</HotelResults>";
                            Audit.SaveXml("TL/Search/RS_" + traceid, searchRS, "");
                        }
                        response = GetRoomRS(searchRS, HotelId);
                        // This cached room list is what CheckRatesRS later reads, updates with
                        // policies and the deadline, and saves back under the same key.
                        Audit.SaveXml("Rooms/ParseRS_" + this.traceid + "_" + HotelBookingEngine.HotelSource.TL.ToString(), response, "");
                    }
                    catch (Exception ex)
                    {
                        Audit.Add(this.traceid, Core.EventType.GetRoom.ToString(), "exception while parsing response: Exception - " + ex.Message, ex.ToString(), "Travellanda", false, HideCredentials(searchRQ), "", 0, 0);
                    }
                    #endregion Generate Price RS
                }
                else
                {
                    Audit.Add(this.traceid, Core.EventType.GetRoom.ToString(), "exception while supplier interation", string.Empty, "Travellanda", false, HideCredentials(searchRQ), searchRS, 0, 0);
                }
            }
            else
            {
                Audit.Add(this.traceid, Core.EventType.GetRoom.ToString(), "Credentials Not Found", string.Empty, "Travellanda", false, "", "", 0, 0);
            }
            return response;
        }

        #endregion Price

        #region Search_RQRS

        /// <summary>
        /// Builds a HotelSearch request from _searchRequest. The body holds HotelIds when HotelRef
        /// has a HotelId, or one CityId when EchoToken is "SEARCH", or neither. Then come the
        /// dates, one Room per candidate room, nationality, currency and AvailableOnly. CityCode is
        /// used only when TravellandaCode contains a comma.
        /// </summary>
        private string GetSearchRQ(string CityCode = "")
        {
            StringBuilder requestXml = new StringBuilder();
            requestXml.Append("<?xml version=\"1.0\"?>");
            requestXml.Append("<Request>");
            requestXml.Append("<Head>");
            requestXml.Append("<Username>" + _userName + "</Username>");
            requestXml.Append("<Password>" + _password + "</Password>");
            requestXml.Append("<RequestType>HotelSearch</RequestType>");
            requestXml.Append("</Head>");
            requestXml.Append("<Body>");
            if (_searchRequest.Request.HotelRef != null && !string.IsNullOrEmpty(_searchRequest.Request.HotelRef.HotelId))
            {
                requestXml.Append("<HotelIds>");
                // Each non-empty comma entry of TravellandaHC becomes a HotelId. Example: "11,,22"
                // produces HotelId 11 and HotelId 22. When TravellandaHC is empty, the last branch
                // sends the second '|' part of HotelRef.HotelId, so "123|4567" produces 4567.
                if (!string.IsNullOrEmpty(_searchRequest.Request.HotelCity.TravellandaHC))
                {
                    for (Int32 h = 0; h < _searchRequest.Request.HotelCity.TravellandaHC.Split(',').Length; h++)
                    {
                        if (!string.IsNullOrEmpty(_searchRequest.Request.HotelCity.TravellandaHC.Split(',')[h]))
                            requestXml.Append("<HotelId>" + _searchRequest.Request.HotelCity.TravellandaHC.Split(',')[h] + "</HotelId>");
                    }
                }
                else if (!string.IsNullOrEmpty(_searchRequest.Request.HotelCity.TravellandaHC))
                    requestXml.Append("<HotelId></HotelId>");
                else
                    requestXml.Append("<HotelId>" + _searchRequest.Request.HotelRef.HotelId.Split('|')[1] + "</HotelId>");
                requestXml.Append("</HotelIds>");
            }
            else if (_searchRequest.EchoToken.ToUpper() == "SEARCH")
            {
                requestXml.Append("<CityIds>");
                requestXml.Append("<CityId>" + (_searchRequest.Request.HotelCity.TravellandaCode.Contains(",") ? CityCode : _searchRequest.Request.HotelCity.TravellandaCode) + "</CityId>");
                requestXml.Append("</CityIds>");
            }
            // Dates are sent as yyyy-MM-dd. Only the date part of the stay range is used.
            requestXml.Append("<CheckInDate>" + _searchRequest.Request.StayDateRange.Start.ToString("yyyy-MM-dd") + "</CheckInDate>");
            requestXml.Append("<CheckOutDate>" + _searchRequest.Request.StayDateRange.End.ToString("yyyy-MM-dd") + "</CheckOutDate>");
            requestXml.Append("<Rooms>");
            foreach (RoomStayCandidatesType room in _searchRequest.Request.Rooms)
            {
                requestXml.Append("<Room>");
                // PaxCode "10" holds the adult count and "8" holds children. First() throws when a
                // room has no "10" entry, and the caller's catch logs the error.
                requestXml.Append("<NumAdults>" + room.GuestCounts.Where(a => a.PaxCode == "10").First().Count.ToString() + "</NumAdults>");
                if (room.GuestCounts.Where(a => a.PaxCode == "8").Count() > 0)
                {
                    requestXml.Append("<Children>");
                    // Age is a comma-separated list with one child age per entry, and an age of
                    // "0" is sent as 1. Example: "0,5" produces ChildAge 1 and ChildAge 5.
                    foreach (string child in room.GuestCounts.Where(x => x.PaxCode == "8").FirstOrDefault().Age.Split(','))
                    {
                        requestXml.Append("<ChildAge>" + (child == "0" ? "1" : child) + "</ChildAge>");
                    }
                    requestXml.Append("</Children>");
                }
                requestXml.Append("</Room>");
            }
            requestXml.Append("</Rooms>");
            // The code "UK" is sent as "GB". Any other nationality value is sent unchanged.
            requestXml.Append("<Nationality>" + (_searchRequest.GeneralInfo.ClientNationality.ToUpper() == "UK" ? "GB" : _searchRequest.GeneralInfo.ClientNationality) + "</Nationality>");
            // Only EUR, GBP, USD and HKD are requested directly. Any other currency falls back to
            // GBP, which is why prices are later multiplied by the GBP conversion factor.
            requestXml.Append("<Currency>" + (_searchRequest.GeneralInfo.RequestedCurrency == "EUR" || _searchRequest.GeneralInfo.RequestedCurrency == "GBP" || _searchRequest.GeneralInfo.RequestedCurrency == "USD" || _searchRequest.GeneralInfo.RequestedCurrency == "HKD" ? _searchRequest.GeneralInfo.RequestedCurrency : "GBP") + "</Currency>");
            requestXml.Append("<AvailableOnly>1</AvailableOnly>");
            requestXml.Append("</Body>");
            requestXml.Append("</Request>");

            return requestXml.ToString();
        }

        /// <summary>
        /// Parses one supplier search response into HotelStay entries appended to response. A hotel
        /// is added only when at least one option passes the request's meal filter. Its TotalAmount
        /// is the cheapest such option converted by ConversionRate. Along the way it grows the
        /// shared Meals and HotelRating filter strings. Every exception is logged and swallowed, so
        /// stays added before a failure remain in response.
        /// </summary>
        private void GetSearchRS(string searchRS, ref HotelSearchRS response, ref Int32 SupplierCount, ref Int32 ParseCount)
        {
            try
            {
                #region If Data File Not Exist
                // Static data for the city is loaded once and kept on the request. Later parses,
                // such as other cities in a multi-city search, reuse it.
                if (_searchRequest.dsHotelData == null)
                {
                    HotelStaticData staticData = new HotelStaticData();
                    staticData.GTCityId = _searchRequest.Request.HotelCity.GTCityId;

                    _searchRequest.dsHotelData = staticData.GetHotelDetailCityWise();
                }
                #endregion If Data File Not Exist

                // Maps each supplier hotel code to its static-data row. The Travellanda column may
                // hold several comma-separated codes per row, and for duplicate codes the first
                // row wins. Example: row A "101, 102" and row B "102" give 101→A and 102→A.
                var supplierLookup = new Dictionary<string, DataRow>();

                var dt = _searchRequest.dsHotelData.Tables[0];
                var supplierColumn = "Travellanda";

                foreach (DataRow row in dt.Rows)
                {
                    string supplierCodeField = row[supplierColumn]?.ToString();

                    if (string.IsNullOrWhiteSpace(supplierCodeField)) continue;

                    var supplierCodes = supplierCodeField
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(k => k.Trim())
                        .ToList();

                    foreach (var supplierCode in supplierCodes)
                    {
                        if (!supplierLookup.ContainsKey(supplierCode))
                            supplierLookup[supplierCode] = row; // first match wins
                    }
                }


                Dictionary<string, System.Data.DataRow> htData = null;

                if (TempHotelList?.Tables.Count > 0)
                {
                    // Grouping by HotelCode and taking the first row avoids the duplicate-key
                    // exception that ToDictionary would raise on repeated codes.
                    htData = TempHotelList.Tables[0].AsEnumerable()
                        .GroupBy(r => r.Field<string>("HotelCode"))
                        .ToDictionary(g => g.Key, g => g.First());
                }



                #region HashSet Filter Declaration

                // Both sets compare case-insensitively. The request meal list is uppercased and
                // split on commas with empty entries dropped.
                HashSet<string> mealFilterHashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // add filters (these might be new or existing)
                if (!string.IsNullOrEmpty(response.Filter.Meals))
                {
                    foreach (var m in response.Filter.Meals.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        mealFilterHashSet.Add(m.Trim());
                }

                // build request-level meal filter once (allowed set)
                HashSet<string> requiredMeals = null;
                if (!string.IsNullOrEmpty(_searchRequest.Request.MealType))
                {
                    // _searchRequest.Request.MealType expected like "ED,ALL_I" or "ED"
                    requiredMeals = new HashSet<string>(
                        _searchRequest.Request.MealType.ToUpper().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                        StringComparer.OrdinalIgnoreCase
                    );
                }

                XmlDocument _doc = new XmlDocument();
                _doc.LoadXml(searchRS);
                // This node only tests whether the response holds any Hotel. The "//" prefix lets
                // it match inside the <HotelResults> wrapper of cached XML. The variable is reused
                // below for child nodes.
                XmlNode root = _doc.SelectSingleNode("//Response/Body/Hotels/Hotel");
                #endregion HashSet Filter Declaration

                if (root != null)
                {
                    if (_searchRequest.GeneralInfo.RequestedCurrency != "GBP" && _searchRequest.GeneralInfo.RequestedCurrency != "USD" && _searchRequest.GeneralInfo.RequestedCurrency != "EUR" && _searchRequest.GeneralInfo.RequestedCurrency != "HKD")
                        ConversionRate = _searchRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;

                    decimal roomPrice = 0;
                    string total = string.Empty;
                    string mealtype = string.Empty;
                    string cheapestMealtype = string.Empty;

                    // GetElementsByTagName returns every Hotel element in the document. In wrapped
                    // XML that includes hotels from all wrapped Response elements.
                    XmlNodeList hotelNodeList = _doc.GetElementsByTagName("Hotel");
                    SupplierCount = SupplierCount + hotelNodeList.Count;

                    foreach (XmlNode hotelNode in hotelNodeList)
                    {
                        HotelStay hInfo = new HotelStay
                        {
                            SourceId = (int)HotelBookingEngine.HotelSource.TL,
                            BasicPropertyInfo = new BasicPropertyInfoType { HotelCode = hotelNode.SelectSingleNode("HotelId").InnerText}

                        };
                        HotelProperty.GetCommonHotelInfo_V1(supplierLookup, ref response, ref hInfo,supplierColumn);

                        #region Assign values

                        // Stays whose HotelCode has an empty first '|' part are skipped entirely.
                        if (!string.IsNullOrEmpty(hInfo.BasicPropertyInfo.HotelCode.Split('|')[0]))
                        {
                            // The requested meal type is appended as an extra '|' part. GetRoomRS
                            // reads it back as part 2 of the hotel id to filter options.
                            hInfo.BasicPropertyInfo.HotelCode += !string.IsNullOrEmpty(_searchRequest.Request.MealType) ? "|" + _searchRequest.Request.MealType : "";

                            root = hotelNode.SelectSingleNode("HotelName");
                            if (root != null)
                                if (string.IsNullOrEmpty(hInfo.BasicPropertyInfo.HotelName))
                                    hInfo.BasicPropertyInfo.HotelName = root.InnerText;

                            root = hotelNode.SelectSingleNode("StarRating");
                            if (root != null)
                                if (string.IsNullOrEmpty(hInfo.BasicPropertyInfo.StarRating))
                                {
                                    hInfo.BasicPropertyInfo.StarRating = HotelProperty.GetStarRating(root.InnerText);

                                    // A rating is added to the filter string only if it is not
                                    // already one of its comma-separated entries.
                                    if (!string.IsNullOrEmpty(hInfo.BasicPropertyInfo.StarRating) && (response.Filter.HotelRating == null || !response.Filter.HotelRating.Split(',').Contains(hInfo.BasicPropertyInfo.StarRating)))
                                        response.Filter.HotelRating += (!string.IsNullOrEmpty(response.Filter.HotelRating) ? "," : "") + hInfo.BasicPropertyInfo.StarRating;
                                }

                            roomPrice = 0;
                            total = string.Empty;
                            mealtype = string.Empty;
                            cheapestMealtype = string.Empty;

                            foreach (XmlNode itemNode in hotelNode.SelectNodes("Options/Option"))
                            {
                                // The supplier board code is mapped to the engine's code before
                                // comparison. The request's MealType is uppercased and split on
                                // commas for the membership test.
                                mealtype = MapHotelBoardBasis.GetMappedBoardBasis(itemNode.SelectSingleNode("BoardType").InnerText);

                                if (string.IsNullOrEmpty(_searchRequest.Request.MealType) || _searchRequest.Request.MealType.ToUpper().Split(',').Contains(mealtype))
                                {

                                    // add meal basis into filters
                                    if ((response.Filter.Meals == null || !response.Filter.Meals.Contains(mealtype)) && MapHotelBoardBasis.IsMasterBoardBasis(mealtype))
                                        response.Filter.Meals += (!string.IsNullOrEmpty(response.Filter.Meals) ? "," : "") + mealtype;

                                    // add meal basis into pppriceinfo                        
                                    if (hInfo.BasicPropertyInfo.Meals == null || !hInfo.BasicPropertyInfo.Meals.Contains(mealtype))
                                        hInfo.BasicPropertyInfo.Meals += (!string.IsNullOrEmpty(hInfo.BasicPropertyInfo.Meals) ? "," : "") + mealtype;

                                    total = itemNode.SelectSingleNode("TotalPrice").InnerText;
                                    // roomPrice 0 means no option has been taken yet; a lower
                                    // total replaces it. Example: matching options at 200 (BB),
                                    // 150 (RO) and 180 leave roomPrice 150 and cheapest meal type
                                    // RO.
                                    if (roomPrice == 0 || roomPrice > Convert.ToDecimal(total))
                                    {
                                        // Set Cheapest MealType
                                        cheapestMealtype = MapHotelBoardBasis.GetMappedBoardBasis(itemNode.SelectSingleNode("BoardType").InnerText);

                                        roomPrice = Math.Round((Convert.ToDecimal(total)), 2);



                                        root = itemNode.SelectSingleNode("DiscountApplied");
                                        if (root != null)
                                        {
                                            // The discount and OriginalAmount are converted like
                                            // the price. Example: price 150, discount 20, rate 1
                                            // give Offer "Discount:GBP20" (for a GBP request) and
                                            // OriginalAmount 170.
                                            hInfo.BasicPropertyInfo.Offer = "Discount:" + _searchRequest.GeneralInfo.RequestedCurrency + Math.Round((Convert.ToDecimal(root.InnerText) * ConversionRate), 2).ToString();
                                            hInfo.OriginalAmount = Math.Round((roomPrice * ConversionRate), 2) + Math.Round((Convert.ToDecimal(root.InnerText) * ConversionRate), 2);
                                        }
                                    }
                                }
                            }
                            // A hotel with no option passing the meal filter keeps roomPrice 0 and
                            // is not added.
                            if (roomPrice > 0)
                            {
                                hInfo.TotalAmount = Math.Round((roomPrice * ConversionRate), 2);

                                // add Cheapest MealType in pppriceinfo
                                if (hInfo.BasicPropertyInfo.BedType == null || !hInfo.BasicPropertyInfo.BedType.Contains(cheapestMealtype))
                                    hInfo.BasicPropertyInfo.BedType += (!string.IsNullOrEmpty(hInfo.BasicPropertyInfo.BedType) ? "," : "") + cheapestMealtype;


                                // ParseCount counts only stays that were added, while
                                // SupplierCount counts every Hotel returned.
                                ParseCount = ParseCount + 1;
                                response.HotelStays.Add(hInfo);
                            }
                        }
                        #endregion Assign values
                    }
                }
            }
            catch (Exception ex)
            {
                Audit.Add(this.traceid, Core.EventType.SearchHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
            }
        }

        #endregion Search_RQRS

        #region Get Room

        /// <summary>
        /// Builds a HotelRoomRS for the hotel whose supplier id equals part 1 of hotelId, with one
        /// RoomsType per supplier option. Each RoomTypeCode holds one entry per room,
        /// "RoomId|OptionId|NumAdults|NumChildren", joined by '^', followed by "|SourceId|" and an
        /// encoded "total|currency|supplierdeadline". CheckRatesRQ and GetBookingRQ read those
        /// positions, and CheckRatesRS decodes the last part. On failure it returns a serialized
        /// error.
        /// </summary>
        private string GetRoomRS(string pPriceRS, string hotelId)
        {
            string result = string.Empty;
            try
            {
                string[] hotelIds = hotelId.Split('|');
                string meal = string.Empty;
                // An optional third '|' part carries the meal filter that GetSearchRS appended to
                // HotelCode.
                if (hotelId.Split('|').Count() > 2)
                {
                    meal = !string.IsNullOrEmpty(hotelId.Split('|')[2])? hotelId.Split('|')[2]: "";
                }
                
                RoomStayCandidatesType[] roomCandidates = _searchRequest.Request.Rooms;
                HotelRoomRS priceRS = new HotelRoomRS();
                List<RoomsType> hrInfo = new List<RoomsType>();
                BasicAmenity hotelamenity = new BasicAmenity();
                string otherFacilities = string.Empty;
                XmlDocument priceRef = new XmlDocument();
                priceRef.LoadXml(pPriceRS);
                priceRS.EchoToken = _searchRequest.EchoToken;
                priceRS.TransactionIdentifier = this.traceid;
                priceRS.TimeStamp = DateTime.Now;
                priceRS.SourceId = (int)HotelBookingEngine.HotelSource.TL;
                // Responses are expected inside a <HotelResults> wrapper. Unwrapped XML matches
                // nothing here, and the method then returns an empty string.
                XmlNodeList nodeRSList = priceRef.SelectNodes("HotelResults/Response");
                foreach (XmlNode nodeRS in nodeRSList)
                {
                    XmlNode hotelsReturned = nodeRS.SelectSingleNode("Body/HotelsReturned");


                    if (_searchRequest.GeneralInfo.RequestedCurrency != "GBP" && _searchRequest.GeneralInfo.RequestedCurrency != "USD" && _searchRequest.GeneralInfo.RequestedCurrency != "EUR" && _searchRequest.GeneralInfo.RequestedCurrency != "HKD")
                        ConversionRate = _searchRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;

                    if (hotelsReturned != null && Convert.ToInt32(hotelsReturned.InnerText) > 0)
                    {
                        // "//Hotel" searches the whole document, not only the current Response.
                        XmlNodeList hotels = priceRef.SelectNodes("//Hotel");

                        foreach (XmlNode hotelNode in hotels)
                        {
                            if (hotelNode.SelectSingleNode("HotelId").InnerText == hotelIds[1])
                            {
                                priceRS.HotelCode = hotelNode.SelectSingleNode("HotelId").InnerText;

                                HotelStaticData hotelData = new HotelStaticData();
                                hotelData.GTHotelId = hotelIds[0];
                                // Replaces dsHotelData, which may hold the city-wide data loaded
                                // during search, with data for this single hotel.
                                _searchRequest.dsHotelData = hotelData.GetHotelDetailByGTHotelId();


                                if (_searchRequest.dsHotelData != null)
                                    HotelProperty.GetHotelData(ref priceRS, _searchRequest.dsHotelData, ref hotelamenity, ref otherFacilities);

                                XmlNode root = hotelNode.SelectSingleNode("HotelName");
                                if (root != null)
                                    if (string.IsNullOrEmpty(priceRS.HotelName))
                                        priceRS.HotelName = root.InnerText;
                               
                                root = hotelNode.SelectSingleNode("StarRating");
                                if (root != null)
                                    if (string.IsNullOrEmpty(priceRS.StarRating))
                                        priceRS.StarRating = HotelProperty.GetStarRating(root.InnerText);

                               priceRS.HotelDescription = string.Empty;

                                HotelProperty.GetCityInfo(ref priceRS, _searchRequest.Request.HotelCity);
                                priceRS.GTCityId = _searchRequest.Request.HotelCity.GTCityId;
                                priceRS.CountryCode = _searchRequest.Request.HotelCity.CountryCode;


                                List<string> roomNames = new List<string>();
                                List<string> roomMealInfo = new List<string>();
                                hrInfo = new List<RoomsType>();
                                RoomsType roomInformation = new RoomsType();
                                            
                                foreach (XmlNode optionNode in hotelNode.SelectNodes("Options/Option"))
                                {
                                    roomInformation = new RoomsType();
                                    roomInformation.Status = "CheckRates";
                                    roomInformation.CheckCNX = true;
                                    roomInformation.CheckRatesMandatory = false;
                                    roomMealInfo = new List<string>();
                                    roomNames = new List<string>();
                                    // The option's board type is added once per requested room, so
                                    // roomMealInfo has exactly one entry per room. Example: two
                                    // rooms on an option with board BB give two mapped BB entries.
                                    for (int r = 0; r < _searchRequest.Request.Rooms.Length; r++)
                                    {
                                        root = optionNode.SelectSingleNode("BoardType");
                                        if (root != null && !string.IsNullOrEmpty(root.InnerText))
                                            roomMealInfo.Add(MapHotelBoardBasis.GetMappedBoardBasis(root.InnerText));
                                    }
                                    // Compares the mapped values against the raw supplier
                                    // BoardType text. FilterMealType is set only when every mapped
                                    // entry contains that raw text.
                                    if(roomMealInfo.All(x => x.Contains(optionNode.SelectSingleNode("BoardType").InnerText)))
                                        roomInformation.FilterMealType = MapHotelBoardBasis.GetMappedBoardBasis(optionNode.SelectSingleNode("BoardType").InnerText.ToUpper());

                                    roomInformation.BoardBasis = HotelRoomsInfo.GetHotelRoomInfo(roomMealInfo);
                                    roomInformation.TotalPrice = Math.Round((Convert.ToDecimal(optionNode.SelectSingleNode("TotalPrice ").InnerText) * ConversionRate), 2);

                                    root = optionNode.SelectSingleNode("DealName");
                                    if (root != null)
                                        roomInformation.FreeText = root.InnerText;

                                    root = optionNode.SelectSingleNode("DiscountApplied");
                                    if(root != null && !string.IsNullOrEmpty(root.InnerText))
                                    {
                                        roomInformation.Offer = "Discount:" + _searchRequest.GeneralInfo.RequestedCurrency.ToUpper() + Math.Round((Convert.ToDecimal(root.InnerText) * ConversionRate), 2).ToString();
                                        roomInformation.OriginalAmount = roomInformation.TotalPrice + Math.Round((Convert.ToDecimal(root.InnerText) * ConversionRate), 2);
                                    }
                                    XmlNodeList roomsList = optionNode.SelectNodes("Rooms/Room");
                                    foreach (XmlNode roomNode in roomsList)
                                    {
                                        root = roomNode.SelectSingleNode("RoomName");
                                        // Room names are uppercased and keep the first comma part.
                                        // When there are more than two parts, " - " and the last
                                        // part are added without trimming. Example: "Double, Sea
                                        // View, Breakfast" gives "DOUBLE -  BREAKFAST", while
                                        // "Double, Twin" gives "DOUBLE".
                                        if(root != null && !string.IsNullOrEmpty(root.InnerText))                                        
                                            roomNames.Add(root.InnerText.ToUpper().Split(',')[0] + (root.InnerText.ToUpper().Split(',').Length > 2 ? " - " + root.InnerText.ToUpper().Split(',')[root.InnerText.ToUpper().Split(',').Length - 1] : ""));

                                        // Each room of the option adds a '^'-separated entry. Part
                                        // 1 (OptionId) is the same for every room, so CheckRatesRQ
                                        // and GetBookingRQ read it from the first entry.
                                        roomInformation.RoomTypeCode += (string.IsNullOrEmpty(roomInformation.RoomTypeCode) ? "" : "^") + roomNode.SelectSingleNode("RoomId").InnerText + "|" + optionNode.SelectSingleNode("OptionId").InnerText + "|" + roomNode.SelectSingleNode("NumAdults").InnerText + "|" + roomNode.SelectSingleNode("NumChildren").InnerText;
                                    }
                                    // Appended once after the last room entry. The currency is
                                    // read from the first Response's Body. GetInfo encodes the
                                    // unconverted supplier total so CheckRatesRS can compare it
                                    // with the rechecked price.
                                    roomInformation.RoomTypeCode += "|" + priceRS.SourceId + "|" + GetInfo(optionNode.SelectSingleNode("TotalPrice ").InnerText, priceRef.SelectSingleNode("HotelResults/Response/Body/Currency").InnerText);
                                    roomInformation.RoomAmenities = hotelamenity;

                                    roomInformation.OtherFacilities = otherFacilities;
                                    roomInformation.RoomType = HotelRoomsInfo.GetHotelRoomInfo(roomNames);

                                    // With a meal filter, an option is kept only when the number
                                    // of rooms whose mapped board is in the filter equals the
                                    // number of requested rooms. Because roomMealInfo has one
                                    // entry per room, this keeps all or nothing.
                                    if (!string.IsNullOrEmpty(meal))
                                    {
                                        var matchedRooms = roomMealInfo
                                                            .Where(o => meal.ToUpper().Split(',').Contains(MapHotelBoardBasis.GetMappedBoardBasis(o.ToUpper())))
                                                            .ToList();
                                        if (roomCandidates.Count() == matchedRooms.Count())
                                            hrInfo.Add(roomInformation);
                                    }
                                    else
                                    {
                                        hrInfo.Add(roomInformation);
                                    }
                                }

                                priceRS.RoomTypes = hrInfo.ToArray();
                                result = Common.Serialize(priceRS);
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = Audit.SerializeError(ex.Message, this.traceid);
                Audit.Add(this.traceid, Core.EventType.GetRoom.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
            }
            return result;
        }

        #endregion Get Room
        #region Cancel

        /// <summary>
        /// Sends a HotelBookingCancel request for SupplierRef and returns a serialized
        /// HotelCancelRQRS. A BookingStatus of "Cancelled" becomes CancelStatus "Confirmed", and
        /// anything else becomes "Fail". If the supplier call fails, an empty string is returned;
        /// an exception outside the parse returns its message.
        /// </summary>
        public string CancelBookingRQRS(HotelCancelRQRS CancelRequest)
        {
            string cancelRS = string.Empty;
            string response = string.Empty;
            this.traceid = CancelRequest.TraceId;
            try
            {
                if (this.getCredentials(CancelRequest.AgentSupplierMapping))
                {
                    var cancelRQ = new StringBuilder();
                    cancelRQ.Append("<?xml version=\"1.0\"?>");
                    cancelRQ.Append("<Request>");
                    cancelRQ.Append("<Head>");
                    cancelRQ.Append("<Username>" + _userName + "</Username>");
                    cancelRQ.Append("<Password>" + _password + "</Password>");
                    cancelRQ.Append("<RequestType>HotelBookingCancel</RequestType>");
                    cancelRQ.Append("</Head>");
                    cancelRQ.Append("<Body>");
                    cancelRQ.Append("<BookingReference>" + CancelRequest.SupplierRef + "</BookingReference>");
                    cancelRQ.Append("</Body>");
                    cancelRQ.Append("</Request>");
                    Audit.SaveXml("TL/Cancel/RQ_" + this.traceid, HideCredentials(cancelRQ.ToString()), "");
                    if (GetSupplierRS(cancelRQ.ToString(), ref cancelRS))
                    {
                        try
                        {
                            Audit.SaveXml("TL/Cancel/RS_" + this.traceid, cancelRS, "");
                            // Log copying runs only when the IsSaveBookingLogs app setting is
                            // exactly "1".
                            if (ConfigurationManager.AppSettings["IsSaveBookingLogs"] == "1")
                                Audit.CopyLogsByTraceId(this.traceid, CancelRequest.FileBookingId, "TL");

                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(cancelRS);
                            HotelCancelRQRS cancelRes = new HotelCancelRQRS();
                            XmlNode status = doc.SelectSingleNode("Response/Body/HotelBooking/BookingStatus");                            
                            cancelRes.CancelId = CancelRequest.SupplierRef;
                            if (status != null && status.InnerText == "Cancelled")
                                cancelRes.CancelStatus = "Confirmed";
                            else
                                cancelRes.CancelStatus = "Fail";
                            response = Common.Serialize(cancelRes);
                        }
                        catch (Exception ex)
                        {
                            Audit.Add(this.traceid, Core.EventType.CancelHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                        }
                    }
                }
                else
                    Audit.Add(this.traceid, Core.EventType.CancelHotel.ToString(), "Credentials Not Found", "", "Travellanda", false, "", "", 0, 0);
            }
            catch (Exception ex)
            {
                response = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Builds a GetHotelDetails request for one hotel id. GetSupplierRS routes this request
        /// type to the booking host.
        /// </summary>
        private string GetHotelDetails(string HotelId)
        {
            var requestXml = new StringBuilder();
            requestXml.Append("<Request>");
            requestXml.Append("<Head>");
            requestXml.Append("<Username>YOUR_USERNAME</Username>");
            requestXml.Append("<Password>YOUR_PASSWORD</Password>");
            requestXml.Append("<RequestType>GetHotelDetails</RequestType>");
            requestXml.Append("</Head>");
            requestXml.Append("<Body>");
            requestXml.Append("<HotelIds>");
            requestXml.Append("<HotelId>" + HotelId + "</HotelId>");
            requestXml.Append("</HotelIds>");
            requestXml.Append("</Body>");
            requestXml.Append("</Request>");

            return requestXml.ToString();
        }

        /// <summary>
        /// Posts the request as the form field "xml=" plus the XML text, then reads the reply.
        /// Booking, policy, cancel and hotel-detail requests go to the booking host, and the rest
        /// go to HotelActionURL. It returns false when the reply contains "ErrorText", leaving the
        /// reply in pSearchRS for logging. On an exception it also returns false, with pSearchRS
        /// set to a serialized error.
        /// </summary>
        private bool GetSupplierRS(string pRequest, ref string pSearchRS)
        {
            try
            {
                var myReq = (HttpWebRequest)WebRequest.Create(new Uri(pRequest.Contains("<RequestType>GetHotelDetails</RequestType>") || pRequest.Contains("<RequestType>HotelPolicies</RequestType>") || pRequest.Contains("<RequestType>HotelBooking</RequestType>") || pRequest.Contains("<RequestType>HotelBookingCancel</RequestType>") ? "http://xml.travellanda.com/xmlv1" : HotelActionURL));
                myReq.ContentType = "application/x-www-form-urlencoded";
                myReq.Method = "POST";
                myReq.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");

                var encoding = new UTF8Encoding(true);
                byte[] requestData = encoding.GetBytes("xml=" + pRequest);
                using (Stream s1 = myReq.GetRequestStream())
                {
                    s1.Write(requestData, 0, requestData.Length);
                    s1.Close();
                }

                using (HttpWebResponse resp = (HttpWebResponse)myReq.GetResponse())
                {
                    // Only a gzip Content-Encoding is decompressed; any other value is read as-is.
                    StreamReader streamReader = new StreamReader(resp.Headers.Get("Content-Encoding") != null && resp.Headers.Get("Content-Encoding").ToLower() == "gzip" ? new GZipStream(resp.GetResponseStream(), CompressionMode.Decompress) : resp.GetResponseStream());
                    // The UTF-8 XML declaration is stripped so several replies can be concatenated
                    // inside <HotelResults> for caching.
                    pSearchRS = streamReader.ReadToEnd().Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                    if (pSearchRS.Contains("ErrorText"))
                        return false;
                }
            }
            catch (Exception ex)
            {
                pSearchRS = Audit.SerializeError(ex.Message, this.traceid);
                return false;
            }
            return true;
        }

        #endregion Cancel

        #region CheckRates

        /// <summary>
        /// Sends a HotelPolicies request for the chosen option and turns the reply into a
        /// serialized CheckRatesRS with price, cancel policies and notes. If the outer block
        /// throws, CheckRatesRS is still called with whatever reply was received. CheckRatesRS
        /// catches its own parse errors and then returns the exception message.
        /// </summary>
        public string CheckRates(CheckRatesRQ CheckRatesRequest)
        {
            string result = string.Empty;
            string checkRatesRS = string.Empty;
            this.traceid = CheckRatesRequest.TraceId;
            try
            {
                if (this.getCredentials(CheckRatesRequest.AgentSupplierMapping))
                {
                    string checkRatesRQ = string.Empty;
                    try
                    {
                        checkRatesRQ = CheckRatesRQ(CheckRatesRequest);
                        Audit.SaveXml("TL/Booking/CheckRates_RQ_" + this.traceid, HideCredentials(checkRatesRQ), "");
                    }
                    catch (Exception ex)
                    {
                        Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), "error while generating book request: Exception - " + ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                    }
                    if (GetSupplierRS(checkRatesRQ, ref checkRatesRS))
                    {
                        try
                        {
                            Audit.SaveXml("TL/Booking/CheckRates_RS_" + this.traceid, checkRatesRS, "");
                            result = CheckRatesRS(checkRatesRS, CheckRatesRequest);
                            Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), "successfully done supplier prebooking", string.Empty, "Travellanda", true, HideCredentials(checkRatesRQ), checkRatesRS, 0, 0);
                        }
                        catch (Exception ex)
                        {
                            Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), "exception while parsing prebooking response: Exception - " + ex.Message, ex.ToString(), "Travellanda", false, HideCredentials(checkRatesRQ), "", 0, 0);
                        }
                    }
                    else
                    {
                        Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), "exception while supplier booking interation", string.Empty, "Travellanda", false, HideCredentials(checkRatesRQ), checkRatesRS, 0, 0);
                    }
                }
                else
                    Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), "Credentials Not Found", string.Empty, "Travellanda", false, "", "", 0, 0);
            }
            catch (Exception ex)
            {
                result = CheckRatesRS(checkRatesRS, CheckRatesRequest);
                Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
            }
            return result;
        }

        #endregion CheckRates

        #region Book

        /// <summary>
        /// Expects a lowercased title without dots; GetBookingRQ prepares it that way. "miss" and
        /// "mrs" keep their form, while "dr", "mr" and any other value become "Mr.". Example:
        /// "Mrs." becomes "mrs" and then "Mrs.".
        /// </summary>
        public string GetTitle(string _title)
        {
            switch (_title)
            {
                case "mr":
                    return "Mr.";
                case "miss":
                    return "Miss";
                case "mrs":
                    return "Mrs.";
                case "dr":
                    return "Mr.";
                default:
                    return "Mr.";
            }
        }

        /// <summary>
        /// OptionId is part 1 of the first '^' entry of RoomTypeCode. Example:
        /// "R1|O9|2|0^R2|O9|1|1|..." sends O9.
        /// </summary>
        private string CheckRatesRQ(CheckRatesRQ CheckRequest)
        {
            return new StringBuilder()
                    .Append("<?xml version=\"1.0\"?>")
                    .Append("<Request>")
                    .Append("<Head>")
                    .Append("<Username>" + _userName + "</Username>")
                    .Append("<Password>" + _password + "</Password>")
                    .Append("<RequestType>HotelPolicies</RequestType>")
                    .Append("</Head>")
                    .Append("<Body>")
                    .Append("<OptionId>" + CheckRequest.Accommodation.RoomTypeCode.Split('^')[0].Split('|')[1] + "</OptionId>")
                    .Append("</Body>")
                    .Append("</Request>").ToString();
        }

        /// <summary>
        /// Converts a HotelPolicies reply into CheckRatesRS. Status stays "Fail" unless
        /// Response/Body parses. Supplier policies become dated penalties shifted by the agent's
        /// prepayment deadline, with a free window added before the first one. Runs of equal
        /// amounts are merged, then the cached room list from Price is updated with these policies
        /// and the real cancellation deadline.
        /// </summary>
        private string CheckRatesRS(string PreBookingRS, CheckRatesRQ CheckRatesRequest)
        {
            string result = string.Empty;
            try
            {
                if (CheckRatesRequest.GeneralInfo.RequestedCurrency != "GBP" && CheckRatesRequest.GeneralInfo.RequestedCurrency != "USD" && CheckRatesRequest.GeneralInfo.RequestedCurrency != "EUR" && CheckRatesRequest.GeneralInfo.RequestedCurrency != "HKD")
                    ConversionRate = CheckRatesRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;

                XmlDocument preBookRef = new XmlDocument();
                preBookRef.LoadXml(PreBookingRS);
                CheckRatesRS response = new CheckRatesRS();
                response.TraceId = this.traceid;
                response.Status = "Fail";
                XmlNode preBookNode = preBookRef.SelectSingleNode("Response/Body");

                if (preBookNode != null)
                {
                    try
                    {
                        // TotalAmount is converted and rounded to 2 places, while totalAmount
                        // keeps the raw supplier value for the penalty math and the price
                        // comparison below.
                        response.TotalAmount = Math.Round(Convert.ToDecimal(preBookNode.SelectSingleNode("TotalPrice").InnerText) * ConversionRate, 2).ToString();
                        string totalAmount = preBookNode.SelectSingleNode("TotalPrice").InnerText;

                        //Adding policies in checkRates section
                        CancelPenaltiesType cancelPolicies = new CancelPenaltiesType();
                        XmlNodeList _policies = preBookNode.SelectNodes("Policies/Policy");

                        List<CancelPenaltyType> mergedPenalties = new List<CancelPenaltyType>();
                            List<CancelPenaltyType> policyList = new List<CancelPenaltyType>();
                            CancelPenaltyType penalty = new CancelPenaltyType();
                            AmountPercentType amount = new AmountPercentType();

                            if (_policies != null && _policies.Count > 0)
                            {
                                string supplierdeadline = string.Empty;
                                List<CancelPenaltyType> deadlinePenalties = new List<CancelPenaltyType>();
                                #region standard policies details
                                int policyCount = 0;
                                supplierdeadline = preBookNode.SelectSingleNode("CancellationDeadline").InnerText;
                                // When the supplier deadline falls today, the policy list is
                                // replaced by one full-price penalty for today only.
                                if (DateTime.Now.Date.ToString("dd-MM-yyyy") == Convert.ToDateTime(supplierdeadline).ToString("dd-MM-yyyy"))
                                {
                                    penalty = new CancelPenaltyType();
                                    amount = new AmountPercentType();
                                    amount.Amount = (Convert.ToDecimal(totalAmount) * ConversionRate);
                                    amount.BasisType = AmountPercentTypeBasisType.FlatRate;
                                    penalty.AmountPercent = amount;
                                    penalty.Start = DateTime.Now.Date;
                                    penalty.End = DateTime.Now.Date;
                                    policyList.Add(penalty);
                                }
                                else
                                {
                                    foreach (XmlNode policyNode in _policies)
                                    {
                                        penalty = new CancelPenaltyType();
                                        amount = new AmountPercentType();
                                        CancelPenaltyType deadlinePenalty = new CancelPenaltyType();
                                        deadlinePenalty.AmountPercent = new AmountPercentType();
                                        #region Deadline

                                        // Nights charges the whole converted total. Percentage
                                        // charges the total times the rounded value divided by
                                        // 100. Amount charges value times rate. Example: total
                                        // 200, rate 1, Percentage "50" gives 100. Math.Round on
                                        // decimal rounds halves to even, so 12.5 becomes 12.
                                        switch (policyNode.SelectSingleNode("Type").InnerText)
                                        {
                                            case "Nights":
                                                deadlinePenalty.AmountPercent.BasisType = AmountPercentTypeBasisType.NightsBasis;
                                                deadlinePenalty.AmountPercent.NmbrOfNights = Convert.ToInt16(policyNode.SelectSingleNode("Value").InnerText.Trim());
                                                amount.Amount = Math.Round(Convert.ToDecimal(totalAmount) * ConversionRate, 2);
                                                break;

                                            case "Percentage":
                                                deadlinePenalty.AmountPercent.Percent = Convert.ToDecimal(policyNode.SelectSingleNode("Value").InnerText);
                                                deadlinePenalty.AmountPercent.BasisType = AmountPercentTypeBasisType.Percent;
                                                amount.Amount = Math.Round(Convert.ToDecimal(totalAmount) * ConversionRate, 2) * Math.Round(Convert.ToDecimal(policyNode.SelectSingleNode("Value").InnerText)) / 100;
                                                break;

                                            case "Amount":
                                                deadlinePenalty.AmountPercent.Amount = Convert.ToDecimal(policyNode.SelectSingleNode("Value").InnerText) * ConversionRate;
                                                deadlinePenalty.AmountPercent.BasisType = AmountPercentTypeBasisType.FlatRate;
                                                amount.Amount = Convert.ToDecimal(policyNode.SelectSingleNode("Value").InnerText) * ConversionRate;
                                                break;
                                        }

                                        if (string.IsNullOrEmpty(supplierdeadline))
                                            supplierdeadline = preBookNode.SelectSingleNode("CancellationDeadline").InnerText;
                                        #endregion Deadline

                                        #region policyDeadLine
                                        // Each policy ends the day before the next policy's From
                                        // date, and the last one ends at check-in. Example:
                                        // policies starting on days D1 and D2 give the first an
                                        // end of D2 minus one day.
                                        DateTime policyEndDate = CheckRatesRequest.StayDateRange.Start;
                                        if (_policies.Count > 0)
                                        {
                                            if ((policyCount) != _policies.Count - 1)
                                            {
                                                DateTime tempDate = Convert.ToDateTime(_policies[policyCount + 1].SelectSingleNode("From").InnerText);
                                                policyEndDate = tempDate.AddDays(-1);
                                            }
                                        }
                                        #endregion

                                        amount.BasisType = AmountPercentTypeBasisType.FlatRate;
                                        penalty.AmountPercent = amount;
                                        // Start and end move earlier by the agent's
                                        // PrePaymentDeadline days, but never before today.
                                        // Example: with a 2-day deadline, a From 5 days ahead
                                        // starts 3 days ahead, while a From 1 day ahead starts
                                        // today.
                                        penalty.Start = Convert.ToDateTime(policyNode.SelectSingleNode("From").InnerText).AddDays(-CheckRatesRequest.Agent.PrePaymentDeadline) < System.DateTime.Now.Date ? System.DateTime.Now.Date : Convert.ToDateTime(policyNode.SelectSingleNode("From").InnerText).AddDays(-CheckRatesRequest.Agent.PrePaymentDeadline);
                                        penalty.End = policyEndDate.Date.AddDays(-CheckRatesRequest.Agent.PrePaymentDeadline) < System.DateTime.Now.Date ? System.DateTime.Now.Date : policyEndDate.Date.AddDays(-CheckRatesRequest.Agent.PrePaymentDeadline);
                                        policyList.Add(penalty);

                                        CancelPolicy.getCancelPolicyDeadLine(ref deadlinePenalty, CheckRatesRequest.Agent, Convert.ToDateTime(policyNode.SelectSingleNode("From").InnerText), policyEndDate, this.traceid, "Travellanda", ref deadlinePenalties);
                                        policyCount++;
                                    }
                                }

                                #region Checkrate Cancellation Date Manipulations
                                // After sorting, if the first penalty starts today or later, a
                                // zero-amount penalty is added from today to the day before it,
                                // giving a free cancellation window. policyList[0] throws when the
                                // list is empty.
                                policyList = policyList.OrderBy(o=>o.Start).ToList();
                                DateTime fDate = policyList[0].Start;
                                if (fDate >= DateTime.Now.Date)
                                {
                                    penalty = new CancelPenaltyType();
                                    amount = new AmountPercentType();
                                    amount.Amount = 0 * ConversionRate;
                                    amount.BasisType = AmountPercentTypeBasisType.FlatRate;
                                    penalty.AmountPercent = amount;
                                    penalty.Start = DateTime.Now.Date;
                                    penalty.End = policyList[0].Start.Date.AddDays(-1);
                                    policyList.Add(penalty);
                                    policyList = policyList.OrderBy(o => o.Start).ToList();
                                }

                                // Merges neighbours with equal amounts by extending the previous
                                // End. A penalty with a new amount is kept only when its Start is
                                // before its End, so a single-day penalty after the first is
                                // dropped. Example: amounts 0, 100, 100 become 0 and one 100
                                // penalty ending where the third ended.
                                for (Int32 i = 0; i < policyList.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        mergedPenalties.Add(policyList[i]);
                                    }
                                    else
                                    {
                                        if (policyList[i].AmountPercent.Amount != policyList[i - 1].AmountPercent.Amount)
                                        {
                                            if (policyList[i].Start.Date < policyList[i].End.Date)
                                            {
                                                mergedPenalties.Add(policyList[i]);
                                            }
                                        }
                                        else
                                        {
                                            mergedPenalties[mergedPenalties.Count - 1].End = policyList[i].End;
                                        }
                                    }
                                }
                                policyList.Clear();
                                policyList = mergedPenalties;
                                #endregion
                                #endregion standard policies details

                                if (policyList != null && policyList.Count > 0)
                                {
                                    // Zero-amount (free) windows are removed from the published
                                    // penalties.
                                    policyList = policyList.Where(o => o.AmountPercent.Amount != 0).ToList();
                                    cancelPolicies.CancelPenalties = policyList.ToArray();
                                }
                                else
                                { CancelPolicy.getDefaultCancelPolicy(ref cancelPolicies, this._searchRequest.Request.StayDateRange.End); }

                                // Every penalty amount is then overwritten with the full converted
                                // TotalAmount, replacing the per-type amounts computed above.
                                cancelPolicies.CancelPenalties.Where(x => x.AmountPercent != null).ToList().ForEach(x => x.AmountPercent.Amount = Convert.ToDecimal(response.TotalAmount));

                                if (!string.IsNullOrEmpty(supplierdeadline))
                                {
                                    try
                                    {
                                        // Reads the room list that Price cached, finds the chosen
                                        // room by its full RoomTypeCode, and attaches these
                                        // policies to it.
                                        string priceRs = Audit.FetchHotelXml("Rooms/ParseRS_" + this.traceid + "_" + HotelBookingEngine.HotelSource.TL.ToString(), "");
                                        HotelRoomRS htlRoomRS = Common.Deserialize<HotelRoomRS>(priceRs);
                                        for (int _rms = 0; _rms < htlRoomRS.RoomTypes.Count(); _rms++)
                                        {
                                            if (CheckRatesRequest.Accommodation.RoomTypeCode == htlRoomRS.RoomTypes[_rms].RoomTypeCode)
                                            {
                                                htlRoomRS.RoomTypes[_rms].CancelPolicies = cancelPolicies;
                                                // The last '|' part of the RoomTypeCode decodes to
                                                // "total|currency|supplierdeadline". When the
                                                // supplier's current total differs from the encoded
                                                // one, the room price becomes the new converted
                                                // total. Example: encoded 150.00, rechecked 155.00
                                                // gives TotalPrice 155.00 times the rate.
                                                if (totalAmount != EncryptDecryptData.Decode(CheckRatesRequest.Accommodation.RoomTypeCode.Split('|')[CheckRatesRequest.Accommodation.RoomTypeCode.Split('|').Length - 1]).Split('|')[0])
                                                    htlRoomRS.RoomTypes[_rms].TotalPrice = Convert.ToDecimal(response.TotalAmount);
                                                break;
                                            }
                                        }
                                        htlRoomRS.RoomTypes = htlRoomRS.RoomTypes.Select(c =>
                                        {
                                            // Only for the chosen room, the "supplierdeadline"
                                            // placeholder in the decoded tail is replaced by the
                                            // real deadline and re-encoded, so that room's
                                            // RoomTypeCode changes.
                                            c.RoomTypeCode = CheckRatesRequest.Accommodation.RoomTypeCode == c.RoomTypeCode ? c.RoomTypeCode.Replace(c.RoomTypeCode.Split('|')[c.RoomTypeCode.Split('|').Length - 1], EncryptDecryptData.Encode(EncryptDecryptData.Decode(c.RoomTypeCode.Split('|')[c.RoomTypeCode.Split('|').Length - 1]).Replace("supplierdeadline", supplierdeadline))) : c.RoomTypeCode;
                                            return c;
                                        }).ToArray();

                                        // The utf-16 declaration that Serialize adds is removed
                                        // before the updated list is saved back under the same
                                        // key.
                                        Audit.SaveXml("Rooms/ParseRS_" + this.traceid + "_" + HotelBookingEngine.HotelSource.TL.ToString(), Common.Serialize(htlRoomRS).Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", ""), "");
                                    }
                                    catch (Exception ex)
                                    {
                                        Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                                    }
                                }
                            }

                        response.CancelPolicies = cancelPolicies;
                        try
                        {
                            XmlNodeList infoNodeList = preBookNode.SelectNodes("Restrictions/Restriction");
                            if (infoNodeList != null && infoNodeList.Count > 0)
                            {
                                foreach (XmlNode infoNode in infoNodeList)
                                {
                                    // Restrictions and then alerts are joined into ImportantInfo
                                    // with "</br>" between entries.
                                    response.ImportantInfo += (!string.IsNullOrEmpty(response.ImportantInfo) ? "</br>" : "") + infoNode.InnerText;
                                }
                            }
                            infoNodeList = preBookNode.SelectNodes("Alerts/Alert");
                            if (infoNodeList != null && infoNodeList.Count > 0)
                            {
                                foreach (XmlNode infoNode in infoNodeList)
                                {
                                    response.ImportantInfo += (!string.IsNullOrEmpty(response.ImportantInfo) ? "</br>" : "") + infoNode.InnerText;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                        }

                        // Success is set only after the price and policies were processed; any
                        // exception in between sets Status to the exception message.
                        response.Status = "Success";
                    }
                    catch (Exception ex)
                    {
                        response.Status = ex.Message;
                        Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
                    }
                }
                result = Common.Serialize(response);
            }
            catch (Exception ex)
            {
                result = ex.Message;
                Audit.Add(this.traceid, Core.EventType.CheckRates.ToString(), ex.Message, ex.ToString(), "Travellanda", false, "", "", 0, 0);
            }
            return result;
        }

        /// <summary>
        /// Builds and sends a HotelBooking request and returns a serialized HotelBookRS, or an
        /// empty string when nothing was parsed. The reply is saved and booking logs are copied
        /// whatever the outcome. The status flag from GetBookingRS is stored with the booking
        /// detail.
        /// </summary>
        public string Book(HotelBookRQ BookRequest)
        {
            string response = string.Empty;
            bool status = false;
            string bookingRS = string.Empty;
            if (getCredentials(BookRequest.AgentSupplierMapping))
            {
                string bookingRQ = string.Empty;
                this.traceid = BookRequest.TraceId;
                try
                {
                    bookingRQ = GetBookingRQ(BookRequest);
                    Audit.SaveXml("TL/Booking/RQ_" + this.traceid, HideCredentials(bookingRQ), "");
                }
                catch (Exception ex)
                {
                    Audit.HotelBookingLog(traceid, Core.EventType.BookHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false);
                }

                // The supplier is called only when a request was built and the IsBookingLive
                // setting is exactly "1". Otherwise the else branch logs a failed interaction and
                // the empty reply.
                if (bookingRQ != string.Empty && ConfigurationManager.AppSettings["IsBookingLive"] == "1" && GetSupplierRS(bookingRQ, ref bookingRS))
                {
                    try
                    {                        
                        response = GetBookingRS(bookingRS, BookRequest, ref status);

                        Audit.Add(this.traceid, Core.EventType.BookHotel.ToString(), "successfull supplier interation", string.Empty, "Travellanda", true, HideCredentials(bookingRQ), bookingRS, 0, 0);

                        Audit.InsertBookingDetail(BookRequest.FileBookingId, BookRequest.TraceId, "Travellanda", BookRequest.Agent.UserName, status.ToString(), HideCredentials(bookingRQ), bookingRS, Common.Serialize(BookRequest), response, "Travellanda");
                    }
                    catch (Exception ex)
                    {
                        Audit.Add(this.traceid, Core.EventType.BookHotel.ToString(), "exception while parsing response: Exception- " + ex.Message, ex.ToString(), "Travellanda", false, HideCredentials(bookingRQ), "", 0, 0);
                        Audit.HotelBookingLog(traceid, Core.EventType.BookHotel.ToString(), "exception while parsing booking response: Exception- " + ex.Message, ex.ToString() + " | Request:-" + HideCredentials(bookingRQ), "Travellanda", false);
                    }
                }
                else
                {
                    Audit.Add(this.traceid, Core.EventType.BookHotel.ToString(), "exception while supplier booking interation", string.Empty, "Travellanda", false, HideCredentials(bookingRQ), bookingRS, 0, 0);
                    Audit.HotelBookingLog(traceid, Core.EventType.BookHotel.ToString(), "exception while supplier booking interation", "Request:-" + HideCredentials(bookingRQ) + " Response:-" + bookingRS, "Travellanda", false);
                }
                Audit.SaveXml("TL/Booking/RS_" + this.traceid, bookingRS, "");
                if (ConfigurationManager.AppSettings["IsSaveBookingLogs"] == "1")
                    Audit.CopyLogsByTraceId(this.traceid, BookRequest.FileBookingId, "TL");
            }
            else
                Audit.HotelBookingLog(traceid, Core.EventType.BookHotel.ToString(), "Credentials Not Found", string.Empty, "Travellanda", false);


            return response;
        }

        /// <summary>
        /// Builds the booking request from the RoomTypeCode packed by GetRoomRS. OptionId comes
        /// from the first entry, and room i uses entry i's RoomId, so there must be at least as
        /// many '^' entries as booked rooms, in the same order. Part 3 (NumChildren) of each entry
        /// sets how many children are sent as ChildName; any further children are sent as
        /// AdultName. All ChildName blocks follow the adults.
        /// </summary>
        public string GetBookingRQ(HotelBookRQ BookRequest)
        {
            StringBuilder bookingRQ = new StringBuilder();
            bookingRQ.Append("<?xml version='1.0'?>");
            bookingRQ.Append("<Request>");
            bookingRQ.Append("<Head>");
            bookingRQ.Append("<Username>" + _userName + "</Username>");
            bookingRQ.Append("<Password>" + _password + "</Password>");
            bookingRQ.Append("<RequestType>HotelBooking</RequestType>");
            bookingRQ.Append("</Head>");
            bookingRQ.Append("<Body>");
            string[] roomCodes = BookRequest.Accommodation.RoomTypeCode.Split('^');
            bookingRQ.Append("<OptionId>" + roomCodes[0].Split('|')[1] + "</OptionId>");
            bookingRQ.Append("<YourReference>" + BookRequest.FileBookingId + "</YourReference>");
            bookingRQ.Append("<Rooms>");
            for (int i = 0; i <= BookRequest.Rooms.Length - 1; i++)
            {
                bookingRQ.Append("<Room>");
                bookingRQ.Append("<RoomId>" + roomCodes[i].Split('|')[0] + "</RoomId>");
                bookingRQ.Append("<PaxNames>");
                for (int t = 0; t <= BookRequest.Rooms[i].Adults.Length - 1; t++)
                {
                    bookingRQ.Append("<AdultName>");
                    bookingRQ.Append("<Title>" + GetTitle(BookRequest.Rooms[i].Adults[t].Title.ToLower().Replace(".", "")) + "</Title>");
                    bookingRQ.Append("<FirstName>" + BookRequest.Rooms[i].Adults[t].FirstName + "</FirstName>");
                    bookingRQ.Append("<LastName>" + BookRequest.Rooms[i].Adults[t].LastName + "</LastName>");
                    bookingRQ.Append("</AdultName>");
                }
                if (BookRequest.Rooms[i].Childs != null && BookRequest.Rooms[i].Childs.Length != 0)
                {
                    // The counter starts at 1, so the "<=" test admits exactly NumChildren
                    // children. Example: NumChildren "1" with two children sends the first as
                    // ChildName and the second as AdultName.
                    int noOfChildrenMakingAdults = 1;
                    StringBuilder childs = new StringBuilder();
                    for (int j = 0; j <= BookRequest.Rooms[i].Childs.Length - 1; j++)
                    {
                        if (Convert.ToInt32(roomCodes[i].Split('|')[3]) > 0 && noOfChildrenMakingAdults <= Convert.ToInt32(roomCodes[i].Split('|')[3]))
                        {
                            childs.Append("<ChildName>");
                            childs.Append("<FirstName>" + BookRequest.Rooms[i].Childs[j].FirstName + "</FirstName>");
                            childs.Append("<LastName>" + BookRequest.Rooms[i].Childs[j].LastName + "</LastName>");
                            childs.Append("</ChildName>");

                            noOfChildrenMakingAdults++;
                        }
                        else
                        {
                            bookingRQ.Append("<AdultName>");
                            bookingRQ.Append("<Title>" + GetTitle(BookRequest.Rooms[i].Childs[j].Title.ToLower().Replace(".", "")) + "</Title>");
                            bookingRQ.Append("<FirstName>" + BookRequest.Rooms[i].Childs[j].FirstName + "</FirstName>");
                            bookingRQ.Append("<LastName>" + BookRequest.Rooms[i].Childs[j].LastName + "</LastName>");
                            bookingRQ.Append("</AdultName>");
                        }

                    }
                    bookingRQ.Append(childs.ToString());
                }
                bookingRQ.Append("</PaxNames>");
                bookingRQ.Append("</Room>");
            }
            bookingRQ.Append("</Rooms>");
            bookingRQ.Append("</Body>");
            bookingRQ.Append("</Request>");
            return bookingRQ.ToString();
        }

        /// <summary>
        /// Parses the booking reply into HotelBookRS. Only a BookingStatus of "Confirmed" sets
        /// status true, Status "Success" and the supplier reference. An empty reply leaves the
        /// document empty and returns "Fail". A missing BookingStatus element throws, and the outer
        /// catch returns the message.
        /// </summary>
        private string GetBookingRS(string BookingRS, HotelBookRQ BookingRQ, ref bool status)
        {
            string response = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                if (!string.IsNullOrEmpty(BookingRS))
                    doc.LoadXml(BookingRS);

                HotelBookRS hBookRes = new HotelBookRS();
                XmlNode hotelBook = doc.SelectSingleNode("Response/Body/HotelBooking");
                hBookRes.FileBookingId = BookingRQ.FileBookingId;


                hBookRes.Status = "Fail";
                if (hotelBook != null && hotelBook["BookingStatus"].InnerText == "Confirmed")
                {

                    try
                    {
                        hBookRes.SupplierRef = hotelBook["BookingReference"].InnerText;
                        status = true;
                        hBookRes.Status = "Success";
                    }
                    catch (Exception ex)
                    {
                        hBookRes.Status = ex.Message;
                        Audit.HotelBookingLog(this.traceid, Core.EventType.BookHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false);

                    }
                }
                response = Common.Serialize(hBookRes);
            }
            catch (Exception ex)
            {
                response = ex.Message;
                Audit.HotelBookingLog(this.traceid, Core.EventType.BookHotel.ToString(), ex.Message, ex.ToString(), "Travellanda", false);
            }

            return response;
        }
        #endregion Book

        /// <summary>
        /// Fills _userName and _password by reference through the shared Credentials lookup. The
        /// b2bAccount value is requested but discarded.
        /// </summary>
        private bool getCredentials(List<AgentSupplierMapping> AgentSupplierMapping)
        {
            string b2bAccount = string.Empty;
            return Credentials.getCredentials(AgentSupplierMapping, ref _userName, ref _password, ref b2bAccount, this.traceid, "LAN", true);
        }


        /// <summary>
        /// Encodes "total|currency|supplierdeadline". The literal "supplierdeadline" is later
        /// replaced in CheckRatesRS with the supplier's cancellation deadline.
        /// </summary>
        private string GetInfo(string total, string currency)
        {
            return HotelBookingEngine.EncryptDecryptData.Encode(total + "|" + currency + "|supplierdeadline");
        }

        /// <summary>
        /// Masks the content of each Password element before logging. The non-greedy Singleline
        /// pattern handles multi-line values and several elements in one string. Null or empty
        /// input is returned unchanged. Example: "&lt;Password&gt;abc&lt;/Password&gt;" becomes
        /// "&lt;Password&gt;****&lt;/Password&gt;".
        /// </summary>
        private static string HideCredentials(string requestXml)
        {
            if (string.IsNullOrEmpty(requestXml))
                return requestXml;
            return Regex.Replace(requestXml, "<Password>.*?</Password>", "<Password>****</Password>", RegexOptions.Singleline);
        }
        
    }
}
