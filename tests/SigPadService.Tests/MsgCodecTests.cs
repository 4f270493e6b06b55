/*
 * Checks the codec without a network. The request builders must produce the exact caret-separated
 * text the service expects, and ServiceCommand.Parser must turn each response or pushed event into
 * one callback on the caller's parser plus a short answer text, or into an error text when the
 * message is malformed. A Recorder is passed as the parser and turns every callback into a string,
 * so a test can compare the calls it received in order.
 */
using System.Collections.Generic;
using System.Linq;
using NSMsgCodec;
using Xunit;

namespace SigPadService.Tests
{
    public class MsgCodecTests
    {
        /// <summary>
        /// Writes down each call that the parser makes.
        /// </summary>
        private class Recorder : IServiceCommandParser
        {
            /// <summary>
            /// Holds one entry per callback, in the order the parser made them.
            /// </summary>
            public List<string> Calls = new List<string>();

            private int Record(string call)
            {
                Calls.Add(call);
                return 0;
            }

            /// <summary>
            /// Each entry is the kind, the instance number and the values, so
            /// ReturnedGetIntegerArray(0, {5, 6}) records "IntegerArray 0 5,6"; a byte array
            /// records only its length.
            /// </summary>
            public int UnsolicitedEvent(MsgUnsolicitedEvent instance) => Record("Event " + (int)instance);
            public int ReturnedGetInteger(MsgInteger instance, int value) => Record("Integer " + (int)instance + " " + value);
            public int ReturnedGetIntegerArray(MsgIntegerArray instance, int[] value) => Record("IntegerArray " + (int)instance + " " + string.Join(",", value));
            public int ReturnedGetString(MsgString instance, string str) => Record("String " + (int)instance + " " + str);
            public int ReturnedGetStringArray(MsgStringArray instance, string[] str) => Record("StringArray " + (int)instance + " " + string.Join(",", str));
            public int ReturnedGetByteArray(MsgByteArray instance, byte[] byteArray) => Record("ByteArray " + (int)instance + " " + byteArray.Length);
        }

        private static string Text(byte[] message)
        {
            return MsgCodec.ConvertToUnicode(message, message.Length);
        }

        [Fact]
        public void BuildersMakeTheRequests()
        {
            // Requests read V4.0^CLIENT_COMMAND^SET or GET^kind^instance, followed by the value
            // for a set; arrays put their count before the elements, as in 0^2^5^6 for {5, 6}.
            const string Command = "V4.0^CLIENT_COMMAND^";
            Assert.Equal(Command + "SET^EVENT^1", Text(MsgCodec.SetEvent(1)));
            Assert.Equal(Command + "SET^INTEGER^9^1", Text(MsgCodec.SetInteger(9, 1)));
            Assert.Equal(Command + "SET^INTEGER_ARRAY^0^2^5^6", Text(MsgCodec.SetIntegerArray(0, new[] { 5, 6 })));
            Assert.Equal(Command + "SET^STRING^0^a", Text(MsgCodec.SetString(0, "a")));
            Assert.Equal(Command + "SET^STRING_ARRAY^0^2^a^b", Text(MsgCodec.SetStringArray(0, new[] { "a", "b" })));
            // A byte array's header ends in ^^ and the raw bytes follow it, so this case compares
            // bytes rather than decoded text, because the payload 0, 255 is binary.
            Assert.Equal(MsgCodec.ConvertToASCII(Command + "SET^BYTE_ARRAY^0^2^^").Concat(new byte[] { 0, 255 }), MsgCodec.SetByteArray(0, new byte[] { 0, 255 }));
            Assert.Equal(Command + "GET^INTEGER^5", Text(MsgCodec.GetInteger(5)));
            Assert.Equal(Command + "GET^INTEGER_ARRAY^0", Text(MsgCodec.GetIntegerArray(0)));
            Assert.Equal(Command + "GET^STRING^0", Text(MsgCodec.GetString(0)));
            Assert.Equal(Command + "GET^STRING_ARRAY^0", Text(MsgCodec.GetStringArray(0)));
            Assert.Equal(Command + "GET^BYTE_ARRAY^1", Text(MsgCodec.GetByteArray(1)));
            // The service's own push is marked SERVICE_COMMAND instead of CLIENT_COMMAND.
            Assert.Equal("V4.0^SERVICE_COMMAND^SET^EVENT^2", Text(MsgCodec.SignalEvent(2)));
            // ConvertToASCII encodes as UTF-8, so é becomes the two bytes C3 A9, and the decoder
            // turns them back.
            Assert.Equal(new byte[] { 0x5E, 0xC3, 0xA9 }, MsgCodec.ConvertToASCII("^\u00e9"));
            Assert.Equal("^\u00e9", Text(new byte[] { 0x5E, 0xC3, 0xA9 }));
        }

