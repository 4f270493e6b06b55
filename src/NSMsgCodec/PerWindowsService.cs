/*
 * The port is kept as an enum member, so callers cast PORT to int before using it as a port
 * number.
 */
namespace NSMsgCodec
{
    public enum PerWindowsService
    {
        PORT = 4533,
    }
}
