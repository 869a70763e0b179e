/*
 * Keeps the engine's records as files under one audit folder: XML documents cached by name in
 * subfolders, a single text log, and per-booking copies of files. SaveXml and FetchHotelXml store
 * and read a named document. InsertBookingDetail builds a Booking document with ToXml and saves it
 * through SaveXml, and CopyLogsByTraceId gathers a supplier's files into that booking's folder.
 * One static lock serializes the file reads and writes within the process.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Xml;

namespace Core
{
    /// <summary>
    /// The engine's XML cache and logs, kept as files in the folder that the setting "AuditFolder" names
    /// (relative to the program's folder; "Audit" when unset).
    /// </summary>
    public class Audit
    {
        private static readonly object fileLock = new object();

        private static string Folder
        {
            // Read on every access, so a changed setting applies to the next call; a rooted
            // setting replaces the base directory, because Path.Combine drops the parts before it.
            get { return Path.Combine(AppContext.BaseDirectory, ConfigurationManager.AppSettings["AuditFolder"] ?? "Audit"); }
        }

        private static string XmlPath(string name, string folder)
        {
            // The name may hold '/' to reach nested folders, e.g. name "B1/Booking" with folder
            // "Bookings" gives Audit/Bookings/B1/Booking.xml.
            return Path.Combine(Folder, folder, name + ".xml");
        }

        #region XML cache

        public static void SaveXml(string name, string xml, string folder)
        {
            string path = XmlPath(name, folder);
            lock (fileLock)
            {
                // Creates any missing folders on the path, so callers need not prepare them;
                // WriteAllText then replaces an earlier file of the same name.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, xml);
            }
        }

        public static string FetchHotelXml(string name, string folder)
        {
            string path = XmlPath(name, folder);
            lock (fileLock)
            {
                // A missing document reads as an empty string, not an exception, so callers test
                // for empty text.
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            }
        }

        public static bool IsExist(string name, string folder)
        {
            return File.Exists(XmlPath(name, folder));
        }

        #endregion XML cache

        #region Logs

        public static void Add(string traceId, string eventType, string message, string detail, string supplier, bool success, string request, string response, int supplierCount, int parseCount)
        {
            // Folds the counts into the message, e.g. "Search" with 12 and 10 gives "Search
            // (hotels: 12, parsed: 10)".
            WriteLog(traceId, eventType, message + " (hotels: " + supplierCount + ", parsed: " + parseCount + ")", detail, supplier, success, request, response);
        }

        public static void HotelBookingLog(string traceId, string eventType, string message, string detail, string supplier, bool success)
        {
            WriteLog(traceId, eventType, message, detail, supplier, success, string.Empty, string.Empty);
        }

        private static void WriteLog(string traceId, string eventType, string message, string detail, string supplier, bool success, string request, string response)
        {
            StringBuilder entry = new StringBuilder();
            // Each entry opens with a tab-separated line of local time, trace id, event, supplier,
            // outcome and message; detail, RQ and RS lines follow only when not empty, all
            // appended to one Log.txt.
            entry.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + traceId + "\t" + eventType + "\t" + supplier + "\t" + (success ? "Success" : "Fail") + "\t" + message);
            if (!string.IsNullOrEmpty(detail))
                entry.AppendLine(detail);
            if (!string.IsNullOrEmpty(request))
                entry.AppendLine("RQ: " + request);
            if (!string.IsNullOrEmpty(response))
                entry.AppendLine("RS: " + response);
            lock (fileLock)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Path.Combine(Folder, "Log.txt"), entry.ToString());
            }
        }

        #endregion Logs

        #region Bookings

        public static void InsertBookingDetail(string fileBookingId, string traceId, string supplier, string userName, string status, string supplierRQ, string supplierRS, string bookRQ, string bookRS, string supplierName)
        {
            string xml = ToXml("Booking", "FileBookingId", fileBookingId, "TraceId", traceId, "Supplier", supplier, "UserName", userName, "Status", status,
                "SupplierRQ", supplierRQ, "SupplierRS", supplierRS, "BookRQ", bookRQ, "BookRS", bookRS, "SupplierName", supplierName);
            SaveXml(fileBookingId + "/Booking", xml, "Bookings");
        }

        public static void CopyLogsByTraceId(string traceId, string fileBookingId, string supplier)
        {
            string source = Path.Combine(Folder, supplier);
            lock (fileLock)
            {
                if (!Directory.Exists(source))
                    return;
                // Matches files whose names contain the trace id, in every subfolder; each copy
                // keeps its relative path under Bookings/fileBookingId/supplier and overwrites an
                // earlier copy.
                foreach (string file in Directory.GetFiles(source, "*" + traceId + "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(Folder, "Bookings", fileBookingId, supplier, Path.GetRelativePath(source, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
        }

        #endregion Bookings

        public static string SerializeError(string message, string traceId)
        {
            return ToXml("Error", "TraceId", traceId, "Message", message);
        }

        private static string ToXml(string rootName, params string[] namesAndValues)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(rootName);
            doc.AppendChild(root);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                XmlElement element = doc.CreateElement(namesAndValues[i]);
                // Arguments alternate element name then text, so their count must be even; a null
                // value becomes an empty element.
                element.InnerText = namesAndValues[i + 1] ?? string.Empty;
                root.AppendChild(element);
            }
            return doc.OuterXml;
        }
    }
}
