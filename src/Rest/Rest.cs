/*
 * Sends HTTP requests to a remote service and builds its endpoint URLs. Each GetResponse overload
 * builds an HttpWebRequest through the CreateRequest chain, or a WebClient for form posts. It
 * applies the proxy from ThisAddIn's reg_proxy fields, the caller's Header entries and an optional
 * UTF-8 body, then returns the response text. Failures after the request object exists are caught
 * and logged through Globals.ThisAddIn.Log together with the proxy settings. What comes back on
 * failure differs by overload, so a returned string can be either a body or an error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

namespace Rest
{
     /// <summary>
     /// Ordered request headers: _hsheader maps each name to its value and _name keeps the names in
     /// insertion order, so index i means the i-th header added. For example, after Add("A","1")
     /// and Add("B","2"), HeaderName(1) is "B" and HeaderValue(1) is "2".
     /// </summary>
     class Header
    {
        public int _count;

        private System.Collections.Hashtable _hsheader;
        private System.Collections.Generic.List<string> _name;
        public Header()
        {
            _hsheader = new System.Collections.Hashtable();
            _name = new System.Collections.Generic.List<string>();
        }
        /// <summary>
        /// Equals _name.Count because Add fills both collections.
        /// </summary>
        public int Count
        {
            get
            {
                return (_hsheader.Count);
            }
        }
        public string HeaderValue(int Index)
        {
            return (_hsheader[_name[Index]].ToString());
        }
        public string HeaderName(int Index)
        {
            return (_name[Index]);
        }
        /// <summary>
        /// Hashtable.Add throws ArgumentException on a name already present before _name.Add runs,
        /// so both collections keep the same length; names differing only in case are both kept.
        /// </summary>
        public void Add(string Name, string Value)
        {
            _hsheader.Add(Name, Value);
            _name.Add(Name);
        }
    }
     public class Error
     {
         public const string ErrorOnApiFetchingTime = "There is some problem with server, please contact Administrator";
     }
     /// <summary>
     /// HTTP verbs for the Method arguments of RestApi, passed unchanged to HttpWebRequest.Method
     /// or WebClient.UploadValues.
     /// </summary>
     public class Method
     {
         public const string POST = "POST";
         public const string GET = "GET";
         public const string PUT = "PUT";
         public const string DELETE = "DELETE";
     }
     public class Status
     {
         public const string Success = "success";
     }
     /// <summary>
     /// Static initializers run in source order, so serviceUrl must stay above baseUrl; otherwise
     /// baseUrl would be built from null and read just "api/".
     /// </summary>
     public class Urls
     {
         /// <summary>
         /// The service's site; the environment variable LANVERIA_SERVICE_URL points the add-in
         /// at another one, for example a stand-in on this machine.
         /// </summary>
         public static readonly string serviceUrl = Environment.GetEnvironmentVariable("LANVERIA_SERVICE_URL") ?? "https://www.booking-service.example/";
         public static readonly string baseUrl = serviceUrl + "api/";
        
         public static string calendar = baseUrl + "calendar";

         public static string appointmentSync = baseUrl + "appointmentsync";
         public static string appointmentSyncToken = appointmentSync + "?synctoken=#SyncToken";
         public static string appointmentAppIDFromExternalID = appointmentSync + "?synctoken=-998&externalid=@externalid";
         public static string appointmentSeriesMasterExceptions = appointmentSync + "?synctoken=-999&appid=@appid";
         public static string Template = baseUrl + "calendarslottext";

         public static string synckeystransactionsbaseurl = baseUrl + "synckeystransactions";
         public static string synckeystransactions = synckeystransactionsbaseurl + "?id=@externalid";

         public static string syncoutlookpluginversionurl = serviceUrl + "syncoutlookpluginversion.json";
     }
     /// <summary>
     /// Static helpers that read the proxy settings anew from ThisAddIn on every call.
     /// </summary>
     class RestApi
    {
        #region = ApplicationJson / urlencoded =


         public static string ApplicationJson = "application/json";
        #endregion
         /// <summary>
         /// Reads a response with no request body. CreateRequest runs outside the try, so a
         /// malformed Url throws to the caller instead of being logged. HTTP error statuses make
         /// GetResponse throw WebException, and the exception message is then returned in place of
         /// the body.
         /// </summary>
         public static string GetResponse(string Url, string ContentType, string Method, Header ApiHeader)
         {
             string apiResponse = string.Empty;

             HttpWebRequest request = CreateRequest(Url, ContentType, Method);
             SetHeader(request, ApiHeader);

             try
             {
                 HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                 using (StreamReader readers = new StreamReader(response.GetResponseStream()))
                 {
                     apiResponse = readers.ReadToEnd();
                 }
                 response.Close();
             }
             catch (Exception ex)
             {

                 // Message, stack trace and full exception text are logged only when
                 // reg_advancedlogging is set; otherwise just the message.
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                 + "StackTrace:" + ex.StackTrace + Environment.NewLine
                 + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi GetResponse(string Url, string ContentType, string Method, Header ApiHeader):"+ String.Format("Proxy:{0} Adress:{1} Port:{2} ", OutlookPlugin.ThisAddIn.reg_proxyisactive, OutlookPlugin.ThisAddIn.reg_proxyaddress, OutlookPlugin.ThisAddIn.reg_proxyport)+exception);

                 apiResponse = ex.Message;
             }
             return apiResponse;
         }
         /// <summary>
         /// Like the overload above, but it also returns the SyncToken response header through
         /// ResponseHeaderValue, which stays empty when it cannot be read. On failure the result is
         /// empty, unless the body was already read.
         /// </summary>
         public static string GetResponse(string Url, string ContentType, string Method, Header ApiHeader, out string ResponseHeaderValue)
         {
             ResponseHeaderValue = "";
             string apiResponse = string.Empty;

             HttpWebRequest request = CreateRequest(Url, ContentType, Method);
             SetHeader(request, ApiHeader);

             try
             {
                 HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                 using (StreamReader readers = new StreamReader(response.GetResponseStream()))
                 {
                     apiResponse = readers.ReadToEnd();
                 }
                 if (response.Headers.Keys[0] != null)
                     ResponseHeaderValue = response.Headers.GetValues("SyncToken")[0];
                 response.Close();
             }
             catch (Exception ex)
             {
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                 + "StackTrace:" + ex.StackTrace + Environment.NewLine
                 + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi GetResponse(string Url, string ContentType, string Method,Header ApiHeader, out string ResponseHeaderValue) :" + String.Format("Proxy:{0} Adress: {1} Port: {2} ", OutlookPlugin.ThisAddIn.reg_proxyisactive, OutlookPlugin.ThisAddIn.reg_proxyaddress, OutlookPlugin.ThisAddIn.reg_proxyport) + exception);
             }
             return apiResponse;
         }
         /// <summary>
         /// Posts FieldCollections through WebClient.UploadValues, which encodes them as
         /// application/x-www-form-urlencoded, and decodes the reply as UTF-8. The Header entries
         /// are copied onto the client first.
         /// </summary>
         public static string GetResponse(string Url, string Method, Header ApiHeader, System.Collections.Specialized.NameValueCollection FieldCollections)
         {
             byte[] response = null;

             using (System.Net.WebClient web = new System.Net.WebClient())
             {
                 for (int i = 0; i <= ApiHeader.Count - 1; i++)
                 {
                     web.Headers.Add(ApiHeader.HeaderName(i), ApiHeader.HeaderValue(i));
                 }

                 try
                 {
                     if (OutlookPlugin.ThisAddIn.reg_proxyisactive && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyaddress) && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyport))
                         web.Proxy = new WebProxy(OutlookPlugin.ThisAddIn.reg_proxyaddress + ":" + OutlookPlugin.ThisAddIn.reg_proxyport);
                     response = web.UploadValues(Url, Method, FieldCollections);
                 }
                 catch (System.Net.WebException eu)
                 {
                     // The log reads fields 0, 5, 1 and 6 by position, so FieldCollections needs
                     // at least seven entries, or this line throws out of the catch.
                     OutlookPlugin.Globals.ThisAddIn.Log.LogMessage(String.Format("Error (WebExeption) CalendarSync for Appointment:{0} Calendarid:{1} Start:{2} Description:{3} URL:{4}", FieldCollections[0], FieldCollections[5], FieldCollections[1], FieldCollections[6], Url));
                     var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + eu.Message + Environment.NewLine
                    + "StackTrace:" + eu.StackTrace + Environment.NewLine
                    + "Exception:" + eu.ToString() : eu.Message;
                     OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi GetResponse WebException(string Url, string Method, Header ApiHeader, NameValueCollection FieldCollections) :" + String.Format("Proxy:{0} Adress:{1} Port:{2} ", OutlookPlugin.ThisAddIn.reg_proxyisactive, OutlookPlugin.ThisAddIn.reg_proxyaddress, OutlookPlugin.ThisAddIn.reg_proxyport) + exception);
                     // When the server sent a reply, the result is that reply's Error header,
                     // which is null if the header is absent; with no reply, for example on a
                     // timeout, it is the exception message.
                     return eu.Response != null ? eu.Response.Headers["Error"] : eu.Message;
                 }
                 catch (System.Exception e)
                 {
                     OutlookPlugin.Globals.ThisAddIn.Log.LogMessage(String.Format("Error (Exeption) CalendarSync for Appointment:{0} Calendarid:{1} Start:{2} Description:{3} URL:{4}", FieldCollections[0], FieldCollections[5], FieldCollections[1], FieldCollections[6], Url));
                     var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + e.Message + Environment.NewLine
                 + "StackTrace:" + e.StackTrace + Environment.NewLine
                 + "Exception:" + e.ToString() : e.Message;
                     OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi GetResponse Exception (string Url, string Method, Header ApiHeader, NameValueCollection FieldCollections):" + String.Format("Proxy:{0} Adress:{1} Port:{2} ", OutlookPlugin.ThisAddIn.reg_proxyisactive, OutlookPlugin.ThisAddIn.reg_proxyaddress, OutlookPlugin.ThisAddIn.reg_proxyport) + exception);
                     // Any other failure returns the whole exception text, stack trace included,
                     // in place of a body.
                     return e.ToString();
                 }
             }
             // UTF-8 decoding is used here, as the request-body methods below encode with UTF-8.
             return System.Text.Encoding.UTF8.GetString(response);
         }
    

         /// <summary>
         /// Sends Data as the body with headers. The arguments reach CreateRequest as (Url,
         /// ContentType, Method), whose parameters are named (Url, Method, ContentType), and that
         /// overload passes them on by position to one named (Url, ContentType, Method). The two
         /// swaps cancel, so reordering only one signature would put the verb into Content-Type. On
         /// failure an empty string is returned.
         /// </summary>
         public static string GetResponse(string Url, string ContentType, string Method, Header ApiHeader, string Data)
         {
             string apiResponse = string.Empty;

             HttpWebRequest request = CreateRequest(Url, ContentType, Method, Data, ApiHeader);
             try
             {
                 HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                 using (StreamReader readers = new StreamReader(response.GetResponseStream()))
                 {
                     apiResponse = readers.ReadToEnd();
                 }
                 response.Close();
             }
             catch (Exception ex)
             {
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                  + "StackTrace:" + ex.StackTrace + Environment.NewLine
                  + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi GetResponse(string Url, string ContentType, string Method, Header ApiHeader, string Data) :" + String.Format("Proxy:{0} Adress:{1} Port:{2} ", OutlookPlugin.ThisAddIn.reg_proxyisactive, OutlookPlugin.ThisAddIn.reg_proxyaddress, OutlookPlugin.ThisAddIn.reg_proxyport) + exception);
             }
             return apiResponse;
         }
         /// <summary>
         /// Same as above but without custom headers, and it relies on the same pair of cancelling
         /// swaps; the private CreateRequest it uses always writes a body, so an empty Data sends
         /// ContentLength 0.
         /// </summary>
         public static string GetResponse(string Url, string ContentType, string Method, string Data)
         {
             string apiResponse = string.Empty;

             HttpWebRequest request = CreateRequest(Url, ContentType, Method, Data);
             try
             {
                 HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                 using (StreamReader readers = new StreamReader(response.GetResponseStream()))
                 {
                     apiResponse = readers.ReadToEnd();
                 }
                 response.Close();
             }
             catch (Exception ex)
             {
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                    + "StackTrace:" + ex.StackTrace + Environment.NewLine
                    + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi GetResponse(string Url, string ContentType, string Method, string Data) :"+ String.Format("Proxy:{0} Adress:{1} Port:{2} ", OutlookPlugin.ThisAddIn.reg_proxyisactive, OutlookPlugin.ThisAddIn.reg_proxyaddress, OutlookPlugin.ThisAddIn.reg_proxyport) + exception);

             }
             return apiResponse;
         }
         private static HttpWebRequest SetContentType(HttpWebRequest request, string ContentType)
         {
             return request;
         }
         /// <summary>
         /// Headers must be added before the request stream or response is obtained; after that,
         /// HttpWebRequest rejects header changes.
         /// </summary>
         private static HttpWebRequest SetHeader(HttpWebRequest request, Header ApiHeader)
         {
             for (int i = 0; i <= ApiHeader.Count - 1; i++)
             {
                 request.Headers.Add(ApiHeader.HeaderName(i), ApiHeader.HeaderValue(i));
             }
             return request;
         }
         private static HttpWebRequest SetHeader(HttpWebRequest request, string HeaderName, string HeaderValue)
         {
             request.Headers.Add(HeaderName, HeaderValue);
             return request;
         }
         /// <summary>
         /// Sets the headers before writing the body because obtaining the request stream fixes
         /// them. An empty or null Data writes no body. Any failure is logged, and the request is
         /// returned as far as it got.
         /// </summary>
         public static HttpWebRequest CreateRequest(string Url, string Method, string ContentType, string Data, Header ApiHeader)
         {
             HttpWebRequest request = CreateRequest(Url, Method, ContentType);
             try
             {
                 if (OutlookPlugin.ThisAddIn.reg_proxyisactive && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyaddress) && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyport))
                     request.Proxy = new WebProxy(OutlookPlugin.ThisAddIn.reg_proxyaddress + ":" + OutlookPlugin.ThisAddIn.reg_proxyport);

                 SetHeader(request, ApiHeader);
                 if (!string.IsNullOrEmpty(Data))
                 {
                     // ContentLength counts bytes, not characters: a Data of "é" is one character
                     // but two UTF-8 bytes, so the length is 2.
                     byte[] DataBytes = Encoding.UTF8.GetBytes(Data);
                     request.ContentLength = DataBytes.Length;
                     var RequestStream = request.GetRequestStream();
                     RequestStream.Write(DataBytes, 0, DataBytes.Length);
                     RequestStream.Close();
                 }

                 return request;
             }
             catch (Exception ex)
             {
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                 + "StackTrace:" + ex.StackTrace + Environment.NewLine
                 + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi CreateRequest :" + exception);

                 return request;
             }
         }
         /// <summary>
         /// Always writes Data as the body; a null Data makes GetBytes throw, which is logged, and
         /// the request is returned without a body.
         /// </summary>
         private static HttpWebRequest CreateRequest(string Url, string Method, string ContentType, string Data)
         {
             HttpWebRequest request = CreateRequest(Url, Method, ContentType);
             try
             {
                 if (OutlookPlugin.ThisAddIn.reg_proxyisactive && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyaddress) && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyport))
                     request.Proxy = new WebProxy(OutlookPlugin.ThisAddIn.reg_proxyaddress + ":" + OutlookPlugin.ThisAddIn.reg_proxyport);

                 byte[] DataBytes = Encoding.UTF8.GetBytes(Data);
                 request.ContentLength = DataBytes.Length;
                 var RequestStream = request.GetRequestStream();
                 RequestStream.Write(DataBytes, 0, DataBytes.Length);
                 RequestStream.Close();
                 return request;
             }
             catch (Exception ex)
             {
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                 + "StackTrace:" + ex.StackTrace + Environment.NewLine
                 + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi CreateRequest :" + exception);
                 return request;
             }
         }
         /// <summary>
         /// Base builder for the other overloads. Request creation sits outside the try, so a bad
         /// Url throws to the caller. A failure in the settings below returns the request with
         /// whatever was already set.
         /// </summary>
         private static HttpWebRequest CreateRequest(string Url, string ContentType, string Method)
         {
             HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(Url));
             try
             {
                 // Used only when the flag is set and both address and port are non-empty; for
                 // example, "proxy.local" and "8080" give "proxy.local:8080".
                 if (OutlookPlugin.ThisAddIn.reg_proxyisactive && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyaddress) && !string.IsNullOrEmpty(OutlookPlugin.ThisAddIn.reg_proxyport))
                     request.Proxy = new WebProxy(OutlookPlugin.ThisAddIn.reg_proxyaddress + ":" + OutlookPlugin.ThisAddIn.reg_proxyport);
                 request.Method = Method;
                 // 30000 ms is 30 seconds, applied to both GetResponse and GetRequestStream.
                 request.Timeout = 30000;
                 request.ContentType = ContentType;
                 // Only URLs containing "&appointmentidnew" get ContentLength 0 here; other URLs
                 // get a length only if a body is written later.
                 if (Url.Contains("&appointmentidnew"))
                 {
                     request.ContentLength = 0;
                 }
                 request.Credentials = CredentialCache.DefaultCredentials;
                 return request;
             }
             catch (Exception ex)
             {
                 var exception = OutlookPlugin.ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine
                                     + "StackTrace:" + ex.StackTrace + Environment.NewLine
                                     + "Exception:" + ex.ToString() : ex.Message;
                 OutlookPlugin.Globals.ThisAddIn.Log.LogMessage("Error in CalendarSync.Framework.BL.RestApi CreateRequest :"+exception);
                 return request;
             }
         }
     }
}
