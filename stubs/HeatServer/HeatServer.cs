// Stand-in for the service desk's SOAP web service, for tests and tries. It answers the four
// calls of the program's proxy (Connect, GetAllSchemaForObject, Search, IntegrationScheduleNow)
// on a loopback URL prefix, from HeatServerData.xml beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace HeatServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: HeatServer.exe http://127.0.0.1:8085/");
                Environment.Exit(2);
            }
            using (var server = new Server(args[0]))
            {
                server.Start();
                Console.WriteLine("Listening on " + args[0] + "; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }

    public class Server : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly XNamespace Xsd = "http://www.w3.org/2001/XMLSchema";
        static readonly XNamespace Ns = "SaaS.Services";

        readonly HttpListener listener = new HttpListener();
        readonly XElement data;
        readonly HashSet<string> sessionKeys = new HashSet<string>();
        Thread thread;

        public Server(string prefix)
        {
            data = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HeatServerData.xml"));
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            XElement body;
            try
            {
                XElement call = XDocument.Load(context.Request.InputStream).Descendants(Soap + "Body").Elements().First();
                body = new XElement(Ns + (call.Name.LocalName + "Response"), Call(call, context.Request.Url.Authority));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                body = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }
            var envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "xsi", Xsi), new XAttribute(XNamespace.Xmlns + "xsd", Xsd),
                new XElement(Soap + "Body", body));
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (var writer = new StreamWriter(context.Response.OutputStream))
            {
                writer.Write(new XDeclaration("1.0", "utf-8", null) + envelope.ToString(SaveOptions.DisableFormatting));
            }
        }

        /// <summary>
        /// The result element of one call; throws for a refused call, which is answered with a
        /// SOAP fault.
        /// </summary>
        XElement Call(XElement call, string host)
        {
            string name = call.Name.LocalName;
            var result = new XElement(Ns + (name + "Result"));
            if (name == "Connect")
            {
                XElement user = data.Element("User");
                bool valid = Arg(call, "userName") == (string)user.Attribute("name") && Arg(call, "password") == (string)user.Attribute("password") && Arg(call, "tenantId") == host;
                result.Add(new XElement(Ns + "connectionStatus", valid ? "Success" : "Failed"));
                if (valid)
                {
                    string key = Guid.NewGuid().ToString("N");
                    lock (sessionKeys)
                        sessionKeys.Add(key);
                    result.Add(new XElement(Ns + "sessionKey", key));
                }
                return result;
            }
            lock (sessionKeys)
            {
                if (!sessionKeys.Contains(Arg(call, "sessionKey")))
                    throw new InvalidOperationException("The session key is not valid.");
            }
            switch (name)
            {
                case "GetAllSchemaForObject":
                    XElement schema = data.Elements("Schema").FirstOrDefault(s => (string)s.Attribute("object") == Arg(call, "objectName"));
                    if (schema == null)
                        throw new InvalidOperationException("No object named " + Arg(call, "objectName") + ".");
                    result.Value = schema.Elements().First().ToString();
                    return result;
                case "Search":
                    XElement query = call.Element(Ns + "query");
                    string objectName = (string)query.Element(Ns + "From").Element(Ns + "Object");
                    IEnumerable<XElement> records = data.Elements("Object").Where(o => (string)o.Attribute("name") == objectName).Elements("Record");
                    XElement orderBy = query.Elements(Ns + "OrderBy").Elements().FirstOrDefault();
                    if (orderBy != null)
                    {
                        Func<XElement, string> key = r => FieldValue(r, (string)orderBy.Element(Ns + "Name"));
                        records = (string)orderBy.Element(Ns + "Direction") == "Desc" ? records.OrderByDescending(key, StringComparer.Ordinal) : records.OrderBy(key, StringComparer.Ordinal);
                    }
                    result.Add(new XElement(Ns + "status", "Success"), new XElement(Ns + "objList", records.Select(r =>
                        new XElement(Ns + "ArrayOfWebServiceBusinessObject", new XElement(Ns + "WebServiceBusinessObject", new XElement(Ns + "FieldValues", r.Elements("Field").Select(f =>
                            new XElement(Ns + "WebServiceFieldValue", new XElement(Ns + "Name", (string)f.Attribute("name")),
                                new XElement(Ns + "Value", new XAttribute(Xsi + "type", "xsd:string"), f.Value)))))))));
                    return result;
                case "IntegrationScheduleNow":
                    string integration = Arg(call, "integrationName");
                    bool known = data.Elements("Object").Where(o => (string)o.Attribute("name") == "Frs_def_integration").Elements("Record").Any(r => FieldValue(r, "Name") == integration);
                    result.Add(new XElement(Ns + "status", known ? "Success" : "Failed"));
                    if (!known)
                        result.Add(new XElement(Ns + "exceptionReason", "No integration named " + integration + "."));
                    return result;
                default:
                    throw new InvalidOperationException("Unknown call " + name + ".");
            }
        }

        static string Arg(XElement call, string name)
        {
            return (string)call.Element(Ns + name);
        }

        static string FieldValue(XElement record, string name)
        {
            return record.Elements("Field").Where(f => (string)f.Attribute("name") == name).Select(f => f.Value).FirstOrDefault();
        }
    }
}
