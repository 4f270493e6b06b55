/*
 * Selectors for each data kind, numbered from zero within their own enum. Kinds without real items
 * hold a single Dummy member so that the enum still exists.
 */
namespace NSMsgCodec
{
    public enum SigPadErrorCode
    {
        Successful = 0,
        Unsuccessful = 1,

        // Unsignificant errors
        WriteJPEGFileFailed = 400,
        WriteJPEGFileExists = 401,
    }

    public enum SigPadInteger
    {
        ErrorCode = 0,
        Connections = 1,
        ArgExceptions = 2,
        SocketExceptions = 3,
        IoException = 4,	
        RxChars = 5,
        TxChars = 6,
        TabletState = 7,
        NumOfPoints = 8,
        EnalbleContinuousSig = 9,
    }

    public enum SigPadString
    {
        Dummy = 0,
    }

    public enum SigPadStringArray
    {
        Dummy = 0,
    }

    public enum SigPadByteArray
    {
        LegalSignature = 0, // Legal signature
        JPEG = 1,   // A jpeg file in byte array format
    }

    public enum SigPadIntegerArray
    {
        Dummy = 0,
    }

    /// <summary>
    /// Numbering here is separate from SigPadInteger: the unsolicited NumOfPoints is 0, while the
    /// integer of the same name is 8.
    /// </summary>
    public enum SigPadUnsolcitedEvent
    {
        NumOfPoints = 0,
    }
}
