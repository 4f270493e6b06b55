/*
 * Example client. Connects to the running service on 127.0.0.1, port MsgCodec.PORT, sends requests
 * built by MsgCodec and hands every message that comes back to MsgCodec.ServiceCommand.Parser,
 * whose calls Printer prints. It loads the signature file named first on its command line into the
 * pad and writes the pad's JPEG image to the file named second.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using NSMsgCodec;

namespace SigPadClient
{
    class Program
    {
        static NetworkStream m_stream;

        static void Main(string[] args)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", MsgCodec.PORT))
            {
                m_stream = client.GetStream();
                Ask(MsgCodec.SetEvent((int)SigPadEvent.Init));
                Ask(MsgCodec.GetInteger((int)SigPadInteger.Connections));
                Ask(MsgCodec.SetInteger((int)SigPadInteger.EnalbleContinuousSig, 1));
                Ask(MsgCodec.SetByteArray((int)SigPadByteArray.LegalSignature, File.ReadAllBytes(args[0])));
                // With continuous signing on, a signature of more than 20 points brings a Signing event.
                Receive(2000);
                File.WriteAllBytes(args[1], Ask(MsgCodec.GetByteArray((int)SigPadByteArray.JPEG)));
            }
        }

        /// <summary>
        /// Sends a request and receives its response; returns the bytes after the response's "^^".
        /// </summary>
        static byte[] Ask(byte[] request)
        {
            Console.WriteLine("sent     " + MsgCodec.ConvertToUnicode(request, request.Length));
            m_stream.Write(request, 0, request.Length);
            return (Receive(5000));
        }

        /// <summary>
        /// Waits for one message, with the byte array that follows its "^^", and parses it.
        /// </summary>
        static byte[] Receive(int waitMs)
        {
            for (int waited = 0; !m_stream.DataAvailable && waited < waitMs; waited += 50)
            {
                Thread.Sleep(50);
            }
            if (!m_stream.DataAvailable)
            {
                return (null);
            }
            byte[] buffer = new byte[MsgCodec.RX_BUFFER_SIZE];
            int length = m_stream.Read(buffer, 0, buffer.Length);
            string header = MsgCodec.ConvertToUnicode(buffer, length);
            byte[] byteArray = new byte[0];
            if (header.StartsWith("V4.0^CLIENT_RESPONSE^GET^BYTE_ARRAY^"))
            {
                int end = header.IndexOf("^^");
                header = header.Substring(0, end);
                byteArray = new byte[int.Parse(header.Split('^')[5])];
                length -= end + 2;
                Array.Copy(buffer, end + 2, byteArray, 0, length);
                while (length < byteArray.Length)
                {
                    length += m_stream.Read(byteArray, length, byteArray.Length - length);
                }
            }
            Console.WriteLine("received " + header);
            Console.WriteLine("parsed   " + MsgCodec.ServiceCommand.Parser(new Printer(), header, byteArray));
            return (byteArray);
        }

        /// <summary>
        /// Prints what the parser hands on.
        /// </summary>
        class Printer : IServiceCommandParser
        {
            public int UnsolicitedEvent(MsgUnsolicitedEvent instance)
            {
                Console.WriteLine("event    " + (SigPadEvent)instance);
                return (0);
            }

            public int ReturnedGetInteger(MsgInteger instance, int value)
            {
                Console.WriteLine("integer  " + (SigPadInteger)instance + " = " + value);
                return (0);
            }

            public int ReturnedGetIntegerArray(MsgIntegerArray instance, int[] value)
            {
                Console.WriteLine("integers " + string.Join(",", value));
                return (0);
            }

            public int ReturnedGetString(MsgString instance, string str)
            {
                Console.WriteLine("string   " + str);
                return (0);
            }

            public int ReturnedGetStringArray(MsgStringArray instance, string[] str)
            {
                Console.WriteLine("strings  " + string.Join(",", str));
                return (0);
            }

            public int ReturnedGetByteArray(MsgByteArray instance, byte[] byteArray)
            {
                Console.WriteLine("bytes    " + (SigPadByteArray)instance + ", " + byteArray.Length + " bytes");
                return (0);
            }
        }
    }
}
