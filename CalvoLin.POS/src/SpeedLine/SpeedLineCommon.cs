/*
 * Sends an XML request to a SpeedLine station over TLS on a raw TCP socket and returns its text
 * reply. SendData picks a client certificate from the SpeedLine keys folder, connects to the
 * configured station and port, authenticates with TLS 1.2 and writes the XML. ReadMessage then
 * collects the reply until an "<EOF>" marker appears or the server closes the stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NLog;
using CalvoLin.Core;

namespace CalvoLin.POS.SpeedLine
{
    public class SpeedLineCommon
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public static string SendData(SpeedLineSettings settings, string xml)
        {

            if (string.IsNullOrWhiteSpace(xml))
                return null;
            // The folder must hold at least one file ending in "External Source Certificate.pfx"
            // even when settings name a certificate file, because this check runs before that
            // override is applied.
            var certificateFiles = Directory.GetFiles(@"C:\SpeedLine\Data\Keys\", "*External Source Certificate.pfx");
            if (!certificateFiles.Any())
            {
                logger.Error("No SpeedLine certificate found.  Export the External Source Certificate and make sure it's in the C:\\SpeedLine\\Data\\Keys folder.");
                    return null;
            }

            var certificateFileName = string.IsNullOrWhiteSpace(settings.CertificateFileName) ? certificateFiles.First() : settings.CertificateFileName;
            var certificate = new X509Certificate2(certificateFileName);
            var certificateCollection = new X509CertificateCollection(new X509Certificate[] { certificate });
            // A blank Station means localhost, and a port of zero or less means 12480.
            var station = string.IsNullOrWhiteSpace(settings.Station) ? "localhost" : settings.Station;
            var port = settings.PortNumber > 0 ? settings.PortNumber : 12480;
            using (var client = new TcpClient(station, port))
            // The station's certificate must be trusted by the machine, or be the certificate of
            // the External Source Certificate file itself.
            using (SslStream sslStream = new SslStream(client.GetStream(), false,
                (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None || cert.GetCertHashString() == certificate.GetCertHashString()))
            {
                SecurityHelper.EnableLatestTls();

                // The certificate's FriendlyName is used as the target host name, and the same
                // certificate is offered as the client certificate. Revocation is not checked.
                sslStream.AuthenticateAsClient(certificate.FriendlyName, certificateCollection,
                                               SslProtocols.Tls12, false);

                // The XML is written as plain UTF-8 bytes with no terminator added, and the reply
                // is read back on the same stream.
                byte[] message = Encoding.UTF8.GetBytes(xml);
                sslStream.Write(message, 0, message.Length);
                var response = ReadMessage(sslStream);
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("SpeedLine Response:");
                    logger.Trace(response);
                }
                return response;
            }
         }

        /// <summary>
        /// The returned text still contains the "&lt;EOF&gt;" marker. If the server closes the
        /// stream without sending the marker, whatever arrived is returned, which may be an empty
        /// string.
        /// </summary>
        static string ReadMessage(SslStream sslStream)
        {
            // Read the  message sent by the server.
            // The end of the message is signaled using the
            // "<EOF>" marker.
            byte[] buffer = new byte[2048];
            StringBuilder messageData = new StringBuilder();
            // Use Decoder class to convert from bytes to UTF8
            // in case a character spans two buffers.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            int bytes = -1;
            do
            {
                bytes = sslStream.Read(buffer, 0, buffer.Length);

                char[] chars = new char[decoder.GetCharCount(buffer, 0, bytes)];
                decoder.GetChars(buffer, 0, bytes, chars, 0);
                // The whole accumulated text is searched on each pass, not just the latest chunk,
                // so a marker split across two reads is still found.
                messageData.Append(chars);
                // Check for EOF or an empty message.
                if (messageData.ToString().IndexOf("<EOF>") != -1)
                {
                    break;
                }
    


            } while (bytes != 0);

            return messageData.ToString();
        }

    }
}
