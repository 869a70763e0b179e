/*
 * Sets up the server once for the Travellanda collection and sends default-proxy web requests to
 * it, so connector calls reach it without further setup.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Travellenda.Tests
{
    /// <summary>
    /// Starts the Travellanda stand-in of stubs/ in the test run on a free loopback port, points the HTTP proxy
    /// setting at it, and clears the tests' Audit folder.
    /// </summary>
    [CollectionDefinition("Travellanda")]
    public class StandInFixture : ICollectionFixture<StandInFixture>
    {
        /// <summary>
        /// It is deleted at startup, so Log returns only this run's lines.
        /// </summary>
        public static readonly string AuditFolder = Path.Combine(AppContext.BaseDirectory, "TestAudit");

        public StandInFixture()
        {
            if (Directory.Exists(AuditFolder))
                Directory.Delete(AuditFolder, true);
            // Port 0 lets the OS pick a free port; the listener is then stopped so the server can
            // take the port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://127.0.0.1:" + port;
            // The entry point keeps running until the server exits, so it runs on the thread pool
            // while the constructor goes on.
            Task.Run(() => typeof(global::Travellanda.TravellandaApi).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--urls", url } }));
            WebRequest.DefaultWebProxy = new WebProxy(url);
            // Up to 100 tries, 100 ms apart, about ten seconds in all, before startup fails.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The Travellanda stand-in did not start at " + url);
        }

        public static string Log()
        {
            string log = Path.Combine(AuditFolder, "Log.txt");
            // Before anything is logged this gives an empty string, so a saved length of 0 is
            // valid.
            return File.Exists(log) ? File.ReadAllText(log) : string.Empty;
        }
    }
}
