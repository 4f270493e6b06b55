/*
 * Serves a loopback TCP port through which one local client at a time drives the signature tablet.
 * Init must run first: it reads settings and creates the listener that Run starts. Run reads each
 * message and splits it at the first "^^" into command text and binary payload. It passes both,
 * with a ClientCommandParser, to MsgCodec.ClientCommand.Parser and writes back the reply text
 * followed by any payload the handler returns. Between messages it polls the tablet's point count
 * and may push a Signing event. Run and the nested handler share the static counters, tablet and
 * continuous flag; Cleanup only clears m_running.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using BELBEVIO.Simple;
using Topaz;
using NSMsgCodec;

namespace CALMEVAN.SigPadService
{
    /// <summary>
    /// Run depends on Init having created m_TcpListener and m_disconnectBuffer, and keeps looping
    /// until Cleanup clears m_running.
    /// </summary>
    class SigPadWorker : BELBEVIO.Simple.ISimpleServiceWorker
    {
        /// <summary>
        /// Read by both the listening loop and the per-connection loop in Run; Cleanup is the only
        /// code that sets it false.
        /// </summary>
        private bool m_running = true;                  //signal for program run state
        /// <summary>
        /// True while no client is being served: Run sets it false on accepting a connection and
        /// back to true when the peer closes or a caught exception ends the connection.
        /// </summary>
        private bool m_disconnected = true;             //signal an active connection
        /// <summary>
        /// Milliseconds slept on every pass of the listening loop and on every idle pass of the
        /// connection loop; a missing or zero PollDelayMs setting leaves it at 60.
        /// </summary>
        private int m_pollDelayMs = 60;                 //poll delay setting
        /// <summary>
        /// Logging gates: above 0 logs the settings in Init, above 1 logs connection and exception
        /// events in Run, above 2 logs every command and response.
        /// </summary>
        private int m_writeLogDebugLevel = 0;           //debug log setting


        static TcpListener m_TcpListener = null;        //socket to service incomming connections
        /// <summary>
        /// Static so the ClientCommandParser created for each message reaches the same tablet that
        /// Run polls.
        /// </summary>
        static Topaz.SigPlusNET m_tablet = new Topaz.SigPlusNET();     //tablet object

        /// <summary>
        /// These counters are static so the handler can read them with GET INTEGER and overwrite
        /// them, for example reset them to 0, with SET INTEGER.
        /// </summary>
        public static int connectionCount { get; set; }             //status counters
        public static int rxChars { get; set; }                     //status counters
        public static int txChars { get; set; }                     //status counters
        public static int argNullExceptions { get; set; }           //status counters
        public static int socketExceptions { get; set; }            //status counters
        public static int ioExceptions { get; set; }                //status counters

        /// <summary>
        /// Set from EnableContinuousSig in Init and changeable at runtime through SET INTEGER; Run
        /// only sends Signing events while it is true.
        /// </summary>
        public static bool m_enableContinuousSig { get; set; }      //enable continuous signature mode
        /// <summary>
        /// One-byte target for a Peek receive; Peek leaves the byte in the socket, so the following
        /// Read still sees it.
        /// </summary>
        static byte[] m_disconnectBuffer;                           //buffer to test for client disconnect

        


        /// <summary>
        /// This method is called when the service gets a request to start.
        /// </summary>
        public void Init()
        {
            // Bound to loopback only; the port is the shared codec constant, so client and service
            // must use the same MsgCodec.
            m_TcpListener = new TcpListener(IPAddress.Parse("127.0.0.1"), MsgCodec.PORT);
            try
            {
                // Convert.ToInt32 of a missing setting (null) returns 0, which the next check
                // turns into the default 60. A non-numeric or out-of-range value throws and skips
                // the settings read below, so continuous mode keeps its default of false and the
                // log level stays 0.
                m_pollDelayMs = Convert.ToInt32(ConfigurationManager.AppSettings["PollDelayMs"]);
                if (m_pollDelayMs == 0)
                {
                    m_pollDelayMs = 60;
                }

                // Any nonzero value, negative included, turns continuous mode on.
                int enableContinuousSig = Convert.ToInt32(ConfigurationManager.AppSettings["EnableContinuousSig"]);
                if (enableContinuousSig == 0)
                {
                    m_enableContinuousSig = false;
                }
                else
                {
                    m_enableContinuousSig = true;
                }

                m_writeLogDebugLevel = Convert.ToInt32(ConfigurationManager.AppSettings["WriteLogDebugLevel"]);
                if (0 < m_writeLogDebugLevel)
                {
                    SimpleService.WriteLog(string.Format("m_pollDelayMs : " + m_pollDelayMs + "  m_port " + MsgCodec.PORT));
                }
            }
            catch (FormatException e)
            {
                if (0 < m_writeLogDebugLevel)
                    SimpleService.WriteLog(e.ToString());
            }
            catch (OverflowException e)
            {
                if (0 < m_writeLogDebugLevel)
                    SimpleService.WriteLog(e.ToString());
            }

            // Allocated here rather than in Run; Run's disconnect check peeks into it on every
            // pass of the connection loop.
            m_disconnectBuffer = new byte[1];

            // Written regardless of the debug level and after any setting failure, so it reports
            // whichever values ended up in effect.
            SimpleService.WriteLog(string.Format("Init done on local host 127.0.0.1, port " + MsgCodec.PORT + " continuous image delay " + m_enableContinuousSig));
        }

        /// <summary>
        /// This method is the main thread execution when the service runs.
        /// </summary>
        public void Run()
        {

            // Declared outside the listening loop, so the client and stream from a finished
            // connection stay referenced until the next accept replaces them.
            TcpClient tcpClient = null;
            NetworkStream networkStream = null;
            // Both tablet-poll trackers are declared outside the listening loop, so their values
            // carry over from one connection to the next.
            int prevNumPoints = 0;
            int imageDelay = 0;

            // Start listening for client requests.
            m_TcpListener.Start();

            if (1 < m_writeLogDebugLevel)
            {
                SimpleService.WriteLog(string.Format("TcpListener is running..."));
            }    
            
            // Pending is checked before accepting, so the loop does not sit blocked in
            // AcceptTcpClient while idle and can notice m_running turning false within about one
            // poll delay.
            while (m_running)
            {
                // Check to see if any backup connections are pending
                if (m_TcpListener.Pending())
                {
                    byte[] rxBuffer = null;
                    byte[] txBuffer = null;
                    int rcvdBytes = 0;
                    string response = "";
                    int offset;
                    int txlen;

                    // Set before the try so the connection loop can start; a clean peer close or a
                    // caught exception sets it back to true.
                    m_disconnected = false;
                    // The increment comes before the try, so a connection is counted even if
                    // accepting it then fails.
                    connectionCount++;
                    if (1 < m_writeLogDebugLevel)
                    {
                        SimpleService.WriteLog(string.Format("Connection # " + connectionCount.ToString()));
                    }    
                    
                    try
                    {
                        // Perform a blocking call to accept requests.
                        tcpClient = m_TcpListener.AcceptTcpClient();
                        // All reads and writes for this client go through this one stream.
                        networkStream = tcpClient.GetStream();

                        while (!m_disconnected && m_running)
                        {
                            // A fresh 128 KiB buffer on each pass; it is also reused below to hold
                            // the outgoing bytes.
                            rxBuffer = new byte[MsgCodec.RX_BUFFER_SIZE];
                            offset = 0;

                            // Detects a peer that closed cleanly: writable, no pending error,
                            // readable, yet a Peek returns 0 bytes. The && chain short-circuits,
                            // so Receive runs only once the socket reports readable and returns at
                            // once.
                            if ((tcpClient.Connected)
                            &&
                                ((tcpClient.Client.Poll(0, SelectMode.SelectWrite)))
                            &&
                                (!tcpClient.Client.Poll(0, SelectMode.SelectError))
                            &&
                                (tcpClient.Client.Poll(0, SelectMode.SelectRead))
                            &&
                            (tcpClient.Client.Receive(m_disconnectBuffer, SocketFlags.Peek) == 0))
                            {
                                m_disconnected = true;
                                break;
                            }

                            //check for incomming data
                            if (networkStream.DataAvailable)
                            {
                                // Each Read is treated as one complete message of at most
                                // RX_BUFFER_SIZE bytes.
                                rcvdBytes = networkStream.Read(rxBuffer, 0, rxBuffer.Length);

                                //must process received bytes here because we must return partial byte buffer
                                for (int i = 0; i < rcvdBytes-1; i++)
                                {
                                    //if control sequence found stop processing
                                    if ((0x5e == rxBuffer[i]) && (0x5e == rxBuffer[i + 1]))
                                    {
                                        // The scan runs while i < rcvdBytes-1 so i+1 stays in
                                        // range, and offset points just past the first "^^".
                                        // Example: the five bytes "A^^XY" match at i=1, giving
                                        // offset 3, text "A^^" and payload "XY". A match never
                                        // leaves offset at 0, since it is at least 2.
                                        offset = i + 2;
                                        break;
                                    };

                                }
                                // No "^^" found: the whole read is command text and there is no
                                // payload.
                                if (0 == offset)
                                {
                                    txlen = rcvdBytes;
                                    txBuffer = null;
                                }
                                else
                                {
                                    // The text keeps its trailing "^^", so splitting it on '^' in
                                    // the parser yields empty last fields.
                                    txlen = offset;
                                    //remove partial received bytes
                                    txBuffer = new byte[rcvdBytes - offset];
                                    // The payload is every byte after the first "^^"; the length
                                    // field in the header is not compared with it.
                                    System.Array.Copy(rxBuffer, offset, txBuffer, 0, rcvdBytes - offset);
                                }
                                // rxChars counts the raw bytes read, payload included.
                                rxChars += rcvdBytes;
                                // Only the first txlen bytes are decoded, so the payload never
                                // goes through UTF-8 decoding.
                                response = MsgCodec.ConvertToUnicode(rxBuffer, txlen);
                                if (2 < m_writeLogDebugLevel)
                                {
                                    SimpleService.WriteLog(string.Format("got a command " + response));
                                }    
                                
                                // txBuffer is passed by ref: on SET BYTE_ARRAY the handler
                                // consumes it and the parser sets it to null, on GET BYTE_ARRAY
                                // the handler replaces it with the data to send, and other
                                // commands leave it as read.
                                response = MsgCodec.ClientCommand.Parser(new ClientCommandParser(), response, ref txBuffer);
                                // Created for each response around the shared stream and not
                                // closed here, so the network stream stays open for the next
                                // message.
                                BinaryWriter txStream = new BinaryWriter(networkStream);

                                //send more data.  Parser can supply a byteArray. Combine response and the byteArray
                                rxBuffer = MsgCodec.ConvertToASCII(response);
                                // Appends any payload after the reply text. Example: a GET
                                // BYTE_ARRAY reply ending "^5^0^^" is followed by the 5 data bytes
                                // in the same write.
                                if (null != txBuffer)
                                {
                                    int rxLength = rxBuffer.Length;
                                    System.Array.Resize(ref rxBuffer, rxBuffer.Length + txBuffer.Length);
                                    System.Array.Copy(txBuffer, 0, rxBuffer, rxLength, txBuffer.Length);
                                }
                                // txChars counts the reply text and payload together.
                                txlen = rxBuffer.Length;
                                txChars += txlen;
                                txStream.Write(rxBuffer, 0, txlen);
                                if (2 < m_writeLogDebugLevel)
                                {
                                    SimpleService.WriteLog(string.Format("send a response " + response));
                                }    
                            }

                            else
                            {
                                //delay polling interval
                                Thread.Sleep(m_pollDelayMs);
                                // A count below the baseline means the tablet was cleared, so the
                                // baseline resets to 0; this check runs even when continuous mode
                                // is off.
                                if (prevNumPoints > m_tablet.NumberOfTabletPoints())
                                {
                                    prevNumPoints = 0;
                                }

                                //detect the start of signing and send signal
                                else if (((prevNumPoints + 20) < m_tablet.NumberOfTabletPoints()) && (m_enableContinuousSig == true))
                                {
                                    // A poll qualifies when there are more than 20 new points
                                    // since the baseline and continuous mode is on. imageDelay is
                                    // tested before its increment, so a signal goes out only when
                                    // it was 0. After a send it is 1; the next three qualifying
                                    // polls raise it to 2, 3 and 4, the last of these resets it to
                                    // 0, and the poll after that sends again, so one signal per
                                    // four qualifying polls. The baseline moves only when a signal
                                    // is sent.
                                    if (0 == imageDelay++)
                                    {
                                        prevNumPoints = m_tablet.NumberOfTabletPoints();
                                        BinaryWriter txStream = new BinaryWriter(networkStream);
                                        //send a signal to the client here
                                        rxBuffer = MsgCodec.SignalEvent((int)SigPadEvent.Signing);
                                        txlen = rxBuffer.Length;
                                        txChars += txlen;
                                        txStream.Write(rxBuffer, 0, txlen);
                            }
                                    else if (4 <= imageDelay)
                        {
                                        imageDelay = 0;

                                    }
                                }
                            }

                        }//while not disconnected
                    }

                    catch (ArgumentNullException)
                    {
                        // Only these three exception types end a connection quietly; each marks it
                        // disconnected and bumps its own counter, while any other exception leaves
                        // Run.
                        if (1 < m_writeLogDebugLevel)
                        {
                            SimpleService.WriteLog(string.Format("Argument Null Exception"));
                        }
                        m_disconnected = true;
                        argNullExceptions++;
                    }
                    catch (SocketException e)
                    {
                        if (1 < m_writeLogDebugLevel)
                        {
                            SimpleService.WriteLog(string.Format("Socket Exception {0}", e));
                        }
                        m_disconnected = true;
                        socketExceptions++;
                    }
                    catch (IOException e)
                    {
                        if (1 < m_writeLogDebugLevel)
                        {
                            SimpleService.WriteLog(string.Format("IO Exception {0}", e));
                        }
                        m_disconnected = true;
                        ioExceptions++;
                    }
                    // The connection loop exits only after a disconnect or once m_running is
                    // false, so this closes the stream and client before the listener is checked
                    // again.
                    if (m_disconnected || !m_running)
                    {
                        networkStream.Close();
                        tcpClient.Close();
                    }

                }          // if pending INSIDE WHILE

                //delay while listening
                Thread.Sleep(m_pollDelayMs);
                
            }                      //while running

            // Reached only after Cleanup clears m_running; no further connections are accepted.
            m_TcpListener.Stop();
            if (1 < m_writeLogDebugLevel)
            {
                SimpleService.WriteLog(string.Format("TcpListener is stopped..."));
            }    
        }

        /// <summary>
        /// This method is called when the service gets a request to stop.
        /// </summary>
        public void Cleanup()
        {
            // Only sets a flag: Run sees it at its next loop check, closes any open client and
            // stops the listener on its own thread.
            m_running = false;
        }

        /// <summary>
        /// Contains methods the ClientCommand parser calls to get and set data.
        /// </summary>
        public class ClientCommandParser : IClientCommandParser
        {

            /// <summary>
            /// Sets an event.
            /// </summary>
            /// <param name="instance">An element of the SigPadEvent enumeration.</param>
            /// <returns>The event status.</returns>
            public int SetEvent(MsgEvent instance)
            {
                // Every handler in this class returns 0 when it handles the instance and 1
                // otherwise; the parser writes that status into the reply.
                int status = 0;
                // The instance is cast to SigPadEvent; values outside the listed cases fall to the
                // default.
                switch ((SigPadEvent)instance)
                {
                    // Clears the tablet, applies the capture and image settings and sets state 1
                    // last. The tablet X range 400 to 2400 spans 2000 and the Y range 350 to 1050
                    // spans 700, matching the logical sizes of 2000 by 700.
                    case SigPadEvent.Init:
                        m_tablet.ClearTablet();
                        m_tablet.SetImageFileFormat(0);
                        m_tablet.SetTabletXStart(400);
                        m_tablet.SetTabletXStop(2400);
                        m_tablet.SetTabletYStart(350);
                        m_tablet.SetTabletYStop(1050);
                        m_tablet.SetTabletLogicalXSize(2000);
                        m_tablet.SetTabletLogicalYSize(700);
                        m_tablet.SetImagePenWidth(7);
                        m_tablet.SetJustifyMode(5);
                        m_tablet.Location = new Point(8, 8);
                        m_tablet.Size = new Size(320, 136);
                        m_tablet.SetImageXSize(500);
                        m_tablet.SetImageYSize(150);
                        m_tablet.SetTabletState(1);
                        break;

                    // Clearing lowers NumberOfTabletPoints, which lets Run reset its signing
                    // baseline on its next idle poll.
                    case SigPadEvent.ClearTablet:
                        m_tablet.ClearTablet();
                        m_tablet.SetTabletState(1);
                        break;

                    // Any other event reports status 1 and leaves the tablet unchanged.
                    default:
                        status = 1;
                        break;
                }
                return (status);
            }

            /// <summary>
            /// Sets an integer property.
            /// </summary>
            /// <param name="instance">An element of the SigPadInteger enumeration.</param>
            /// <param name="value">The value to set.</param>
            /// <returns>The event status.</returns>
            public int SetInteger(MsgInteger instance, int value)
            {
                // Lets the client overwrite the counters and two runtime settings; NumOfPoints is
                // not settable and falls to the default.
                int status = 0;
                switch ((SigPadInteger)instance)
                {
                    case SigPadInteger.Connections:
                        connectionCount = value;
                        break;

                    case SigPadInteger.RxChars:
                        rxChars = value;
                        break;

                    case SigPadInteger.TxChars:
                        txChars = value;
                        break;

                    case SigPadInteger.ArgExceptions:
                        argNullExceptions = value;
                        break;

                    case SigPadInteger.SocketExceptions:
                        socketExceptions = value;
                        break;

                    case SigPadInteger.IoException:
                        ioExceptions = value;
                        break;

                    // Passed to the tablet unchanged, with no range check here.
                    case SigPadInteger.TabletState:
                        m_tablet.SetTabletState(value);
                        break;

                    // Same rule as the EnableContinuousSig setting in Init: 0 disables, anything
                    // else enables, taking effect at Run's next idle poll.
                    case SigPadInteger.EnalbleContinuousSig:
                        if (0 == value)
                        {
                            m_enableContinuousSig = false;
                        }
                        else
                        {
                            m_enableContinuousSig = true;
                        }
                        break;

                    default:
                        status = 1;
                        break;
                }
                return (status);
            }

            /// <summary>
            /// Sets an integer array.
            /// </summary>
            /// <param name="instance">An element of the SigPadIntegerArray enumeration.</param>
            /// <param name="value">The array values to set.</param>
            /// <returns>The event status.</returns>
            public int SetIntegerArray(MsgIntegerArray instance, int[] value)
            {
                // No integer array is supported, so the status is always 1 and the values are
                // ignored.
                int status = 0;
                status = 1;
                return (status);
            }

            /// <summary>
            /// Sets a string property.
            /// </summary>
            /// <param name="instance">An element of the SigPadString enumeration.</param>
            /// <param name="value">The string to set.</param>
            /// <returns>The event status.</returns>
            public int SetString(MsgString instance, string str)
            {
                // No string is supported; the status is always 1.
                int status = 0;
                status = 1;
                return (status);
            }

            /// <summary>
            /// Sets a string array.
            /// </summary>
            /// <param name="instance">An element of the SigPadStringArray enumeration.</param>
            /// <param name="value">The array values to set.</param>
            /// <returns>The event status.</returns>
            public int SetStringArray(MsgStringArray instance, string[] str)
            {
                // No string array is supported; the status is always 1.
                int status = 0;
                status = 1;
                return (status);
            }

            /// <summary>
            /// Sets a byte array.
            /// </summary>
            /// <param name="instance">An element of the SigPadByteArray enumeration.</param>
            /// <param name="byteArray">The array values to set.</param>
            /// <returns>The event status.</returns>
            public int SetByteArray(MsgByteArray instance, ref byte[] byteArray)
            {
                int status = 0;
                SigPadByteArray sigPadInstance = (SigPadByteArray)instance;

                // Only LegalSignature is accepted; byteArray is the payload Run split off after
                // the first "^^".
                if (SigPadByteArray.LegalSignature == sigPadInstance)
                {
                    // The tablet is set to state 0 and cleared before the import replaces its
                    // contents; it stays in state 0 until a later Init, ClearTablet or SET INTEGER
                    // TabletState.
                    m_tablet.SetTabletState(0);
                    m_tablet.ClearTablet();

                    // GetTempFileName creates an empty file, which is why FileMode.Open succeeds;
                    // the payload goes through a file because the import takes a path.
                    string filePathName = Path.GetTempFileName();
                    FileStream ioStream = new FileStream(filePathName, FileMode.Open);
                    BinaryWriter writeStream = new BinaryWriter(ioStream);
                    writeStream.Write(byteArray, 0, byteArray.Length);
                    writeStream.Close();
                    ioStream.Close();

                    m_tablet.ImportSigFile(filePathName);

                    // The temp file is removed right after the import.
                    File.Delete(filePathName);
                }
                else
                {
                    status = 1;
                }
                return (status);
            }

            /// <summary>
            /// Gets an integer property.
            /// </summary>
            /// <param name="instance">An element of the SigPadInteger enumeration.</param>
            /// <param name="value">The value returned.</param>
            /// <returns>The event status.</returns>
            public int GetInteger(MsgInteger instance, ref int value)
            {
                int status = 0;
                switch ((SigPadInteger)instance)
                {
                    case SigPadInteger.Connections:
                        value = connectionCount;
                        break;

                    case SigPadInteger.RxChars:
                        value = rxChars;
                        break;

                    case SigPadInteger.TxChars:
                        value = txChars;
                        break;

                    case SigPadInteger.ArgExceptions:
                        value = argNullExceptions;
                        break;

                    case SigPadInteger.SocketExceptions:
                        value = socketExceptions;
                        break;

                    case SigPadInteger.IoException:
                        value = ioExceptions;
                        break;

                    // Read live from the tablet, so it matches what Run's poll sees.
                    case SigPadInteger.NumOfPoints:
                        value = m_tablet.NumberOfTabletPoints();
                        break;

                    default:
                        // Any other instance, including TabletState and EnalbleContinuousSig,
                        // which can be set but not read here, returns value 0 and status 1.
                        value = 0;
                        status = 1;
                        break;
                }
                return (status);
            }

            /// <summary>
            /// Gets an integer array.
            /// </summary>
            /// <param name="instance">An element of the SigPadIntegerArray enumeration.</param>
            /// <param name="value">The array returned.</param>
            /// <returns>The event status.</returns>
            public int GetIntegerArray(MsgIntegerArray instance, ref int[] value)
            {
                // The ref array is left untouched, so ClientCommand.Parser reports its own default
                // two-element array.
                int status = 0;
                status = 1;
                return (status);
            }

            /// <summary>
            /// Gets a string property.
            /// </summary>
            /// <param name="instance">An element of the SigPadString enumeration.</param>
            /// <param name="value">The string returned.</param>
            /// <returns>The event status.</returns>
            public int GetString(MsgString instance, ref string str)
            {
                int status = 0;
                // Set to empty so the reply carries an empty value field before the status.
                str = "";
                status = 1;
                return (status);
            }

            /// <summary>
            /// Gets a string array.
            /// </summary>
            /// <param name="instance">An element of the SigPadStringArray enumeration.</param>
            /// <param name="value">The array returned.</param>
            /// <returns>The event status.</returns>
            public int GetStringArray(MsgStringArray instance, ref string[] str)
            {
                // The array is left untouched, so the parser reports its default of two empty
                // strings.
                int status = 0;
                status = 1;
                return (status);
            }

            /// <summary>
            /// Gets a byte array.
            /// </summary>
            /// <param name="instance">An element of the SigPadByteArray enumeration.</param>
            /// <param name="byteArray">The array returned.</param>
            /// <returns>The event status.</returns>
            public int GetByteArray(MsgByteArray instance, ref byte[] byteArray)
            {
                // Both cases go through a temp file because the tablet writes exports and images
                // to paths; the file is read back whole into byteArray and then deleted.
                int status = 0;
                SigPadByteArray sigPadInstance = (SigPadByteArray)instance;

                String filePathName;
                switch (sigPadInstance)
                {
                    case SigPadByteArray.LegalSignature:
                        // State 0 is set before exporting and is not set back afterwards.
                        m_tablet.SetTabletState(0);
                        filePathName = Path.GetTempFileName();
                        m_tablet.ExportSigFile(filePathName);
                        FileStream readIoStream = new FileStream(filePathName, FileMode.Open);
                        BinaryReader readStream = new BinaryReader(readIoStream);
                        // byteArray becomes the payload Run appends after the reply text; the
                        // parser puts its length in the reply.
                        byteArray = readStream.ReadBytes((int)readIoStream.Length);
                        readStream.Close();
                        readIoStream.Close();
                        File.Delete(filePathName);
                        break;

                    case SigPadByteArray.JPEG:
                        // The format setting stays at 4 for later calls until the next Init sets
                        // it back to 0.
                        m_tablet.SetImageFileFormat(4);
                        System.Drawing.Image signatureImage = m_tablet.GetSigImage();
                        filePathName = Path.GetTempFileName();
                        signatureImage.Save(filePathName);
                        signatureImage.Dispose();
                        FileStream jpegIoStream = new FileStream(filePathName, FileMode.Open);
                        BinaryReader jpegReadStream = new BinaryReader(jpegIoStream);
                        byteArray = jpegReadStream.ReadBytes((int)jpegIoStream.Length);
                        jpegReadStream.Close();
                        jpegIoStream.Close();
                        File.Delete(filePathName);
                        break;

                    default:
                        // byteArray stays null here, which the parser reports as length 0.
                        status = 1;
                        break;
                }
                return (status);
            }
        }
    }
}
