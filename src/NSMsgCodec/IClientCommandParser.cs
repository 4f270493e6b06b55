/*
 * Client-side calls into the codec. Setters send an event or a value of one kind, tagged by a Msg
 * selector object, and getters fill a ref argument. Every call returns an int result.
 */
namespace NSMsgCodec
{
    public interface IClientCommandParser
    {
        int SetEvent(MsgEvent instance);

        int SetInteger(MsgInteger instance, int value);
        int SetIntegerArray(MsgIntegerArray instance, int[] value);
        int SetString(MsgString instance, string str);
        int SetStringArray(MsgStringArray instance, string[] str);
        /// <summary>
        /// Unlike the other setters, this one passes the byte array by ref.
        /// </summary>
        int SetByteArray(MsgByteArray instance, ref byte[] byteArray);

        int GetInteger(MsgInteger instance, ref int value);
        int GetIntegerArray(MsgIntegerArray instance, ref int[] value);
        int GetString(MsgString instance, ref string str);
        int GetStringArray(MsgStringArray instance, ref string[] str);
        int GetByteArray(MsgByteArray instance, ref byte[] byteArray);
    }
}
