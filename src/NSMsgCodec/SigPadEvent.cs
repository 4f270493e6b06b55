/*
 * Numbers pad commands from zero, so Init is the default value of the enum.
 */
namespace NSMsgCodec
{
    public enum SigPadEvent
    {
        Init = 0,
        ClearTablet = 1,    // ClearTablet clears the panel and starts collecting another signature.
        Signing = 2,        // Sent by the service when the pad's point count grows while continuous signing is on.
    }
}
