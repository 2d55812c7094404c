// Stand-in for the SpeedLine external source port (a POS server): TLS with a client certificate, one
// XML message in and one reply out, after which it closes the connection. Orders are numbered; the menu
// and the default quoted times come from its data file (speedline-data.xml), read at start; the data
// folder's speedline-quoted-times.xml (a StoreInfoResponseMessage), where present, gives the quoted times.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PosHosts
{
    class SpeedLineHost
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly XElement data;
        private int lastOrder;

        public SpeedLineHost(int port, string certificateFile, string dataFile)
        {
            data = XElement.Load(dataFile);
            listener = new TcpListener(IPAddress.Loopback, port);
            certificate = new X509Certificate2(certificateFile);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Answer(client));
                }
            }) { IsBackground = true }.Start();
        }

        private void Answer(TcpClient client)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream(), false, (s, cert, chain, errors) => cert != null))
                {
                    ssl.AuthenticateAsServer(certificate, true, SslProtocols.Tls12, false);
                    var text = new StringBuilder();
                    var buffer = new byte[4096];
                    XElement message = null;
                    while (message == null)
                    {
                        var read = ssl.Read(buffer, 0, buffer.Length);
                        if (read == 0)
                            return;
                        text.Append(Encoding.UTF8.GetString(buffer, 0, read));
                        try { message = XElement.Parse(text.ToString()); } catch (Exception) { }
                    }
                    Program.Record("speedline", message.Name.LocalName + ".xml", text.ToString());
                    var reply = Encoding.UTF8.GetBytes(Reply(message).ToString());
                    ssl.Write(reply, 0, reply.Length);
                    ssl.Flush();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        private XElement Reply(XElement message)
        {
            var file = Path.Combine(Program.Data, "speedline-quoted-times.xml");
            switch (message.Name.LocalName)
            {
                case "MenuInfoRequestMessage":
                    return data.Element("MenuInfoResponseMessage");
                case "StoreInfoRequestMessage":
                    return File.Exists(file) ? XElement.Load(file) : data.Element("StoreInfoResponseMessage");
                default:
                    return new XElement("OrderResponseMessage", new XElement("OrderID", Interlocked.Increment(ref lastOrder)));
            }
        }
    }
}
