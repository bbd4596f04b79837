// Stand-in for the lanveRia booking service, which can't be had here: a small HTTP server on
// 127.0.0.1 that does the service's work in memory for the calls the add-in makes. Its data comes
// from a seed file: the account's key pair, calendars, placeholder templates, the add-in's changelog
// and the bookings. A write that carries no "fromsyncplugin" field is a change made on the service's
// side (a web booking) and enters the sync feed; the add-in's own writes are stored, not fed back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookingService
{
    public class BookingServer
    {
        // The form fields of the add-in's writes and the booking fields they set. Other fields
        // named like a booking field (LastName, ...) set that field as they are.
        private static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
        {
            { "appointmentid", "ExternalID" }, { "start", "StartDateTime" }, { "end", "EndDateTime" },
            { "calendarid", "CalendarID" }, { "summary", "SummaryCalDav" }, { "description", "Notes" },
            { "location", "Location" }, { "recurrencerule", "RecurrenceRule" },
            { "recurrenceparentid", "RecurrenceParentID" }, { "recurrenceid", "RecurrenceID" }, { "status", "Status" },
        };
        private static readonly string[] Numbers = { "CalendarID", "RecurrenceParentID" };

        private readonly object sync = new object();
        private readonly string seedFile;
        private readonly HttpListener listener = new HttpListener();
        private JObject seed;
        private List<Booking> bookings;
        private List<JObject> transactions;
        private long token;
        private int nextId;

        private class Booking
        {
            public JObject Data;
            public long Token;
            public bool FromPlugin;

            public string this[string field] { get { return (string)Data[field]; } }
        }

        public BookingServer(string seedFile)
        {
            this.seedFile = seedFile;
            Load();
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: BookingService.exe PORT [SEEDFILE]");
                return;
            }
            string seedFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            new BookingServer(seedFile).Start(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Reads the seed file: the data the service starts with. Every booking is a change after token 1.</summary>
        public void Load()
        {
            lock (sync)
            {
                seed = JObject.Parse(File.ReadAllText(seedFile));
                token = 1;
                transactions = new List<JObject>();
                bookings = seed["bookings"].Select(data => new Booking { Data = (JObject)data, Token = ++token }).ToList();
                bookings.ForEach(b => b.Data["SyncStatus"] = "I");
                nextId = bookings.Select(b => (int)Number(b["ID"])).DefaultIfEmpty(1000).Max();
            }
        }

        public void Start(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Booking service stand-in listening on http://127.0.0.1:" + port + "/");
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    lock (sync)
                        Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR " + ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            NameValueCollection query = request.QueryString;
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            Console.WriteLine("{0} {1}{2}", request.HttpMethod, request.Url.PathAndQuery, form.Count > 0 ? " " + string.Join(" ", form.AllKeys.Select(k => k + "=" + form[k])) : "");
            if (path == "/syncoutlookpluginversion.json")
            {
                Json(response, new JObject { { "changelog", seed["changelog"] } });
                return;
            }
            if (!Signed(request))
            {
                Answer(response, 401, "", "The keys were refused.");
                return;
            }
            switch (request.HttpMethod + " " + path)
            {
                case "GET /api/calendar":
                    Json(response, seed["calendars"]);
                    break;
                case "GET /api/calendarslottext":
                    Json(response, seed["placeholders"]);
                    break;
                case "GET /api/appointmentsync":
                    response.AddHeader("SyncToken", token.ToString());
                    Json(response, new JArray(Feed(query).Select(b => b.Data)));
                    break;
                case "POST /api/appointmentsync":
                case "PUT /api/appointmentsync":
                case "DELETE /api/appointmentsync":
                    Write(request.HttpMethod, form, response);
                    break;
                case "GET /api/synckeystransactions":
                    Json(response, new JArray(transactions.Where(t => (string)t["ExternalID"] == query["id"] || ((string)t["ExternalID"]).StartsWith(query["id"] + "_"))));
                    break;
                case "POST /api/synckeystransactions":
                    transactions.Add(Transaction(form));
                    Answer(response, 200, transactions.Count.ToString(), "OK");
                    break;
                default:
                    response.StatusCode = 404;
                    break;
            }
        }

        /// <summary>The headers carry the seed's public key and the HMAC-SHA256 of the salt under its private key.</summary>
        private bool Signed(HttpListenerRequest request)
        {
            string salt = request.Headers["salt"] ?? "";
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)seed["privatekey"])))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(salt)));
                return request.Headers["publickey"] == (string)seed["publickey"] && request.Headers["signature"] == signature;
            }
        }

        /// <summary>
        /// synctoken=-998: the bookings with the ExternalID; -999: the series appid and its
        /// exceptions; else the service-side changes after the token.
        /// </summary>
        private IEnumerable<Booking> Feed(NameValueCollection query)
        {
            long after = long.Parse(query["synctoken"]);
            if (after == -998)
                return bookings.Where(b => b["ExternalID"] == query["externalid"] && b["SyncStatus"] != "D");
            if (after == -999)
                return bookings.Where(b => b["ID"] == query["appid"] || b["RecurrenceParentID"] == query["appid"]);
            return bookings.Where(b => b.Token > after && !b.FromPlugin);
        }

        private void Write(string method, NameValueCollection form, HttpListenerResponse response)
        {
            string id = form["appointmentid"];
            Booking booking = bookings.FirstOrDefault(b => b["ExternalID"] == id && b["SyncStatus"] != "D");
            // An occurrence of a series is named "<series>_<original start, yyyyMMddTHHmmssZ>".
            Booking series = id.Length > 17 && id[id.Length - 17] == '_' ? bookings.FirstOrDefault(b => b["ExternalID"] == id.Substring(0, id.Length - 17) && b["SyncStatus"] != "D") : null;
            if (method == "DELETE" && booking == null && series != null)
            {
                // Deleting an occurrence that has no exception yet makes a deleted one.
                booking = new Booking { Data = new JObject { { "ID", (++nextId).ToString() }, { "ExternalID", id }, { "CalendarID", series.Data["CalendarID"] }, { "RecurrenceParentID", Number(series["ID"]) }, { "RecurrenceID", id.Substring(id.Length - 16) } } };
                bookings.Add(booking);
            }
            if (method == "POST" && booking != null)
            {
                Answer(response, 400, "", string.Format("Appointment with the ID {0} already exists! Use PUT verb to update an existing appointment.", id));
                return;
            }
            if (method != "POST" && booking == null)
            {
                // The add-in retries such a PUT as a POST.
                Answer(response, method == "PUT" ? 200 : 404, "", string.Format("ID {0} does not exist!", id));
                return;
            }
            if (booking == null)
            {
                booking = new Booking { Data = new JObject { { "ID", (++nextId).ToString() }, { "BookingTypeOriginal", "CalDavSync" } } };
                bookings.Add(booking);
            }
            if (method != "DELETE")
            {
                foreach (string key in form.AllKeys.Where(k => Fields.ContainsKey(k) || char.IsUpper(k[0])))
                {
                    string field = Fields.ContainsKey(key) ? Fields[key] : key;
                    booking.Data[field] = Numbers.Contains(field) ? (JToken)Number(form[key]) : form[key];
                }
            }
            booking.Data["SyncStatus"] = method == "POST" ? "I" : method == "PUT" ? "U" : "D";
            booking.FromPlugin = form["fromsyncplugin"] != null;
            booking.Token = ++token;
            Answer(response, 200, booking["ID"], "OK");
        }

        private JObject Transaction(NameValueCollection form)
        {
            return new JObject
            {
                { "ExternalID", form["externalid"] }, { "AppCalendarID", Number(form["appcalendarid"]) },
                { "StartDateTimeUTC", form["startutc"] }, { "EndDateTimeUTC", form["endutc"] }, { "TimeStamp", DateTime.Now },
            };
        }

        private static long Number(string text)
        {
            long number;
            return long.TryParse(text, out number) ? number : 0;
        }

        private static void Json(HttpListenerResponse response, JToken body)
        {
            response.ContentType = "application/json";
            Body(response, body.ToString(Formatting.None));
        }

        /// <summary>The service's XML answer to a write; a refused one also travels in the Error header.</summary>
        private static void Answer(HttpListenerResponse response, int status, string id, string message)
        {
            string xml = string.Format("<response><id>{0}</id><status>{1}</status><statusmsg>{2}</statusmsg></response>", id, status, message);
            if (status == 400)
                xml = string.Format("<response><status>{0}</status><statusmsg>{1}</statusmsg><request></request></response>", status, message);
            Console.WriteLine("  -> " + xml);
            response.StatusCode = status;
            if (status != 200)
                response.AddHeader("Error", xml);
            response.ContentType = "text/xml";
            Body(response, xml);
        }

        private static void Body(HttpListenerResponse response, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
