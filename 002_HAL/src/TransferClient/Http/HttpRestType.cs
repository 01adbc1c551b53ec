/*
 * Request kinds GET, POST and UNKNOWN; GET, being 0, is the default.
 */
namespace HAL.TransferClient.Http
{
    public enum HttpRestType
    {
        GET,
        POST,
        UNKNOWN
    }
}
