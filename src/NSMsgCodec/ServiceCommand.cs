/*
 * Decodes messages arriving from the service side: unsolicited SERVICE_COMMAND events and
 * CLIENT_RESPONSE replies to earlier commands, handing their values to an IServiceCommandParser.
 * The field layout and version check match ClientCommand.Parser, and integer and string arrays
 * carry a count in field 5 followed by the elements. For replies, the status is taken from the
 * last field, and a nonzero status replaces the returned text with an error message. The returned
 * string is a short summary; binary data is passed separately in byteArray.
 */
using System;

namespace NSMsgCodec
{
    /// <summary>
    /// Service command parser functions.
    /// </summary>
    public partial class MsgCodec
    {
        /// <summary>
        /// Nested in MsgCodec for access to the private version constants.
        /// </summary>
        public class ServiceCommand
        {
            /// <summary>
            /// byteArray is passed by value here and is only handed on to ReturnedGetByteArray.
            /// </summary>
            public static string Parser(IServiceCommandParser i, string msg, byte[] byteArray)
            {
                // Starts at 1 for branches that call no handler; for CLIENT_RESPONSE it is
                // overwritten from the last field.
                int res = 1;
                bool conv = false;
                int instance = 0;
                int value = 0;
                int[] values = { 0, 0 };
                int j = 0;
                int len = 0;
                string[] strArray;
                string res_msg = "";
                char[] delimiter = { '^', '\n' };   //parsing delimiters

                //parse the input string
                string[] splitStr = msg.Split(delimiter);

                // Same guard as in ClientCommand.Parser: fewer than five fields or a non-numeric
                // instance gives "Invalid protocol version".
                conv = (splitStr.Length > 4) && Int32.TryParse(splitStr[4], out instance);

                if ((conv == true) && splitStr[0].Equals("V"+MC_MAJOR_VERSION + "." + MC_MINOR_VERSION))
                {
                    // Only the EVENT type is handled; any other type leaves the echoed header
                    // without a status.
                    if (splitStr[1].Equals("SERVICE_COMMAND"))
                    {
                        res_msg = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" +
                            "SERVICE_RESPONSE" + "^" +
                            splitStr[2] + "^" +
                            splitStr[3] + "^" +
                            splitStr[4] + "^";

                        if (splitStr[3].Equals("EVENT"))
                        {
                            // A message built by MsgCodec.SignalEvent matches this branch; its
                            // instance is cast to MsgUnsolicitedEvent.
                            res = i.UnsolicitedEvent((MsgUnsolicitedEvent)instance);
                            res_msg = res_msg + res;
                        }
                    }
                    else if (splitStr[1].Equals("CLIENT_RESPONSE"))
                    {
                        // res_msg starts empty in this branch: SET replies only have their type
                        // checked, and GET replies are summarised as value and status.
                        if (splitStr[2].Equals("SET"))
                        {
                            // Known SET types leave res_msg empty and call no handler; the status
                            // check at the end still applies.
                            if (!splitStr[3].Equals("EVENT") &&
                                !splitStr[3].Equals("INTEGER") &&
                                !splitStr[3].Equals("INTEGER_ARRAY") &&
                                !splitStr[3].Equals("STRING") &&
                                !splitStr[3].Equals("STRING_ARRAY") &&
                                !splitStr[3].Equals("BYTE_ARRAY"))
                            {
                                res_msg = "Invalid protocol set sub command " + splitStr[3];
                            }
                        }
                        else if (splitStr[2].Equals("GET"))
                        {
                            conv = Int32.TryParse(splitStr[4], out instance);
                            if (conv == true)
                            {
                                if (splitStr[3].Equals("INTEGER"))
                                {
                                    // A GET INTEGER reply carries its value in field 5 and its
                                    // status last. Example:
                                    // "V4.0^CLIENT_RESPONSE^GET^INTEGER^7^42^0" passes 42 and,
                                    // with a handler status of 0, yields "42^0".
                                    conv = (splitStr.Length > 5) && Int32.TryParse(splitStr[5], out value);
                                    if (conv == true)
                                    {
                                        res = i.ReturnedGetInteger((MsgInteger)instance, value);
                                        res_msg = res_msg + value + "^" + res;
                                    }
                                }
                                else if (splitStr[3].Equals("INTEGER_ARRAY"))
                                {
                                    // The reply's trailing status field keeps this bound true for
                                    // well-formed replies. Example: "...^INTEGER_ARRAY^3^2^0^0^1"
                                    // splits into 9 fields, and len 2 ≤ 9 - 6.
                                    conv = (splitStr.Length > 5) && Int32.TryParse(splitStr[5], out len)
                                        && (len >= 0) && (len <= splitStr.Length - 6);
                                    if (conv == true)
                                    {
                                        values = new int[len];
                                        for (j = 0; j < len; j++)
                                        {
                                            conv = Int32.TryParse(splitStr[6 + j], out value);
                                            if (conv == true)
                                            {
                                                values[j] = value;
                                            }
                                            else
                                            {
                                                res_msg = "Invalid integer array";
                                                break;
                                            }
                                        }
                                        if (conv == true)
                                        {
                                            res = i.ReturnedGetIntegerArray((MsgIntegerArray)instance, values);
                                        }
                                        // The summary holds only the first element, or nothing
                                        // when len is 0, then "..." and the status.
                                        res_msg = res_msg + (len > 0 ? values[0].ToString() : "") + "...^" + res;
                                    }
                                }
                                else if (splitStr[3].Equals("STRING"))
                                {
                                    if (splitStr.Length > 5)
                                    {
                                        res = i.ReturnedGetString((MsgString)instance, splitStr[5]);
                                        // The summary echoes the string and the handler status.
                                        res_msg = res_msg + splitStr[5] + "^" + res;
                                    }
                                }
                                else if (splitStr[3].Equals("STRING_ARRAY"))
                                {
                                    conv = (splitStr.Length > 5) && Int32.TryParse(splitStr[5], out len)
                                        && (len >= 0) && (len <= splitStr.Length - 6);
                                    if (conv == true)
                                    {
                                        strArray = new string[len];
                                        for (j = 0; j < len; j++)
                                        {
                                            strArray[j] = splitStr[6 + j];
                                        }
                                        res = i.ReturnedGetStringArray((MsgStringArray)instance, strArray);
                                        // As with integer arrays, the summary shows only the first
                                        // string.
                                        res_msg = res_msg + (len > 0 ? strArray[0] : "") + "...^" + res;
                                    }
                                }
                                else if (splitStr[3].Equals("BYTE_ARRAY"))
                                {
                                    // The binary data comes only from the byteArray argument; the
                                    // length field in the text is not checked against it.
                                    res = i.ReturnedGetByteArray((MsgByteArray)instance, byteArray);
                                    res_msg = res_msg + res;
                                }
                                else
                                {
                                    res_msg = "Invalid protocol get sub command " + splitStr[3];
                                }
                            }
                        }
                        else
                        {
                            // This message can still be replaced by the status check below, which
                            // runs for every CLIENT_RESPONSE.
                            res_msg = "Invalid protocol get or set command " + splitStr[2];
                        }
                        // The status is read from the last field and replaces the handler's
                        // result. TryParse sets res to 0 when that field is not a number, so an
                        // empty last field, such as the one after the trailing "^^" of a GET
                        // BYTE_ARRAY reply, gives 0.
                        Int32.TryParse(splitStr[splitStr.Length - 1], out res);
                        if (res != 0)
                        {
                            // Type and instance are joined without separators. Example: type
                            // INTEGER, instance 7 and status 1 give "The client response had an
                            // error code INTEGER71".
                            res_msg = "The client response had an error code " + splitStr[3] + splitStr[4] + res;
                        }
                    }
                    else
                    {
                        res_msg = "Invalid protocol command " + splitStr[1];
                    }
                }
                else
                {
                    res_msg = "Invalid protocol version " + splitStr[0];
                }
                // Returns the summary or error text; any handler has already run by this point.
                return (res_msg);
            }
        }
    }
}
