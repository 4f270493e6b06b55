/*
 * Decodes one caret-delimited client command, calls the matching IClientCommandParser handler and
 * builds the text reply. The message is split on '^' and newline: field 0 must be the codec
 * version, field 1 CLIENT_COMMAND, field 2 SET or GET, field 3 the value type and field 4 a
 * numeric instance, with values from field 5 on. A good reply echoes fields 2 to 4 under
 * CLIENT_RESPONSE and ends with the handler status, while most malformed commands yield a plain
 * "Invalid ..." message. byteArray carries binary data both ways: consumed and cleared on SET
 * BYTE_ARRAY, filled on GET BYTE_ARRAY.
 */
using System;
using System.Text;

namespace NSMsgCodec
{
    /// <summary>
    /// Client command parser functions.
    /// </summary>
    public partial class MsgCodec
    {
        /// <summary>
        /// Holds only the static Parser; nesting it in MsgCodec gives it the private version
        /// constants.
        /// </summary>
        public class ClientCommand
        {

            /// <summary>
            /// Returns the reply text; any bytes to send after it are left in byteArray.
            /// </summary>
            public static string Parser(IClientCommandParser i, string msg, ref byte[] byteArray)
            {
                // Starts at 1 so branches that call no handler still report failure, such as an
                // unknown SET type or an integer array with an element that fails to parse.
                int res = 1;
                bool conv = false;
                int instance = 0;
                int value = 0;
                // These defaults reach the reply when a GET handler leaves the ref array alone.
                // Example: SigPadWorker's GetIntegerArray returns 1 without touching it, giving
                // "...^2^0^0^1", and GetStringArray likewise gives "...^2^^^1".
                int[] values = { 0, 0 };
                int j = 0;                          //temp var for integer array
                int len = 0;                        //array length
                string strValue = "";
                string[] strValues = { "", "" };
                string res_msg = "";
                // Newline also splits, so a trailing newline becomes an empty last field instead
                // of ending up inside a value.
                char[] delimiter = { '^', '\n' };   //parsing delimiters

                //parse the input string
                string[] splitStr = msg.Split(delimiter);

                // The short-circuit keeps splitStr[4] in range. With fewer than five fields or a
                // non-numeric instance, the reply is "Invalid protocol version" even when field 0
                // is right; for example "V4.0^CLIENT_COMMAND^GET" gives that message.
                conv = (splitStr.Length > 4) && Int32.TryParse(splitStr[4], out instance);
                if ((conv == true) && splitStr[0].Equals("V"+MC_MAJOR_VERSION + "." + MC_MINOR_VERSION))
                {
                    // Cleared so the type branches below start from false; it is reused there for
                    // parsing values and lengths.
                    conv = false;
                    if (splitStr[1].Equals("CLIENT_COMMAND"))
                    {
                        // The reply echoes the request's operation, type and instance; each branch
                        // then appends its values and the status.
                        res_msg = "V" + MC_MAJOR_VERSION + "." + MC_MINOR_VERSION + "^" +
                            "CLIENT_RESPONSE" + "^" +
                            splitStr[2] + "^" +
                            splitStr[3] + "^" +
                            splitStr[4] + "^";

                        if (splitStr[2].Equals("SET"))
                        {
                            if (splitStr[3].Equals("EVENT"))
                            {
                                res = i.SetEvent((MsgEvent)instance);
                                res_msg = res_msg + res;
                            }
                            else if (splitStr[3].Equals("INTEGER"))
                            {
                                // If field 5 is missing or not an integer, nothing is appended and
                                // the reply ends with the instance and a trailing '^', with no
                                // status.
                                conv = (splitStr.Length > 5) && Int32.TryParse(splitStr[5], out value);
                                if (conv == true)
                                {
                                    res = i.SetInteger((MsgInteger)instance, value);
                                    res_msg = res_msg + res;
                                }
                            }
                            else if (splitStr[3].Equals("INTEGER_ARRAY"))
                            {
                                // len must be between 0 and the number of fields after field 5, so
                                // splitStr[6 + j] stays in range. Example:
                                // "V4.0^CLIENT_COMMAND^SET^INTEGER_ARRAY^3^2^10^20" has 8 fields
                                // and len 2 ≤ 8 - 6, so values becomes {10, 20}.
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
                                            // Replaces the whole reply header; with res still 1
                                            // the reply becomes "Invalid integer array 1".
                                            res_msg = "Invalid integer array ";
                                            break;
                                        }
                                    }
                                    if (conv == true)
                                    {
                                        res = i.SetIntegerArray((MsgIntegerArray)instance, values);
                                    }
                                    res_msg = res_msg + res;
                                }
                            }
                            else if (splitStr[3].Equals("STRING"))
                            {
                                // Only field 5 is passed, so a string containing '^' or a newline
                                // arrives cut at that character.
                                if (splitStr.Length > 5)
                                {
                                    res = i.SetString((MsgString)instance, splitStr[5]);
                                    res_msg = res_msg + res;
                                }
                            }
                            else if (splitStr[3].Equals("STRING_ARRAY"))
                            {
                                conv = (splitStr.Length > 5) && Int32.TryParse(splitStr[5], out len)
                                    && (len >= 0) && (len <= splitStr.Length - 6);
                                if (conv == true)
                                {
                                    strValues = new string[len];
                                    for (j = 0; j < len; j++)
                                    {
                                        strValues[j] = splitStr[6 + j];
                                    }
                                    res = i.SetStringArray((MsgStringArray)instance, strValues);
                                    res_msg = res_msg + res;
                                }
                            }
                            else if (splitStr[3].Equals("BYTE_ARRAY"))
                            {
                                // byteArray is the payload the caller found after the first "^^";
                                // clearing it afterwards stops the caller from sending the
                                // received bytes back with the reply.
                                res = i.SetByteArray((MsgByteArray)instance, ref byteArray);
                                res_msg = res_msg + res;
                                byteArray = null;
                            }
                            else
                            {
                                // An unknown SET type still gets the echoed header, ending with
                                // status 1.
                                res_msg = res_msg + res;
                            }
                        }
                        else if (splitStr[2].Equals("GET"))
                        {
                            if (splitStr[3].Equals("INTEGER"))
                            {
                                // GET INTEGER replies put the value before the status:
                                // "...^7^42^0" for instance 7 holding 42.
                                res = i.GetInteger((MsgInteger)instance, ref value);
                                res_msg = res_msg + value + "^" + res;
                            }
                            else if (splitStr[3].Equals("INTEGER_ARRAY"))
                            {
                                res = i.GetIntegerArray((MsgIntegerArray)instance, ref values);
                                // The length comes first, then one field per element, then the
                                // status.
                                res_msg = res_msg + values.Length + "^";
                                for (j = 0; j < values.Length; j++)
                                {
                                    res_msg = res_msg + values[j] + "^";
                                }
                                res_msg = res_msg + res;
                            }
                            else if (splitStr[3].Equals("STRING"))
                            {
                                res = i.GetString((MsgString)instance, ref strValue);
                                res_msg = res_msg + strValue + "^" + res;
                            }
                            else if (splitStr[3].Equals("STRING_ARRAY"))
                            {
                                res = i.GetStringArray((MsgStringArray)instance, ref strValues);
                                res_msg = res_msg + strValues.Length + "^";
                                for (j = 0; j < strValues.Length; j++)
                                {
                                    res_msg = res_msg + strValues[j] + "^";
                                }
                                res_msg = res_msg + res;
                            }
                            else if (splitStr[3].Equals("BYTE_ARRAY"))
                            {
                                // Cleared first so a handler that supplies nothing is reported as
                                // length 0.
                                byteArray = null;
                                res = i.GetByteArray((MsgByteArray)instance, ref byteArray);
                                if (byteArray == null)
                                {
                                    // The reply ends with "^^" so the receiver can find where the
                                    // appended binary data starts. Example: a 5-byte result with
                                    // status 0 ends "^5^0^^", and the caller writes the 5 bytes
                                    // after it.
                                    res_msg = res_msg + "0^" + res + "^^";
                                }
                                else
                                {
                                    res_msg = res_msg + byteArray.Length + "^" + res + "^^";
                                }
                            }
                            else
                            {
                                // These errors replace the echoed header entirely, so the reply
                                // carries no CLIENT_RESPONSE marker.
                                res_msg = "Invalid protocol sub command " + splitStr[3];
                            }
                        }
                        else
                        {
                            res_msg = "Invalid protocol get or set command " + splitStr[2];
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

                return (res_msg);
            }
        }
    }
}
