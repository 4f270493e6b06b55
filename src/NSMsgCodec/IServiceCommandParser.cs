/*
 * Service-side calls: one for unsolicited events and one per value kind to answer a client get.
 * Each passes the value directly and returns an int.
 */
namespace NSMsgCodec
{
    public interface IServiceCommandParser
    {
        int UnsolicitedEvent(MsgUnsolicitedEvent instance);

        int ReturnedGetInteger(MsgInteger instance, int value);
        int ReturnedGetIntegerArray(MsgIntegerArray instance, int[] value);
        int ReturnedGetString(MsgString instance, string str);
        int ReturnedGetStringArray(MsgStringArray instance, string[] str);
        int ReturnedGetByteArray(MsgByteArray instance, byte[] byteArray);
    }
}
