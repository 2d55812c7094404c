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
    /// <summary>
    /// The SpeedLine external source port: TLS with a client certificate, one XML message in and one
    /// reply out, ending with "&lt;EOF&gt;". Orders are numbered; StoreInfo quotes the lead times in
    /// the data folder's speedline-quoted-times.txt ("stPickUp=20" a line), else 20 and 45 minutes.
    /// </summary>
    class SpeedLineHost
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private int lastOrder;

        public SpeedLineHost(int port, string certificateFile)
        {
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
                    var reply = Encoding.UTF8.GetBytes(Reply(message).ToString() + "<EOF>");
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
            switch (message.Name.LocalName)
            {
                case "MenuInfoRequestMessage":
                    return new XElement("MenuInfoResponseMessage",
                        new XElement("Category", new XElement("Name", "Pizza"),
                            new XElement("Item", new XElement("ID", "101"), new XElement("Name", "Cheese Pizza"), new XElement("Price", "10.00")),
                            new XElement("Item", new XElement("ID", "103"), new XElement("Name", "Salad"), new XElement("Price", "9.00"))));
                case "StoreInfoRequestMessage":
                    var reply = new XElement("StoreInfoResponseMessage");
                    var file = Path.Combine(Program.Data, "speedline-quoted-times.txt");
                    var times = File.Exists(file) ? File.ReadAllLines(file) : new[] { "stPickUp=20", "stDelivery=45" };
                    foreach (var line in times)
                    {
                        var parts = line.Split('=');
                        if (parts.Length == 2)
                            reply.Add(new XElement("QuotedTime", new XElement("OrderServiceType", parts[0].Trim()), new XElement("Minutes", parts[1].Trim())));
                    }
                    return reply;
                default:
                    return new XElement("OrderResponseMessage", new XElement("OrderID", Interlocked.Increment(ref lastOrder)));
            }
        }
    }
}
