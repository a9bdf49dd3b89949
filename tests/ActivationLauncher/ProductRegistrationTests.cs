/*
 * Runs ProductRegistration.RegisterProduct against a local HttpListener that captures the SOAP
 * request and replies with a fixed envelope. The test wraps the static CreateWebService factory so
 * the usual proxy is built and only its Url is redirected. It also switches the thread culture to
 * German. Both are restored in finally because they outlive this test. The captured body is then
 * checked field by field for order and date format, and the two strings in the reply must come
 * back as the result.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ActivationLauncher;
using Xunit;

namespace Tests.ActivationLauncher
{
    public class ProductRegistrationTests
    {
        /// <summary>
        /// Fixed reply: a ProcessRegistrationWebResult holding two strings, which RegisterProduct
        /// is expected to return as an array in the same order.
        /// </summary>
        private const string Answer =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
            "<soap:Body><ProcessRegistrationWebResponse xmlns=\"http://tempuri.org/\"><ProcessRegistrationWebResult>" +
            "<string>Registered</string><string>R-17</string></ProcessRegistrationWebResult></ProcessRegistrationWebResponse>" +
            "</soap:Body></soap:Envelope>";

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port, and stopping the listener at
            // once leaves that port for the HttpListener below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Points the service proxy at the local server (by reflection: the test project does not
        /// reference System.Web.Services).
        /// </summary>
        private static T WithUrl<T>(T service, string url)
        {
            // Url is looked up on the declared type T, so T must expose a settable Url property.
            typeof(T).GetProperty("Url").SetValue(service, url);
            return service;
        }

        [Fact]
        public void RegisterProductSendsTheFieldsInOrderWithAnInvariantDateAndGivesTheAnswer()
        {
            string url = "http://localhost:" + FreePort() + "/WebServices/ProdRegister.asmx";
            var http = new HttpListener();
            http.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            http.Start();
            string request = null;
            // Serves exactly one request on a pool thread, storing its body in request before
            // replying, so request is set once this task has finished.
            Task server = Task.Run(() =>
            {
                HttpListenerContext context = http.GetContext();
                using (var reader = new StreamReader(context.Request.InputStream))
                    request = reader.ReadToEnd();
                byte[] answer = Encoding.UTF8.GetBytes(Answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            });

            var saved = ProductRegistration.CreateWebService;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Wraps the saved factory instead of replacing it, so the proxy is built as usual
                // and only its endpoint changes.
                ProductRegistration.CreateWebService = () => WithUrl(saved(), url);
                // Under German culture 5 March 2024 would read 05.03.2024, so expecting 03/05/2024
                // shows the date is written with the invariant culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var info = new UserRegistrationInfo
                {
                    FirstName = "Ann", LastName = "Lee", Title = "Dr", Company = "Paints", Address1 = "1 Road",
                    Address2 = "Unit 2", City = "Town", State = "ST", PostalCode = "12345", Country = "DE",
                    Phone = "555", Email = null, PurchaseDate = new DateTime(2024, 3, 5),
                };

                string[] result = new ProductRegistration().RegisterProduct("24201", "1", "AUI-9", "CBO7", "REG5", info);

                // Waits up to ten seconds for the single request; false means the proxy never
                // reached the listener.
                Assert.True(server.Wait(10000));
                Assert.Equal(new[] { "Registered", "R-17" }, result);
                XElement call = XDocument.Parse(request).Descendants(XName.Get("ProcessRegistrationWeb", "http://tempuri.org/")).Single();
                // Twenty-one values in document order: an empty element follows AUI-9, the null
                // Email arrives as an empty string, another empty value follows it, and the last
                // value is "Web".
                Assert.Equal(new[]
                {
                    "24201", "1", "AUI-9", "", "CBO7", "REG5", "03/05/2024", "Ann", "Lee", "Dr", "Paints", "1 Road",
                    "Unit 2", "Town", "ST", "12345", "DE", "555", "", "", "Web"
                }, call.Elements().Select(e => e.Value).ToArray());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                ProductRegistration.CreateWebService = saved;
                http.Close();
            }
        }
    }
}
