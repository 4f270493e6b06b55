/*
 * Builds the caret-delimited command messages that the ClientCommand and ServiceCommand parsers
 * read, and converts between strings and UTF-8 bytes. Each builder joins the version "V" + major +
 * "." + minor, the command kind, SET or GET, the value type and the instance, adds any values and
 * encodes the string; SetByteArray then appends raw bytes after a "^^" marker. The constants are
 * shared by both ends: the version both parsers require, the port the service listens on and the
 * receive buffer size.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace NSMsgCodec
{
    public partial class MsgCodec
    {
        /// <summary>
        /// The parsers accept only the exact "V4.0" string built from these two, so both ends must
        /// agree on both values.
        /// </summary>
        private const string MC_MAJOR_VERSION = "4";
        private const string MC_MINOR_VERSION = "0";
        /// <summary>
        /// Run takes each message from a single Read of this size, so a command plus its payload
        /// must fit in 131072 bytes.
        /// </summary>
        public const int RX_BUFFER_SIZE = 131072;         //rx 128k buffer to receive a signature image and parse messages
        /// <summary>
        /// Loopback port the service's listener binds to.
        /// </summary>
        public const int PORT = 4532;

        // SetEvent
        public static byte[] SetEvent(int instance)
        {
            // No trailing delimiter; the instance is the last field.
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "SET" + "^" + "EVENT" + "^" + instance;
            return (ConvertToASCII(str));
        }
        
        // SetInteger
        public static byte[] SetInteger(int instance, int value)
        {
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "SET" + "^" + "INTEGER" + "^" + instance + "^" + value;
            return (ConvertToASCII(str));
        }
        
        // SetIntegerArray
        public static byte[] SetIntegerArray(int instance, int[] value)
        {
            string str = null;
            // The count precedes the values, and the parsers check it against the number of
            // fields. Example: SetIntegerArray(3, new[] {10, 20}) gives
            // "V4.0^CLIENT_COMMAND^SET^INTEGER_ARRAY^3^2^10^20".
            str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "SET" + "^" + "INTEGER_ARRAY" + "^" + instance + "^" + value.Length;
            foreach (int i in value)
            {
                str = str + "^" + i;
            }
            return (ConvertToASCII(str));
        }

        // SetString
        public static byte[] SetString(int instance, string value)
        {
            // The value is inserted as is, so a '^' or newline inside it splits into extra fields
            // on the receiving side.
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "SET" + "^" + "STRING" + "^" + instance + "^" + value;
            return (ConvertToASCII(str));
        }

        // SetStringArray
        public static byte[] SetStringArray(int instance, string[] value)
        {
            string str = null;
            str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "SET" + "^" + "STRING_ARRAY" + "^" + instance + "^" + value.Length;
            foreach (string i in value)
            {
                str = str + "^" + i;
            }
            return (ConvertToASCII(str));
        }

        // SetByteArray
        public static byte[] SetByteArray(int instance, byte[] value)
        {
            // The header ends with the length and "^^", and the receiver treats everything after
            // its first "^^" as payload. Example: instance 2 with 5 bytes gives
            // "V4.0^CLIENT_COMMAND^SET^BYTE_ARRAY^2^5^^" followed by the 5 bytes.
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "SET" + "^" + "BYTE_ARRAY" + "^" + instance + "^" + value.Length + "^" + "^";
            byte[] preamble = ConvertToASCII(str);
            byte[] byteStream = new Byte[preamble.Length + value.Length];
            preamble.CopyTo(byteStream, 0);         //put header first
            value.CopyTo(byteStream, preamble.Length);  //stuff data array into the messsage
            return (byteStream);
        }

        // GetInteger
        public static byte[] GetInteger(int instance)
        {
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "GET" + "^" + "INTEGER" + "^" + instance;
            return (ConvertToASCII(str));
        }

        // GetIntegerArray
        public static byte[] GetIntegerArray(int instance)
        {
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "GET" + "^" + "INTEGER_ARRAY" + "^" + instance;
            return (ConvertToASCII(str));
        }

        // GetString
        public static byte[] GetString(int instance)
        {
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "GET" + "^" + "STRING" + "^" + instance;
            return (ConvertToASCII(str));
        }

        // GetStringArray
        public static byte[] GetStringArray(int instance)
        {
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "GET" + "^" + "STRING_ARRAY" + "^" + instance;
            return (ConvertToASCII(str));
        }

        // GetByteArray
        public static byte[] GetByteArray(int instance)
        {
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "CLIENT_COMMAND" + "^" + "GET" + "^" + "BYTE_ARRAY" + "^" + instance;
            return (ConvertToASCII(str));
        }

        // SignalEvent
        public static byte[] SignalEvent(int instance)
        {
            // Uses SERVICE_COMMAND, which ServiceCommand.Parser accepts and ClientCommand.Parser
            // rejects.
            string str = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" + "SERVICE_COMMAND" + "^" + "SET" + "^" + "EVENT" + "^" + instance;
            return (ConvertToASCII(str));
        }

        //ConvertToASCII
        public static byte[] ConvertToASCII(string str)
        {
            // The result is UTF-8: the string goes through UTF-16 bytes and Encoding.Convert,
            // giving the same bytes as encoding it as UTF-8 directly, so non-ASCII characters take
            // more than one byte.
            Encoding Unicode = Encoding.Unicode;
            Encoding utf8 = Encoding.UTF8;

            byte[] unicodeBytes = Unicode.GetBytes(str);
            byte[] utf8Bytes = Encoding.Convert(Unicode, utf8, unicodeBytes);

            return (utf8Bytes);
        }

        //ConvertToUnicode
        public static string ConvertToUnicode(byte[] bytes, int length)
        {
            Encoding utf8 = Encoding.UTF8;
            // Decodes only the first length bytes; an incomplete multi-byte sequence at the end
            // becomes the decoder's replacement character instead of raising an error.
            char[] asciiChars = new char[utf8.GetCharCount(bytes, 0, length)];
            utf8.GetChars(bytes, 0, length, asciiChars, 0);
            return (new string(asciiChars));
        }

    }
}
