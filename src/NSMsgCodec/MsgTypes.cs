/*
 * Selectors that the parser interfaces pass for each data kind. They hold no members of their own:
 * the codec casts the number it parsed to one of them, and the parser casts it on to the matching
 * SigPad enum, such as SigPadEvent or SigPadInteger.
 */
namespace NSMsgCodec
{
    public enum MsgEvent
    {
    }

    public enum MsgInteger
    {
    }

    public enum MsgIntegerArray
    {
    }

    public enum MsgString
    {
    }

    public enum MsgStringArray
    {
    }

    public enum MsgByteArray
    {
    }

    public enum MsgUnsolicitedEvent
    {
    }
}
