/*
 * Runs the built service as a real process under mono-service and talks to it over TCP on
 * MsgCodec.PORT, as the example client does. RunningService starts the process when it is
 * constructed and stops it the way the service manager does. Client connects, retrying until the
 * service listens, and reads one message at a time, pulling in the whole payload that a byte-array
 * response announces. StartTests start their own service, while PadRequestTests share one through
 * the class fixture, so settings, the loaded signature and the connection count carry from test to
 * test. Both classes sit in one collection, so xUnit never runs them at the same time against the
 * shared port.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using NSMsgCodec;
using Xunit;

namespace SigPadService.Tests
{
    /// <summary>
    /// The built service, started by mono-service as the README starts it and stopped as a service stop.
    /// </summary>
    public sealed class RunningService : IDisposable
    {
        /// <summary>
        /// The path is relative to the working directory: the service logs beside its executable
        /// with the extension .log, and the executable is started from here.
        /// </summary>
        public const string LogFile = "SigPadService.log";
        /// <summary>
        /// This is a field initializer, so constructing the fixture starts the process. --no-daemon
        /// keeps mono-service in the foreground, so this Process is the service itself and
        /// WaitForExit follows its life.
        /// </summary>
        private readonly Process m_process = Process.Start(new ProcessStartInfo("mono-service",
            "--no-daemon -l:" + Path.GetFullPath("SigPadService.lock") + " SigPadService.exe") { UseShellExecute = false });

        /// <summary>
        /// Sends the service manager's stop; true when the process, and so Run, has ended.
        /// </summary>
        public bool Stop()
        {
            // kill with no signal sends SIGTERM, which mono-service turns into a service stop.
            // OnStop then runs Cleanup and joins the run thread before the process ends.
            Process.Start("kill", m_process.Id.ToString()).WaitForExit();
            // Waits at most 10 s; false means Run did not return in that time.
            return m_process.WaitForExit(10000);
        }

        public void Dispose()
        {
            // Tries a normal stop through OnStop first, and kills only a process still running
            // after that.
            if (!m_process.HasExited && !Stop())
            {
                m_process.Kill();
            }
        }
    }

    /// <summary>
    /// A client of the service's port.
    /// </summary>
    public sealed class Client : IDisposable
    {
        private readonly TcpClient m_client = new TcpClient();
        private readonly NetworkStream m_stream;

        public Client()
        {
            // Retries every 100 ms because the service may not be listening yet just after its
            // process starts. The filter lets attempts 0 to 99 fail quietly; the 101st failure,
            // after about 10 s, escapes the catch and fails the test.
            for (int tries = 0; !m_client.Connected; tries++)
            {
                try
                {
                    m_client.Connect("127.0.0.1", MsgCodec.PORT);
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
            m_stream = m_client.GetStream();
        }

        public void Send(byte[] request)
        {
            m_stream.Write(request, 0, request.Length);
        }

        /// <summary>
        /// What arrives within the time, with all the bytes that a "^^" header announces; empty when nothing does.
        /// </summary>
        public byte[] Receive(int waitMs = 5000)
        {
            for (int waited = 0; !m_stream.DataAvailable && waited < waitMs; waited += 20)
            {
                Thread.Sleep(20);
            }
            byte[] buffer = new byte[MsgCodec.RX_BUFFER_SIZE];
            // With no data after the wait, nothing is read and length stays 0. One Read takes
            // whatever has arrived, up to RX_BUFFER_SIZE bytes.
            int length = m_stream.DataAvailable ? m_stream.Read(buffer, 0, buffer.Length) : 0;
            string text = MsgCodec.ConvertToUnicode(buffer, length);
            // Other responses, such as GET^STRING^0^^1, can also contain ^^ but carry no payload,
            // so only byte-array responses are completed.
            if (text.StartsWith("V4.0^CLIENT_RESPONSE^GET^BYTE_ARRAY^"))
            {
                int header = text.IndexOf("^^");
                // Field 5 is the size, after V4.0, CLIENT_RESPONSE, GET, BYTE_ARRAY and the
                // instance. With ^^ at index h and size 76, reading goes on until h + 2 + 76 bytes
                // are in this one buffer, so the whole message must fit in RX_BUFFER_SIZE.
                int size = int.Parse(text.Substring(0, header).Split('^')[5]);
                while (length < header + 2 + size)
                {
                    length += m_stream.Read(buffer, length, buffer.Length - length);
                }
            }
            // Trims to the bytes read, which gives an empty array when nothing came.
            Array.Resize(ref buffer, length);
            return buffer;
        }

        public string Ask(byte[] request)
        {
            Send(request);
            return Text(Receive());
        }

        public static string Text(byte[] message)
        {
            return MsgCodec.ConvertToUnicode(message, message.Length);
        }

        public void Dispose()
        {
            m_client.Close();
        }
    }

    [Collection("Service port")]
    public class StartTests
    {
        [Fact]
        public void StartedServiceAnswersAndItsStopEndsRunWhileAClientIsConnected()
        {
            using (RunningService service = new RunningService())
            {
                using (Client client = new Client())
                {
                    // Connections reads 1 because this client is the new service's first.
                    Assert.Equal("V4.0^CLIENT_RESPONSE^GET^INTEGER^1^1^0", client.Ask(MsgCodec.GetInteger((int)SigPadInteger.Connections)));
                    // The stop must end the process while this client is still connected, so
                    // Cleanup has to make Run return even mid-session.
                    Assert.True(service.Stop());
                }
                // Once the service has stopped, nothing listens on the port.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", MsgCodec.PORT));
                Assert.Contains("Init done on local host 127.0.0.1, port 4532", File.ReadAllText(RunningService.LogFile));
            }
        }

        [Fact]
        public void InstallerNamesTheServiceAfterItsExecutable()
        {
            ServiceInstaller installer = new BELBEVIO.Simple.SimpleServiceInstaller().Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal("SigPadService", installer.ServiceName);
            // The description holds the executable's path; only the file name is checked, because
            // the directory depends on where the tests run.
            Assert.Equal("SigPadService.exe", Path.GetFileName(installer.Description));
        }
    }

    [Collection("Service port")]
    public class PadRequestTests : IClassFixture<RunningService>
    {
        private const string Response = "V4.0^CLIENT_RESPONSE^";

        /// <summary>
        /// A signature in the pad stand-in's file format: one zigzag stroke of the given number of points.
        /// </summary>
        private static byte[] Signature(int points)
        {
            // Point i is (100 + 50i, 100 or 500), alternating, so Signature(3) is "100,100 150,500
            // 200,100\n". The closing \n matches what ExportSigFile writes, so the bytes can come
            // back unchanged.
            return MsgCodec.ConvertToASCII(string.Join(" ", Enumerable.Range(0, points).Select(i => (100 + 50 * i) + "," + (100 + i % 2 * 400))) + "\n");
        }

        private static byte[] Payload(byte[] message)
        {
            // IndexOf on the decoded text equals the byte offset because the header is single-byte
            // ASCII.
            int start = Client.Text(message).IndexOf("^^") + 2;
            return message.Skip(start).ToArray();
        }

        [Fact]
        public void ClientsAreServedOneAtATimeAndCounted()
        {
            Client second;
            using (Client first = new Client())
            {
                // Resetting Connections makes the count below independent of how many clients
                // earlier tests opened.
                Assert.Equal(Response + "SET^INTEGER^1^0", first.Ask(MsgCodec.SetInteger((int)SigPadInteger.Connections, 0)));
                second = new Client();
                second.Send(MsgCodec.GetInteger((int)SigPadInteger.Connections));
                // TCP accepts the second connection, but it gets no answer while the first is
                // open, because clients are served one at a time.
                Assert.Empty(second.Receive(500));
            }
            using (second)
            {
                // Once the first client closes, the waiting request is answered, and the count
                // reads 1 for this client.
                Assert.Equal(Response + "GET^INTEGER^1^1^0", Client.Text(second.Receive()));

                second.Ask(MsgCodec.SetInteger((int)SigPadInteger.RxChars, 0));
                byte[] getRx = MsgCodec.GetInteger((int)SigPadInteger.RxChars);
                // RxChars counts the bytes received since its reset, including the GET that asks
                // for it.
                Assert.Equal(Response + "GET^INTEGER^5^" + getRx.Length + "^0", second.Ask(getRx));

                string setTx = second.Ask(MsgCodec.SetInteger((int)SigPadInteger.TxChars, 0));
                // After its reset, TxChars counts only the set's response, the one thing sent
                // since. That response is ASCII, so its text length equals its byte count.
                Assert.Equal(Response + "GET^INTEGER^6^" + setTx.Length + "^0", second.Ask(MsgCodec.GetInteger((int)SigPadInteger.TxChars)));
            }
        }

        [Fact]
        public void EventsAnswerTheirStatus()
        {
            using (Client client = new Client())
            {
                Assert.Equal(Response + "SET^EVENT^0^0", client.Ask(MsgCodec.SetEvent((int)SigPadEvent.Init)));
                Assert.Equal(Response + "SET^EVENT^1^0", client.Ask(MsgCodec.SetEvent((int)SigPadEvent.ClearTablet)));
                // An unknown event number answers status 1.
                Assert.Equal(Response + "SET^EVENT^7^1", client.Ask(MsgCodec.SetEvent(7)));
            }
        }

        [Fact]
        public void IntegersAreSetAndRead()
        {
            using (Client client = new Client())
            {
                Assert.Equal(Response + "SET^INTEGER^7^0", client.Ask(MsgCodec.SetInteger((int)SigPadInteger.TabletState, 1)));
                Assert.Equal(Response + "SET^INTEGER^9^0", client.Ask(MsgCodec.SetInteger((int)SigPadInteger.EnalbleContinuousSig, 0)));
                // Setting NumOfPoints is refused with status 1.
                Assert.Equal(Response + "SET^INTEGER^8^1", client.Ask(MsgCodec.SetInteger((int)SigPadInteger.NumOfPoints, 3)));
                // Reading TabletState answers 0 with status 1, even though the set above
                // succeeded.
                Assert.Equal(Response + "GET^INTEGER^7^0^1", client.Ask(MsgCodec.GetInteger((int)SigPadInteger.TabletState)));
            }
        }

        [Fact]
        public void SignatureLoadsAndComesBack()
        {
            using (Client client = new Client())
            {
                byte[] signature = Signature(25);
                Assert.Equal(Response + "SET^BYTE_ARRAY^0^0", client.Ask(MsgCodec.SetByteArray((int)SigPadByteArray.LegalSignature, signature)));
                Assert.Equal(Response + "GET^INTEGER^8^25^0", client.Ask(MsgCodec.GetInteger((int)SigPadInteger.NumOfPoints)));

                client.Send(MsgCodec.GetByteArray((int)SigPadByteArray.LegalSignature));
                byte[] answer = client.Receive();
                // The size field holds the signature's byte count, and the payload follows the ^^.
                Assert.StartsWith(Response + "GET^BYTE_ARRAY^0^" + signature.Length + "^0^^", Client.Text(answer));
                Assert.Equal(signature, Payload(answer));
            }
        }

        [Fact]
        public void JpegShowsTheStrokesAtTheImageSize()
        {
            using (Client client = new Client())
            {
                // Init comes first so the image checks below do not depend on what earlier tests
                // left set on the shared service.
                client.Ask(MsgCodec.SetEvent((int)SigPadEvent.Init));
                client.Ask(MsgCodec.SetByteArray((int)SigPadByteArray.LegalSignature, Signature(25)));
                client.Send(MsgCodec.GetByteArray((int)SigPadByteArray.JPEG));
                byte[] jpeg = Payload(client.Receive());

                // FF D8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
                using (Bitmap image = new Bitmap(new MemoryStream(jpeg)))
                {
                    // Scaling divides in integers: (100,100) becomes (100*500/2000, 100*150/700) =
                    // (25,21), and (150,500) becomes (37,107), whose midpoint is (31,64).
                    Assert.Equal(new Size(500, 150), image.Size);
                    Assert.True(image.GetPixel(31, 64).R < 128);     // mid first stroke, (100,100) to (150,500) of 2000 by 700
                    // No stroke comes near this corner, because strokes map to x of at least 25
                    // and y of at most 107.
                    Assert.True(image.GetPixel(2, 148).R > 200);
                }
            }
        }

        [Fact]
        public void SigningIsPushedOnlyWhileEnabled()
        {
            using (Client client = new Client())
            {
                client.Ask(MsgCodec.SetEvent((int)SigPadEvent.ClearTablet));
                client.Ask(MsgCodec.SetInteger((int)SigPadInteger.EnalbleContinuousSig, 0));
                // 30 points is more than the 20 that bring a Signing event, so only the disabled
                // setting holds the event back.
                client.Ask(MsgCodec.SetByteArray((int)SigPadByteArray.LegalSignature, Signature(30)));
                Assert.Empty(client.Receive(1000));

                // Enabling with the signature already loaded makes the service push Signing; Ask
                // has already read the set's own response, so the next message is the event.
                client.Ask(MsgCodec.SetInteger((int)SigPadInteger.EnalbleContinuousSig, 1));
                Assert.Equal("V4.0^SERVICE_COMMAND^SET^EVENT^" + (int)SigPadEvent.Signing, Client.Text(client.Receive()));
                // Turned off again so the shared service pushes no event into a later test.
                client.Ask(MsgCodec.SetInteger((int)SigPadInteger.EnalbleContinuousSig, 0));
            }
        }

        /// <summary>
        /// Malformed requests get a bare error text instead of a protocol response. Well-formed
        /// requests that the service does not serve answer status 1, and GETs of them also return
        /// empty defaults: two zeros, an empty string, or two empty strings.
        /// </summary>
        [Theory]
        [InlineData("V3.9^CLIENT_COMMAND^GET^INTEGER^1", "Invalid protocol version V3.9")]
        [InlineData("V4.0^SERVICE_COMMAND^GET^INTEGER^1", "Invalid protocol command SERVICE_COMMAND")]
        [InlineData("V4.0^CLIENT_COMMAND^PUT^INTEGER^1", "Invalid protocol get or set command PUT")]
        [InlineData("V4.0^CLIENT_COMMAND^GET^FLOAT^1", "Invalid protocol sub command FLOAT")]
        [InlineData("V4.0^CLIENT_COMMAND^SET^FLOAT^1", "V4.0^CLIENT_RESPONSE^SET^FLOAT^1^1")]
        [InlineData("V4.0^CLIENT_COMMAND^SET^INTEGER^1^x", "V4.0^CLIENT_RESPONSE^SET^INTEGER^1^")]
        [InlineData("V4.0^CLIENT_COMMAND^SET^INTEGER_ARRAY^0^2^5^x", "Invalid integer array 1")]
        [InlineData("V4.0^CLIENT_COMMAND^SET^INTEGER_ARRAY^0^2^5^6", "V4.0^CLIENT_RESPONSE^SET^INTEGER_ARRAY^0^1")]
        [InlineData("V4.0^CLIENT_COMMAND^GET^INTEGER_ARRAY^0", "V4.0^CLIENT_RESPONSE^GET^INTEGER_ARRAY^0^2^0^0^1")]
        [InlineData("V4.0^CLIENT_COMMAND^SET^STRING^0^a", "V4.0^CLIENT_RESPONSE^SET^STRING^0^1")]
        [InlineData("V4.0^CLIENT_COMMAND^GET^STRING^0", "V4.0^CLIENT_RESPONSE^GET^STRING^0^^1")]
        [InlineData("V4.0^CLIENT_COMMAND^SET^STRING_ARRAY^0^1^a", "V4.0^CLIENT_RESPONSE^SET^STRING_ARRAY^0^1")]
        [InlineData("V4.0^CLIENT_COMMAND^GET^STRING_ARRAY^0", "V4.0^CLIENT_RESPONSE^GET^STRING_ARRAY^0^2^^^1")]
        public void BadOrUnservedRequestsAnswerTheirText(string request, string answer)
        {
            using (Client client = new Client())
            {
                Assert.Equal(answer, client.Ask(MsgCodec.ConvertToASCII(request)));
            }
        }
    }
}