        /// <summary>
        /// For a GET response, the answer is the values after the instance plus the status, with
        /// arrays cut to their first element and "...": count 2 with 5, 6 gives 5...^0, and count 0
        /// gives ...^0. A byte array answers its status alone. A SET response answers empty text
        /// and makes no call. A pushed event answers the SERVICE_RESPONSE the client owes the
        /// service.
        /// </summary>
        [Theory]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^INTEGER^1^5^0", "Integer 1 5", "5^0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^INTEGER_ARRAY^0^2^5^6^0", "IntegerArray 0 5,6", "5...^0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^STRING^0^abc^0", "String 0 abc", "abc^0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^STRING_ARRAY^0^2^a^b^0", "StringArray 0 a,b", "a...^0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^INTEGER_ARRAY^0^0^0", "IntegerArray 0 ", "...^0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^STRING_ARRAY^0^0^0", "StringArray 0 ", "...^0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^BYTE_ARRAY^1^3^0", "ByteArray 1 3", "0")]
        [InlineData("V4.0^CLIENT_RESPONSE^SET^EVENT^0^0", null, "")]
        [InlineData("V4.0^SERVICE_COMMAND^SET^EVENT^2", "Event 2", "V4.0^SERVICE_RESPONSE^SET^EVENT^2^0")]
        public void ResponsesAndEventsReachTheCallersParser(string message, string call, string answer)
        {
            Recorder recorder = new Recorder();
            Assert.Equal(answer, MsgCodec.ServiceCommand.Parser(recorder, message, new byte[] { 1, 2, 3 }));
            Assert.Equal(call == null ? new string[0] : new[] { call }, recorder.Calls);
        }

        /// <summary>
        /// The bytes are null because none of these messages announces a payload. A nonzero status
        /// yields a text joining kind, instance and status without separators (INTEGER, 7, 1 gives
        /// INTEGER71). A message with too few fields is reported as a bad version even when its
        /// version is V4.0.
        /// </summary>
        [Theory]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^INTEGER^7^0^1", "The client response had an error code INTEGER71")]
        [InlineData("V3.0^CLIENT_RESPONSE^GET^INTEGER^1^5^0", "Invalid protocol version V3.0")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET", "Invalid protocol version V4.0")]
        [InlineData("V4.0^CLIENT_COMMAND^GET^INTEGER^1", "Invalid protocol command CLIENT_COMMAND")]
        [InlineData("V4.0^CLIENT_RESPONSE^PUT^INTEGER^1^0", "Invalid protocol get or set command PUT")]
        [InlineData("V4.0^CLIENT_RESPONSE^GET^FLOAT^1^0", "Invalid protocol get sub command FLOAT")]
        [InlineData("V4.0^CLIENT_RESPONSE^SET^FLOAT^1^0", "Invalid protocol set sub command FLOAT")]
        public void BadResponsesAnswerAnErrorText(string message, string answer)
        {
            Assert.Equal(answer, MsgCodec.ServiceCommand.Parser(new Recorder(), message, null));
        }

        [Fact]
        public void ResultCodesCastFromPadResults()
        {
            Assert.Equal(MsgErrorCode.Unsuccessful, (MsgErrorCode)SigPadErrorCode.Unsuccessful);
            Assert.Equal(MsgErrorCode.WriteJPEGFileExists, (MsgErrorCode)SigPadErrorCode.WriteJPEGFileExists);
            // The first two casts keep their names, so the pad's codes and the message codes share
            // numbers. Undefined enum values print as plain digits, so the expected Enum230 style
            // names show that MsgErrorCode has members at 230, 330 and 430.
            Assert.Equal("Enum230 Enum330 Enum430", string.Join(" ", new[] { 230, 330, 430 }.Select(code => ((MsgErrorCode)code).ToString())));
        }
    }
}
