// Part of the POS stand-ins: a SOAP 1.1 endpoint on HttpListener that hands each call's wrapper element
// to the host and sends back the response wrapper it builds. Parameters are read and written with
// XmlSerializer and the project's own generated types.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PosHosts
{
    class Soap
    {
        static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<XElement, XElement> handle;
        private readonly string host;

        public Soap(string prefix, string host, Func<XElement, XElement> handle)
        {
            listener.Prefixes.Add(prefix);
            this.host = host;
            this.handle = handle;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
                body = reader.ReadToEnd();
            var call = XDocument.Parse(body).Root.Element(Envelope + "Body").Elements().First();
            Program.Record(host, call.Name.LocalName + ".xml", body);
            string answer;
            try
            {
                answer = new XElement(Envelope + "Envelope", new XElement(Envelope + "Body", handle(call))).ToString();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                answer = new XElement(Envelope + "Envelope", new XElement(Envelope + "Body", new XElement(Envelope + "Fault",
                    new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)))).ToString();
                context.Response.StatusCode = 500;
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public static T Read<T>(XElement call, string name)
        {
            var element = call.Element(call.Name.Namespace + name);
            if (element == null)
                return default(T);
            var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(name) { Namespace = call.Name.NamespaceName });
            using (var reader = element.CreateReader())
                return (T)serializer.Deserialize(reader);
        }

        public static XElement Write<T>(XElement call, string name, T value)
        {
            var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(name) { Namespace = call.Name.NamespaceName });
            var document = new XDocument();
            using (var writer = document.CreateWriter())
                serializer.Serialize(writer, value);
            return document.Root;
        }

        /// <summary>
        /// The response wrapper: the call's name + "Response", holding the given parameters.
        /// </summary>
        public static XElement Response(XElement call, params XElement[] parameters)
        {
            return new XElement(call.Name.Namespace + (call.Name.LocalName + "Response"), parameters);
        }

        /// <summary>
        /// Sends the named parameters back as they came.
        /// </summary>
        public static XElement[] Echo(XElement call, params string[] names)
        {
            return names.Select(n => call.Element(call.Name.Namespace + n)).Where(e => e != null).Select(e => new XElement(e)).ToArray();
        }
    }
}
